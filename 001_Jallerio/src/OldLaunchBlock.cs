/*
 * Launcher that fires on a fixed timer, without checking the player's distance, and with a 50%
 * chance each time of only playing a failure animation. StatusUpdate starts AttackStart whenever
 * state is Wait. The coroutine switches to Firing at once, waits launchInterval, then fires or
 * fails, waits launchWait, turns a burner off and returns to Wait.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 射出ブロック
/// </summary>
public class OldLaunchBlock : GimmickBase {
	public enum LaunchType {
		Shell,			// 貝
		Burner,			// バーナー
	};
	
	protected enum State {
		Wait,			// 待ち
		Firing,			// 射出中
		Death,			// 死亡中
	};

	protected State state;				// 状態
	const float DefaultStartDistance = 22.0f;	// 待機距離
	const float DefaultDeathSpin = 50.0f;		// 死んだ時の回転

	public SsAnimation wait_anime;              // 待機．
	public SsAnimation launchAttack_anime;		// 射出攻撃．
	public SsAnimation failed_anime;			// 失敗．
	public SsAnimation break_anime;				// 破裂．
	public LaunchType launch;					// 射出内容
	public GameObject launchPref;				// 射出するオブジェクト
	private GameObject launchContainer;			// 射出オブジェクトコンテナ
	public Vector3 launchPosition;				// 射出するオブジェクトの座標オフセット
	public float launchAngle;					// 射出角度
	public float launchWait;					// バーナー射出時間
	
	private const float FailedProbability = 0.5f;	// 打ち出し失敗する全体確率
	public float launchSpeed = 5f;				// 射出速度
	public float launchInterval = 3f;			// 射出間隔
	private Vector2 launchDirection;			// 射出方向
	
	/// <summary>
	///  Interfaces to MonoBehaviour.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Vector3 position = launchPosition;
		position += transform.position;
		// Angle 0 gives (0, 1), straight up, and 90 gives (1, 0), to the right.
		launchDirection = new Vector2 ( Mathf.Sin ( launchAngle * Mathf.PI / 180 ) , Mathf.Cos ( launchAngle * Mathf.PI / 180 ) );
		if ( launch == LaunchType.Burner ) {
			launchContainer = Instantiate ( launchPref , position , Quaternion.identity );
			GameObjectExtensions.SetParent(launchContainer , this.gameObject);
			launchContainer.transform.Rotate ( Vector3.down , 90f );
			launchContainer.transform.Rotate ( Vector3.right , launchAngle );
			launchContainer.GetComponent<ParticleSystem>().Play();
			// The burner object is made once here and is only toggled active afterwards.
			launchContainer.SetActive(false);
		}
	}

	protected virtual void Attack(){
		switch (launch) {
		case LaunchType.Shell :
			Vector3 position = launchPosition;
			position += transform.position;
			// Shells spawn unparented, and launchContainer then refers to the latest shell. Angle
			// 90 with launchSpeed 5 gives a velocity of (5, 0).
			launchContainer = Instantiate ( launchPref , position , Quaternion.identity );
			Rigidbody2D shellBody = launchContainer.GetComponent<Rigidbody2D>();
			shellBody.velocity = launchDirection * launchSpeed;
			break;
		case LaunchType.Burner :
			launchContainer.SetActive(true);
			break;
		}	
	}
	
	/// <summary>
	///  Interfaces to MonoBehaviour.
	/// </summary>
	// Use this for initialization
	protected override void Start() {
		base.Start();
	}
	
	/// <summary>
	/// ステータスアップデート
	/// </summary>
	override protected void StatusUpdate()
	{
		base.StatusUpdate();
		switch (state) {
		case State.Wait :
			StartCoroutine(AttackStart());
			break;
		}
	}
	
	IEnumerator AttackStart()
	{
		// Set before the first wait, so later StatusUpdate calls do not start a second coroutine.
		state = State.Firing;
		yield return new WaitForSeconds(launchInterval);
		// A Random.value below 0.5 plays the failure animation without firing. The launchWait
		// delay runs either way, so one cycle lasts launchInterval + launchWait: 3 s plus
		// launchWait by default.
		if (UnityEngine.Random.value < FailedProbability) {
			
			_Animation_Failed();
		} else {
			
			_Animation_Attack();
			Attack ();
		}
		yield return new WaitForSeconds(launchWait);
		if ( launch == LaunchType.Burner ){
			launchContainer.SetActive(false);
		}
		state = State.Wait;
	}
	
	protected void _Animation_Attack()
	{
        ChangeAnime(launchAttack_anime, 1);
        // Replaces any earlier finish callback, so the wait animation plays once when the attack
        // clip ends.
        ssSprite.AnimationFinished = (SsSprite sprite) =>
        {
            ChangeAnime(wait_anime, 1);
        };
    }

    protected void _Animation_Failed()
	{
        ChangeAnime(failed_anime, 1);
        ssSprite.AnimationFinished = (SsSprite sprite) =>
        {
            ChangeAnime(wait_anime, 1);
        };
    }
    protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay)
    {
        // The sprite's status is reset before the clip is switched, and PlayCount is then set to
        // timesPlay before playing.
        ssSprite.ResetAnimationStatus();
        ssSprite.ChangeAnimation(anime);
        ssSprite.PlayCount = timesPlay;
        ssSprite.Play();
        return true;
    }
}
