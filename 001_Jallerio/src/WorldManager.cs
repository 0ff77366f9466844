/*
 * Holds the world being played and the selected stage index as static state shared across scenes.
 * SetWorldData comes first: it resets the index to 0, and stage access then reads
 * worldData.StageDatas by that index. Also copies stages into the save data and sends follow
 * requests, keeping the access token from each response.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// 遊んでいるワールドと選択中のステージ
/// </summary>
public static class WorldManager
{
    private static WorldData worldData;
    private static int stageIndex;

    /// <summary>
    /// クリアしたキャラ(PlayerControl.PlayerState)
    /// </summary>
    public static int clearCharacter;

    /// <summary>
    /// テストプレイでステージをクリア済みにしてワールドへ戻る
    /// </summary>
    public static bool IsWorldSetClearedStage;

    /// <summary>
    /// エリアごとのステージ横幅(エリア番号-1)
    /// </summary>
    public static readonly float[] StageWidth = Enumerable.Range(1, Config.UnlockAreaMaxNo)
        .Select(area => Config.StageItemWidth * new StageSize(area).Horizontal).ToArray();

    public static WorldData GetWorldData()
    {
        return worldData;
    }

    public static void SetWorldData(WorldData data)
    {
        worldData = data;
        stageIndex = 0;
    }

    public static void SelectStageData(int index)
    {
        stageIndex = index;
    }

    public static int GetStageIndex()
    {
        return stageIndex;
    }

    /// <summary>
    /// 選択中のステージ(ワールドがない、範囲外ならnull)
    /// </summary>
    public static StageData GetStageData()
    {
        if (worldData == null || stageIndex < 0 || stageIndex >= worldData.StageDatas.Count) return null;
        return worldData.StageDatas[stageIndex];
    }

    public static string GetWorldName()
    {
        return worldData.name;
    }

    public static string GetStageName()
    {
        return GetStageData().name;
    }

    public static bool IsBossStage()
    {
        var stageData = GetStageData();
        return stageData != null && stageData.is_boss == Config.BossFlag;
    }

    public static bool HasNextStage()
    {
        // With 3 stages, index 1 has a next stage and index 2 does not.
        return worldData != null && stageIndex + 1 < worldData.StageDatas.Count;
    }

    public static void StageNext()
    {
        // No bounds check; past the last stage GetStageData returns null.
        stageIndex++;
    }

    public static void SetCleared(int index)
    {
        worldData.StageDatas[index].cleared = 1;
    }

    /// <summary>
    /// ステージを自分のステージに複製して保存
    /// </summary>
    public static void CopyStage(StageData stageData)
    {
        // A JSON round trip builds a separate object, so editing the copy leaves the source stage
        // unchanged.
        GameMaster.GetSaveData().MyStageDatas.Add(JsonMapper.ToObject<StageData>(JsonMapper.ToJson(stageData)));
        GameMaster.SetSaveData();
    }

    /// <summary>
    /// ユーザーをフォロー(followがfalseなら解除)して、サーバーが受け付けたらsuccessを呼ぶ
    /// </summary>
    public static void UserFollow(MonoBehaviour parent, bool follow, UIButton button, string userId, VoidDelegate success, string userName, StringDelegate error = null)
    {
        var param = new Dictionary<string, string>();
        param.Add("access_token", string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
        param.Add("user_id", userId);
        param.Add("follow", follow ? "1" : "0");
        ApiManager.Request(parent, "/users/follow", param, (WWW response) => {
            IDictionary json = (IDictionary)Json.Deserialize(response.text);
            // Each response carries a new access token that replaces the stored one before the
            // button and callback are updated.
            SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)json["access_token"];
            // Following shows the button white, unfollowing grey.
            if (button != null) SetFollowButtonWhite(follow, button);
            if (success != null) success();
        }, error);
    }

    /// <summary>
    /// フォロー済ならフォローボタンを白色に(未フォローは灰色)
    /// </summary>
    public static void SetFollowButtonWhite(bool white, UIButton button)
    {
        var color = white ? Color.white : Color.grey;
        button.defaultColor = color;
        button.GetComponent<UISprite>().color = color;
    }
}
