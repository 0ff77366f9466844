using UnityEngine;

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
}
