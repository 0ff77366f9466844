/*
 * Handles a thrown shuriken's trigger hits during play. Enemy colliders with a live, damageable
 * EnemyBase take a hit and destroy the shuriken, while walls and special blocks just destroy it.
 * Repel turns it into a harmless falling object.
 */
using UnityEngine;

/// <summary>
/// 投げた手裏剣: 敵に当たるとダメージを与えて消え、壁やブロックでも消える。敵の水に当たると弾かれる
/// </summary>
public class Shuriken : MonoBehaviour
{
	private bool isRepelled = false;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!GameManager.IsPlaying() || isRepelled) return;
		switch (col.tag)
		{
			case "Enemy":
			case "GhostBody":
			case "EnemyBody":
				EnemyBase enemy = col.GetComponentInParent<EnemyBase>();
				if (enemy != null && !enemy.IsDead() && enemy.canDamagingShuriken)
				{
					enemy.IsShurikenDamage = true;
					enemy.Damage();
					Destroy(gameObject);
				}
				break;
			case "Wall":
			case "SpecialBlock":
				Destroy(gameObject);
				break;
		}
	}

	/// <summary>
	/// 弾かれる: 向きを変えて落ちていき、もう何にも当たらない
	/// </summary>
	public void Repel()
	{
		isRepelled = true;
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		// Reverses and halves the horizontal speed and sets the upward speed to 5, so a velocity
		// of (8, 0) becomes (-4, 5) before gravity pulls it down.
		body.velocity = new Vector2(-body.velocity.x / 2f, 5f);
		body.gravityScale = 1f;
		Destroy(gameObject, 1f);
	}
}
