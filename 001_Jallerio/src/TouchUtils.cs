/*
 * Polls Unity's touch input for the current frame and returns the first touch, in index order,
 * whose phase passes a filter: just began, began or held (moving or still), or any phase at all.
 */
using UnityEngine;

public static class TouchUtils
{
	/// <summary>
	/// 指を触れたか
	/// </summary>
	/// <returns><c>true</c>, 指触れて<c>false</c>.</returns>
	public static bool IsTouched ()
	{
		for (int i = 0; i < Input.touchCount; i++) {
			var t = Input.GetTouch (i);
			switch (t.phase) {
			case TouchPhase.Began:
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 指が触れた位置を取得.(指が負れていない場合はnull)
	/// </summary>
	/// <returns>The touch position.</returns>
	public static Vector3? GetTouchPosition ()
	{
		for (int i = 0; i < Input.touchCount; i++) {
			var t = Input.GetTouch (i);
			switch (t.phase) {
			case TouchPhase.Began:
				return t.position;
			}
		}
		return null;
	}

	public static Vector3? GetTouchSwipePosition ()
	{
		for (int i = 0; i < Input.touchCount; i++) {
			var t = Input.GetTouch (i);
			// The loop returns on its first pass, so this gives the position of touch 0 in any
			// phase, or null when there are no touches.
			return t.position;
		}
		return null;
	}

	/// <summary>
	/// ドラッグ中の指 
	/// </summary>
	/// <returns>The drag position.</returns>
	public static Vector3? GetDragPosition ()
	{
		for (int i = 0; i < Input.touchCount; i++) {
			var t = Input.GetTouch (i);
			switch (t.phase) {
			case TouchPhase.Began:
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				return t.position;
			}
		}
		return null;
	}


}
