/*
 * Runs the stage-clear result screen. On start it waits up to 2.5 seconds or for a tap. For
 * official stages it then shows an offline notice and stays there. For other modes it adds up the
 * stage time, reports the clear to the server and works out the bonus coins. The field
 * requestPasses is raised once in the clear-response callback and once in the nested achievement
 * callback, and the animated result sequence starts only when it reaches 2, so every flag that
 * sequence reads is already set. Alongside, the envelope coroutine counts the coin label up, marks
 * the game cleared and then unlocks the return button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpriteStudioAnimTool;
using System;
using System.Globalization;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UniRxExtensions;
using Utilities.Jallerio;
using Jallerio.Remake.StageSelect;

/// <summary>
/// Start, Init, OpenTreasureBox, CoinCountUP and PlayResultSequence share this component's fields,
/// so state written in a response callback is what the later coroutines read.
/// </summary>
public class WorldClearLogic : BaseLogic {
    public GameObject mainUIRoot 			= null;			// メインUIルート
    public GameObject dropItemPref 			= null;

    [Header("【共通】")]
	public UILabel lblWorldName				= null;
    public GameObject btnClearOpen			= null;         // 封筒
	public UIGrid gridDropItems				= null;
    public UILabel lblClearTime             = null;         // クリアタイム
    public UILabel lblBestTime				= null;			// ベストタイム hh:mm:ss.ss
	public NumberLabelTweener lblCoinCount 	= null;
	public UIButton btnReturn				= null;
	public WorldClearKanbanKaburin kanbanKaburin = null;

	[Header("【ユーザーステージ用】")]
	public GameObject userFollowFrame		= null;			// ユーザーフォローUIフレーム
    public UILabel lblCreaterName			= null;
	public UISprite imgIcon					= null;			// ユーザーアイコン（アプリ内アイコン）
	public UITexture texIcon				= null;			// ユーザーアイコン（FB画像）
	public UIButton btnLike     			= null;
    public UIButton btnBad      			= null;
    public UIButton btnFollow 				= null;			// フォローボタン
    public UILabel lblFollow 				= null;			// フォロー数
	public UIButton btnShare				= null;			// シェアボタン
	public UIButton btnMovie				= null;			// 動画シェアボタン

	public GameObject firstClear;
	public GameObject bestTime;
	public GameObject firstPlay;

	public UILabel localFirstPlayLabel;
	public UILabel globalFirstPlayLabel;

	public UILabel bestTimeLabel;
	public UILabel StageLabel;

	public UISprite stageClearMsg;
	public UISprite clearPanel;
	public GameObject clearRewardPanel;
	public GameObject footer;
	public GameObject likeGlobe;

	/// <summary>
	/// Each bonus is added to the coins credited after the clear response and shown on its badge as
	/// "x100".
	/// </summary>
	private const int BEST_TIME_COINS = 100;
	private const int GLOBAL_FIRST_PLAY_COINS = 100;
	private const int LOCAL_FIRST_PLAY_COINS = 100;

	[Header("オフライン")]
	public UILabel lblTitle					= null;
	public UILabel lblOfflineTitle			= null;

    /// <summary>
    /// Floor for the stage coin reward: a run that collects 37 coins is paid and counted as 100,
    /// while 250 stays 250.
    /// </summary>
    private const int MIN_STAGE_COINS = 100;

    // ---共通---
    private bool isFollow      = false;
    private bool isOpenFinish  = false;
    private bool doSkip        = false;
    private bool favorite_status = false;

	private bool isFirstClear	= false;
	private string firstClearBonus = null;

    public Script_SpriteStudio_ControlPrefab resultAnimation;
	public Transform		animationParent = null;			// アニメーション
	public GameObject UIParent;
	public GameObject Offline;
	/// <summary>
	/// Holds only the floored stage coins, without bonuses, and is the starting value for the
	/// speech balloon's coin count in PlayResultSequence.
	/// </summary>
	private int coinAmount = 0;
	private bool showBestTime = false;
	private bool showFirstClear = false;
	private bool showFirstPlay = false;
	private bool showLikes = false;
	private string user_besttime_date = string.Empty;
	public Sprite[] charaSprites;
	public UI2DSprite character;
	private string follow = string.Empty;
	private string favorite = string.Empty;
	private string bad = string.Empty;

	protected override void Start() {
		base.Start();

		// clearCharacter indexes charaSprites directly, so the array needs an entry for every
		// character value.
		character.sprite2D = charaSprites[WorldManager.clearCharacter];

		// Init and the result sequence run as separate observables tied to this object's lifetime,
		// so both stop when the scene object is destroyed.
		Init().ToObservable().TakeUntilDestroy(gameObject).Subscribe();

		// ReactiveProperty pushes its current value of 0 first; the sequence starts only after the
		// two request callbacks in Init have each added one pass.
		requestPasses.TakeFirst(passes => passes >= 2)
			.ContinueWith(_ => PlayResultSequence().ToObservable())
			.TakeUntilDestroy(gameObject)
			.Subscribe();
	}

    private IEnumerator Init()
	{
		GameManager.GamePlayWaiting(true);
		if (FindObjectOfType<SoundManager>() != null)
		{
			SoundManager.PlayBGM("Result");
		}

		// Holds the result jingle for up to 2.5 seconds, and a tap cuts the wait short.
		float time = 0;
		while(time < 2.5f)
		{
			time += Time.deltaTime;
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}
			yield return 0;
		}
		SoundManager.PlaySE("WorldClear002");

		// For official content the coroutine never leaves the loop below. Each tap requests a load
		// of the Select scene, and requestPasses never rises, so PlayResultSequence does not run.
		if (SearchManagementPrefs.LastSearchContent == StageSearchApi.SearchContentEnum.Official)
        {
			SingletonMonoBehaviour<GameMaster>.Instance.isOfflineMode = false;

			Offline.SetActive(true);

			// Which title panel appears depends on whether the search began from the title screen.
			if (SearchManagement.fromTitle)
			{
				lblOfflineTitle.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				lblTitle.gameObject.transform.parent.gameObject.SetActive(true);
			}

			while (true)
			{
				if (Input.GetMouseButtonDown(0 ))
				{
					myLoadLevel("Select", 0.3f, null, null);
				}
				yield return 0;
			}
		}

        bool isShowReview = false; // レビュー表示判定
		UIParent.SetActive(true);
		// 封筒チャック
		StartCoroutine(OpenTreasureBox());

        // トータルタイムの出力
        float clearTime = 0f;
		// The per-section times are summed into one clear time and then zeroed, so the next play
		// starts its totals from zero.
		foreach (float s in SingletonMonoBehaviour<GameManager>.Instance.timeScores) { clearTime += s; }
        for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.timeScores.Length; ++i) { SingletonMonoBehaviour<GameManager>.Instance.timeScores[i] = 0f; }
        string clearTime_date = GameManager.ExchangeTimeScore(clearTime, true, string.Empty, 500f);

		// The movie share button appears only when all three recording checks return true.
		btnMovie.gameObject.SetActive(Movie.RecOn() && Movie.IsStageRecOn() && Movie.IsRecOn());

        // ワールド名
        lblWorldName.text = WorldManager.GetWorldName();
        // ワールド名センタリング
        Vector2 vName = lblWorldName.transform.localPosition;
        // Places the label's left edge at -360: a label 200 wide gets x = -360 + 100 = -260.
        vName.x = -360 + lblWorldName.width / 2;                // ※windowwidth/2
        lblWorldName.transform.localPosition = vName;

        List<MyParts> newMyParts  = new List<MyParts>();
        string        drop_item   = string.Empty;
        // ゴール時のリザルト
        StageLabel.text = WorldManager.GetWorldName();
        if( GameMaster.GetGameMode() == GameMode.PlayUser ||
			GameMaster.GetGameMode() == GameMode.PlayStory ||
                GameMaster.GetGameMode() == GameMode.PlayEvent )
        {
            // 補正前コイン値
            int base_stage_coins = GameManager.TotalGetCoin();
            // This floored value is the base of totalCoin in the response callback below.
            int stage_coins = Mathf.Max(MIN_STAGE_COINS, base_stage_coins);

			// リザルト用パラメータ設定
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
			param.Add("game_id", "" + WorldManager.GetWorldData().id);
			param.Add("stage_no", "" + (WorldManager.GetStageIndex() + 1));
			param.Add("playlog_id", "" + SingletonMonoBehaviour<GameMaster>.Instance.PlayLogId);
			param.Add("drop_item", "" + drop_item);
			param.Add("value", "0");								// 操作レバー、使用パーツ等の行動の回数
			param.Add("getcoins", "0");
			param.Add("getzenis", "0");
			bool firstClear = false;

			// stage clear msg anim
			stageClearMsg.alpha = 0;
			stageClearMsg.gameObject.SetActive(true);
			// The stage-clear message fades in and Init waits for it to finish before sending the
			// clear request.
			using (var wait = ObservableTween.Timer(0.25f, 0, 1)
				.Do(x => stageClearMsg.alpha = x)
				.ToYieldInstruction())
			{
				yield return wait;
			}
			stageClearMsg.alpha = 1;
			
			if (GameMaster.GetGameMode() == GameMode.PlayUser)
			{
				// クリアタイム判定
				IDictionary bestValue = null;
				// Only the last entry of GameDetail is kept when there are several.
				foreach (IDictionary data in SingletonMonoBehaviour<GameMaster>.Instance.GameDetail)
				{
					bestValue = data;
				}
				if (bestValue != null)
				{
					int clear_count = int.Parse(bestValue["clear_count"] as string);
					// The server's clear_count decides this flag. A count of "0" gives firstClear
					// false, which sends first_clear "1" and sets showFirstClear.
					firstClear = clear_count > 0;
					if (!firstClear)
					{
						showFirstClear = true;
					}
					param.Add("first_clear", firstClear ? "0" : "1");
				}
			}
			// The time is sent with an "00:" hours prefix so it can be compared with the server's
			// hh:mm:ss.ss values. The best-time label drops the same three characters, for example
			// "00:08:10.16" becomes "08:10.16".
			param.Add("cleartime", "00:" + clearTime_date);

            // イベントモード挑戦時
            if (GameMaster.GetGameMode() == GameMode.PlayEvent)
            {
                param.Add("event_id", GameMaster.SelectedEventData["id"]);
            }

            // やられた相手リスト
			if( GameManager.GetKillerEnemyDatas().Count > 0 )
			{
				string killer_enemy = string.Empty;
				foreach( string key in GameManager.GetKillerEnemyDatas().Keys )
				{
					killer_enemy = killer_enemy + key + "=" + GameManager.GetKillerEnemyDatas()[key] + "&";
				}
				killer_enemy = killer_enemy.Remove (killer_enemy.Length - 1, 1);
				param.Add("killer_enemy", killer_enemy);
			}

			// リザルト送信
			ApiManager.Request(this, "/games/clear", param, delegate(WWW response)
			{
				IDictionary body = (IDictionary)Json.Deserialize(response.text);
				if (body.Contains("first_clear_coin"))
				{
					// Kept as text; CoinCountUP parses it later and adds it to the header coins.
					firstClearBonus = body["first_clear_coin"] as string;
				}
				// Set access token
				SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)body["access_token"];

				// totalCoin is a local copy that grows with each bonus, while coinAmount keeps the
				// floored stage coins only. Example: 250 stage coins, a stage with no best time
				// yet and a first personal clear give 250 + 100 + 100 + 100 = 550 credited.
				var totalCoin = stage_coins;
				coinAmount = totalCoin;

				string superPlayerId = null;
				// ステージ情報再取得
				foreach (IDictionary data in SingletonMonoBehaviour<GameMaster>.Instance.GameDetail)
				{
					lblCreaterName.text =  (string)data["username"];
					user_besttime_date = (string)data["user_besttime"];
					follow = (string)data["follow"];
					bad = (string)data["bad"];
					favorite = (string)data["favorite"];
					if(favorite=="1"){
						favorite_status = favorite == "1";
					}
					int likeCount = int.Parse((string)data["like_count"]);
					lblFollow.text = likeCount.ToString("#,0");

                    if (data.Contains("superplayer_id"))
                    {
                        superPlayerId = (string)data["superplayer_id"];
                    }

					// A missing global best time means no one has a recorded time. It earns the
					// first-play bonus and, through the next check, the best-time bonus as well.
					if(data["besttime"] == null)
					{
						isShowReview = true;
						showFirstPlay = true;
						globalFirstPlayLabel.text = "x"+GLOBAL_FIRST_PLAY_COINS;
						totalCoin += GLOBAL_FIRST_PLAY_COINS;
						SoundManager.PlaySE("WorldClear004");
					}

					// ベストタイムか？
					if (data["besttime"] == null || Common.TimeSpan((string)data["besttime"], "00:" + clearTime_date) > 0)
					{
						showBestTime = true;
						isShowReview = true;
						bestTimeLabel.text = "x"+BEST_TIME_COINS;
						totalCoin += BEST_TIME_COINS;
						SoundManager.PlaySE("WorldClear003");
						SoundManager.PlaySE("WorldClear005");
					}

					if (data["besttime"] != null)
					{
						string best_time = (string)data["besttime"];	// 00:08:10.16
						lblBestTime.text = best_time.Substring(3);		// 08:10.16
					}
				}
				// An empty personal best, either because GameDetail had no entries or because the
				// server sent an empty string, counts as a first personal clear and earns the
				// local bonus.
				if (user_besttime_date.Length > 0)
				{
					// ベストタイムとの比較
					if (Common.TimeSpan("00:" + clearTime_date, user_besttime_date) < 0)
					{
						// 今回のベストタイム
						user_besttime_date = clearTime_date;
					}
					else
					{
						// ユーザーベストタイム（先頭の時間部分を除く）
						user_besttime_date = user_besttime_date.Substring(3);
					}
				}
				else
				{
					// 初クリア
					showFirstClear = true;
					isFirstClear = true;
					localFirstPlayLabel.text = "x"+LOCAL_FIRST_PLAY_COINS;
					user_besttime_date = clearTime_date;
					totalCoin += LOCAL_FIRST_PLAY_COINS;
					SoundManager.PlaySE("WorldClear006");
				}

				lblClearTime.text = clearTime_date;

				userFollowFrame.SetActive(GameMaster.GetGameMode() == GameMode.PlayUser);

				// ユーザーステージのみ表示
				if(GameMaster.GetGameMode() == GameMode.PlayUser)
				{
					// May set showLikes, and that happens before requestPasses reaches 2, so
					// PlayResultSequence reads the final value.
					SetFavoriteIcon(favorite_status);

					// 自らのユーザステージならばフォローイイネボタン押下不可
					if (long.Parse(WorldManager.GetWorldData().user_id) == SingletonMonoBehaviour<GameMaster>.Instance.id)
					{
						btnFollow.gameObject.SetActive(false);
					}
					else
					{
						// フォロー
						isFollow = follow == "1";
						WorldManager.SetFollowButtonWhite(isFollow, btnFollow);
					}
				}

				if (SingletonMonoBehaviour<GameMaster>.Instance.Stamina == 0)
				{
					isShowReview = true;
				}

				Dictionary<string, string> achievementParam = new Dictionary<string, string>();
				achievementParam.Add("access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
				achievementParam.Add("num", "1");
				achievementParam.Add("achievement_type", "1");
				// Reports clear progress (achievement_type 1); the coins are credited only inside
				// this nested callback, after both requests have answered.
				ApiManager.Request(this, "/achievements/progress", achievementParam, delegate(WWW achieveResponse)
				{
					if(totalCoin > 0)
					{
						// Set access token
						IDictionary achieveBody = (IDictionary)Json.Deserialize(achieveResponse.text);
						// The access token is replaced only inside this branch, from the
						// achievement response.
						SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)achieveBody["access_token"];
						SingletonMonoBehaviour<GameMaster>.Instance.AddFreeCoinsAsync(totalCoin).Subscribe();
						SoundManager.PlaySE("WorldClear007");
					}
					// This extra sound plays only when all three bonuses are earned at the same
					// clear.
					if(showFirstPlay && showFirstClear && showBestTime)
					{
						SoundManager.PlaySE("WorldClear008");
					}
					
					if (isShowReview && PlayerPrefs.GetInt("ShowReview", 0) == 0)
					{
						StartCoroutine(ShowReview());
					}

					// Second pass. Together with the outer response's pass below, this lets PlayResultSequence
					// start.
					requestPasses.Value++;
				}, null);

				requestPasses.Value++;
			}, null);
		}

		if( isFollow )
		{
			// フォロー済の場合はフォローボタンを白色に変更
			WorldManager.SetFollowButtonWhite( isFollow, btnFollow );
		}
	}

	/// <summary>
	/// Wraps a float timer running from 0 to 1 into a one-shot signal. It sets the widget's alpha
	/// to 0 when subscribed, follows each timer value, forces it to 1 on completion and then emits
	/// a single Unit, so it can be joined with WhenAll.
	/// </summary>
	private static IObservable<Unit>
	FadeInAsync(IObservable<float> timer, UIWidget widget)
	{
		return Observable.Create<Unit>(observer =>
		{
			return timer.DoOnSubscribe(() => widget.alpha = 0)
				.Do(x => widget.alpha = x).DoOnCompleted(() => widget.alpha = 1)
				.Subscribe(_ => { }, e => observer.OnError(e),  () =>
				{
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
				});
		});
	}

	/// <summary>
	/// The mirror of FadeInAsync: alpha is 1 - x, so a timer value of 0.25 gives alpha 0.75, and it
	/// ends at 0.
	/// </summary>
	private static IObservable<Unit>
	FadeOutAsync(IObservable<float> timer, UIWidget widget)
	{
		return Observable.Create<Unit>(observer =>
		{
			return timer.DoOnSubscribe(() => widget.alpha = 1)
				.Do(x => widget.alpha = 1 - x).DoOnCompleted(() => widget.alpha = 0)
				.Subscribe(_ => { }, e => observer.OnError(e),  () =>
				{
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
				});
		});
	}

	/// <summary>
	/// Drives both a slide and a fade from one timer. Publish shares the timer, and Connect is
	/// called only after both tweens have subscribed, so neither misses early values. The slide is
	/// eased with QuadraticOut and the fade stays linear.
	/// </summary>
	private static IObservable<Unit>
	SlideAndFadeInAsync(IObservable<float> timer, UIWidget widget, Vector3 from, Vector3 to)
	{
	    return Observable.Create<Unit>(observer =>
	    {
	    	var subscription = timer.Publish();
	    	var slideTween = Observable.Select<float, float>(subscription, EasingCurves.QuadraticOut)
				.Select(t => Vector3.Lerp(from, to, t))
				.DoOnSubscribe(() => widget.transform.localPosition = from)
				.Do(x => widget.transform.localPosition = x)
				.DoOnCompleted(() => widget.transform.localPosition = to)
				.AsUnitObservable();
	        var fadeTween = FadeInAsync(subscription, widget);
			var disposable =  Observable.WhenAll(slideTween, fadeTween).Subscribe(observer);
			subscription.Connect();
			return disposable;
	    });
	}

	/// <summary>
	/// Counts the finished server callbacks from Init; Start waits for 2 before playing the result
	/// animation.
	/// </summary>
	private ReactiveProperty<int> requestPasses = new ReactiveProperty<int>(0);

	private IEnumerator PlayResultSequence()
	{
		yield return new WaitForSeconds(0.5f);

		// Fades the message out at 4 units per second, which takes about 0.25 seconds from an
		// alpha of 1.
		while(stageClearMsg.alpha > 0)
		{
			stageClearMsg.alpha -= 4*Time.deltaTime;
			yield return 0;
		} 
		stageClearMsg.alpha = 0;

		// Each tween below subscribes through ToYieldInstruction before its published timer is
		// connected, so it sees the timer from its first value. Leaving the using blocks disposes
		// both.
		var timer = ObservableTween.Timer(0.25f+0.25f, 0, 1).Publish();
		
		using (var wait = SlideAndFadeInAsync(timer, clearPanel, new Vector3(-180, 0, 0), new Vector3(200, 0, 0))
			.DoOnSubscribe(() => clearPanel.gameObject.SetActive(true)).ToYieldInstruction())
		using (timer.Connect())
		{
			yield return wait;
		}

		// The badges flash in a fixed order: first play, best time, then first clear. Each plays
		// only if Init set its flag, and each needs a child named "Flash" that has a UIWidget.
		if (showFirstPlay)
		{
			var subscription = ObservableTween.Timer(0.25f, 0, 1).Publish();
			using (var wait = FadeOutAsync(subscription, firstPlay.transform.Find("Flash").GetComponent<UIWidget>())
				 .DoOnSubscribe(() => firstPlay.SetActive(true)).ToYieldInstruction())
			using (subscription.Connect())
			{
				yield return wait;
			}
		}

		if (showBestTime)
		{
			var subscription = ObservableTween.Timer(0.25f, 0, 1).Publish();
			using (var wait = FadeOutAsync(subscription, bestTime.transform.Find("Flash").GetComponent<UIWidget>())
				.DoOnSubscribe(() => bestTime.SetActive(true)).ToYieldInstruction())
			using (subscription.Connect())
			{
				yield return wait;
			}
		}

		if (showFirstClear)
		{
			var subscription = ObservableTween.Timer(0.25f, 0, 1).Publish();
			using (var wait = FadeOutAsync(subscription, firstClear.transform.Find("Flash").GetComponent<UIWidget>())
				.DoOnSubscribe(() => firstClear.SetActive(true)).ToYieldInstruction())
			using (subscription.Connect())
			{
				yield return wait;
			}
			
		}

		yield return new WaitForSeconds(0.25f);

		clearRewardPanel.SetActive(true);

		var portraitSubscription = ObservableTween.Timer(0.25f+0.25f, 0, 1).Publish();
		// The portrait, balloon, like globe and footer all share one published timer, so they
		// animate in step.
		IObservable<Unit> portraitTween = SlideAndFadeInAsync(portraitSubscription, character, new Vector3(-1100, 325 , 0), new Vector3(-400, 325 , 0))
						.DoOnSubscribe(() => character.gameObject.SetActive(true));

		IObservable<Unit> balloon = FadeInAsync(portraitSubscription, kanbanKaburin.GetComponent<UIWidget>())
			.DoOnSubscribe(() => { 
				// The text key uses a one-based, three-digit index: clearCharacter 0 gives
				// "game_clear_result_advoice_001".
				var textKey = string.Format("game_clear_result_advoice_{0:D3}", WorldManager.clearCharacter+1);
				kanbanKaburin.text.text = Localization.Get(textKey);
				kanbanKaburin.gameObject.SetActive(true);
				// After the balloon's coin display finishes, the coin label tweens from coinAmount
				// to the count the balloon returns.
				kanbanKaburin.ShowAsync(coinAmount).ContinueWith(resultCoins => lblCoinCount.PlayTweenAsync("x{0}", 1, coinAmount, resultCoins)).Subscribe();
				SoundManager.PlayVoice("VoiceAdDialog_" + Utilities.Jallerio.Config.CharaName[WorldManager.clearCharacter]);
			});

		IObservable<Unit> likeTween;
		if (showLikes)
		{
			likeTween = FadeInAsync(portraitSubscription, likeGlobe.GetComponent<UIWidget>())
				.DoOnSubscribe(() => likeGlobe.SetActive(true));
		}
		else
		{
			// An empty observable completes at once, so WhenAll still finishes when the like globe
			// is hidden.
			likeTween = Observable.Empty<Unit>();
		}

		IObservable<Unit> footerTween = FadeInAsync(portraitSubscription, footer.GetComponent<UIWidget>())
			.DoOnSubscribe(() => footer.SetActive(true));

		using (var wait = Observable.WhenAll(portraitTween, balloon, likeTween, footerTween).ToYieldInstruction())
		using (portraitSubscription.Connect()) {
			yield return wait;
		}
	}

	private IEnumerator ShowReview() {
      yield break;
    }

	// 封筒チャック
	private IEnumerator OpenTreasureBox()
	{
		// isOpenFinish gates OnClickOpening, which sets doSkip only after the first frame has
		// passed.
		isOpenFinish    = false;

        yield return 0;

		isOpenFinish    = true;

		StartCoroutine(CoinCountUP());
		yield return new WaitForSeconds(1f);

		Debug.Log ("Everyplay recording = " + Everyplay.IsRecording ());
		// If the screen recorder is running, it tags the clip with the world name, stops recording
		// and opens its share dialog, one second after the coin count-up starts.
		if (Everyplay.IsRecording ()) {
			var metadataToAdd = new Dictionary<string, object> {
				{ "Level", WorldManager.GetWorldName() },
			};
			Everyplay.SetMetadata(metadataToAdd);
			Everyplay.StopRecording ();
			Everyplay.ShowSharingModal ();
		}
	}

    // コイン集計カウントアップ
    private IEnumerator CoinCountUP()
    {
		// Turns off UICenterOnChild on every drop-item child so the grid keeps its layout during
		// the count-up.
		foreach(var t in gridDropItems.GetChildList())
		{
			var cc = t.GetComponent<UICenterOnChild>();
			if(cc != null)
			{
				cc.enabled = false;
			}
		}

        int stageCoins       = 0;
        int base_stage_coins = GameManager.TotalGetCoin();
        // Uses the same floor as Init, so the counted-up figure matches stage_coins.
        stageCoins += Mathf.Max(MIN_STAGE_COINS, base_stage_coins);

        SoundManager.PlayLoopSE("se_syukei");

		yield return lblCoinCount.PlayTweenAsync("x{0}", 1, 0, stageCoins).ToYieldInstruction();

        SoundManager.StopLoopSE();
        SoundManager.PlaySE("se_kakutei");

		// GameClear runs only after the count-up has finished.
		GameMaster.GameClear();

        switch( GameMaster.GetGameMode() )
        {
            case GameMode.PlayUser:
				// The bonus applies only if the /games/clear response has already stored
				// firstClearBonus when the count-up ends; a value of 0 or less is ignored.
				if (!string.IsNullOrEmpty(firstClearBonus))
				{
					var firstBonus = int.Parse(firstClearBonus);
					if( firstBonus > 0 )
					{
						yield return new WaitForSeconds(1);
						// ヘッダーのコインとゼニーを変更
						GameMaster.Coin += firstBonus;
						GameMaster.Header.ResetStatus();
					}
				}
                break;
        }

		// The return button becomes tappable only after counting ends, and the envelope object is
		// removed at the same point.
		btnReturn.GetComponent<Collider>().enabled = true;
		Destroy(btnClearOpen);
    }	

	public void OnClickRetry()
	{
		MyLoadLevel(
			"Level",
			0.4f,
			null);
	}
	private static void MyLoadLevel(
		string level,
		float time = 0.4f,
		VoidDelegate completion = null)
	{
		// Stores the current scene name in fromSceneName before leaving. A time of 0 loads the
		// level at once, and any other value fades over that many seconds.
		SingletonMonoBehaviour<GameMaster>.Instance.fromSceneName = Application.loadedLevelName;

        SoundManager.StopLoopSE();
		if(time == 0f)
		{
			Application.LoadLevel(level);
		}
		else
		{
			FadeManager.LoadLevel(level, time, completion, null);
		}
	}

    public void OnClickOpening()
    {
        if(isOpenFinish)
        {
            doSkip = true;
        }
    }
    
    // リターンボタン
    public void OnClickReturn(UIButton button)
    {
       // ホームに戻る
        SoundManager.PlaySE("ButtonPositive");
        Close();
    }

    // いいねボタン
    public void OnClickLike()
    {
        SoundManager.PlaySE("WorldClear010");
        Evaluate(true);
    }

    // バッドボタン
    public void OnClickBad()
    {
        // A bad report goes through a confirmation dialog only when the server's bad value is "0".
        // Otherwise an error dialog is shown and the button's collider is turned off.
        if(bad == "0")
        {
            SoundManager.PlaySE("ButtonPositive");
            DefaultDialog dialog;
            string message = Localization.Get("game_clear_result_screen_notice_screen_1");
            dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, message, Localization.Get("game_clear_result_screen_notice_screen_2"));
            dialog.AddCancelButton(null);
            dialog.AddOKButton(delegate()
            {
                Evaluate(false);
            }, true);
            dialog.Show();
        }
        else
        {
            Common.ShowErrorDialog("dialog_text_6");
            btnBad.enabled = false;
            btnBad.GetComponent<Collider>().enabled = false;
            btnBad.enabled = true;
		}
    }

    // 続けるボタン
    private void Close()
    {
        // ユーザーステージの場合、クリアしたワールドの一覧画面に戻る
		if (GameMaster.GetGameMode () == GameMode.PlayUser) {
			// User stages return to Select, with a load condition from the game-clear interstitial
			// setting; other modes go to Main.
			var level = "Select";
			var condition = AdConfig.Interstitial.GameClear ();
			myLoadLevel(level, 0.3f, null, condition);
		} else {
			myLoadLevel ("Main", 0.3f, null, null);
		}
    }

    // イイネ/バッドを送る
    private void Evaluate( bool isLike = true )
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add( "access_token",  "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token );
        param.Add( "game_id", "" + WorldManager.GetWorldData().id );

        // The same request builder serves both endpoints: the path becomes /games/like or
        // /games/bad.
        ApiManager.Request(this, "/games/" + (isLike ? "like" : "bad"), param, delegate(WWW response) {
            // Set access token
            IDictionary body = (IDictionary)Json.Deserialize(response.text);
            SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)body["access_token"];

            // ユーザステージ判定でトリガ
            if( isLike )
            {
				// Each successful like response flips the local favourite state, so the displayed
				// count rises or falls by one.
				favorite_status = !favorite_status;
				Debug.Log("favorite_status=>"+favorite_status);
				SetFavoriteIcon(favorite_status);
				GameMaster.WorldListFavorite = null;
				if(favorite_status){
					likeGlobe.SetActive(true);
					// フォロー数の更新
					lblFollow.text = (int.Parse(lblFollow.text, NumberStyles.AllowThousands)+1).ToString();
					// 実績送信（いいね追加）
					Dictionary<string, string> achievementParam = new Dictionary<string, string>();
					achievementParam.Add("access_token", "" + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
					achievementParam.Add("num", "1");
					// Liking reports achievement_type 2, while a clear reports type 1.
					achievementParam.Add("achievement_type", "2");
					ApiManager.Request(this, "/achievements/progress", achievementParam, delegate(WWW achieveResponse)
					{
						// Set access token
						IDictionary achieveBody = (IDictionary)Json.Deserialize(achieveResponse.text);
						SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)achieveBody["access_token"];
					}, null);

				}else{
					// フォロー数の更新
					lblFollow.text = (int.Parse(lblFollow.text, NumberStyles.AllowThousands)-1).ToString();
				}
            }
            else
            {
                DefaultDialog.ShowNotification( Localization.Get("Report_Comp_Title"), "", 1.5f, delegate() {
                    btnBad.enabled = false;
                    btnBad.GetComponent<Collider>().enabled = false;
                    btnBad.enabled = true;
                });
            }
        }, null);
    }

    // シェアボタン
    public void OnClickShare()
    {
        SoundManager.PlaySE("ButtonPositive");
        Common.ShareGame(null);
    }

    private void SetFavoriteIcon (bool IsFavorite = false)
    {
		// Unfavoured shows the OFF sprite and label; favoured disables the button and sets
		// showLikes, which PlayResultSequence reads to show the like globe.
		if(!IsFavorite){
			this.btnLike.GetComponent<UISprite>().spriteName = "Game_3_Btn_nice_OFF";
			btnLike.normalSprite = "Game_3_Btn_nice_OFF";
			btnLike.GetComponentInChildren<UILabel>().text = Localization.Get("game_clear_result_screen_9");
		}else{
			btnLike.enabled = false;
			btnLike.normalSprite = "Game_3_Btn_nice";
			showLikes = true;
		}
    }

    // フォローボタン
    public void OnClickFollow(UIButton button)
    {
        // Only a follow is ever sent: the handler returns once isFollow is true, so !isFollow is
        // always true when UserFollow is called.
        if (isFollow) { return; }
        string user_id = "" +  WorldManager.GetWorldData().user_id;
        string user_name = lblCreaterName.text;
        WorldManager.UserFollow( this, !isFollow, button, user_id, delegate() {
            // The flag changes only when UserFollow invokes this callback.
            isFollow = !isFollow;
        }, user_name);
    }

    // 動画シェアボタン
    public void OnClickMovie()
    {
        SoundManager.PlaySE("ButtonPositive");
        // When recording is off, the settings dialog is shown instead of the share sheet.
        if (Movie.RecOn()) {
            // 動画シェア
            Movie.ShareMovie("level_name", WorldManager.GetWorldName() + ":" + WorldManager.GetStageName());
        } else {
            // 設定切り替えダイアログ
            Movie.ShowSettingsOffDialog();
        }
    }
}
