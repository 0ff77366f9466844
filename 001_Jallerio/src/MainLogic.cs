/*
 * Builds the world edit list when the scene starts: one item per saved world wired to the edit and
 * play handlers, plus an add item while the world count is under the level-based slot limit.
 * Adding creates and saves a one-stage world, selects it in WorldManager and loads the stage
 * editor; play sets test-play mode and loads the level scene after a confirmation dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// ワールド編集の一覧(Mainシーン)
/// 自分のワールド(SaveData.WorldDatas)を並べ、ステージレベルで決まる数(StageLevelUtils.WorldSlotLimit)までは追加ボタンを出す
/// 編集はワールドの最初のステージから、プレイはワールドのテストプレイ(終わるとこの画面に戻る)
/// </summary>
public class MainLogic : BaseLogic
{
    public UIGrid grid;
    public GameObject worldEditItemPrefab;
    public GameObject worldEditAddItemPrefab;

    protected override void Start()
    {
        base.Start();
        SoundManager.PlayBGM("Main");
        GameMaster.SetHeader(false);

        // テストプレイでクリアしたステージ(WorldManager.SetCleared)を保存する
        if (WorldManager.IsWorldSetClearedStage)
        {
            // Cleared before saving so the save runs once per return from test play.
            WorldManager.IsWorldSetClearedStage = false;
            GameMaster.SetSaveData();
        }

        var saveData = GameMaster.GetSaveData();
        foreach (var world in saveData.WorldDatas)
        {
            var item = NGUITools.AddChild(grid.gameObject, worldEditItemPrefab).GetComponent<WorldEditItem>();
            item.WorldData = world;
            item.SelectEditDelegate = OnSelectEdit;
            item.SelectPlayDelegate = OnSelectPlay;
        }
        // Example: with a limit of 3, two saved worlds still show the add item and three hide it.
        if (saveData.WorldDatas.Count < StageLevelUtils.WorldSlotLimit(saveData.stage_level))
        {
            NGUITools.AddChild(grid.gameObject, worldEditAddItemPrefab).GetComponent<WorldEditAddItem>().SelectAddDelegate = OnSelectAdd;
        }
        grid.Reposition();
    }

    void OnSelectEdit()
    {
        // Clicks during a fade are ignored so a second scene load does not start.
        if (FadeManager.IsFading) return;
        SoundManager.PlaySE("ButtonPositive");
        myLoadLevel(SceneName.StageEdit, 0.3f);
    }

    void OnSelectPlay()
    {
        GameMaster.SetGameMode(GameMode.WorldTestPlay);
        WorldDetailPanel.ShowGotoStageDialog(() => myLoadLevel(SceneName.Level, 0.3f));
    }

    /// <summary>
    /// ステージが一つのワールドを作って保存し、そのステージを編集する
    /// </summary>
    void OnSelectAdd()
    {
        if (FadeManager.IsFading) return;
        SoundManager.PlaySE("ButtonPositive");
        var worlds = GameMaster.GetSaveData().WorldDatas;
        // The default name ends with the new world's position, e.g. with three worlds saved the
        // new one gets the localized prefix plus 4.
        var world = new WorldData { name = Localization.Get("MainNewWorldName") + (worlds.Count + 1) };
        world.created = world.updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        world.StageDatas.Add(StageEditLogic.NewStage(1));
        // Added and saved before the scene change, so the new world is already in the save data
        // when the editor opens.
        worlds.Add(world);
        GameMaster.SetSaveData();
        WorldManager.SetWorldData(world);
        myLoadLevel(SceneName.StageEdit, 0.3f);
    }
}
