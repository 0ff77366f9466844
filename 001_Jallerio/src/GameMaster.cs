/*
 * Holds the player's persistent state in one static SaveData and exposes it through static and
 * instance properties, alongside session values that live only in memory. LoadingSaveData and
 * SetSaveData move that object to and from PlayerPrefs as JSON. They move the stamina values too,
 * but only when the singleton exists. Login and the coin methods call the server and, on reply,
 * update the in-memory values, refresh the header and save. Until registration succeeds the player
 * uses a provisional save seeded with the initial parts.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// ゲーム全体の状態とセーブデータ(initGameのGameMasterにアタッチ、シーンをまたいで残る)
/// </summary>
public class GameMaster : SingletonMonoBehaviour<GameMaster>, IAccessTokenContainer
{
    // セーブデータを保存するPlayerPrefsのキー
    private const string SaveDataKey = "SaveData";
    // スタミナ(SaveDataにはないので別のキーに保存する)
    private const string StaminaKey = "Stamina";
    /// <summary>
    /// These keys are stored apart from the SaveData JSON, so DeleteSaveData must remove them as
    /// well.
    /// </summary>
    private const string StaminaLastRecoverKey = "StaminaLastRecover";

    /// <summary>
    /// Initialised statically, so code that reads the save before LoadingSaveData sees a fresh
    /// provisional save.
    /// </summary>
    private static SaveData saveData = NewSaveData();

    /// <summary>
    /// 接続先の切り替え(-1:通常)
    /// </summary>
    public static int IsDebugConnectMode = -1;

    public bool NewAPI;

    /// <summary>
    /// 遷移元のシーン名
    /// </summary>
    public string fromSceneName = string.Empty;

    // 未登録のプレイヤーは仮データから始める(初期パーツを持つ)
    private static SaveData NewSaveData()
    {
        // Stays provisional until RegistedUserData runs.
        var data = new SaveData { isProvisional = true };
        // Each initial entry becomes a MyParts with its configured count; a key with value 3
        // starts the player with three of that part.
        foreach (var initialParts in Config.InitialPartsList)
        {
            var myParts = MyParts.Instance(initialParts.Key);
            myParts.count = initialParts.Value;
            data.MyPartsDatas.Add(myParts);
        }
        return data;
    }

    //----------------------------------------------------------------------------
    //	セーブデータ
    //----------------------------------------------------------------------------
    public static void LoadingSaveData()
    {
        string json = PlayerPrefs.GetString(SaveDataKey, string.Empty);
        // A missing or empty key yields a new provisional save rather than an empty object.
        saveData = string.IsNullOrEmpty(json) ? NewSaveData() : JsonMapper.ToObject<SaveData>(json);
        // The stamina fields are instance members, so they are only restored when the singleton
        // exists; otherwise they keep their initial values.
        if (instance != null)
        {
            instance.Stamina = PlayerPrefs.GetInt(StaminaKey, Config.MaxStamina);
            // With no saved time, recovery is measured from now.
            instance.StaminaLastRecover = PlayerPrefsEx.GetNullableDateTime(StaminaLastRecoverKey) ?? System.DateTime.Now;
        }
    }

    public static void SetSaveData()
    {
        // Writes the whole save as JSON on every call.
        PlayerPrefs.SetString(SaveDataKey, JsonMapper.ToJson(saveData));
        if (instance != null)
        {
            PlayerPrefs.SetInt(StaminaKey, instance.Stamina);
            PlayerPrefsEx.SetNullableDateTime(StaminaLastRecoverKey, instance.StaminaLastRecover);
        }
        // Flushes PlayerPrefs to storage so the data survives an abrupt exit.
        PlayerPrefs.Save();
    }

    public static bool IsProvisional
    {
        get { return saveData.isProvisional; }
        // Setting this only changes the in-memory save; SetSaveData must run to store it.
        set { saveData.isProvisional = value; }
    }

    /// <summary>
    /// サーバーに登録済みのユーザーか
    /// </summary>
    public static bool IsRegistedUser()
    {
        // Both conditions are needed: a non-provisional save without a device id still counts as
        // unregistered.
        return !saveData.isProvisional && !string.IsNullOrEmpty(saveData.device_id);
    }

    public static SaveData GetSaveData()
    {
        return saveData;
    }

    public static void DeleteSaveData()
    {
        PlayerPrefs.DeleteKey(SaveDataKey);
        PlayerPrefs.DeleteKey(StaminaKey);
        PlayerPrefs.DeleteKey(StaminaLastRecoverKey);
        // Also resets memory, so the game continues as a new provisional player without reloading.
        saveData = NewSaveData();
    }

    /// <summary>
    /// ユーザーID
    /// </summary>
    public long id
    {
        get { return saveData.id; }
        set { saveData.id = value; }
    }

    public string CreatorName
    {
        get { return saveData.name; }
        set { saveData.name = value; }
    }

    public string access_token
    {
        // The token lives in the save, so a token from a login survives restarts once saved.
        get { return saveData.auth_token; }
        set { saveData.auth_token = value; }
    }

    public static int Coin
    {
        get { return saveData.coin; }
        set { saveData.coin = value; }
    }

    /// <summary>
    /// 使用キャラ(Config.CharaNameの番号)
    /// </summary>
    public static int CharacterId
    {
        get { return saveData.character_id; }
        set { saveData.character_id = value; }
    }

    /// <summary>
    /// Starts full; LoadingSaveData overwrites it with the stored value.
    /// </summary>
    public int Stamina = Config.MaxStamina;

    /// <summary>
    /// アイテムマスタ(item_id → 項目)
    /// </summary>
    public Dictionary<string, object> ItemList = new Dictionary<string, object>();

    //----------------------------------------------------------------------------
    //	端末の鍵とログイン
    //----------------------------------------------------------------------------
    public string device_id
    {
        get { return saveData.device_id; }
        set { saveData.device_id = value; }
    }

    public string secret_key
    {
        get { return saveData.secret_key; }
        set { saveData.secret_key = value; }
    }

    public string udid
    {
        get { return saveData.udid; }
        set { saveData.udid = value; }
    }

    // 登録で送る鍵(登録できたら保存する)
    public string new_secret_key = string.Empty;
    /// <summary>
    /// Held in memory until RegistedUserData copies them into the save.
    /// </summary>
    public string new_udid = string.Empty;

    /// <summary>
    /// Explicit implementation lets code holding only the interface read and replace the token,
    /// which writes through to the save.
    /// </summary>
    string IAccessTokenContainer.AccessToken
    {
        get { return access_token; }
        set { access_token = value; }
    }

    public static bool IsLogin;

    /// <summary>
    /// オフラインモード(ApiManagerは何も送らない)
    /// </summary>
    public bool isOfflineMode;

    /// <summary>
    /// バージョンチェックで送るバージョン
    /// </summary>
    public float BundleVersion
    {
        // Parsing with the invariant culture reads "1.5" as 1.5 whatever the device locale.
        get { return float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// ログインで受け取ったユーザー情報(login_serial_days など)
    /// </summary>
    public Dictionary<string, object> UserData = new Dictionary<string, object>();

    /// <summary>
    /// 登録できたユーザーを保存する(仮ユーザーでなくなる)
    /// </summary>
    public static void RegistedUserData(long id, string name, string token, string deviceId)
    {
        // Marks the save as registered and keeps the prepared keys, then saves at once so the
        // registration survives a restart.
        saveData.isProvisional = false;
        saveData.id = id;
        // An empty name keeps the current one.
        if (name.Length > 0) saveData.name = name;
        saveData.auth_token = token;
        saveData.device_id = deviceId;
        // The new keys sent during registration become the stored login keys.
        saveData.secret_key = Instance.new_secret_key;
        saveData.udid = Instance.new_udid;
        SetSaveData();
    }

    /// <summary>
    /// ログイン(端末の鍵を送り、トークンとユーザー情報を受け取る)
    /// </summary>
    public static void Login(MonoBehaviour parent, Action completion)
    {
        var param = new Dictionary<string, string>
        {
            { "device_id", Instance.device_id },
            { "secret_key", Instance.secret_key },
            { "udid", Instance.udid },
        };
        ApiManager.Request(parent, "/users/login", param, (WWW response) =>
        {
            var root = MiniJsonUtils.ParseToDictionary(response.text);
            // The user id is parsed from user_data, so that must be read first.
            Instance.access_token = root.GetString("access_token");
            Instance.UserData = root.GetDictionary("user_data");
            Instance.id = long.Parse(Instance.UserData.GetString("user_id"));
            // The balance is paid plus free coins; 100 paid and 20 free gives 120.
            Coin = int.Parse(Instance.UserData.GetString("paid_coin")) + int.Parse(Instance.UserData.GetString("free_coin"));
            // The header is looked up by name each time and may be absent outside UI scenes.
            if (Header != null) Header.ResetStatus();
            // Set only after every field has parsed, then saved so the new token persists.
            IsLogin = true;
            SetSaveData();
            if (completion != null) completion();
        });
    }

    /// <summary>
    /// 引き継いだアカウントで始める(受け取った鍵とトークンを保存)
    /// </summary>
    public static void GameSetUp()
    {
        // Only stores whatever keys and token callers placed in the save beforehand.
        SetSaveData();
    }

    // 名前に使えない言葉
    static readonly string[] NGWords = { "死ね", "殺す", "fuck", "shit" };

    /// <summary>
    /// 名前にNGワードがなければtrue
    /// </summary>
    public static bool CheckNGWorld(string text)
    {
        foreach (var word in NGWords)
        {
            // A case-insensitive substring match, so a word inside a longer name also fails.
            if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0) return false;
        }
        return true;
    }

    /// <summary>
    /// ヘッダー(DefaultUIの子)の表示切り替え(出すときはコインとスタミナを今の値に)
    /// </summary>
    public static void SetHeader(bool isShow)
    {
        // GameObject.Find needs DefaultUI to be active, and transform.Find only looks at direct
        // children, so Header must sit directly under it.
        var defaultUI = GameObject.Find("DefaultUI");
        var header = defaultUI != null ? defaultUI.transform.Find("Header") : null;
        if (header == null) return;
        header.gameObject.SetActive(isShow);
        // Showing refreshes coin and stamina; hiding leaves the header values as they are.
        if (isShow) header.GetComponent<Header>().ResetStatus();
    }

    //----------------------------------------------------------------------------
    //	コイン(サーバーが受け付けたら手元の値を変えて保存)
    //----------------------------------------------------------------------------
    public IObservable<ObservableApis.AddCoinsResult> AddFreeCoinsAsync(int coins)
    {
        // Do runs for each success value, so the local balance changes only after the server
        // replies; the free coins go in as the second amount, with 0 as the first.
        return ObservableApis.AddCoins(this, 0, coins).Do(_ => { Coin += coins; SetSaveData(); });
    }

    public IObservable<ObservableApis.ConsumeCoinsResult> ConsumeCoinsAsync(int coins, string reason)
    {
        return ObservableApis.ConsumeCoins(this, coins, reason).Do(_ => { Coin -= coins; SetSaveData(); });
    }

    public IObservable<ObservableApis.RestoreStaminaResult> RestoreStaminaAsync(int coins)
    {
        // Spending the coins also refills stamina to the maximum and refreshes the header.
        return ObservableApis.RestoreStamina(this, coins).Do(_ => { Coin -= coins; Stamina = Config.MaxStamina; SetSaveData(); if (Header != null) Header.ResetStatus(); });
    }

    public IObservable<ObservableApis.CoinsNode> BuyStageSlotAsync()
    {
        return ObservableApis.BuyStageSlot(this).Do(_ =>
        {
            // The cost is taken at the current level before the increment; at level 2 it charges
            // LevelUpCost(2), then the level becomes 3.
            Coin -= StageLevelUtils.LevelUpCost(saveData.stage_level);
            saveData.stage_level++;
            // Saved right away so the level and coin changes persist together.
            SetSaveData();
            if (Header != null) Header.ResetStatus();
        });
    }

    //----------------------------------------------------------------------------
    //	ゲームモードとワールド一覧のキャッシュ
    //----------------------------------------------------------------------------
    private static GameMode gameMode = GameMode.Main;

    public static GameMode GetGameMode()
    {
        return gameMode;
    }

    /// <summary>
    /// お気に入りワールド一覧のキャッシュ(nullにすると次に取り直す)
    /// </summary>
    public static List<WorldData> WorldListFavorite;

    //----------------------------------------------------------------------------
    //	ヘッダー(DefaultUIのHeader、プレゼントとお知らせのパネルが使う)
    //----------------------------------------------------------------------------
    public static Header Header
    {
        get
        {
            var defaultUI = GameObject.Find("DefaultUI");
            // Searches inactive children too, so a hidden header is still returned; gives null if
            // DefaultUI is missing or inactive.
            return defaultUI != null ? defaultUI.GetComponentInChildren<Header>(true) : null;
        }
    }

    //----------------------------------------------------------------------------
    //	ステージのプレイ
    //----------------------------------------------------------------------------
    public static GameMaster InstanceReference
    {
        get { return Instance; }
    }

    public static void SetGameMode(GameMode mode)
    {
        gameMode = mode;
    }

    /// <summary>
    /// エディットからのテストプレイ中か
    /// </summary>
    public static bool IsTestMode()
    {
        // Only the two test-play modes count.
        return gameMode == GameMode.PlayTest || gameMode == GameMode.WorldTestPlay;
    }

    public static bool isMobile()
    {
        return Application.isMobilePlatform;
    }

    /// <summary>
    /// デバッグ用：プレイヤーが無敵のまま
    /// </summary>
    public static bool IsDebugInvincibleMode;

    /// <summary>
    /// 失敗したワールドを選択画面で出しなおす
    /// </summary>
    public static bool IsShowAtFailedWorld;

    /// <summary>
    /// お気に入りキャラ(使用キャラ)
    /// </summary>
    public static int FavoriteCharactedId
    {
        get { return CharacterId; }
    }

    /// <summary>
    /// あそんだかいすう
    /// </summary>
    public static int PlayCount
    {
        get { return saveData.playCount; }
        set { saveData.playCount = value; }
    }

    /// <summary>
    /// プレイ中の時間の速さ(停止中以外のTime.timeScale)
    /// </summary>
    public float GameTimeScale = 1f;

    /// <summary>
    /// ステージデータがない時のエリア
    /// </summary>
    public int SelectAreaNo = 1;

    /// <summary>
    /// テストプレイ中のステージ
    /// </summary>
    public int SelectStageNo;

    /// <summary>
    /// ワールドの最初のステージで/games/playが返したプレイログ
    /// </summary>
    public string PlayLogId = string.Empty;

    /// <summary>
    /// スタミナが最後に回復した時刻と、次の回復までの秒数
    /// </summary>
    public System.DateTime StaminaLastRecover = System.DateTime.Now;
    public float RecoverTime;

    /// <summary>
    /// 選んだワールドの/games/detailの答え(1件のリスト)
    /// </summary>
    public System.Collections.IList GameDetail;

    /// <summary>
    /// GameDetailのワールド情報(最後の1件)
    /// </summary>
    public System.Collections.IDictionary GameDetailData
    {
        // Uses the last entry; a null or empty list gives null rather than throwing.
        get { return GameDetail == null || GameDetail.Count == 0 ? null : (System.Collections.IDictionary)GameDetail[GameDetail.Count - 1]; }
    }

    //----------------------------------------------------------------------------
    //	タイトルとホーム
    //----------------------------------------------------------------------------
    public Header header
    {
        get { return Header; }
    }

    /// <summary>
    /// ホームのスライドバナー
    /// </summary>
    public Jallerio.Remake.UI.NewsBanner slideBanner;

    /// <summary>
    /// /achievements/get で受け取ったミッション一覧
    /// </summary>
    public static List<Dictionary<string, object>> achievementData = new List<Dictionary<string, object>>();

    /// <summary>
    /// オフラインで遊べる公式ワールド
    /// </summary>
    public Dictionary<string, object> OfficialStageData = new Dictionary<string, object>();

    /// <summary>
    /// ステージ作成中か
    /// </summary>
    public bool StageCreateMode;

    /// <summary>
    /// 表示用のバージョン
    /// </summary>
    public string ShowBundleVersion
    {
        get { return Application.version; }
    }

    //----------------------------------------------------------------------------
    //	ワールドクリア
    //----------------------------------------------------------------------------
    /// <summary>
    /// 挑戦中のイベント
    /// </summary>
    public static Dictionary<string, string> SelectedEventData;

    /// <summary>
    /// ワールドをクリアした(失敗したワールドを選択画面で出しなおさない)
    /// </summary>
    public static void GameClear()
    {
        IsShowAtFailedWorld = false;
    }

    //----------------------------------------------------------------------------
    //	ショップ
    //----------------------------------------------------------------------------
    /// <summary>
    /// 宝玉(サーバーのdia): コインと同じ残高
    /// </summary>
    public static int Gem
    {
        // Same value as Coin, and read-only here.
        get { return Coin; }
    }

    /// <summary>
    /// ステージ枠のレベル(StageLevelUtils)
    /// </summary>
    public static int StageLevel
    {
        get { return saveData.stage_level; }
    }
}
