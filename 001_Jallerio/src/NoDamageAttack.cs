/*
 * A projectile that removes itself after destroyTime, once its x reaches -2 or less, or when it
 * hits a wall, special block or player attack, and flips itself when moving right.
 */
using UnityEngine;

/// <summary>
/// EnemyWeaponConfigで作る攻撃には影と火の玉があるのだけれど
/// 影はダメージ与えるのだけど、火の玉は与えない。
/// </summary>
public class NoDamageAttack : MonoBehaviour {

	public float destroyTime = 7;
	private float destroyStartPositionX = -2;
	public float pressPower = 15f;
	protected bool isChecked = false;
	protected int direction;


	protected int directionInt = 1;

	protected virtual void Start()
	{
		Destroy(gameObject, destroyTime);
		// A zero x velocity counts as -1.
		direction = (GetComponent<Rigidbody2D>().velocity.x > 0) ? 1 : -1;

	}

	protected virtual void Update()
	{
		// 左から右への移動にあわせてflip
		if (!isChecked) {
			isChecked = true;
			// Checked once, on the first Update, so later velocity changes never flip it again.
			if (GetComponent<Rigidbody2D>().velocity.x > 0) transform.Rotate(Vector3.up, 180);
		}

		if (transform.position.x <= destroyStartPositionX)
			Destroy(gameObject, 0.01f);
	}

    protected virtual void OnTriggerEnter2D(Collider2D col)
    {

		if (GameManager.IsPlaying() ) {
			switch (col.tag) {

			case "Wall":
			case "SpecialBlock":
			case "PlayerAttack":
				Destroy(gameObject, 0.01f);
				break;

			}
		}

    }

    public void Direction(int direction)
    {
        // directionInt is separate from the direction set in Start.
        directionInt = direction;
    }

    public int Direction()
    {
        return directionInt;
    }
}
