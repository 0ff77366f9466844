/*
 * Drives the title and home screen. Start sets main mode and hides the header, then either shows
 * the title logo or, if a login already exists, goes straight to GameStart. Tapping the title logs
 * in (unless the account is provisional) and also ends in GameStart, which removes the start
 * panel, shows the header, loads gifts, achievements and the daily bonus, and reloads the banners.
 * Most menu handlers act only once startPanel is gone and hand the transition to the
 * HomeKaburinManager singleton. The fromTitle flag, set on the login path, decides which greeting
 * voice GetAchievement plays.
 */
using UnityEngine;
using Jallerio.Remake.StageSelect;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utilities.Jallerio;
using Firebase.Analytics;
using UniRx;
using UniRx.Triggers;

public class MyPageLogic : BaseLogic
{
    [Header("スタート画面")]
    public GameObject startPanel;           // スタートパネル
    public GameObject menuLabelsPanel;      // メニュー名パネル
    public UILabel lblID;                   // ユーザーID情報
    public UILabel lblVer;
    public GameObject logoArea;
    public UISprite logo;
    public TweenAlpha lblTween;
    public UILabel lblBlack;
    public UIButton btnTakeover;
    public TakeoverPanel panelTakeover;
    public UILabel lblMyPage;
    public Camera pickUpUICamera;           // Pickup用カメラ

    [Header("ホーム画面")]
    public Camera animationCamera;          // ホーム画面カメラ

    [Header("ホーム画面/メニュー")]
    public GameObject btnBannerL;   // バナーボタン1
    public GameObject btnBannerS;
    public Jallerio.Remake.UI.NewsBanner banner;

    public FavariteCharacter favarite;
    public List<UISprite> closeIcons = new List<UISprite>();
    public BannerPopUpPanel BannerPopUpPanelPref;
    public UILabel achieveCount;

    public IList listPresents;
    /// <summary>
    /// Passed to the header as the present count in GameStart; starts at -1.
    /// </summary>
    private int presentBoxCount = -1;

    [Header("ポップアップ")]
    public GameObject UIRoot;

    [Header("ポップアップ/ガチャ")]
    public GameObject GachaPanelPref;

    [Header("ポップアップ/デイリーボーナス")]
    public DailyBonusPanel DailyBonusPanelPref;

    [Header("ポップアップ/イベント")]
    public EventDetailPanel EventDetailPanelPref;

    IList _bannersData;

    /// <summary>
    /// Set only on the login path of a title tap. It makes GetAchievement greet with the
    /// time-of-day voice instead of the plain home voice.
    /// </summary>
    bool fromTitle = false;

    /// <summary>
    /// 辞典ボタンクリック
    /// </summary>
    public void OnClickDictionary() {
        // Set before the "Book" animation so the book presenter knows it is entered from another
        // scene.
        BookUIPresenter.TransitioningFromOtherScene = true;
        SingletonMonoBehaviour<HomeKaburinManager>.Instance.ChangeCharactersAnimation("Book");
    }

    public void OnClickTakeover()
    {
        SoundManager.PlaySE("ButtonPositive");
        panelTakeover.ShowPanel();
    }

    /// <summary>
    /// スタート画面クリック
    /// </summary>
    public void OnClickStart()
    {
        // Any leftover stage-edit item manager is destroyed before the tap is handled.
        if (StageEditExtraItemManager.current != null)
        {
            Destroy(StageEditExtraItemManager.current.gameObject);
        }

        // Title taps count only while the logo is showing; later taps do nothing.
        if (logoArea.activeSelf)
        {
            SoundManager.PlaySE("ButtonPositive");
            btnTakeover.gameObject.SetActive(false);
            lblID.gameObject.SetActive(false);

            // A provisional account skips login and shows the loading screen before starting.
            // Other accounts log in first and start from the callback.
            if (GameMaster.IsProvisional)
            {
                SoundManager.Loading(true, delegate { return; });
                SoundManager.PlayBGM("Home", 0.9f);
                GameStart();
            }
            else
            {
                fromTitle = true;
                DoLogin(delegate
                {
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);

                    SoundManager.PlayBGM("Home", 0.9f);
                    GameStart();
                });
            }
        }
    }

    /// <summary>
    /// 作り方説明クリック
    /// </summary>
    public void OnClickHelpButton()
    {
        var helpDialog = Instantiate(Resources.Load<HelpDialog>("Dialogs/HelpDialog"));
        {
            // Layer 5 is Unity's built-in UI layer, and First throws if no UIRoot is on it.
            // Passing false keeps the dialog's local layout instead of its world position.
            var uiRoot = global::UIRoot.list.First(x => x.gameObject.layer == 5);
            helpDialog.transform.SetParent(uiRoot.transform, false);
        }
    }

    /// <summary>
    /// 終了の確認ダイアログ表示
    /// </summary>
    void ShowQuitDialog()
    {
        DefaultDialog dialog;
        string message = Localization.Get("dialog_end_1");
        {
            // OK quits the application; cancel just closes the dialog.
            dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, message, Localization.Get("dialog_end_2"));
            // キャンセルボタン
            dialog.AddCancelButton(delegate { return; });
            // OKボタン
            dialog.AddOKButton(delegate { Application.Quit(); return; }, true);
        }
        dialog.Show();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Start()
    {
        UnityEngine.Graphics.activeTier = UnityEngine.Rendering.GraphicsTier.Tier1;
        base.Start();

        // The back-key session lives as long as this object, and each back press opens the quit
        // dialog. SubscribeWithState passes this without a closure.
        var session = EscapeManager.Default.BeginSession().AddTo(gameObject); // 終了時マネージャ
        session.SubscribeWithState(this, (_, self) => self.ShowQuitDialog());
        #region マイページ初期化処理
        GameMaster.Instance.isOfflineMode = false; //オフラインフラグFalse
        GameMaster.Header.Notice.SetNoticeBadge(0); // お知らせカウント初期化
        SoundManager.Loading(false, delegate { return; });
        GameMaster.SetGameMode(GameMode.Main);
        GameMaster.SetHeader(false);    // GameStart()前に一時的にHeaderボタンを非表示に。
        GameMaster.Instance.StageCreateMode = false; //ステージ作成モードフラグFalse

        logoArea.SetActive(true);
        btnBannerL.SetActive(false);
        btnBannerS.SetActive(false);

        GetItemMaster(null);

        // An id of 0 leaves the label empty; otherwise, for example, 123 prints as "ID : 123".
        if (GameMaster.Instance.id != 0)
        {
            lblID.text = "ID : " + GameMaster.Instance.id.ToString("D");
        }
        else
        {
            lblID.text = string.Empty;
        }
        lblVer.text = "ver." + GameMaster.Instance.ShowBundleVersion;
        // This localized text, with {0} set to the app version, is what the label keeps. Debug
        // connect mode -2 appends an extra tag.
        lblVer.text = Localization.Get("title_top_screen_6").Replace("{0}", Application.version);
        switch(GameMaster.IsDebugConnectMode)
        {
            case -2:
                lblVer.text += " 開発環境"; break;
        }

        // There are three starts. A provisional account gets the title with a random character
        // call and no takeover, version or ID. A logged-in online session skips the title and goes
        // into GameStart. Anyone else sees the title and hears the call once loading ends.
        if (GameMaster.IsProvisional)
        {
            SoundManager.PlayBGM("Title", 0.9f);
            // Random.Range with ints excludes the upper bound, so the index always lands inside
            // CharaName.
            int charaIndex = UnityEngine.Random.Range(0, Config.CharaName.Length);
            string voice = "VoiceTitleCall_" + Config.CharaName[charaIndex];
            SoundManager.PlayVoice(voice);
            btnTakeover.gameObject.SetActive(false);
            lblVer.gameObject.SetActive(false);
            lblID.gameObject.SetActive(false);
        }
        // ログイン処理がすでに行われている場合
        else if (GameMaster.IsLogin && !GameMaster.Instance.isOfflineMode)
        {
            lblVer.gameObject.SetActive(false);
            lblID.gameObject.SetActive(false);
            SoundManager.PlayBGM("Home", 0.9f);
            GameStart();
        }
        else
        {
            SoundManager.PlayBGM("Title", 0.9f);
            SoundManager.Loading(true, delegate{
                int charaIndex = UnityEngine.Random.Range(0, Config.CharaName.Length);
                string voice = "VoiceTitleCall_" + Config.CharaName[charaIndex];
                SoundManager.PlayVoice(voice);
            });
        }
        #endregion
    }

    protected override void Update()
    {
        base.Update();
        // While the logo shows, the black label appears only above a tween factor of 0.65 and
        // fades with it. At 0.8 it is shown at alpha 0.8; at 0.5 it is hidden.
        if (startPanel != null && logoArea.activeSelf)
        {
            lblBlack.enabled = lblTween.tweenFactor > 0.65f;
            if (lblBlack.enabled)
            {
                lblBlack.alpha = lblTween.tweenFactor;
            }
        }
    }

    static void DestroyStartPanel(GameObject startPanel)
    {
        // Unity destroys it at the end of the frame. After that, startPanel compares equal to null
        // and the menu handlers start working.
        Destroy(startPanel, 0f);
    }

    public void OnClickReview()
    {
        StartCoroutine(ShowReview());
    }

    IEnumerator ShowReview()
    {
        // The dialog opens only after the loading animation ends, checking once per frame.
        while (DialogManager.isShowLoadingAnime)
        {
            yield return 0;
        }
        {
            var message = Localization.Get("please_review");
            var dialog = DefaultDialog.Review(DialogStyle.Buttons, message);
            // The first button only closes the dialog; the second opens a mail draft with a
            // localized subject and body.
            dialog.AddButton(DDButtonColor.White, Localization.Get("generic_button_2"), null, true);
            dialog.AddButton(DDButtonColor.White, Localization.Get("dialog_mailto"), delegate { var subject = Localization.Get("enquate_subject"); var body = Localization.Get("enquate"); Application.OpenURL("mailto:support@studio.example?subject=" + subject + "&body=" + body); }, true);
            // The flag is saved when the dialog is built, whichever button is chosen later.
            PlayerPrefs.SetInt("ShowReview", 1); // PlayerPrefsに保存 
            dialog.Show();
        }
    }

    private void GameStart()
    {
        // Clears the title flag that OnClickOfflineMode sets, since this is the online path.
        SearchManagement.fromTitle = false;

        GameMaster.Instance.isOfflineMode = false;

        if (startPanel != null)
        {
            logoArea.SetActive(false);
            DestroyStartPanel(startPanel);
        }
        // A provisional account gets the home tutorial and none of the header, gift, bonus or
        // banner setup below.
        if (GameMaster.IsProvisional)
        {
            Instantiate(Resources.Load<GameObject>("Sellaza/Tutorial/Tutorial_Home"));
        }
        else
        {
            GameMaster.SetHeader(true); // GameStart()後にHeaderボタンを表示
            GameMaster.Header.SetPresentCount(presentBoxCount);

            // Gifts are fetched first, and GetAchievement runs when that finishes, since the
            // greeting depends on the current present count. The subscription stops if this object
            // is destroyed.
            if (GameMaster.IsLogin)
            {
                // プレゼントのデータロード
                GameMaster.Header.FetchAllGiftsAsync().TakeUntilDestroy(gameObject).Subscribe(_ => { GetAchievement(); });
                ShowDailyBonusPanel();

                #region 動画録画の許可フラグON
                // Movie.RecOn reads 0 as on, so 1 keeps recording off where Movie reports no support.
                if (!Movie.IsSupported())
                {
                    PlayerPrefs.SetInt("KeyMovieRecoding", 1);
                }
                #endregion
            }

            CheckSearchString();

            // 各種表示
            GameMaster.Instance.slideBanner.Reload();
            banner.Reload();
        }
    }

    /// <summary>
    /// Requests achievements and stores them in GameMaster. It shows how many have status "1" on
    /// the badge, plays a greeting and then calls complete if one was given.
    /// </summary>
    public void GetAchievement(System.Action complete = null)
    {
        var uploadData = new Dictionary<string, string>
                    {
                        { "access_token", "" + GameMaster.Instance.access_token }
                    };
        ApiManager.Request(this, "/achievements/get", uploadData,
        delegate (WWW response)
        {
            var hashtable = Json.Deserialize(response.text) as IDictionary;
            GameMaster.Instance.access_token = hashtable["access_token"] as string;

            GameMaster.achievementData = (hashtable["achievements"] as IList).Cast<Dictionary<string, object>>().ToList();
            // Example: statuses 1, 0, 1 give a badge count of 2; a count of 0 hides the badge.
            var achievementListCount = GameMaster.achievementData.FindAll(dictionary => dictionary["status"].ToString() == "1").Count;

            // The bool cast uses Unity's object check, so a missing or destroyed label is skipped.
            if ((bool)achieveCount)
            {
                achieveCount.gameObject.SetActive(achievementListCount > 0);
                achieveCount.text = achievementListCount.ToString();
            }

            // Greeting order: the gift notice when presents are waiting; otherwise the plain home
            // voice; otherwise, after a title login, the time-of-day voice.
            if (GameMaster.Header.currentPresentCount > 0)
            {
                string voice = "VoiceGiftNotice_" + Config.GetFavoriteCharaName() + "_0001";
                SoundManager.PlayVoice(voice);
                favarite.SetText("TalkSpeech_" + Config.GetFavoriteCharaName() + "_0027");
                favarite.OnClickCharacter();
            }
            else
            {
                if (!fromTitle)
                {
                    SoundManager.PlayVoice("VoiceHome_" + Config.GetFavoriteCharaName() + "_0001");
                    favarite.SetText("TalkSpeech_" + Config.GetFavoriteCharaName() + "_0004");
                    favarite.OnClickCharacter();
                }
                else
                {
                    // 時間帯のボイス再生
                    PlayTimeVoice();
                }
            }
            if (complete != null)
            {
                complete();
            }

        });
    }

    /// <summary>
    /// オフラインモードで開始
    /// </summary>
    public void OnClickOfflineMode()
    {
        
        // Offline play limits the next search to official content and loads the official stage
        // list before switching to stage select.
        SearchManagement.SetNextPermission(SearchManagement.Permission.OfficialContentOnly);
        GameMaster.Instance.OfficialStageData = StageSearchApi.OfficialStages();
        GameMaster.Instance.isOfflineMode = true;
        SearchManagement.fromTitle = true;

        SingletonMonoBehaviour<HomeKaburinManager>.Instance.ChangeCharactersAnimation("Select");
    }

    void ShowDailyBonusPanel()
    {
        // The panel is built only on days ShowDay allows, and it is placed under UIRoot with scale
        // and position reset.
        if (DailyBonusPanel.ShowDay())
        {
            var panel = Instantiate(DailyBonusPanelPref);
            panel.gameObject.SetParent(UIRoot);
            panel.gameObject.ResetScale();
            panel.gameObject.ResetLocalPosition();
            panel.Show();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Unity calls this on pause and on resume; both are forwarded to PauseGame.
        PauseGame(pause);
    }

    public void OnClickPlayTitle()
    {
        // startPanel turns null once GameStart's destroy completes, so these menu buttons ignore
        // taps while the title is up.
        if (startPanel == null)
        {
            SearchManagement.SetNextPermission(SearchManagement.Permission.Full);
            SingletonMonoBehaviour<HomeKaburinManager>.Instance.ChangeCharactersAnimation("Select");
        }
    }

    public void OnClickEditTitle()
    {
        if (startPanel == null)
        {
            SingletonMonoBehaviour<HomeKaburinManager>.Instance.ChangeCharactersAnimation("Main");
        }
    }

    public void OnClickShop()
    {
        if (startPanel == null)
        {
            SingletonMonoBehaviour<HomeKaburinManager>.Instance.ChangeCharactersAnimation("Shop");
        }
    }

    public void OnClickGatya()
    {
        if (startPanel == null)
        {
            SoundManager.PlaySE("ButtonPositive");
            // The gacha opens after GetCoin calls back and a 0.4 second fade. The home manager is
            // disabled meanwhile and re-enabled the first time the gacha panel is disabled.
            SingletonMonoBehaviour<HomeKaburinManager>.Instance.GetCoin(() =>
            {
                // フェードOut
                FadeManager.TransFade(0.4f, delegate
                {
                    SingletonMonoBehaviour<HomeKaburinManager>.Instance.enabled = false;

                    var gachaPanel = NGUITools.AddChild(UIRoot, GachaPanelPref, UnityEngine.LayerMask.NameToLayer("Gacha"));
                    // Take(1) keeps only that first disable; TakeUntilDestroy drops the hook if
                    // this object is destroyed first.
                    gachaPanel.OnDisableAsObservable().Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => { SingletonMonoBehaviour<HomeKaburinManager>.Instance.enabled = true; });
                });
            });
        }
    }

    public void OnClickEvent()
    {
    }

    /// <summary>
    /// Plays the positive sound and opens a banner pop-up for the given image path.
    /// </summary>
    void ShowPopUpBanner(string imagePath)
    {
        SoundManager.PlaySE("ButtonPositive");

        var panel = Instantiate(BannerPopUpPanelPref);
        NGUITools.AddChild(UIRoot, panel.gameObject);
        panel.gameObject.ResetScale();
        panel.gameObject.ResetLocalPosition();
        panel.Show(imagePath);
    }

    public void OnClickMyPage()
    {        
        if (startPanel == null)
        {
            SoundManager.PlaySE("ButtonPositive");
            GameMaster.Header.OnClickNewMyPage();
        }
    }

    public void OnClickMissions()
    {
        // The mission screen is flagged as entered from another scene before it loads.
        MissionUIPresenter.TransitioningFromOtherScene = true;
        SceneHelper.LoadScene("Mission");
    }

    public void PlayTimeVoice()
    {
        // Example: at 07:00 the hour is 7, which gives the suffix _0001 to both voice and speech
        // text. Hours 12 to 19 give _0002, and hours 20 to 4 give _0003.
        var voice = "VoiceTitle_" + Config.GetFavoriteCharaName();
        var speak = "TalkSpeech_" + Config.GetFavoriteCharaName();
        var hour = System.DateTime.Now.Hour;
        if (hour >= 5 && hour < 12)
        {
            // おはようボイス
            voice += "_0001";
            speak += "_0001";
        }
        else if (hour >= 12 && hour < 20)
        {
            // 今日も一日頑張ってねボイス
            voice += "_0002";
            speak += "_0002";
        }
        else
        {
            // 今日も一日お疲れボイス
            voice += "_0003";
            speak += "_0003";
        }
        SoundManager.PlayVoice(voice);
        favarite.SetText(speak);
        favarite.OnClickCharacter();
    }
}
