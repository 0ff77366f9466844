/*
 * Base component for seals. At start it picks editor or in-game visuals, and in edit mode turns
 * its own and its children's colliders into triggers. In play mode it checks range to the player:
 * the sprite animation is paused and hidden when far, and shown and played when near. Update waits
 * one playing frame, then runs StatusUpdate once the seal has come within range. It re-checks
 * range on a timer whose wait grows with distance. ChangeAnime switches the sprite animation only
 * when it differs or has reached its end frame.
 */
using UnityEngine;

/// <summary>封印基幹</summary>
public class SealBase : MonoBehaviour {
    #region 定数
    /// <summary>インスペクタぼっくす画面外ちぇっく時間</summary>
	private const float DefaultInScreenCheckTime = 0.5f; // [s]

	public const int LoopAnimationFlag = 0;
	public SsSprite ssSprite;

	public GameObject editorSprite;
	public GameObject bodySprite;

	//プレイヤー参照
	protected GameObject playerObject;
	protected PlayerControl playerControl;
	protected bool isFacingRight;
	
	protected bool isStarted;									//開始フラグ
	
	//初期状態 
	private bool isInitialized;
	
	/// <summary>
	/// Range handed to InDistance; inside it the seal counts as on screen.
	/// </summary>
	protected float awakeDistance = 35; // [unit]
	
	//画面外かのチェック
	private CommonLib.Timer checkScreenTimer = new CommonLib.Timer();
	
	protected bool Playing
	{
		get {
			return GameManager.IsPlaying();
		}
	}
	
	/// <summary>Returns whether this object is in outside a screen in subordination.</summary>
	/// <value>画面外かを返す</value>
	public bool IsOutSideScreen { get; private set; }
    #endregion

    #region 初期化処理
    /// <summary>スクリプトインスタンスがロードされた時に呼び出す</summary>
	protected virtual void Awake() {
		//参照取得
		playerObject = GameObject.FindWithTag("Player");
	}

    /// <summary>開始処理</summary>
    /// <remarks>エディット時は表示と当たり判定をトリガーに切り替える</remarks>
	protected virtual void Start() {
		// With no GameMaster in the scene, all setup below is skipped, including the first range
		// check.
		if (FindObjectOfType<GameMaster>() != null) {
			if(editorSprite != null){
				editorSprite.SetActive(GameMaster.GetGameMode() == GameMode.PlayEdit);
			}
			
			if(bodySprite != null){
				bodySprite.SetActive(!(GameMaster.GetGameMode() == GameMode.PlayEdit));
			}
			
			
			if (ssSprite != null) {
				// The animation starts hidden; CheckOutSideScreen shows it once the seal is in
				// range.
				ssSprite.gameObject.SetActive(false);
			}
			
			//参照取得
			if(playerObject!=null){
				playerControl = playerObject.GetComponent<PlayerControl>();
			}
			
			// エディット時
			if(GameMaster.GetGameMode()==GameMode.PlayEdit){
				var allColliders = GetComponents<Collider2D>();
				foreach(var collider in allColliders){
					collider.isTrigger = true;
				}
				
				
				//子供のCollider2Dにもisトリガーをかける
				var childColliders = GetComponentsInChildren<Collider2D>();
				foreach(var collider in childColliders){
					collider.isTrigger = true;
				}
			}
			
			//通常時は画面外判定をする
			if(GameMaster.GetGameMode()!=GameMode.PlayEdit) {
				checkScreenTimer.waitingTime = DefaultInScreenCheckTime;
				// The forced first check measures from the stage start position rather than the
				// player's current one.
				CheckOutSideScreen(true);
			}
		}
	}
    #endregion

	/// <summary>更新処理</summary>
	void Update () {
		if(Playing){
			if(playerObject!=null){
				
				//まだ生成されていない状態の場合。
				if(!isInitialized) {
					isInitialized = true;
				} else {
					if(isStarted) {
						StatusUpdate ();
					}
                    CheckOutSideScreen();
					
				}
			}
		}
	}
	
	/// <summary>Check whether to be outside a screen.（画面外かを判定する）</summary>
	/// <param name="forciblyOperate">強制判定か</param>
	void CheckOutSideScreen(bool forciblyOperate = false) {
		// Runs when the timer elapses or when forced.
		if(checkScreenTimer.Update() || forciblyOperate) {
			//一定の距離になったか
			float diff = 0;
			
			//座標をチェック
			Vector3 playerPos = playerObject.transform.position;
			
			//強制判定時はスタート位置から判定する
			if (forciblyOperate) {
				//スタート位置
				playerPos = GameManager.GetStartPosition();
			}
			
			//画面内判定
			bool isInDistance = CommonLib.InDistance(playerPos,transform.position,awakeDistance,out diff);
			
			//レンジ外なら距離に応じて次の判定までの時間を変える
			//時間　＊　距離比
			if (!isInDistance) {
				// Out of range, the next check waits in proportion to diff from InDistance; e.g.
				// diff 4 gives 0.5 × 4 = 2 s.
				checkScreenTimer.waitingTime = DefaultInScreenCheckTime * diff;
			} else {
				checkScreenTimer.waitingTime = DefaultInScreenCheckTime;
			}
			
			
			//画面内
			if(isInDistance) {
				// The sprite is shown and played only on the change from outside to inside, or
				// when forced, not on every in-range check.
				if(IsOutSideScreen || forciblyOperate) {
					if(ssSprite != null) {
						ssSprite.gameObject.SetActive(true);
						ssSprite.Play();
					}
				}
				
				// isStarted is never cleared here, so StatusUpdate keeps running after the seal
				// leaves range.
				isStarted = true;
				IsOutSideScreen = false;
			} else {//画面外
				if(!IsOutSideScreen || forciblyOperate) {
					if(ssSprite != null) {
						ssSprite.Pause();
		
						ssSprite.gameObject.SetActive(false);
					}
				}
				
				
				IsOutSideScreen = true;
			}
		}
	}
	
	/// <summary>Reversal(反転)</summary>
	protected void Reversal() {
		// The flip of facing flag and x scale happens only while playing.
		if (Playing) {
			isFacingRight = !isFacingRight;
	        Vector3 localScale = transform.localScale;
	        localScale.x *= -1;
	        transform.localScale = localScale;
		}
	}
	
    /// <summary>状態更新</summary>
	/// <remarks>オーバーライド専用</remarks>
	protected virtual void StatusUpdate() {
	}
	
    #region アニメーション変更
    /// <summary>アニメーション変更</summary>
    /// <param name="anime">アニメーション</param>
    /// <param name="timesPlay">再生回数</param>
    /// <returns>処理終了成功か</returns>
	protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay) {
		if(ssSprite != null && anime != null) {
			// A different animation resets status and starts fresh. The same animation is
			// restarted only once its current frame equals the end frame.
			if(ssSprite.Animation != anime) {
				ssSprite.ResetAnimationStatus();
				ssSprite.ChangeAnimation(anime);

                //	アニメーションの再生する回数の変更
				ssSprite.PlayCount = timesPlay;

				ssSprite.Play();
			}
			
			//		アニメーションの終了フラグ
			else if(ssSprite._animeFrame == ssSprite._endAnimeFrame) {
				
            //	アニメーションの変更
			ssSprite.ChangeAnimation(anime);
				
            //	アニメーションの再生する回数の変更
			ssSprite.PlayCount = timesPlay;
			
			// アニメーションの再生開始
			ssSprite.Play();
			}
		}
		
		// Returns true in every case, including when the sprite or animation is null and nothing
		// changed.
		return true;
	}

	/// <summary>アニメーション変更(再生開始フレーム付き)</summary>
	/// <param name="anime">アニメーション</param>
	/// <param name="timesPlay">再生回数</param>
	/// <param name="frame">再生開始フレーム</param>
	/// <returns>再生できたか</returns>
	protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay, float frame) {
		
		
		// Same switching rule as the overload above, also setting StartFrame before Play in both
		// branches.
		if(ssSprite.Animation != anime) {
			ssSprite.ResetAnimationStatus();
			ssSprite.ChangeAnimation(anime);
            //	アニメーションの再生する回数の変更
			ssSprite.PlayCount = timesPlay;
			
			//	アニメーションの再生開始位置   0.0f	1.0f
			ssSprite.StartFrame = frame;

			ssSprite.Play();
		}
		
		//		アニメーションの終了フラグ
		else if(ssSprite._animeFrame == ssSprite._endAnimeFrame) {
			
            //	アニメーションの変更
			ssSprite.ChangeAnimation(anime);
			
            //	アニメーションの再生する回数の変更
			ssSprite.PlayCount = timesPlay;
			
            //	アニメーションの再生開始位置   0.0f	1.0f
			ssSprite.StartFrame = frame;
			
            // アニメーションの再生開始
			ssSprite.Play();
		}
		
		return true;
	}
    #endregion
}
