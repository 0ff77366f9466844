/*
 * Latches isCollision to true on a trigger contact; nothing here resets it.
 */
using UnityEngine;

public class WarpChecker : MonoBehaviour
{
	public bool isCollision;

	void OnTriggerEnter2D (Collider2D col)
	{
		isCollision = true;
	}
}
