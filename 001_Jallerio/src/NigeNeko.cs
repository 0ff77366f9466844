/*
 * Removes its object five seconds after Start, or at once when, during play, its trigger touches a
 * collider tagged as none of the four player tags.
 */
using UnityEngine;

public class NigeNeko : MonoBehaviour
{
	private Vector2 velocity;

	// Use this for initialization
	void Start ()
	{
		velocity = transform.GetComponent<Rigidbody2D> ().velocity;
		Destroy (gameObject, 5f);//自分を破壊。
	}

	void StatusUpdate ()
	{
		if (GetComponent<Rigidbody2D> ().velocity.x == 0) {
			Destroy (gameObject);//自分を破壊。
		}
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		if (GameManager.IsPlaying ()) {
			switch (col.tag) {
			case "PlayerBody":
			case "PlayerHead":
			case "PlayerFoot":
			case "PlayerAttack":
				break;
			default:
				Destroy (gameObject);//自分を破壊。
				break;
			}
		}
	}
}
