/*
 * An enemy that waits disguised as a static sprite, untagged, with its collider off and a
 * kinematic body, until the player's body touches it. OnTriggerEnter2D then starts ChangeTanuki
 * once; after WaitChangeTime it swaps to the animated sprite and plays the change. At the end it
 * sets the Enemy tag, enables the collider and physics, wires the body delegates and turns toward
 * the player to start walking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mametanuki : WallkingSmallEnemy {


	public GameObject StandSprite, TanukiChangePrefab;
	public SsAnimation ChangeAnimation;
	public GameObject Collider;
	public float WaitChangeTime = 2.0f;
	public float SpawnTanukiTime = 0.5f;

	private bool isChanged = false;
	private bool isChanging = false;

	protected override void Start()
	{
		base.Start();

		gameObject.tag = "Untagged";

		// 時に端に来ると障害物がなくてもめくれてしまうので。
		if (enemyGround) {
			enemyGround.reversalDelegate = Reversal;
		}

		if (GameMaster.GetGameMode() == GameMode.PlayEdit) {
			StandSprite.SetActive(true);
			ssPartsRoot.gameObject.SetActive(false);
		} else {
			StandSprite.SetActive(true);
			ssPartsRoot.gameObject.SetActive(false);
		}
		Collider.SetActive (false);
		GetComponent<Rigidbody2D> ().isKinematic = true;



		ssPartsRoot.gameObject.SetActive(false);
	}

	protected override bool StatusUpdate ()
	{
		if (base.StatusUpdate()) {

			if (!isChanged) {
				// Until the change finishes, hMove is forced off every update so the disguise
				// can't walk.
				hMove = false;
			}

			return true;
		}

		return false;
	}
		
	protected override void MoveHorizonal()
	{
		if (hMove) {
			GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1f, GetComponent<Rigidbody2D>().velocity.y);

		} else {
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
		}
	}
	/// <summary>
	/// Left empty so no idle animation replaces the disguise or the change sequence.
	/// </summary>
	protected override void _Animation_Idling()
	{
	}

	private IEnumerator ChangeTanuki()
	{
		yield return  new WaitForSeconds(WaitChangeTime);

		StandSprite.SetActive(false);

		ssPartsRoot.gameObject.SetActive(true);
		ChangeAnime("Change", 1, false);


		yield return 	new WaitForSeconds (1f);

		ChangeAnime ("Move", 0, false);
		SoundManager.PlaySE ("EnemyChange");

		// With the defaults, movement starts 2 + 1 + 0.5 = 3.5 s after the touch.
		yield return new WaitForSeconds(SpawnTanukiTime);
		hMove = true;
		gameObject.tag = "Enemy";
		isChanged = true;
		Collider.SetActive (true);
		GetComponent<Rigidbody2D> ().isKinematic = false;

		// Body Inherit
		EnemyBody body = gameObject.GetComponentInChildren<EnemyBody>();
		if (body) {
			body.ReversalDelegate = Reversal;
			body.DamageDelegate = Damage;
		}

		TurnToThePlayer ();


	}

	void OnTriggerEnter2D(Collider2D col)
	{

		if (GameManager.IsPlaying() ) {
			switch (col.tag) {
				// プレイヤーが触れたら変身する
				case "PlayerBody":
				// isChanging stops further touches from starting a second coroutine before
				// isChanged is set.
				if (!isChanged && !isChanging) {
					isChanging = true;
					StartCoroutine(ChangeTanuki());
				}
					break;
			}
		}
	}

}
