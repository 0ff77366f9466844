/*
 * Opening only marks the block opened; repeated calls return early until isOpened is cleared.
 */
using UnityEngine;

/// <summary>
/// 開くブロックの基底。一度開いたら、isOpenedが戻されるまで開かない
/// </summary>
public class QuestionBlock : GimmickBase {
	protected bool isOpened;

	protected virtual void Opening() {
		if (isOpened) return;
		isOpened = true;
	}
}
