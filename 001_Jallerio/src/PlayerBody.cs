/*
 * Turns the player's trigger and collision contacts into game effects, but only while
 * GameManager.IsPlaying() is true. Item triggers apply pickups through PlayerControl. Enemy
 * attacks, gimmicks, ghosts, enemies and "Damage" objects hurt the player. While IsFeaver is on,
 * most of these damage or kill the enemy instead. feaverPickups lets overlapping fever pickups
 * share one fever period.
 */
using UnityEngine;

public class PlayerBody : PlayerPartsBase {
	public CapsuleCollider2D bodyCollider;
	public CircleCollider2D footCollider;
	/// <summary>
	/// Counts fever pickups whose 10-second timer is still running.
	/// </summary>
	private int feaverPickups;

	private void OnTriggerEnter2D(Collider2D col){
		if (GameManager.IsPlaying()) {
			switch (col.tag) {
			case "Item":
				ItemBase item = col.gameObject.GetComponent<ItemBase> ();
				item.Get();

				switch (item.itemTag) {
				case ItemTag.Shuriken : playerControl.AttackItemGet (PlayerWeapon.Shuriken); break;
				case ItemTag.Dummy : playerControl.DummyItemGet (); break;
				case ItemTag.Change : ChangeItem changeItem = item.gameObject.GetComponent<ChangeItem> (); playerControl.ChangeState (changeItem.state, false); Destroy (item.gameObject); break;
				// Invincibility ends 10 seconds after the last pickup.
				case ItemTag.Feaver : playerControl.IsFeaver = true; feaverPickups++; CoroutineCommon.CallWaitForSeconds(10f, () => {
					// For pickups at 0 s and 4 s, the count is 2. At 10 s it drops to 1 and fever
					// stays on. At 14 s it reaches 0 and fever ends.
					if (--feaverPickups == 0) playerControl.IsFeaver = false;
				}); Destroy(item.gameObject); break;
				}
				break;

			case "EnemyAttack":
				Shell enemyShell = col.gameObject.GetComponent<Shell> ();
				if (playerControl.IsFeaver) {
					// In fever, a Shell is damaged and the player is unharmed. A non-Shell attack
					// does nothing.
					if (enemyShell) {
						enemyShell.Damage ();
					}
				} else {
					// Outside fever, the player is always damaged. A living Shell is also told it
					// hit the player.
					if (enemyShell) {
						if (!enemyShell.isDead) {
							enemyShell.PlayerDamage ();
							playerControl.TakeDamage ();
						} else {
							playerControl.TakeDamage ();
						}
					} else {
						playerControl.TakeDamage ();
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// This runs on every physics step while the overlap lasts, so a lingering hazard keeps calling
	/// TakeDamage.
	/// </summary>
	private void OnTriggerStay2D(Collider2D col){
		if (GameManager.IsPlaying()) {
			switch (col.tag) {
			case "GimmickAttack":
			case "EnemyAttack":
				Shell enemyShell = col.gameObject.GetComponent<Shell> ();
				if (playerControl.IsFeaver) {
					if (enemyShell) {
						enemyShell.Damage ();
					}
				} else {
					if (enemyShell) {
						if (!enemyShell.isDead) {
							enemyShell.PlayerDamage ();
							playerControl.TakeDamage ();
						} else {
							playerControl.TakeDamage ();
						}
					} else {
						playerControl.TakeDamage ();
					}
				}
				break;
			case "GhostBody":
				if (!col.transform.GetComponentInParent<EnemyBase> ().IsDead ()) {
					if (playerControl.IsFeaver) {
						col.transform.GetComponentInParent<EnemyBase> ().ForceDead ();
					} else {
						playerControl.TakeDamage ();
					}
				}
				break;
			case "Damage":
				// Fever blocks damage from "Damage" triggers. The "Damage" collision case below
				// does not check it.
				if(!playerControl.IsFeaver)
					playerControl.TakeDamage ();
				break;
			case "NoDamageAttack":
				NoDamageAttack attackObj = col.gameObject.GetComponentInParent<NoDamageAttack> ();
				if (attackObj != null) {
					Vector2 padPower = Vector2.zero;
					// Velocity is zeroed first so the push starts from rest. With pressPower 300
					// and Direction() -1, the force is (-300, 0).
					playerControl.GetComponent<Rigidbody2D>().velocity = padPower;
					padPower.x = attackObj.pressPower * attackObj.Direction ();
					playerControl.GetComponent<Rigidbody2D> ().AddForce (padPower);
				}
				break;
			}
		}
	}

	private void OnCollisionStay2D(Collision2D col){
		if (GameManager.IsPlaying()) {
			switch (col.gameObject.tag) {
			case "Enemy":
			case "EnemyBoss":
				if (!col.gameObject.GetComponent<EnemyBase> ().IsDead ()) {
					if (playerControl.IsFeaver) {
						col.gameObject.GetComponent<EnemyBase> ().ForceDead ();
					} else {
						playerControl.TakeDamage ();
					}
				}
				break;
			case "Damage":
				playerControl.TakeDamage ();
				break;
			}
		}
	}
}
