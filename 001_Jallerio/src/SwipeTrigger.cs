/*
 * Sums NGUI drag deltas into total; onSwiping runs on every drag step. When the drag ends, it runs
 * exactly one direction list and then onSwipeEnd. The static current points to the trigger being
 * dragged and is cleared when the drag ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipeTrigger : MonoBehaviour
{
	public static SwipeTrigger current;

	public Vector2 total;

	public List<EventDelegate> onSwipeEnd = new List<EventDelegate> ();

	public List<EventDelegate> onSwipeUp = new List<EventDelegate> ();

	public List<EventDelegate> onSwipeDown = new List<EventDelegate> ();

	public List<EventDelegate> onSwipeLeft = new List<EventDelegate> ();

	public List<EventDelegate> onSwipeRight = new List<EventDelegate> ();

	public List<EventDelegate> onSwiping = new List<EventDelegate> ();

	void OnDragStart ()
	{
		this.total = Vector2.zero;
		current = this;
	}

	void OnDrag (Vector2 delta)
	{
		total += delta;
		EventDelegate.Execute (this.onSwiping);
	}

	void OnDragEnd ()
	{
		// Vector2.Angle is unsigned (0 to 180), so the middle band needs the sign of x. For
		// example, total (-30, 10) is about 72° from up and counts as a left swipe.
		float angle = Vector2.Angle (Vector2.up, this.total);
		if (angle <= 45) {
			EventDelegate.Execute (this.onSwipeUp);
		} else if (angle <= 135) {
			if (total.x < 0) {
				EventDelegate.Execute (this.onSwipeLeft);
			} else {
				EventDelegate.Execute (this.onSwipeRight);
			}
		} else {
			EventDelegate.Execute (this.onSwipeDown);
		}

		EventDelegate.Execute (this.onSwipeEnd);

		this.total = Vector2.zero;
		current = null;
	}
}
