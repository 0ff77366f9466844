/*
 * Trigger helper for the little fall block. It passes enter, stay and exit events on only for the
 * player's foot and body colliders. While the game is playing, it forwards trigger-on and
 * trigger-off to the delegates assigned to it.
 */
using UnityEngine;

public class LittleFallBlockChild : SpecialBlockTriger
{

	void Start()
	{
		isTrigerFoot = true;
	}

	protected override void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "PlayerFoot" || col.tag == "PlayerBody")
		{
			base.OnTriggerEnter2D(col);
		}
	}

	protected override void OnTriggerStay2D(Collider2D col)
	{
		if (col.tag == "PlayerFoot" || col.tag == "PlayerBody")
		{
			base.OnTriggerStay2D(col);
		}
	}

	protected override void OnTriggerExit2D(Collider2D col)
	{
		if (col.tag == "PlayerFoot" || col.tag == "PlayerBody")
		{
			base.OnTriggerExit2D(col);
		}
	}

	private GameObject playerObject;

	protected override void TrigerOn(Collider2D col)
	{
		if (GameManager.IsPlaying())
		{
			trigerOnDelegate();
		}
	}

	//On Off
	protected override void TrigerOff(Collider2D col)
	{
		if (GameManager.IsPlaying())
		{
			trigerOffDelegate();
		}
	}
}
