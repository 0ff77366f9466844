/*
 * A walking enemy run by the Status state machine in StatusUpdate. Walk moves forward and
 * sometimes jumps, Jumping lasts 0.3 s, and Landing waits for ground or the landing timer. Gaman,
 * entered on a player attack, and Doya play one-shot animations whose end callbacks GamanEnd and
 * DoyaEnd lead back to Walk. The ground sensor's Reversal applies only while walking.
 */
using UnityEngine;
using System.Collections;


public class MetalDaruma : EnemyBase {

	/// <summary>
	/// Status of this enemy
	/// </summary>
	public enum Status {
		Walk, Jumping, Landing, Gaman, Doya
	}
	public Status status;

	public EnemyGround enemyGround;

	private CommonLib.Timer landingTimer = new CommonLib.Timer();

	public float JumpPower = 550f;
	[Range(0.01f, 1f)]
	public float JumpProbability = 0.1f;


	/// <summary>
	/// 何もしないフラグ
	/// </summary>
	private bool isDoya, isGaman;

	protected override void Awake()
	{
		base.Awake();
		canDamagingShuriken = false;
	}

	protected override void Start()
	{
		base.Start();

		// Body inherit
		EnemyBody body = GetComponentInChildren<EnemyBody>();
		body.OnTrigger2DPlayerAttackCallBack = FireShuriken;

		// 時に端に来ると障害物がなくてもめくれてしまうので。
		enemyGround.reversalDelegate = () => {
			if(status == Status.Walk) Reversal();
		};

		landingTimer.waitingTime = 1f;
	}


	private void FireShuriken()
	{
		status = Status.Gaman;
		rigidbody2d.velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
	}


	protected override bool StatusUpdate() {
		if (base.StatusUpdate()) {

			switch (status) {

			case Status.Walk:	// Walk update

				ChangeAnime ("Walking", 0, false);
				GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1f, GetComponent<Rigidbody2D>().velocity.y);

				// Probabillity Jump
				if (enemyGround.onGround && CommonLib.RandomBool(JumpProbability / Application.targetFrameRate)) {
					rigidbody2d.velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
					SoundManager.PlaySE("EnemyJump");
					Jump();
					ChangeAnime("Jumping", 0, false);
				}

				break;

			// Jumping has no case, so nothing is applied until JumpLazy switches to Landing.
			case Status.Landing:

				if (enemyGround.onGround) status = Status.Doya;

				// Both checks run in the same update; if the timer also fires, Walk overrides
				// Doya.
				if (landingTimer.Update()) status = Status.Walk;

				break;

			case Status.Gaman:

				// Resetting every update keeps the timer from firing, so the next Landing starts
				// with a fresh 1 s.
				landingTimer.TimerReset();
				ssPartsRoot.FunctionPlayEnd = GamanEnd;
				ChangeAnime("Defence", 1, false);
				rigidbody2d.velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);

				break;

			case Status.Doya:

				landingTimer.TimerReset();
				ssPartsRoot.FunctionPlayEnd = DoyaEnd;
				ChangeAnime("Browbeat", 1, false);
				rigidbody2d.velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);

				break;
			}

			return true;
		}

		return false;
	}

	private void Jump() {
		status = Status.Jumping;
		GetComponent<Rigidbody2D>().AddForce(Vector2.up * JumpPower);
		StartCoroutine(JumpLazy());
	}

	private IEnumerator JumpLazy() {
		// Switching to Landing at once would let the onGround check see the take-off position and
		// go straight to Doya.
		yield return new WaitForSeconds(0.3f);
		status = Status.Landing;
	}

	protected override void _Animation_Idling()
	{
		// Once started, animations come from StatusUpdate, so only the wait pose is set here.
		if (!isStarted) {
			ChangeAnime("Wait",0,false);
		}
	}


	public bool GamanEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		ssPartsRoot.FunctionPlayEnd = DoyaEnd;
		if (!isDead) {
			status = Status.Doya;
			ChangeAnime("Browbeat", 1, false);
			isGaman = false;
		}
		return true;
	}
	public bool DoyaEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
	{
		ssPartsRoot.FunctionPlayEnd = null;

		if (!isDead) {
			status = Status.Walk;
			isDoya = false;
		}
		return true;
	}

}
