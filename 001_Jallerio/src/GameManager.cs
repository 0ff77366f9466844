/*
 * Holds the state of one play session on a singleton component: lives, extra HP, per-stage coin
 * and time tallies, enemy kill counts, play items and a play-state value, mostly through static
 * methods that act on the shared Instance. A session starts with WorldStart, which clears items
 * and time scores, selects stage data and calls Reset, leaving the state at Wait. StageStart then
 * sets Play and loads the stage's time budget, which CountDownTime lowers each call. StageGoal,
 * StageRemovePlayer, WorldGameOver and BossCrushing move the state on, record elapsed time and
 * invoke whichever callback was registered through the matching Set...Delegate method. An inactive
 * child object holds a copied stage so it can be reused and pruned later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utilities.Jallerio;

public class GameManager : SingletonMonoBehaviour<GameManager>
{

	public bool UsingShadow;
	public Vector2 ShadowPosition = Vector2.zero;

	/// <summary>
	/// Lives given by LifeReset in every mode except PlayTest, and by RestoreLives when called with
	/// no argument.
	/// </summary>
	private const int DefaultStageLife = 3;
	public GameObject CoinBoxPrefab;
	private const int DefaultLifeUpCoin = 100;
	private const float MaxTime = 3599.99f;

	/// <summary>
	/// Set true by StageStart and false by Awake and StageGoal.
	/// </summary>
	public static bool IsStartedWorld = false;

	/// <summary>
	/// Written by GamePlayWaiting, StageStart, StageGoal, StageDeadPlayer and StageRemovePlayer;
	/// IsPlaying, StageRemovePlayer and WorldGameOver branch on it.
	/// </summary>
	private GamePlayState gamePlayStatus;

	private bool isBossWarning = false;

	public GameObject AutoTileBlockA;
	public GameObject AutoTileBlockB;
	public GameObject AutoTileBlockC;
	public GameObject AutoTileBlockE;
	public GameObject AutoTileBlockF;
	public GameObject AutoTileBlockC_REV;
	public GameObject AutoTileBlockE_REV;
	public GameObject AutoTileBlockF_REV;

	public GameObject AutoTileBlock2A;
	public GameObject AutoTileBlock2B;
	public GameObject AutoTileBlock2C;
	public GameObject AutoTileBlock2E;
	public GameObject AutoTileBlock2F;
	public GameObject AutoTileBlockC2_REV;
	public GameObject AutoTileBlockE2_REV;
	public GameObject AutoTileBlockF2_REV;

	public GameObject AutoTileBlock3A;
	public GameObject AutoTileBlock3B;
	public GameObject AutoTileBlock3C;
	public GameObject AutoTileBlock3E;
	public GameObject AutoTileBlock3F;
	public GameObject AutoTileBlockC3_REV;
	public GameObject AutoTileBlockE3_REV;
	public GameObject AutoTileBlockF3_REV;

	public GameObject AutoTileBlock4A;
	public GameObject AutoTileBlock4B;
	public GameObject AutoTileBlock4C;
	public GameObject AutoTileBlock4E;
	public GameObject AutoTileBlock4F;
	public GameObject AutoTileBlockC4_REV;
	public GameObject AutoTileBlockE4_REV;
	public GameObject AutoTileBlockF4_REV;

	public GameObject AutoTileBlock5A;
	public GameObject AutoTileBlock5B;
	public GameObject AutoTileBlock5C;
	public GameObject AutoTileBlock5E;
	public GameObject AutoTileBlock5F;
	public GameObject AutoTileBlockC5_REV;
	public GameObject AutoTileBlockE5_REV;
	public GameObject AutoTileBlockF5_REV;
	
	public GameObject AutoTileBlock6A;
	public GameObject AutoTileBlock6B;
	public GameObject AutoTileBlock6C;
	public GameObject AutoTileBlock6E;
	public GameObject AutoTileBlock6F;
	public GameObject AutoTileBlockC6_REV;
	public GameObject AutoTileBlockE6_REV;
	public GameObject AutoTileBlockF6_REV;
	
	public GameObject AutoTileBlock7A;
	public GameObject AutoTileBlock7B;
	public GameObject AutoTileBlock7C;
	public GameObject AutoTileBlock7E;
	public GameObject AutoTileBlock7F;
	public GameObject AutoTileBlockC7_REV;
	public GameObject AutoTileBlockE7_REV;
	public GameObject AutoTileBlockF7_REV;
	
	public GameObject AutoTileBlock8A;
	public GameObject AutoTileBlock8B;
	public GameObject AutoTileBlock8C;
	public GameObject AutoTileBlock8E;
	public GameObject AutoTileBlock8F;
	public GameObject AutoTileBlockC8_REV;
	public GameObject AutoTileBlockE8_REV;
	public GameObject AutoTileBlockF8_REV;

	public GameObject AutoTileBlock9A;
	public GameObject AutoTileBlock9B;
	public GameObject AutoTileBlock9C;
	public GameObject AutoTileBlock9E;
	public GameObject AutoTileBlock9F;
	public GameObject AutoTileBlockC9_REV;
	public GameObject AutoTileBlockE9_REV;
	public GameObject AutoTileBlockF9_REV;
	
	public GameObject AutoTileBlock10A;
	public GameObject AutoTileBlock10B;
	public GameObject AutoTileBlock10C;
	public GameObject AutoTileBlock10E;
	public GameObject AutoTileBlock10F;
	public GameObject AutoTileBlockC10_REV;
	public GameObject AutoTileBlockE10_REV;
	public GameObject AutoTileBlockF10_REV;
	
	public GameObject AutoTileTakeyariBottom;
	public GameObject AutoTileTakeyariBottom337;
	public GameObject AutoTileTakeyariBottom338;
	public GameObject AutoTileTakeyariBottom339;
	public GameObject AutoTileTakeyariBottom340;
	public GameObject AutoTileTakeyariBottom341;
	public GameObject AutoTileTakeyariBottom342;
	public GameObject AutoTileTakeyariBottom343;
	public GameObject AutoTileTakeyariBottom344;
	public GameObject AutoTileTakeyariBottom345;
	public GameObject AutoTileTakeyariBottom346;
	
	[HideInInspector] public bool Retry;
	
	/// <summary>
	/// Backing fields for the static PlayItemState properties; the getters for slots 2 and 4 report
	/// UnSet in test mode, but their setters still store into these fields.
	/// </summary>
	public PlayItem.State playItemState1;
	public PlayItem.State playItemState2;
	public PlayItem.State playItemState3;
	public PlayItem.State playItemState4;
	
	public static PlayItem.State PlayItemState1
	{
		get { return SingletonMonoBehaviour<GameManager>.Instance.playItemState1; }
		set { SingletonMonoBehaviour<GameManager>.Instance.playItemState1 = value; }
	}
	public static PlayItem.State PlayItemState2
	{
		get 
		{
			// Only the getter is overridden in test mode, so a value stored here reappears once
			// test mode ends.
			if (GameMaster.IsTestMode())
				return PlayItem.State.UnSet;
			return SingletonMonoBehaviour<GameManager>.Instance.playItemState2; 
		}
		set { SingletonMonoBehaviour<GameManager>.Instance.playItemState2 = value; }
	}
	public static PlayItem.State PlayItemState3
	{
		get { return SingletonMonoBehaviour<GameManager>.Instance.playItemState3; }
		set { SingletonMonoBehaviour<GameManager>.Instance.playItemState3 = value; }
	}
	public static PlayItem.State PlayItemState4
	{
		get
		{
			if (GameMaster.IsTestMode())
				return PlayItem.State.UnSet;
			return SingletonMonoBehaviour<GameManager>.Instance.playItemState4;
		}
		set { SingletonMonoBehaviour<GameManager>.Instance.playItemState4 = value; }
	}
	public static GimmickDetailManager GimmickDetailList
	{
		get { return SingletonMonoBehaviour<GameManager>.Instance.gimmickDetailList; }
		private set { SingletonMonoBehaviour<GameManager>.Instance.gimmickDetailList = value; }
	}
	public static EffectManager Effect
	{
		get { return SingletonMonoBehaviour<GameManager>.Instance.effectManager; }
		private set { SingletonMonoBehaviour<GameManager>.Instance.effectManager = value; }
	}
	public static bool IsAlreadyGotDropCoinAtDummy = false;
	public static bool IsAlreadyGotDropCoinAtShuriken = false;
	
	/// <summary>
	/// Reset empties this manager through ClearGimmickStatus instead of replacing it, so references
	/// taken from GimmickDetailList stay valid across resets.
	/// </summary>
	private GimmickDetailManager gimmickDetailList = new GimmickDetailManager();
	private EffectManager effectManager = new EffectManager();
	
	[HideInInspector] public int stage_no;
	private int lives;
	private int extraHP;
	/// <summary>
	/// Guards EnableVideoBonus so its extra life is granted at most once until LifeReset clears the
	/// flag.
	/// </summary>
	private bool videoBonus;
	private int videoContinueCount;
	[HideInInspector] public int displayCoin;
	
	[HideInInspector] public int[] DropPer = new int[4];
	[HideInInspector] public int[] CoinBoxPer = new int[10];

	// キャラクター一覧
	public enum CharaIndex
	{
		AGIRA = 0,
		PIGMON = 1,
		MICRUS = 2,
		REDKING = 3,
		ELEKING = 4,
		GOMORA = 5,
		WINDUM = 6,
		ZETTON = 7,
		ZANDORIUS = 8,

		AGIRA_S = 9,
		PIGMON_S = 10,
		MICRUS_S = 11,
		REDKING_S = 12,
		ELEKING_S = 13,
		GOMORA_S = 14,
		WINDUM_S = 15,
		ZETTON_S = 16,
		ZANDORIUS_S = 17,

		主人公 = AGIRA,
		ジューゴ = -1,	// 今のキャラにはいない
	};
	/// <summary>
	/// HasTargetCharacter indexes this array directly with a CharaIndex value, so only values 0 to
	/// 8 have an entry.
	/// </summary>
	public string[] characterID = new string[]
	{
		"649",
		"650",
		"651",
		"652",
		"653",
		"654",
		"655",
		"656",
		"657",
	};

	public List<PlayItem> PlayItems = new List<PlayItem>();
	
	[HideInInspector]
	public List<int> StageCoinList = new List<int>();
	[HideInInspector]
	public List<int> StageCoinBoxList = new List<int>();
	[HideInInspector]
	public List<int> StageCoinBoxCoinList = new List<int>();
	
	/// <summary>
	/// Slots are indexed by WorldManager.GetStageIndex(); CoinReset loops up to
	/// Config.MaxStageCount and WorldStart up to Config.BossIndexNo inclusive, so those loops
	/// depend on both limits fitting the length of 5.
	/// </summary>
	[HideInInspector] public int[] coins = new int[5];
	[HideInInspector] public int[] coinboxs = new int[5];
	[HideInInspector] public float[] timeScores = new float[5];
	public ReadOnlyCollection<int> CoinItemID = Array.AsReadOnly(new int[] { 0, 48, 49, 50, 51, 52, 53, 54, 55 });
	
	public int Lives
	{
		get { return lives; }
	}
	
	public int ExtraHP
	{
		get { return extraHP; }
	}
	
	/// <summary>
	/// Remaining time of the current stage: StageStart loads the stage's time, CountDownTime
	/// subtracts frame time, and SetTimeScore turns the difference into elapsed time.
	/// </summary>
	private float timeScore = 0;
	
	[HideInInspector] public int total_get_coin;
	[HideInInspector] public Vector3 editStartPos;
	[HideInInspector] public int xMax;
	[HideInInspector] public int yMax;
	
	/// <summary>
	/// Each slot holds a single callback; calling a setter again replaces it, and each call site
	/// checks for null before invoking.
	/// </summary>
	private VoidDelegate StageClearDelegate;
	private VoidDelegate StageRemoveDelegate;
	private VoidDelegate GameOverDelegate;
	private VoidDelegate BossCrushDelegate;
	private VoidDelegate OneLifeUpDelegate;

	public Dictionary<string, int> killerEnemyDatas = new Dictionary<string, int>();
	public List<int> dropCoinBoxs = new List<int>();
	[HideInInspector] public List<string> UnlockCoinBoxList = new List<string>();
	[HideInInspector] public string DropKeyUserStage = string.Empty;
	
	
	public static void SetStageClearDelegate(VoidDelegate d)
	{
		SingletonMonoBehaviour<GameManager>.Instance.StageClearDelegate = d;
	}

	public static void SetStageRemoveDelegate(VoidDelegate d)
	{
		SingletonMonoBehaviour<GameManager>.Instance.StageRemoveDelegate = d;
	}

	public static void SetGameOverDelegate(VoidDelegate d)
	{
		SingletonMonoBehaviour<GameManager>.Instance.GameOverDelegate = d;
	}

	public static void SetBossCrushDelegate(VoidDelegate d)
	{
		SingletonMonoBehaviour<GameManager>.Instance.BossCrushDelegate = d;
	}

	public static void SetOneLifeUpDelegate(VoidDelegate d)
	{
		SingletonMonoBehaviour<GameManager>.Instance.OneLifeUpDelegate = d;
	}
	
	public bool IsVideoBonusEnabled
	{
		get { return videoBonus; }
	}
	
	public int VideoContinueCount
	{
		get { return videoContinueCount; }
		set { videoContinueCount = value; }
	}
	
	/// <summary>
	/// Example: with 1 life, the first call gives 2 lives and extraHP 1; later calls change nothing
	/// until LifeReset clears videoBonus.
	/// </summary>
	public void EnableVideoBonus()
	{
		if (videoBonus)
			return;
			
		videoBonus = true;
		lives += 1;
		extraHP = 1;
	}
	
	/// <summary>
	/// A null argument restores DefaultStageLife (3); any given value, including 0 or a negative,
	/// is stored as is.
	/// </summary>
	public void RestoreLives(int? value = null)
	{
		lives = value ?? DefaultStageLife;
	}
	
	protected override void Awake()
	{
		base.Awake();

		// The cache is parented to this object and kept inactive, so a stage copy stored under it
		// is neither rendered nor updated.
		stageCache = new GameObject("StageCache");
		stageCache.transform.parent = transform;
		stageCache.SetActive(false);
		IsStartedWorld = false;
	}
	
	public static int StageGetCoin()
	{
		return SingletonMonoBehaviour<GameManager>.Instance.coins[WorldManager.GetStageIndex()];
	}

	/// <summary>
	/// Sums all five per-stage coin slots; TotalGetCoin instead returns the separate total_get_coin
	/// field.
	/// </summary>
	public static int TotalGetZeni()
	{
		int score = 0;
		foreach (int stageCoins in SingletonMonoBehaviour<GameManager>.Instance.coins)
		{
			score += stageCoins;
		}

		return score;
	}

	public static int TotalGetCoin()
	{
		return SingletonMonoBehaviour<GameManager>.Instance.total_get_coin;
	}
	
	/// <summary>
	/// Total elapsed time across all five stage slots, as accumulated by SetTimeScore.
	/// </summary>
	public static float GameClearTime()
	{
		float score = 0.0f;
		foreach (float stageTime in SingletonMonoBehaviour<GameManager>.Instance.timeScores)
		{
			score += stageTime;
		}
		
		return score;
	}
	

	[HideInInspector]
	public static void UnSetPlayItem()
	{
		PlayItemState1 = PlayItem.State.UnSet;
		PlayItemState2 = PlayItem.State.UnSet;
		PlayItemState3 = PlayItem.State.UnSet;
		PlayItemState4 = PlayItem.State.UnSet;
	}

	// Game status
	[HideInInspector]
	public static GamePlayState GetGamePlayState()
	{
		return SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus;
	}

	[HideInInspector]
	public static bool IsPlaying()
	{
		return GetGamePlayState() == GamePlayState.Play;
	}
	
	[HideInInspector]
	public static void GamePlayWaiting(bool isWait = true)
	{
		SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus = isWait ? GamePlayState.Wait : GamePlayState.Play;
	}


	public static bool IsBossWarning()
	{
		return SingletonMonoBehaviour<GameManager>.Instance.isBossWarning;
	}
	public static void SetBossWarning(bool flag)
	{
		SingletonMonoBehaviour<GameManager>.Instance.isBossWarning = flag;
	}

	private GameObject stageCache;
	
	public static GameObject GetStageCache()
	{
		// Unity's bool conversion treats a destroyed cache as false, so this returns null for a
		// missing, destroyed or empty cache and otherwise the first cached child only.
		if ((SingletonMonoBehaviour<GameManager>.Instance.stageCache) && (SingletonMonoBehaviour<GameManager>.Instance.stageCache.transform.childCount > 0))
			return SingletonMonoBehaviour<GameManager>.Instance.stageCache.transform.GetChild(0).gameObject;
		
		return null;
	}
	
	/// <summary>
	/// Replaces the whole container instead of clearing its children; Destroy takes effect at the
	/// end of the frame, and the new empty container is made inactive so GetStageCache sees no
	/// child.
	/// </summary>
	public static void RemoveStageCache()
	{
		UnityEngine.Object.Destroy(SingletonMonoBehaviour<GameManager>.Instance.stageCache);
		SingletonMonoBehaviour<GameManager>.Instance.stageCache = new GameObject("StageCache");
		SingletonMonoBehaviour<GameManager>.Instance.stageCache.transform.parent = SingletonMonoBehaviour<GameManager>.Instance.transform;
		SingletonMonoBehaviour<GameManager>.Instance.stageCache.SetActive(false);
	}
	
	/// <summary>
	/// The clone is renamed because Instantiate appends "(Clone)" to the name; LoadingStageCache
	/// finds it by the path "StageCache/StageContainer", so the source must be named
	/// StageContainer. Calling this twice adds a second child, while GetStageCache returns only the
	/// first.
	/// </summary>
	public static void SetStageCache(GameObject stageContainer)
	{
		SingletonMonoBehaviour<GameManager>.Instance.stageCache.SetActive(true);
		GameObject stage = UnityEngine.Object.Instantiate(stageContainer) as GameObject;
		stage.name = stageContainer.name;
		stage.SetParent(SingletonMonoBehaviour<GameManager>.Instance.stageCache);
		SingletonMonoBehaviour<GameManager>.Instance.stageCache.SetActive(false);
	}
	
	public static bool LoadingStageCache(GameObject stageContainer)
	{
		if ((SingletonMonoBehaviour<GameManager>.Instance.stageCache) && (SingletonMonoBehaviour<GameManager>.Instance.stageCache.transform.childCount > 0))
		{
			// Activated first because GameObject.Find only returns active objects, and deactivated
			// again afterwards.
			SingletonMonoBehaviour<GameManager>.Instance.stageCache.SetActive(true);
			
			var objContainer = GameObject.Find("StageCache/StageContainer").gameObject;
			for (int i = 0; i < objContainer.transform.childCount; i++)
        	{ 
        		// Only children named DefaultPartsKey.Coin are checked; a coin whose CoinNo is not
        		// in StageCoinList is removed. Destroy is deferred to the end of the frame, so
        		// childCount and the indices stay stable while the loop runs.
        		if(objContainer.transform.GetChild(i).name == DefaultPartsKey.Coin && !SingletonMonoBehaviour<GameManager>.Instance.StageCoinList.Contains(objContainer.transform.GetChild(i).gameObject.GetComponentInParent<Coin>().CoinNo))
        		{
        			UnityEngine.Object.Destroy(objContainer.transform.GetChild(i).gameObject);
        		}
        	}
        	
        	SingletonMonoBehaviour<GameManager>.Instance.stageCache.SetActive(false);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Example: getCoin 5 at stage index 2 adds 5 to displayCoin and to coins[2]; in PlayTest only
	/// displayCoin changes.
	/// </summary>
	public static void CoinCountUp(int getCoin = 1)
	{
		SingletonMonoBehaviour<GameManager>.Instance.displayCoin += getCoin;
		if (GameMaster.GetGameMode() != GameMode.PlayTest)
			SingletonMonoBehaviour<GameManager>.Instance.coins[WorldManager.GetStageIndex()] += getCoin;
	}

	/// <summary>
	/// Resets lives, coins and gimmick details in every mode; the kill counts and dropped coin box
	/// list are replaced with new instances only in the four listed modes and are kept in all other
	/// modes.
	/// </summary>
	public static void Reset()
	{
		SingletonMonoBehaviour<GameManager>.Instance.isBossWarning = false;
		
		// ビデオ残機数初期化
		SingletonMonoBehaviour<GameManager>.Instance.videoContinueCount = 0;
		LifeReset();
		CoinReset();
		ClearGimmickStatus();
		
		switch (GameMaster.GetGameMode()) {
		case GameMode.Main:
		case GameMode.PlayUser:
		case GameMode.PlayStory:
		case GameMode.PlayEvent:
			SingletonMonoBehaviour<GameManager>.Instance.killerEnemyDatas = new Dictionary<string, int>();
			SingletonMonoBehaviour<GameManager>.Instance.dropCoinBoxs = new List<int>();
			break;

		default:
			break;
		}
	}
	
	/// <summary>
	/// PlayTest starts at 0 lives, so the first StageRemovePlayer drops it to -1 and takes the
	/// game-over path.
	/// </summary>
	public static void LifeReset()
	{
		switch (GameMaster.GetGameMode()) {
		case GameMode.PlayTest:
			SingletonMonoBehaviour<GameManager>.Instance.lives = 0;
			break;

		default:
			SingletonMonoBehaviour<GameManager>.Instance.lives = DefaultStageLife;
			break;
		}
		
		SingletonMonoBehaviour<GameManager>.Instance.extraHP = 0;
		SingletonMonoBehaviour<GameManager>.Instance.videoBonus = false;
	}
	
	/// <summary>
	/// Clears displayCoin and the coin and coin box slots only; time scores, StageCoinList and kill
	/// counts are left unchanged.
	/// </summary>
	public static void CoinReset()
	{
		SingletonMonoBehaviour<GameManager>.Instance.displayCoin = 0;
		for (int i = 0; i < Config.MaxStageCount; i++)
		{
			SingletonMonoBehaviour<GameManager>.Instance.coins[i] = 0;
			SingletonMonoBehaviour<GameManager>.Instance.coinboxs[i] = 0;
		}
	}

	/// <summary>
	/// Leaves the state at Wait through GamePlayWaiting, so IsPlaying stays false until StageStart;
	/// stage 0 is selected first, and PlayStory then reselects stage_no.
	/// </summary>
	public static void WorldStart()
	{
		SingletonMonoBehaviour<GameManager>.Instance.ShadowPosition = Vector2.zero;
		UnSetPlayItem();
		GamePlayWaiting();
		
		// Time scores are cleared here rather than in Reset, so a Reset during a session keeps the
		// accumulated times.
		for (int i = 0; i <= Config.BossIndexNo; i++) {
			SingletonMonoBehaviour<GameManager>.Instance.timeScores[i] = 0.0f;
		}
		
		WorldManager.SelectStageData(0);
		if (GameMaster.GetGameMode() == GameMode.PlayStory) {
			WorldManager.SelectStageData(SingletonMonoBehaviour<GameManager>.Instance.stage_no);
		}
		
		Reset();
	}
	
	public static void StageStart()
	{
		IsStartedWorld = true;
		SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus = GamePlayState.Play;
		SingletonMonoBehaviour<GameManager>.Instance.timeScore = WorldManager.GetStageData().time;
	}
	
	/// <summary>
	/// The IsPlaying guard makes repeated goal triggers act once: the state moves to Clear before
	/// the time is recorded, the cache is dropped and the clear callback runs.
	/// </summary>
	public static void StageGoal()
	{
		if (IsPlaying())
		{
			IsStartedWorld = false;
			SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus = GamePlayState.Clear;
			SetTimeScore();
			RemoveStageCache();
			if (SingletonMonoBehaviour<GameManager>.Instance.StageClearDelegate != null)
				SingletonMonoBehaviour<GameManager>.Instance.StageClearDelegate();
		}
	}
	
	/// <summary>
	/// Only a Play state becomes Dead; every other state is left unchanged.
	/// </summary>
	public static void StageDeadPlayer()
	{
		if (IsPlaying())
		{
			SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus = GamePlayState.Dead;
		}
	}
	
	/// <summary>
	/// Wait, Clear and Destory fall through without effect. From Play or Dead the state becomes
	/// Destory, the time is recorded, items are unset and one life is lost.
	/// </summary>
	public static void StageRemovePlayer()
	{
		switch (GetGamePlayState())
		{
			case GamePlayState.Wait:
				break;
			case GamePlayState.Play:
			case GamePlayState.Dead:
			{
				SingletonMonoBehaviour<GameManager>.Instance.gamePlayStatus = GamePlayState.Destory;
				SetTimeScore();
				
				StageDeadPlayer();
				UnSetPlayItem();
				
				SingletonMonoBehaviour<GameManager>.Instance.lives--;
				
				// Example: with 1 life, the count becomes 0 and WorldGameOver runs, which proceeds
				// because the state is already Destory; with 2 lives the count becomes 1, the
				// remove callback runs and the state stays Destory.
				if (SingletonMonoBehaviour<GameManager>.Instance.lives <= 0)
				{
					// The failure sound plays only when the player object still has HP above 0.
					if (UnityEngine.Object.FindObjectOfType<PlayerControl>().HP > 0) {
						SoundManager.PlaySE("PlayerFailed", 1.0f, 0.0f, false);
					}
					WorldGameOver();
				}
				else
				{
					if (SingletonMonoBehaviour<GameManager>.Instance.StageRemoveDelegate != null) {
						SingletonMonoBehaviour<GameManager>.Instance.StageRemoveDelegate();
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Acts only in Destory and sets Wait, so a second call does nothing.
	/// </summary>
	public static void WorldGameOver()
	{
		if (GetGamePlayState() == GamePlayState.Destory)
		{
			GamePlayWaiting();
			if (SingletonMonoBehaviour<GameManager>.Instance.GameOverDelegate != null) {
				SingletonMonoBehaviour<GameManager>.Instance.GameOverDelegate();
			}
		}
	}
	
	/// <summary>
	/// Unlike StageGoal, this sets Wait instead of Clear and leaves IsStartedWorld unchanged.
	/// </summary>
	public static void BossCrushing()
	{
		if (IsPlaying())
		{
			GamePlayWaiting();
			SetTimeScore();
			RemoveStageCache();
			if (SingletonMonoBehaviour<GameManager>.Instance.BossCrushDelegate != null) {
				SingletonMonoBehaviour<GameManager>.Instance.BossCrushDelegate();
			}
		}
	}
	
	/// <summary>
	/// IsPlaying is checked when the delay ends, not when it is scheduled, so a state change in
	/// between cancels the crush.
	/// </summary>
	public static void BossCrushing(float waitTime)
	{
		CoroutineCommon.CallWaitForSeconds(waitTime, () => {
			BossCrushing();
		});
	}
	
	/// <summary>
	/// Adds to the stage slot instead of assigning, so repeated attempts at one stage add up.
	/// Example: stage time 300 with 212.5 left adds 87.5. PlayTest and WorldTestPlay record
	/// nothing.
	/// </summary>
	private static void SetTimeScore()
	{
		switch (GameMaster.GetGameMode()) {
		case GameMode.PlayTest:
		case GameMode.WorldTestPlay:
			// プレイテストはなにもしない
			break;
		default:
			SingletonMonoBehaviour<GameManager>.Instance.timeScores[WorldManager.GetStageIndex()] += (WorldManager.GetStageData().time - GetNewTimeScoreValue());
			break;
		}
	}

	public static void CountDownTime()
	{
		SingletonMonoBehaviour<GameManager>.Instance.timeScore -= Time.deltaTime;
	}
	
	/// <summary>
	/// The default of -1 selects the current stage index; any other value indexes the slots
	/// directly.
	/// </summary>
	public static float GetTimeScoreValue(int StageNo = -1)
	{
		if (StageNo == -1)
			return SingletonMonoBehaviour<GameManager>.Instance.timeScores[WorldManager.GetStageIndex()];
		
		return SingletonMonoBehaviour<GameManager>.Instance.timeScores[StageNo];
	}
	
	public static float GetNewTimeScoreValue()
	{
		return SingletonMonoBehaviour<GameManager>.Instance.timeScore;
	}

	/// <summary>
	/// A timeValue of -1 reads the current stage's recorded time, and negative values are clamped
	/// to 0.
	/// </summary>
	public static string ExchangeTimeScore(float timeValue = -1, bool ShowUnder = true, string space = "", float maxTime = 500.0f)
	{
		if (timeValue == -1)
			timeValue = GetTimeScoreValue();
		
		if (timeValue < 0)
			timeValue = 0;
		
		string score = string.Empty;
		
		int tMin = (int)(timeValue / 60);			// 分
		int tSec = (int)(timeValue % 60);			// 秒
		// Example: 125.437 gives tMin 2, tSec 5 and tUSec 43, formatted as "02:05.43", or "02:05"
		// when ShowUnder is false. Minutes above 99 print three digits, since "00" sets a minimum
		// width only.
		int tUSec = (int)(timeValue * 100 % 100);	// 小数点
		
		if (ShowUnder)
		{
			score = tMin.ToString("00") + space + ":" + space + tSec.ToString("00") + space + "." + space + tUSec.ToString("00");
		}
		else
		{
			// In this short form, space is inserted only before the colon.
			score = tMin.ToString("00") + space + ":" + tSec.ToString("00");
		}
		
		return score;
	}

	public static void KillingEnemy(string partsKey)
	{
		// The count is kept under the key returned by Common.GetGameObjectName, not under the raw
		// argument; the first kill stores 1 and later kills increment it.
		partsKey = Common.GetGameObjectName(partsKey);

		if (SingletonMonoBehaviour<GameManager>.Instance.killerEnemyDatas.ContainsKey(partsKey))
		{
			SingletonMonoBehaviour<GameManager>.Instance.killerEnemyDatas[partsKey]++;
		}
		else
		{
			SingletonMonoBehaviour<GameManager>.Instance.killerEnemyDatas.Add(partsKey, 1);
		}
	}

	public static Dictionary<string, int> GetKillerEnemyDatas()
	{
		// Returns the live dictionary; Reset replaces it in the main play modes, so a reference
		// held from before a Reset no longer reflects new kills.
		return SingletonMonoBehaviour<GameManager>.Instance.killerEnemyDatas;
	}

	private static void ClearGimmickStatus()
	{
		GimmickDetailList.Clear ();
	}
	
	public static Vector3 GetStartPosition()
	{
		// With UsingShadow the stored Vector2 becomes a Vector3 with z 0. Otherwise the stage
		// start y is raised by Config.PlayerDefaultPositionYPlus and then clamped to at least
		// Config.PlayerDefaultPositionY.
		Vector3 pos = Vector3.zero;
		
		if (SingletonMonoBehaviour<GameManager>.Instance.UsingShadow)
		{
			pos = SingletonMonoBehaviour<GameManager>.Instance.ShadowPosition;
		}
		else
		{
			pos = new Vector3(WorldManager.GetStageData().start_x, (WorldManager.GetStageData().start_y + Config.PlayerDefaultPositionYPlus), 0);
			if (pos.y < Config.PlayerDefaultPositionY)
				pos.y = Config.PlayerDefaultPositionY;
		}
		
		return pos;
	}

	/// <summary>
	/// Only CharaIndex values 0 to 8 have an entry in characterID; any other value, such as the _S
	/// entries or -1, throws IndexOutOfRangeException here.
	/// </summary>
	public bool HasTargetCharacter(CharaIndex target)
	{
		if (PartsManager.GetMyParts(characterID[(int)target]) != null)
			return true;

		return false;
	}

	public static GameManager InstanceReference
	{
		get { return Instance; }
	}
}
