/*
 * Controls an enemy that lies hidden at its start position, with its sprite and collider off and
 * no gravity, until the player's body stays in its trigger. Update then enters attack mode, after
 * a delay of playerPenaltySpawnTime if the player is moving slowly. AttackMode places the enemy
 * below and beside the player and launches it upward toward them. While attacking, CheckReset
 * waits for it to fall below world y of -6, then Reset hides it again, or schedules its
 * destruction if it died.
 */
using System;
using UnityEngine;
using Library_SpriteStudio;

public class Bikkuri : EnemyBase {

	public GameObject animationObject;

	private bool isCollision = false;
	private bool isAttacking = false;

	public GameObject colliderObject;

	private PlayerControl playerControl;

	private const float downPosition = -6.0f;

	[Range(100,1000)]
	public float attackMinRange = 100;
	[Range(100,1000)]
	public float attackMaxRange = 300;
	public float resetTime = 3;
	public float gravityScale = 1;
	public float diedDestroyTime = 4;
	[Range(0,100)]
	public float randomRespawnRange = 5;

	public float playerSlowSpeed = 10;
	public float playerPenaltySpawnTime = 0.5f;

	protected override void Start () {
		base.Start ();
		
		var player = GameObject.FindWithTag("Player");
		if(player!= null)
			playerControl = player.GetComponent<PlayerControl>();

		if (Application.loadedLevelName != "StageEdit")
			Reset ();
	}

	protected override void Update () {
		base.Update ();
		if(isStarted){
			// isAttacking is set before the delayed Invoke, so that the trigger stays cannot start
			// a second attack during the delay.
			if(isCollision && !isAttacking){
				isAttacking = true;

				if(IsPenaltyLateSpawn()){
					Invoke("AttackMode",playerPenaltySpawnTime);
				}else {
					AttackMode();
				}

			}else if(isAttacking){
				CheckReset();
			}
		}
	}

	private bool IsPenaltyLateSpawn(){
		
		// Only horizontal speed counts: a speed at or below playerSlowSpeed (default 10) delays
		// the spawn.
		float playerSpeed = Mathf.Abs(playerControl.GetComponent<Rigidbody2D>().velocity.x);
		if(playerSpeed <= playerSlowSpeed)
			return true;
		
		return false;
	}
	
	private void AttackMode(){
		SoundManager.PlaySE ("se_enemy010_01");

		// Example: with the player at (10, 2), randomRespawnRange 5 and a sign of -1, the enemy
		// appears at x = 5, y = -4. Because it is left of the player, reversal is 1. A force of
		// 200 then pushes 200 up and 100 to the right, and the scale's x becomes -1.
		float x = playerControl.transform.position.x;
		int sign = CommonLib.RandomSign();
		x += randomRespawnRange*sign;
		float y = playerControl.transform.position.y;
		y += downPosition;

		transform.position = CommonLib.to2DVector3(this.transform.position,x,y);
		ssPartsRoot.enabled = true;
		colliderObject.SetActiveRecursively (true);

		int reversal = this.transform.position.x < playerControl.transform.position.x ? 1 : -1;

		float force = UnityEngine.Random.Range (attackMinRange, attackMaxRange);
		this.transform.GetComponent<Rigidbody2D>().gravityScale = gravityScale;
		this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.up * force);
		this.transform.GetComponent<Rigidbody2D> ().AddForce (Vector2.right * reversal * force /2);

		this.transform.localScale = new Vector3 (-reversal,1,1);

	}

	private void CheckReset(){

		// Compares the absolute world y with downPosition, not a height relative to the player.
		if (transform.position.y < downPosition)
			Reset ();
	}

	/// <summary>
	/// A living enemy goes back to its hidden waiting state with its flags cleared, so the next
	/// trigger stay can attack again. A dead one is instead destroyed after diedDestroyTime.
	/// </summary>
	private void Reset(){

		if(!isDead){
			this.transform.GetComponent<Rigidbody2D>().gravityScale = 0;
			ssPartsRoot.enabled = false;
			colliderObject.SetActiveRecursively (false);
			this.transform.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			transform.position = startPos;
			isCollision = false;
			isAttacking = false;
		}else {
			Destroy(this.gameObject,diedDestroyTime);
		}
	}

	private void OnTriggerStay2D(Collider2D col){

		if(!GameManager.IsPlaying())
			return;

		switch( col.gameObject.tag ) {
			
		      case "PlayerBody" :

			isCollision = true;

			break;
		}
	}

	protected override void FixedUpdate(){
		
		if (GameManager.IsPlaying ())
		{
			if(isStarted){
				if (!isDead)
				{
					Vector3 moveVelocity = Vector3.zero;
				}
				else {
					// When dead, horizontal motion is cancelled but the vertical velocity is kept,
					// so the body can still fall.
					GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
				}
			}
		}else {
			gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
	}
}
