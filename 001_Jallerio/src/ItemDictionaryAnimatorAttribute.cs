using System;

/// <summary>
/// 図鑑のプレビューでも有効にして動かすコンポーネントの印
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ItemDictionaryAnimatorAttribute : Attribute
{
}
