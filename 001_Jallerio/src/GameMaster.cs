using System.Collections.Generic;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// ゲーム全体の状態とセーブデータ(initGameのGameMasterにアタッチ、シーンをまたいで残る)
/// </summary>
public class GameMaster : SingletonMonoBehaviour<GameMaster>
{
    // セーブデータを保存するPlayerPrefsのキー
    private const string SaveDataKey = "SaveData";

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

    // 未登録のプレイヤーは仮データから始める
    private static SaveData NewSaveData()
    {
        return new SaveData { isProvisional = true };
    }

    //----------------------------------------------------------------------------
    //	セーブデータ
    //----------------------------------------------------------------------------
    public static void LoadingSaveData()
    {
        string json = PlayerPrefs.GetString(SaveDataKey, string.Empty);
        saveData = string.IsNullOrEmpty(json) ? NewSaveData() : JsonMapper.ToObject<SaveData>(json);
    }

    public static void SetSaveData()
    {
        PlayerPrefs.SetString(SaveDataKey, JsonMapper.ToJson(saveData));
        PlayerPrefs.Save();
    }

    public static bool IsProvisional
    {
        get { return saveData.isProvisional; }
        set { saveData.isProvisional = value; }
    }

    /// <summary>
    /// サーバーに登録済みのユーザーか
    /// </summary>
    public static bool IsRegistedUser()
    {
        return !saveData.isProvisional && !string.IsNullOrEmpty(saveData.device_id);
    }

    public static SaveData GetSaveData()
    {
        return saveData;
    }

    public static void DeleteSaveData()
    {
        PlayerPrefs.DeleteKey(SaveDataKey);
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

    public int Stamina = Config.MaxStamina;

    /// <summary>
    /// アイテムマスタ(item_id → 項目)
    /// </summary>
    public Dictionary<string, object> ItemList = new Dictionary<string, object>();
}
