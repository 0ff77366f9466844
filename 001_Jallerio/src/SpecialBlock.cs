/*
 * On Start, after the base start, hands its three virtual hooks to every child SpecialBlockTriger,
 * so subclasses only override OnAction, StayAction or OffAction to react to the player.
 */
using UnityEngine;

/// <summary>
/// 乗れるブロック(動く床、落ちる床)の基底。子のSpecialBlockTrigerに触れたらOnAction、触れている間StayAction、離れたらOffAction
/// </summary>
public class SpecialBlock : GimmickBase {
	protected override void Start() {
		base.Start();
		foreach (SpecialBlockTriger triger in GetComponentsInChildren<SpecialBlockTriger>()) {
			triger.trigerOnDelegate = OnAction;
			triger.trigerStayDelegate = StayAction;
			triger.trigerOffDelegate = OffAction;
		}
	}

	protected virtual void OnAction() { }

	protected virtual void StayAction() { }

	protected virtual void OffAction() { }
}
