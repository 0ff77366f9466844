/*
 * Bundles a key attribute with its value type and cast type. NeedsInterpolatable is false for the
 * Param, User and Sound value types and true for every other value type.
 */
using System;

/// <summary>
/// キーアトリビュートデスクプリンタ
/// </summary>
public class SsKeyAttrDesc
{
	public SsKeyAttrDesc (SsKeyAttr a, SsKeyValueType v , SsKeyCastType c)
	{
		Attr = a;
		ValueType = v;
		CastType = c;
	}

	public SsKeyAttr Attr { get; set; }
	public SsKeyValueType ValueType { get; set; }
	public SsKeyCastType CastType { get; set; }

	public bool NeedsInterpolatable {
		get {
			switch (ValueType) {
			case SsKeyValueType.Param:
			case SsKeyValueType.User:
			case SsKeyValueType.Sound:
				return false;
			}
			return true;
		}
	}
}
