/*
 * Runs one stage scene from the pre-start screen to its end. Before play it offers up to three
 * randomly picked character skins plus the player's favourite. When the stage starts it charges
 * coins for the chosen skin. During play it handles pause, time scale, shadow markers and
 * background music. Afterwards it turns clear, life-loss and game-over events into dialogs,
 * retries or scene loads. Retry, UsingShadow and ShadowPosition on GameManager are set by the
 * retry paths and read when the Level scene loads again, and a ShadowPosition of Vector2.zero
 * means no shadow is stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utilities.Jallerio;
using UniRx;
using System;
using static ObservableApis;

public class StageLogic : BaseLogic {
    /// <summary>
    /// The shadow instance currently in the scene, if any; OnSettingsShadow dismisses it before
    /// spawning a new one, and GameStartPlayCore respawns it from the stored position.
    /// </summary>
    private GameObject playerShadow;
    private GameObject playerObj;
    /// <summary>
    /// Looked up in Awake and again in GameStartPlayCore, so handlers that run after the stage
    /// starts see the re-fetched component.
    /// </summary>
    private PlayerControl playerControl;
    private TrackingCamera mainCamera;
    private GameObject shadowPref;
    public StageLoading loadingPanel;
    public GameStatusHeader statusHeader;
    public GameResultPanels resultPanel;
    public BossWarning bossWarningPanel;
    public GameObject Black;
    /// <summary>
    /// While true, Update treats a jump press as the start button; cleared once play starts, and
    /// set again when the chosen skin cannot be paid for.
    /// </summary>
    private bool CheckGamePadInputGameStartPlay;
    /// <summary>
    /// Set by GoalCompletion when another stage follows, after which a jump press in Update goes to
    /// the NextStage branch of GameResultPanelSelected.
    /// </summary>
    private bool CheckGamePadInputNextStage;
    /// <summary>
    /// The skin applied to the player in GameStartPlayCore and charged for in GameStartPlay; AGIRA
    /// costs nothing and is the value the toggles fall back to.
    /// </summary>
    public PlayerControl.PlayerState selectedState = PlayerControl.PlayerState.AGIRA;
    public UIEventTrigger attackButton;
    public UIEventTrigger dashButton;
    public UIEventTrigger jumpButton;
    /// <summary>
    /// The three offered skins, one per button in attack, dash, jump order; filled in Awake and
    /// indexed the same as textures.
    /// </summary>
    public PlayerControl.PlayerState[] states;
    public UITexture[] textures;
    public UITexture favarite;
    /// <summary>
    /// Drives Time.timeScale in Update and blocks OnPushStopButton from opening a second pause
    /// dialog.
    /// </summary>
    private bool isPause;

    /// <summary>
    /// シャドーを使用する際の警告ダイアログを表示する。
    /// </summary>
    /// <param name="usingBlock"></param>
    /// <param name="cancelBlock"></param>
    private void ShadowUsingConformation(VoidDelegate usingBlock, VoidDelegate cancelBlock) {
        // The body text shows the player's current coin count by substituting GameMaster.Coin into
        // the localized message.
        var message = Localization.Get("Shadow_Using_Conf_Title");
        DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, message, Localization.Get("Gacha_Conf_Message_Coin").ReplaceCoin(GameMaster.Coin));
        // キャンセルボタン
        dialog.AddCancelButton(cancelBlock);
        // OKボタン
        dialog.AddOKButton(() =>
        {
            // With too few coins only the not-enough-coins dialog is shown, and neither usingBlock
            // nor cancelBlock runs, so the retry that opened this dialog does not happen.
            if (GameMaster.Coin < 300)
            {
                DefaultDialog.ShowFixedStyleDialog(DefaultDialog.DialogFixedStyle.CoinNotEnoughConfirmation, 0, () => { });              
            }
            else
            {
                var parameters = new Dictionary<string, string>();
                parameters.Add("access_token", "" + GameMaster.InstanceReference.access_token);
                parameters.Add("item_id", (277).ToString());
                // usingBlock runs only inside the success callback, after the new access token is
                // stored and 300 coins are taken off the local count, so the retry waits for the
                // server.
                ApiManager.Request(this, "/items/buy", parameters, (response) =>
                {
                    var dict = Json.Deserialize(response.text) as IDictionary;
                    GameMaster.InstanceReference.access_token = (string)dict["access_token"];
                    GameMaster.Coin -= 300;
                    usingBlock.Invoke();
                });
            }
        });
        // 表示
        dialog.Show();
    }

	/// <summary>
	/// ステージ内の動作を一時停止
	/// </summary>
	private void Pause(bool pause) {
		// Only the flag and player input change here; the actual freeze happens in Update, which
		// sets Time.timeScale to 0 while isPause is true.
		isPause = pause;
		if(playerControl != null) playerControl.CheckPlayerInput = !pause;
	}

	/// <summary>
	/// キャラクターのリストから重複なしのランダムなN個を返す。
	/// </summary>
	/// <param name="charaList"></param>
	/// <param name="getCount"></param>
	/// <returns></returns>
	private List<int> GetRandomCharaByList(List<int> charaList, int getCount) {
		// Shuffles the whole list in place with a Fisher–Yates pass and returns that same list, so
		// the caller's charaList is reordered. For [a,b,c] the pass swaps index 2 with a random
		// index in 0..2, then index 1 with one in 0..1.
		System.Random rnd = new System.Random ();
		List<int> list = charaList;
		int n = charaList.Count;
		while (n > 1) {
			n--;
			int k = rnd.Next (n + 1);
			int value = list [k];
			list [k] = list [n];
			list [n] = value;
		}
		return list;
	}

	private void Awake() {
        // Hides the global header for the stage scene.
        GameMaster.SetHeader(false);
        playerObj = GameObject.FindGameObjectWithTag("Player");
        playerControl = playerObj.GetComponent<PlayerControl>();
        mainCamera = FindObjectOfType<TrackingCamera>();
        shadowPref = Resources.Load<GameObject>("PlayItem/Shadow");

		List<int> charaList = new List<int>();
        // Master ids are stored offset by 1001 so that the value left in charaList can be cast
        // straight to PlayerState later, and 1001 + value rebuilds the image path.
        foreach (var master in PartsManager.ShowableAllItemsByCategory((int)PartsManager.PartsCategory.Character))
        {
            if (master.Id == 1001) //アギラはリストに入れない
				continue;
            if (master.Id - 1001 == GameMaster.CharacterId) //すでにデフォルトに設定したものも入れない
				continue;
            charaList.Add(master.Id - 1001);
        }

        //お気に入り設定
        favarite.mainTexture = Resources.Load<Texture>("PartsMasterImage/" + (1001 + GameMaster.CharacterId));
        // Raises the favourite image's draw depth so it sits above the other parts of its button.
        favarite.depth = 2;

		states = new PlayerControl.PlayerState[3];
		int[] random;
		// Only the first three entries of the shuffled list are read in the loop below, so these
		// two branches give the same result for the three buttons.
		if (charaList.Count > 3) {
			random = GetRandomCharaByList (charaList, 3).ToArray ();
		} else {
			random = GetRandomCharaByList (charaList, charaList.Count).ToArray ();
		}
		for (var i = 0; i < 3; i++) {
			// With fewer than three candidates, the extra buttons are hidden through their parent
			// object and their states entries keep the enum's default value.
			if (i >= random.Length) {
				textures [i].transform.parent.gameObject.SetActive (false);
			} else {
				textures [i].mainTexture = Resources.Load<Texture> ("PartsMasterImage/" + (1001 + random [i]));
				states [i] = (PlayerControl.PlayerState)random [i];
			}
		}

        // コイン設定
        int coins0 = RequiredCoinsForSkin(states[0]);
        int coins1 = RequiredCoinsForSkin(states[1]);
        int coins2 = RequiredCoinsForSkin(states[2]);

        attackButton.GetComponentInChildren<UILabel>().text = coins0.ToString();
        dashButton.GetComponentInChildren<UILabel>().text = coins1.ToString();
        jumpButton.GetComponentInChildren<UILabel>().text = coins2.ToString();

        // A red price marks a skin the player cannot afford at load time; the click handlers check
        // the coin count again on each press.
        if (GameMaster.Coin < coins0)
        {
            attackButton.GetComponentInChildren<UILabel>().color = Color.red;
        }
        if (GameMaster.Coin < coins1)
        {
            dashButton.GetComponentInChildren<UILabel>().color = Color.red;
        }
        if (GameMaster.Coin < coins2)
        {
            jumpButton.GetComponentInChildren<UILabel>().color = Color.red;
        }

        // イベント登録
        attackButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // 未選択状態ならアギラを設定
            if (selectedState == states[0])
            {
                selectedState = PlayerControl.PlayerState.AGIRA;
                RefreshSkinButtons(null);
                return;
            }

            // コインを支払った状態に
            if (GameMaster.Coin >= coins0)
            {
                SoundManager.PlaySE("ButtonPositive");
                RefreshSkinButtons(attackButton.gameObject);
                selectedState = states[0];
            }
            else
            {
                SoundManager.PlaySE("ButtonNegative");
            }
        });
        dashButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // 未選択状態ならアギラを設定
            if (selectedState == states[1])
            {
                selectedState = PlayerControl.PlayerState.AGIRA;
                RefreshSkinButtons(null);
                return;
            }

            // コインを支払った状態に
            if (GameMaster.Coin >= coins1)
            {
                SoundManager.PlaySE("ButtonPositive");
                RefreshSkinButtons(dashButton.gameObject);
                selectedState = states[1];
            }
            else
            {
                SoundManager.PlaySE("ButtonNegative");
            }
        });
        jumpButton.onClick.AsObservable().TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            // 未選択状態ならアギラを設定
            if (selectedState == states[2])
            {
                selectedState = PlayerControl.PlayerState.AGIRA;
                RefreshSkinButtons(null);
                return;
            }

            // コインを支払った状態に
            if (GameMaster.Coin >= coins2)
            {
                SoundManager.PlaySE("ButtonPositive");
                RefreshSkinButtons(jumpButton.gameObject);
                selectedState = states[2];
            }
            else
            {
                SoundManager.PlaySE("ButtonNegative");
            }
        });
    }

    /// <summary>
    /// Public toggle for the favourite button: a second press returns to AGIRA, otherwise the
    /// favourite character is selected. Unlike the other skin buttons it does not check the coin
    /// count, and GameStartPlay rejects the start if the price cannot be paid.
    /// </summary>
    public void SetFavarite()
    {
        if ((int)selectedState == GameMaster.CharacterId)
        {
            selectedState = PlayerControl.PlayerState.AGIRA;
            RefreshSkinButtons(null);
        }
        else
        {
            SoundManager.PlaySE("ButtonPositive");
            // RefreshSkinButtons compares gameObjects, so this greys out the favourite button when
            // its UIEventTrigger sits on the texture's parent.
            RefreshSkinButtons(favarite.transform.parent.gameObject);
            selectedState = (PlayerControl.PlayerState)GameMaster.CharacterId;
        }
    }

	protected override void Start() {
        base.Start();
        // Clears the per-stage drop-coin flags and holds GameManager in its waiting state until
        // GameStartPlayCore releases it.
        GameManager.IsAlreadyGotDropCoinAtShuriken = false;
        GameManager.IsAlreadyGotDropCoinAtDummy = false;
        GameManager.GamePlayWaiting(true);

        /////////////
        // デリゲート登録
        /////////////

        // ゲームクリア
        GameManager.SetStageClearDelegate(() =>
        {
            statusHeader.DisablePause();
            SoundManager.AllStopSE();
            SoundManager.PlaySE("se_goal");
        });

        // ゲームオーバー：残機ダイアログで確認
        GameManager.SetStageRemoveDelegate(() =>
        {
            // The miss voice plays only when HP is not zero at removal; the voice name is picked
            // by indexing Config.CharaName with the player's current state.
            if (playerControl.HP != 0) {
                SoundManager.PlayVoice(("VoiceGameMiss_" + Config.CharaName[(int)FindObjectOfType<PlayerControl>().state]), 0.0f);
            }

            SoundManager.StopBGM();
            mainCamera.enabled = false;
            if (Movie.IsRecording())
            {
            }

            statusHeader.DisablePause();
            // Normal play modes show the result panel with retry or cancel, where cancel asks for
            // confirmation before leaving; test modes fall through to the older dialog.
            switch (GameMaster.GetGameMode())
            {
                case GameMode.PlayUser:
                case GameMode.PlayStory:
                case GameMode.PlayEvent:
                    resultPanel.ShowStageFailure(StageFailurePanelMode.RetryOrCancel).Subscribe(ok =>
                    {
                        if (ok)
                        {
                            OnGameRetry(GRPBIndex.RetryStage);
                        }
                        else
                        {
                            OnGameEnd(true);
                        }
                    });
                    break;

                default:
                    ShowDialog_StageFailure();
                    break;
            }
        });

        // ゲームオーバー：残機ダイアログで確認
        GameManager.SetGameOverDelegate(() =>
        {
            SoundManager.PlayVoice(("VoiceGameGameOver_" + Config.CharaName[(int)playerControl.state]), 0.0f);
            SoundManager.StopBGM();
            mainCamera.enabled = false;
            if (Movie.IsRecording())
            {
            }

            switch (GameMaster.GetGameMode())
            {
                case GameMode.PlayUser:
                case GameMode.PlayStory:
                case GameMode.PlayEvent:
                    statusHeader.DisablePause();
                    // The video retry option appears only online and before any video continue has
                    // been used. In the CancelOnly branch an ok result still goes to
                    // GameCountinue, where ShowDialog_GameOverCountinue returns at once because
                    // CanVideoContinue is false.
                    if (CanVideoContinue()) {
                        resultPanel.ShowStageFailure(StageFailurePanelMode.VideoRetryOrCancel).Subscribe(ok =>
                        {
                            if (ok)
                            {
                                OnGameRetry(GRPBIndex.GameCountinue);
                            }
                            else
                            {
                                OnGameEnd(true);
                            }
                        });
                    } else {
                        resultPanel.ShowStageFailure(StageFailurePanelMode.CancelOnly).Subscribe(ok => {
                            if(ok) { OnGameRetry(GRPBIndex.GameCountinue); } else { OnGameEnd(false); }
                        });
                    }
                    break;

                default:
                    ShowDialog_GameOver();
                    break;
            }
        });
            
        // ボスステージクリア
        GameManager.SetBossCrushDelegate(() =>
        {
            // Normal play goes to the WorldClear scene and test modes show the clear panel; any
            // other mode does nothing here.
            switch (GameMaster.GetGameMode())
            {
                case GameMode.PlayUser:
                case GameMode.PlayStory:
                case GameMode.PlayEvent:
                    myLoadLevel("WorldClear", 0.3f, null);
                    break;
                case GameMode.PlayTest:
                case GameMode.WorldTestPlay:
                    resultPanel.ShowStatus(PanelStyle.StageClear, GameResultPanelSelected);
                    break;
            }
        });

        ////////////////////
        // サウンドを再生
        ////////////////////

        // ステージのBGMをロード
        var stageData = WorldManager.GetStageData();
        var areatype = stageData.area_type_no;
        // A boss stage always plays the boss track, whatever its area type.
        if (WorldManager.IsBossStage())
        {
            SoundManager.PlayBGM("Boss");
        }
        else
        {
            // Area types 2 through 10 map to the stage track of the same number; any other value,
            // including 1, plays Stage1.
            switch (areatype)
            {
                case 2:
                    SoundManager.PlayStageBGM("Stage2");
                    break;
                case 3:
                    SoundManager.PlayStageBGM("Stage3");
                    break;
                case 4:
                    SoundManager.PlayStageBGM("Stage4");
                    break;
                case 5:
                    SoundManager.PlayStageBGM("Stage5");
                    break;
                case 6:
                    SoundManager.PlayStageBGM("Stage6");
                    break;
                case 7:
                    SoundManager.PlayStageBGM("Stage7");
                    break;
                case 10: //ねら
                    SoundManager.PlayStageBGM("Stage10");
                    break;
                case 8: //びあ
                    SoundManager.PlayStageBGM("Stage8");
                    break;
                case 9: //おば
                    SoundManager.PlayStageBGM("Stage9");
                    break;
				default:
					SoundManager.PlayStageBGM("Stage1");
					break;
			}
		}

		/////////////////
		// UIのボタンを設定
		/////////////////

		switch(GameMaster.GetGameMode()) {
			// 編集機能からのテストプレイであれば状態をリセット
			case GameMode.PlayTest:
				// Editor test play starts from a fresh GameManager state with no play items set.
				GameManager.Reset();
                GameManager.UnSetPlayItem();
				break;
            case GameMode.WorldTestPlay:
				break;
		}

		// ステージ開始ボタンが押されたら...
		loadingPanel.gameStartFunc = GameStartPlay;

		//停止が押された時のメソッド
		statusHeader.gamePauseFunc = OnPushStopButton;
        //影さんをセットが押された時のメソッド
        statusHeader.shadowSetFunc = OnSettingsShadow;

        // Test modes and offline mode skip the pre-start screen: the play-item and frame objects
        // are destroyed and play starts at once with the default or current selection.
        if(GameMaster.GetGameMode() == GameMode.PlayTest
            || GameMaster.GetGameMode() == GameMode.WorldTestPlay
            || GameMaster.InstanceReference.isOfflineMode)	{
        	Destroy(GameObject.Find("PlayItem"));
			Destroy(GameObject.Find("bg_koban_frame"));
			loadingPanel.gameObject.SetActive(false);
            loadingPanel.worldDetailPanel.gameObject.SetActive(false);
            CheckGamePadInputGameStartPlay = false;
			GameStartPlay();
		} else {
        	CheckGamePadInputGameStartPlay = true;
		}
	}

    /// <summary>
    /// スキンを選択した際に必要なコイン数を返す
    /// </summary>
    private static int RequiredCoinsForSkin(PlayerControl.PlayerState skin)
    {
        // Every value the button handlers can select has a case here; any other state throws,
        // which would also stop Awake or GameStartPlay.
        switch (skin)
        {
            case PlayerControl.PlayerState.AGIRA: return 0; // アギラは常に無料で開放
            case PlayerControl.PlayerState.PIGUMON: return RemoteConfig.PlayerSkinPigumonCoins();
            case PlayerControl.PlayerState.MIKULAS: return RemoteConfig.PlayerSkinMikulasCoins();
            case PlayerControl.PlayerState.REDKING: return RemoteConfig.PlayerSkinRedKingCoins();
            case PlayerControl.PlayerState.ELEKING: return RemoteConfig.PlayerSkinElekingCoins();
            case PlayerControl.PlayerState.GOMORA: return RemoteConfig.PlayerSkinGomoraCoins();
            case PlayerControl.PlayerState.WINDUM: return RemoteConfig.PlayerSkinWindumCoins();
            case PlayerControl.PlayerState.ZETTON: return RemoteConfig.PlayerSkinZettonCoins();
            case PlayerControl.PlayerState.ZANDORIUS: return RemoteConfig.PlayerSkinZandoriusCoins();
            default: throw new InvalidOperationException("Unknown skin.");
        }
    }

    /// <summary>
    /// ゲームオーバーからのリトライ
    /// </summary>
    /// <param name="index"></param>
	private void OnGameRetry(GRPBIndex index) {
		// Plays the positive sound and then routes through the same switch as the result panel
		// buttons.
		SoundManager.PlaySE("ButtonPositive");
		GameResultPanelSelected(index);
	}

    /// <summary>
    /// ゲームオーバーからのタイトル画面へ戻る
    /// </summary>
    /// <param name="confirmation"></param>
	private void OnGameEnd(bool confirmation) {
		SoundManager.PlaySE("ButtonNegative");
		// With confirmation a give-up dialog must be accepted first; its secondary text is empty
		// in WorldTestPlay and in offline mode.
		if(confirmation) {
            string message = (GameMaster.GetGameMode() != GameMode.WorldTestPlay) ? Localization.Get("game_play_screen_give_up_2") : "";
            if (GameMaster.InstanceReference.isOfflineMode) message = "";
			DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("game_play_screen_give_up_1"), message);
			dialog.AddCancelButton();
			dialog.AddOKButton(() => GameResultPanelSelected(GRPBIndex.GameEnd), true);
			dialog.Show();
		} else {
			GameResultPanelSelected(GRPBIndex.GameEnd);	
		}
	}

	protected override void Update() {
		base.Update();

		//クリアパネルが出ている時、または停止中か。
		Time.timeScale = isPause ? 0.0f : GameMaster.InstanceReference.GameTimeScale;

		// At most one of the two gamepad checks runs per frame, and the start check takes
		// priority.
		if(CheckGamePadInputGameStartPlay) {
			if(playerControl.isPressJump) {
				CheckGamePadInputGameStartPlay = false;
				// Mirrors the start path taken in test and offline modes in Start, but leaves the
				// world detail panel as it is.
				Destroy(GameObject.Find("PlayItem"));
				Destroy(GameObject.Find("bg_koban_frame"));
				loadingPanel.gameObject.SetActive(false);
				GameStartPlay();
			}
		} else if (CheckGamePadInputNextStage) {
			if (playerControl.isPressJump) {
				// Fires on each frame the jump press is reported; GameResultPanelSelected returns
				// early while FadeManager is fading, which keeps repeated frames from loading the
				// next stage again.
				GameResultPanelSelected(GRPBIndex.NextStage);
			}
		}			

	}

	/// <summary>
	/// ゲーム停止ボタンが押された
	/// </summary>
	public void OnPushStopButton() {
		// Guards against opening a second pause dialog while one is already up.
		if(isPause) return;
		Pause(true);
		ShowDialog_GamePause();
	}

    private void OnSettingsShadow() {
        // Only one shadow exists at a time; the old one is dismissed before the new one is created
        // at the player's position.
        if (playerShadow != null)
        {
            playerShadow.GetComponent<Shadow>().Dismiss();
        }
        playerShadow = Instantiate(shadowPref, playerObj.transform.position, Quaternion.identity);
        playerShadow.GetComponent<Shadow>().Show(playerControl.IsFacingRight);
        // The stored position is what the retry paths check to offer the shadow, and what
        // GameStartPlayCore uses to respawn it; a shadow set exactly at (0,0) is read as no
        // shadow.
        GameManager.InstanceReference.ShadowPosition = playerObj.transform.position;
    }

    /// <summary>
    /// アプリケーションのポーズ検知
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        // Leaving the app opens the pause dialog when play is running; the call on return then
        // finds isPause already set and does nothing.
        if (GameManager.IsPlaying() && playerControl != null && !isPause)
        {
            OnPushStopButton();
        }
    }

	/// <summary>
	/// ゲーム終了の際の終了処理
	/// </summary>
	private void OnDisable() {
		// Checks that a GameManager still exists before putting it back into waiting, because this
		// also runs during scene teardown.
		if(FindObjectOfType<GameManager>() != null) GameManager.GamePlayWaiting(true);
		if(Movie.IsRecording()) {
		}
	}

	/// <summary>
	/// ゲーム開始処理
	/// </summary>
	private void GameStartPlay() {
        // Example: if the selected skin costs 50 and the player has 40 coins, the start is refused
        // here and the pre-start screen stays usable. A cost of 0, as for AGIRA, skips the server
        // call.
        var requiredCoins = RequiredCoinsForSkin(selectedState);
        // When the player cannot afford the selected skin, the start press is ignored and the
        // loading panel comes back.
        if (GameMaster.Coin < requiredCoins)
        {
            loadingPanel.gameObject.SetActive(true);
            CheckGamePadInputGameStartPlay = true;
            return;
        }

        if (requiredCoins <= 0)
        {
            GameStartPlayCore();
        }
        else
        {
            // Coins are taken through the server before play starts. CatchIgnore turns an
            // ApiErrorException into an empty sequence, so on that error GameStartPlayCore is
            // never called. SubscribeWithState passes this object to the callback without a
            // captured closure.
            GameMaster.InstanceReference.ConsumeCoinsAsync(requiredCoins, "PlayerSkin")
            .CatchIgnore((ApiErrorException e) =>
            {
            })
            .TakeUntilDestroy(gameObject)
            .SubscribeWithState(this, (_, self) => self.GameStartPlayCore());
        }
    }
    
    private void GameStartPlayCore()
    {
        // Clearing the flag first stops Update from calling GameStartPlay again while the stage is
        // set up.
        CheckGamePadInputGameStartPlay = false;

        // プレイログ作成
        switch (GameMaster.GetGameMode())
        {
            case GameMode.PlayUser:
            case GameMode.PlayStory:
            case GameMode.PlayEvent:
                string playItems = "";

                var param = new Dictionary<string, string>();
                param.Add("access_token", "" + GameMaster.InstanceReference.access_token);
                param.Add("game_id", "" + WorldManager.GetWorldData().id);
                param.Add("stage_no", "" + (WorldManager.GetStageIndex()+1));
                param.Add("play_items", "" + playItems);
                param.Add("retry", GameManager.InstanceReference.Retry ? "1" : "0");
                ApiManager.Request(this, "/games/play", param, (response) =>
                {
                    var dict = Json.Deserialize(response.text) as IDictionary;
                    GameMaster.InstanceReference.access_token = (string)dict["access_token"];
                    // Wrapping the response in brackets parses the single object as a one-element
                    // list for the loop below.
                    var list = Json.Deserialize("[" + response.text + "]") as IList;

                    if (GameManager.PlayItemState1 != PlayItem.State.Nothing) GameManager.PlayItemState1 = PlayItem.State.Stay;
                    if (GameManager.PlayItemState2 != PlayItem.State.Nothing) GameManager.PlayItemState2 = PlayItem.State.Stay;
                    if (GameManager.PlayItemState3 != PlayItem.State.Nothing) GameManager.PlayItemState3 = PlayItem.State.Stay;

                    // The play log id is taken only on the first stage of a world and only on a
                    // fresh play, so retries and later stages keep the same id.
                    if (WorldManager.GetStageIndex() == 0 && !GameManager.InstanceReference.Retry)
                    {
                        foreach (IDictionary d in list)
                        {
                            GameMaster.InstanceReference.PlayLogId = (string)d["playlog_id"];
                        }
                    }

                    // Stamina is spent only on a fresh play with stamina above zero; a retry keeps
                    // stamina, PlayCount and the save data unchanged.
                    if (GameMaster.InstanceReference.Stamina <= 0) { return; }
                    if (!GameManager.InstanceReference.Retry)
                    {
                        // At full stamina the recovery timer starts now, because recovery is only
                        // counted from the moment stamina drops below the maximum.
                        if (GameMaster.InstanceReference.Stamina >= Config.MaxStamina)
                        {
                            GameMaster.InstanceReference.Stamina--;
                            GameMaster.InstanceReference.StaminaLastRecover = System.DateTime.Now;
                        }
                        else
                        {
                            GameMaster.InstanceReference.Stamina--;
                            GameMaster.InstanceReference.StaminaLastRecover.AddSeconds(-GameMaster.InstanceReference.RecoverTime);
                        }

                        GameMaster.PlayCount++;
                        GameMaster.SetSaveData();
                    }
                });

                break;

            default:
                break;
        }

        // 最初のプレイヤー設定
        Pause(false);
        GameManager.StageStart();

        statusHeader.Reset();

        // The player is fetched again and initialised before the selected skin is applied, so the
        // state change works on a reset player.
        playerControl = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        playerControl.init();
		playerControl.ChangeState(selectedState, false);

		// Resets the left boundary wall's local position at every stage start.
		GameObject.Find("GameWallLeft").transform.localPosition = new Vector3(-3, 0, 0);
        // プレイヤーを配置し直す
        if (WorldManager.IsBossStage())
        {
            bossWarningPanel.gameObject.SetActive(true);
            GameObject.Find("BossWall").GetComponent<BoxCollider2D>().enabled = true;
            GameObject.Find("BossWall2").GetComponent<BoxCollider2D>().enabled = true;
            // On a boss stage the player is placed at a fixed point shifted right by the camera's
            // aspect margin, instead of the stage's start position.
            playerObj.transform.position = new Vector3(3 + mainCamera.AspectMargineX, 3 + Config.PlayerDefaultPositionYPlus);

            //ボス戦の場合2D背景画像が見切れるので微調整
            var background = GameObject.Find("50");
            // The boss background is moved left by the same aspect margin so its edge stays inside
            // the camera view.
            if (background != null)
            {
                var position = background.transform.position;
                position.x -= mainCamera.AspectMargineX;
                background.transform.position = position;
            }
        }
        else
        {
            playerObj.transform.position = GameManager.GetStartPosition();

            //新レベルセットの失敗時や、作成者のPBの影を使う場合ここを通る。
            //back_____直リトライ
            if (GameManager.InstanceReference.UsingShadow)
            {
                // UsingShadow is cleared after being read on this load, so it applies to a single
                // retry only.
                GameManager.InstanceReference.UsingShadow = false;
            }

            // A stored shadow position from before the reload puts the marker back with Set, not
            // Show as in OnSettingsShadow.
            if (GameManager.InstanceReference.ShadowPosition != Vector2.zero)
            {
                playerShadow = Instantiate(shadowPref, GameManager.InstanceReference.ShadowPosition, Quaternion.identity);
                playerShadow.GetComponent<Shadow>().Set(playerControl.IsFacingRight);
            }
        }

        // シーン移行中のアニメーションが入る時間を加味して、ゲーム開始の時間を遅らせる
        GameManager.GamePlayWaiting(false);

        CoroutineCommon.CallWaitForOneFrame(() =>
        {
            switch (GameMaster.GetGameMode())
            {
                case GameMode.PlayUser:
                case GameMode.PlayEvent:
                case GameMode.PlayStory:
                    break;
            }
        });
    }
    /// <summary>
    /// ゲームクリア
    /// </summary>
    public void GoalCompletion()
    {
        // シャドーの位置を初期化
        GameManager.InstanceReference.ShadowPosition = Vector2.zero; 

        mainCamera.enabled = false;
        // A cleared stage ends the retry chain, so the next play counts as fresh for stamina and
        // the play log.
        GameManager.InstanceReference.Retry = false;
		switch(GameMaster.GetGameMode()) {
		// Editor test play marks the stage as cleared and lets the user return to the editor,
		// replay the stage, or go back to Main with the world flagged as having a cleared stage.
		case GameMode.PlayTest:
		{
			Pause(true);
			WorldManager.SetCleared(GameMaster.InstanceReference.SelectStageNo);
			DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("edit_screen_test_play_stage_clear_1"), Localization.Get("edit_screen_test_play_stage_clear_2"));
			dialog.AddButton(DDButtonColor.Red, Localization.Get("edit_screen_test_play_suspend_screen_3"), () =>
			{
				Pause(false);
				GameManager.Reset();
				GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				myLoadLevel("StageEdit", 0.3f, null);
			}, true);
			dialog.AddButton(DDButtonColor.Blue, Localization.Get("edit_screen_test_play_suspend_screen_2"), () =>
			{
				Pause(false);
				myLoadLevel("Level", 0.3f, null);
			}, true);
			dialog.AddButton(DDButtonColor.Green, Localization.Get("edit_preparation_world_new_screen_3"), () =>
			{
				Pause(false);
				WorldManager.IsWorldSetClearedStage = true;
				GameManager.Reset();
				GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				myLoadLevel("Main", 0.3f, null);
			}, true);
			dialog.Show();
		}
			break;
		default:
			// Without a next stage, normal play records the current character for the WorldClear
			// scene, while WorldTestPlay shows a dialog that resets and returns to Main.
			if (!WorldManager.HasNextStage())
			{
                    if (GameMaster.GetGameMode() != GameMode.WorldTestPlay)
                    {
                        WorldManager.clearCharacter = (int)playerControl.state;
                        myLoadLevel("WorldClear", 0.3f, null);
                    }
                    else
                    {
                        DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("game_clear_result_screen_1"), Localization.Get("edit_screen_test_play_suspend_screen_3"));
                        dialog.AddButton(DDButtonColor.White, "OK", () =>
                        {
                            GameManager.Reset();
                            GameManager.GamePlayWaiting(true);
                            GameManager.RemoveStageCache();
                            myLoadLevel("Main", 0.3f, null);
                        }, true);
                        dialog.Show();
                    }
			}
			else
			{
                    // When a next stage exists it is loaded straight away; the flag also lets a
                    // jump press in Update request the next stage until the scene changes.
                    CheckGamePadInputNextStage = true;
				if(WorldManager.HasNextStage()){
					WorldManager.StageNext();
					myLoadLevel("Level", 0.3f, null);
				}
			}
			break;
		}
	}


    /// <summary>
    /// シェアする際はゲーム動作を停止
    /// </summary>
	private void OnClickMovieShare() {
		SoundManager.PlaySE("ButtonPositive");
		// Shares the recording with the world and stage names when recording is on, otherwise
		// shows the dialog explaining that the setting is off.
		if(Movie.RecOn()) {
			Movie.ShareMovie("level_name", WorldManager.GetWorldName() + ":" + WorldManager.GetStageName());
		} else {
			Movie.ShowSettingsOffDialog();
		}
	}

    /// <summary>
    /// スキンボタン表示を切り替える
    /// </summary>
    private void RefreshSkinButtons(GameObject selectedButton)
    {
        // Passing null leaves every button white. The selected button only turns grey and its
        // collider is not changed, so it can still be clicked to toggle the skin off.
        foreach (var skinButton in SkinButtons())
        {
            // 選択中のボタンは淡くする
            if (skinButton.gameObject == selectedButton)
            {
                foreach (var c in skinButton.GetComponentsInChildren<UIBasicSprite>())
                {
                    c.color = Color.gray;
                }
            }
            else // それ以外のボタンは有効／暗くしない
            {
                foreach (var c in skinButton.GetComponentsInChildren<UIBasicSprite>())
                {
                    // Every unselected button gets its collider enabled again.
                    skinButton.GetComponent<Collider>().enabled = true;
                    c.color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// ゲーム一時停止ダイアログ
    /// </summary>
	private void ShowDialog_GamePause() {
		// Recording is paused while the dialog is up; only the resume button at the end turns it
		// back on.
		Movie.PauseRecording(true);
        // The world detail panel is active only on the pre-start screen, and there the dialog
        // offers leaving and resuming but not retry.
        var isGameTop = loadingPanel.worldDetailPanel.gameObject.activeSelf;
        var message = isGameTop ? Localization.Get("game_play_screen_give_up_1") : Localization.Get("edit_screen_test_play_suspend_screen_1");
		DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, message, "");
		if(GameMaster.GetGameMode() == GameMode.PlayTest) {
			dialog.AddButton(DDButtonColor.Green, Localization.Get("edit_screen_test_play_suspend_screen_3"), () =>
			{
				GameManager.Reset();
				Pause(false);
				GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				myLoadLevel("StageEdit", 0.3f, null);
			}, true);
		} else {
			dialog.AddButton(DDButtonColor.Green, Localization.Get("game_play_screen_suspend_screen_2"), () =>
			{
                GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				Pause(false);
				// PlayUser returns to Select with the failed world shown; WorldTestPlay returns to
				// Main. PlayStory and PlayEvent match no case here, so only waiting is restored
				// and the stage cache is dropped.
				switch(GameMaster.GetGameMode()) {
				case GameMode.PlayUser:
					GameMaster.IsShowAtFailedWorld = true;
					myLoadLevel("Select", 0.3f, null);
					break;
					case GameMode.WorldTestPlay:
						myLoadLevel("Main", 0.3f, null);
						break;
				case GameMode.PlayTest:
					myLoadLevel("StageEdit", 0.3f, null);
					break;
				}
			}, true);
            // Retry is offered only after play has started and when more than one life remains,
            // because retrying here costs a life.
            if (!isGameTop && GameManager.InstanceReference.Lives != 1)
            {
                //retryした場所にコンフォメーションを出してから、影さんをセットする
                dialog.AddButton(DDButtonColor.Red, Localization.Get(GameManager.InstanceReference.Lives == 1 ? "game_play_screen_game_over_2" : "game_play_screen_game_over_3"), () =>
                {
                Pause(false);
                // The stage-remove delegate is cleared before removing the player, so this
                // deliberate life loss does not open the failure panel as well.
                GameManager.SetStageRemoveDelegate(null);
                GameManager.StageRemovePlayer();
				if(GameManager.InstanceReference.Lives > 0)
				{
					// With no stored shadow the stage reloads as a retry at once; otherwise the
					// coin dialog decides whether the shadow is used, and cancelling still retries
					// without it.
					if (GameManager.InstanceReference.ShadowPosition == Vector2.zero)
					{
						GameManager.InstanceReference.Retry = true;
						myLoadLevel("Level", 0.3f, null);
					}
					else
					{
						ShadowUsingConformation(() =>
						{
							GameManager.InstanceReference.UsingShadow = true;
							RetryStage();
						}, RetryStage);
					}
					
				}
                }, true);
            }
		}
		DefaultDialogButton button = dialog.AddButton(DDButtonColor.Blue, Localization.Get("game_play_screen_suspend_screen_4"), () => {
			Pause(false);
			Movie.PauseRecording(false);
        }, true);
		// The resume button also reacts to the Escape key.
		button.SetClickOnEscape(true);
		dialog.Show();
	}

	/// <summary>
	/// ゲーム失敗ダイアログ
	/// </summary>
	private void ShowDialog_StageFailure() {
		DefaultDialog dialog = null;
		switch(GameMaster.GetGameMode()) {
		// WorldTestPlay gets a button that resets state and returns to Main; other modes get a
		// lose-a-life message and a movie share button.
		case GameMode.WorldTestPlay:
		{
			dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("game_play_screen_game_over_1"), "");
			dialog.AddButton(DDButtonColor.Red, "", () =>
			{
				Pause(false);
				GameManager.Reset();
				GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				myLoadLevel("Main", 0.3f, null);
			}, true);
		}
			break;
			default:
			{
				dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("game_play_screen_game_over_1"), Localization.Get("LoseALife"));
				dialog.OnMovieButton(OnClickMovieShare);
			}
			break;
		}
		// Every mode gets the retry button, which marks the reload as a retry so GameStartPlayCore
		// spends no stamina.
		dialog.AddButton(DDButtonColor.Blue, Localization.Get("game_play_screen_game_over_3"), () => {
			Pause(false);
            GameManager.InstanceReference.Retry = true;
			myLoadLevel("Level", 0.3f, null);
		}, true);
		dialog.Show();
	}

	/// <summary>
	/// ゲームオーバーダイアログ
	/// </summary>
	private void ShowDialog_GameOver() {
		Everyplay.StopRecording();

		string title = "";
		string message = "";
		// Only the test modes set a title, and PlayTest also sets an empty message; in other modes
		// both strings stay empty.
		switch(GameMaster.GetGameMode()) {
		case GameMode.PlayTest:
			title = Localization.Get("game_play_screen_game_over_1");
			message = "";
			break;
        case GameMode.WorldTestPlay:
            title = Localization.Get("game_play_screen_game_over_1");
            break;
		}
		DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, title, message);
		switch(GameMaster.GetGameMode()) {
		case GameMode.PlayTest:
			dialog.AddButton(DDButtonColor.Red, Localization.Get("edit_screen_test_play_stage_clear_3"), () =>
			{
				Pause(false);
				GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				myLoadLevel("StageEdit", 0.3f, null);
			}, true);
			break;
            case GameMode.WorldTestPlay:
                dialog.AddButton(DDButtonColor.Red, Localization.Get("game_play_screen_game_over_1"), () =>
                {
                    Pause(false);
                    GameManager.Reset();
                    GameManager.GamePlayWaiting(true);
                    GameManager.RemoveStageCache();
                    myLoadLevel("Main", 0.3f, null);
                }, true);
                break;
            default:
			// PlayStory and PlayEvent return to Journey and PlayUser returns to Select with the
			// failed world shown; other modes only drop the stage cache.
			dialog.AddButton(DDButtonColor.Green, Localization.Get("generic_button_4"), () =>
			{
                GameManager.GamePlayWaiting(true);
				GameManager.RemoveStageCache();
				Pause(false);
				switch(GameMaster.GetGameMode()) {
				case GameMode.PlayStory:
				case GameMode.PlayEvent:
					myLoadLevel("Journey", 0.3f, null);
					break;
				case GameMode.PlayUser:
					GameMaster.IsShowAtFailedWorld = true;
					myLoadLevel("Select", 0.3f, null);
					break;
				}
			}, true);
			break;
		}
		switch(GameMaster.GetGameMode()) {
		case GameMode.PlayTest:
		case GameMode.WorldTestPlay:
			dialog.AddButton(DDButtonColor.Blue, Localization.Get("edit_screen_test_play_suspend_screen_2"), () =>
			{
				Pause(false);
				// Test modes restore lives before reloading the Level scene.
				GameManager.LifeReset();
				myLoadLevel("Level", 0.3f, null);
			}, true);
			break;
		default:
			dialog.OnMovieButton(OnClickMovieShare);
			dialog.AddButton(DDButtonColor.Red, Localization.Get("edit_screen_test_play_suspend_screen_4"), () =>
			{
				Pause(false);
				ShowDialog_GameOverCountinue();
			}, true);
			break;
		}
		dialog.Show();
	}

    /// <summary>
    /// エラー状態などないため、オフラインモードを弾くだけでビデオ視聴にはオーケー
    /// </summary>
    private static bool CanVideoContinue () {
        // At most one video continue is allowed: once VideoContinueCount is above zero this
        // returns false.
        return !GameMaster.InstanceReference.isOfflineMode && GameManager.InstanceReference.VideoContinueCount <= 0;
    }

    /// <summary>
    /// コンティニューダイアログ
    /// </summary>
    private void ShowDialog_GameOverCountinue () 
    {
        // Also guards the GameCountinue route from the result panel.
        if (!CanVideoContinue()) return;

        var rewardText = Localization.Get("ad_004_" + Config.GetFavoriteCharaName());

        var rewardViewController = VideoRewardDialog.Create(GameMaster.FavoriteCharactedId, rewardText, "video_continue_ok", "video_continue_cancel");
        // SingleOrDefault yields null when the ad finishes without a reward; only a non-null
        // reward restores one life, counts the continue and retries the stage.
        VideoAd.ShowAsync(VideoAdConfig.Ads.LoadGameOver(), rewardViewController)
            .SingleOrDefault()
            .TakeUntilDestroy(gameObject)
            .Subscribe(reward =>
            {
                if (reward != null)
                {
                    GameManager.InstanceReference.RestoreLives(1);
                    GameManager.InstanceReference.VideoContinueCount++;
                    RetryStage();
                }
            });
    }

    /// <summary>
    /// 現在のステージをリトライ
    /// </summary>
    private void RetryStage()
    {
        Pause(false);
        // Retry is read on the next load in GameStartPlayCore to skip stamina use, reuse the play
        // log id and send retry "1".
        GameManager.InstanceReference.Retry = true;
        myLoadLevel("Level", 0.3f, null);
    }

    /// <summary>
    /// ゲームクリアからの操作
    /// </summary>
    private void GameResultPanelSelected(GRPBIndex index) {
        // Ignores any selection made during a scene fade, including repeated jump presses from
        // Update.
        if (FadeManager.IsFading)
        {
            return;
        }

        switch (index) {
		case GRPBIndex.MovieShare:
			OnClickMovieShare();
			break;
		case GRPBIndex.NextStage:	//次のステージ
			Pause(false);
            Destroy(GameObject.Find("GoalBlock")); //次ステージ行った時にゴール地点のステージっぱなしになるので削除
            GameManager.InstanceReference.ShadowPosition = Vector2.zero;
			switch(GameMaster.GetGameMode())
			{
			case GameMode.PlayUser:
			case GameMode.PlayStory:
			case GameMode.PlayEvent:
            case GameMode.WorldTestPlay:
				// In PlayTest, or when there is no next stage, this branch only unpauses, removes
				// the goal block and clears the shadow position.
				if(WorldManager.HasNextStage()){
					WorldManager.StageNext();
					myLoadLevel("Level", 0.3f, null);
				}
				break;
			}
			break;
		case GRPBIndex.RetryStage:	//リトライ
			// A stored shadow turns retry into the paid shadow dialog; with ShadowPosition equal
			// to Vector2.zero the stage reloads at once.
			if (GameManager.InstanceReference.ShadowPosition != Vector2.zero)
			{
				ShadowUsingConformation(() =>
				{
					GameManager.InstanceReference.UsingShadow = true;
                    RetryStage();
				}, RetryStage);
			}
			else
			{
                RetryStage();
            }
			break;
		case GRPBIndex.GameEnd:	//ゲーム終了
			Pause(false);
			// Ending the game drops the stored shadow so it is not offered on a later play.
			GameManager.InstanceReference.ShadowPosition = Vector2.zero;
			GameManager.GamePlayWaiting(true);
			GameManager.RemoveStageCache();
			switch(GameMaster.GetGameMode()) {
				// Only PlayUser, PlayStory and PlayEvent load a scene here; in other modes GameEnd
				// resets state but stays in the current scene.
				case GameMode.PlayUser:
					myLoadLevel("Select", 0.3f, null);
					break;
				case GameMode.PlayStory:
				case GameMode.PlayEvent:
					myLoadLevel("Journey", 0.3f, null);
					break;
			}
			break;
		case GRPBIndex.GameCountinue:
			Pause(false);
			ShowDialog_GameOverCountinue();
			break;
		case GRPBIndex.Share:
			Common.ShareGame();
			break;
		}
	}

    /// <summary>
    /// Yields the skin buttons in the same order as states, then the favourite button when a
    /// favourite texture is assigned; RefreshSkinButtons walks this sequence.
    /// </summary>
    private IEnumerable<UIEventTrigger> SkinButtons()
    {
        yield return attackButton;
        yield return dashButton;
        yield return jumpButton;
        if (favarite != null)
        {
            // The favourite button is found from the texture upward, so its UIEventTrigger may sit
            // on the texture or on any ancestor.
            yield return favarite.GetComponentInParent<UIEventTrigger>();
        }
    }
}
