/*
 * Spawns the player's weapon when PlayerControl calls ShurikenDelegate, using the prefab that
 * ChangeWeapon picked from the weapons list. Start registers Attacking as that delegate and looks
 * up "FrontView" as the parent for spawned weapons. isAttacking blocks new attacks until
 * WaitAttacking clears it after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities.Jallerio;

public class PlayerAttack : PlayerPartsBase {
	public List<GameObject> weapons = new List<GameObject>();
	private GameObject selectedWeapon;
	private PlayerWeapon useWeapon;
	public bool isAttacking = false;
	public bool isDashing = false;

	private const float DefaultShurikenSpeed = 16f;

	private Transform view;

	// Use this for initialization
	void Start () {
		playerControl.ShurikenDelegate = Attacking;

		GameObject viewObj = GameObject.Find ("FrontView");
		if(viewObj != null)
			view = viewObj.transform;
	}

	private void Attacking(bool isFacingRight){
		if (!isAttacking) {
			// Facing left turns the weapon 180 degrees about Z so it points the other way.
			Quaternion spawnRotation = Quaternion.Euler (new Vector3 (0f, 0f, (isFacingRight) ? 0f : 180f));
			Vector3 spawnPosition = transform.position;
			spawnPosition.z -= 2f;

			GameObject weapon = Instantiate (selectedWeapon, spawnPosition, spawnRotation, view);
			switch (useWeapon) {
			case PlayerWeapon.Zetton:
			case PlayerWeapon.Shuriken:
				SoundManager.PlaySE ("PlayerAttack");
				// At 16 base speed, dashing gives 24 units per second, and facing left makes it
				// -24.
				weapon.GetComponent<Rigidbody2D>().velocity = new Vector2((DefaultShurikenSpeed * (isDashing ? 1.5f : 1)) * (isFacingRight ? 1 : -1), 0f);
				// Shuriken-type attacks can fire again 1 second later.
				Invoke ("WaitAttacking", 1f);
				break;
			case PlayerWeapon.Zangeki:
				weapon.gameObject.SetActive (false);
				// The slash is parented to the player so it moves with them. It stays hidden for
				// 0.2 s, and attacks unlock 0.5 s after it appears, 0.7 s in all.
				weapon.transform.SetParent (FindObjectOfType<PlayerControl> ().transform);
				CoroutineCommon.CallWaitForSeconds (0.2f, () => {
					weapon.gameObject.SetActive (true);
					Invoke ("WaitAttacking", 0.5f);
				});
				break;
			}
			// The flag is set at once, even though the Zangeki unlock is only scheduled later.
			isAttacking = true;
		}
	}

	public void ChangeWeapon(PlayerWeapon weapon){
		useWeapon = weapon;
		switch (weapon) {
		case PlayerWeapon.Non : selectedWeapon = null; break;
		// Weapon values from 1 up map to list index value minus one, so weapons must follow the
		// enum order after Non.
		default : selectedWeapon = weapons [(int)weapon - 1]; break;
		}
	}

	private void WaitAttacking(){
		isAttacking = false;
	}
}
