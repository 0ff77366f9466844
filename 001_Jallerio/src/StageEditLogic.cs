/*
 * Drives the stage editor. Start builds two equal-sized grids of placed objects: the stage layer
 * from parts MapGenerator already spawned, and the frame layer from bg_data. It also fills the
 * palette. Edit calls turn world positions into cells with Cell and act on whichever layer
 * SetLayer last chose, and PutParts enforces per-stage counts. Apply writes both grids back as
 * text rows from top to bottom, and Save adds timestamps and persists them. Stage switching, test
 * play and upload each save or apply first, then load another scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// ステージ編集画面(StageEditシーンのオブジェクト"Logic")
/// WorldManagerで選んだワールドのステージを、ステージ(data)と飾り(bg_data)の二つのレイヤーの格子で編集する
/// 格子はMapGeneratorが読む形式(上の行から改行区切り、行の中はカンマ区切り、"0"は何もなし)で保存する
/// 1ステージに置けるのはコイン50、コインボックス3、敵100まで(Config)
/// </summary>
public class StageEditLogic : BaseLogic
{
    /// <summary>
    /// 新しいステージの高さ(マス)。横幅はエリアの横幅(WorldManager.StageWidth)
    /// </summary>
    public const int DefaultStageRows = 14;

    /// <summary>
    /// パレットに並ぶパーツのカテゴリ
    /// </summary>
    private static readonly string[] PaletteCategories = { PartsCategory.Block, PartsCategory.Enemy, PartsCategory.Gimmick, PartsCategory.BGSeal, PartsCategory.Other };

    public MapGenerator mapGenerator;       // ステージレイヤー(シーンの読み込みでパーツが並ぶ)
    public GameObject frameContainer;       // 飾りレイヤー
    public StageEditCamera editCamera;
    public UIGrid partsGrid;                // パレット
    public GameObject partsPrefab;          // パレットのボタン(ClickParts)
    public ClickParts eraserParts;          // 消しゴム(パーツキー"0")
    public UIButton deleteButton;           // 消しゴムのボタン(選択中は黄色)
    public UI2DSprite selectedPartsImage;   // 選んだパーツ
    public GameObject playerPosition;       // プレイヤーのスタート位置
    public UILabel stageTimeLabel;
    public TimePanel timePanel;

    /// <summary>
    /// 持ち上げたパーツの大きさ
    /// </summary>
    public float DraggingScale = 1.2f;

    [NonSerialized] public ClickParts currentParts;
    [NonSerialized] public string OldPartkey;
    [NonSerialized] public SelectState SelectedStateEditPlayerPos;
    [NonSerialized] public bool isTouchUIFrame;
    [NonSerialized] public bool isTouchMove;
    [NonSerialized] public bool isClickingEraser;
    /// <summary>
    /// Time limit being edited; copied from the stage data in Awake and written back by Apply.
    /// </summary>
    [NonSerialized] public int stageTime;

    /// <summary>
    /// The selected stage's object itself (GetStageData returns a reference), so writes here change
    /// the world data held by WorldManager.
    /// </summary>
    private StageData stageData;
    private StageLayer layer = StageLayer.STAGE;
    /// <summary>
    /// One array per layer, indexed [column, row] with row 0 at the bottom; both layers take the
    /// stage layer's size, and a null entry is an empty cell.
    /// </summary>
    private readonly Dictionary<StageLayer, GameObject[,]> grids = new Dictionary<StageLayer, GameObject[,]>();

    void Awake()
    {
        // Read in Awake so stageData is set before Start or any edit call uses it.
        stageData = WorldManager.GetStageData();
        stageTime = stageData.time;
    }

    protected override void Start()
    {
        base.Start();
        SoundManager.PlayBGM("Edit");
        GameMaster.SetHeader(false);

        // シーンの読み込みでMapGeneratorが並べたパーツと、飾りのパーツを格子に入れる
        int columns = Mathf.RoundToInt(mapGenerator.xMax / MapGenerator.CellSize), rows = Mathf.RoundToInt(mapGenerator.yMax / MapGenerator.CellSize);
        grids[StageLayer.STAGE] = new GameObject[columns, rows];
        grids[StageLayer.FRAME] = new GameObject[columns, rows];
        // Each already spawned part goes into the cell nearest its position; a part outside the
        // grid is not entered, so Serialize never writes it.
        foreach (Transform part in mapGenerator.stageContainer.transform)
        {
            int column, row;
            if (Cell(part.position, out column, out row)) grids[StageLayer.STAGE][column, row] = part.gameObject;
        }
        // Carriage returns are stripped and blank lines dropped, so the first remaining line is
        // the top row; lines and keys beyond the grid are ignored.
        string[] lines = stageData.bg_data.Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int line = 0; line < lines.Length && line < rows; line++)
        {
            string[] keys = lines[line].Split(',');
            for (int column = 0; column < keys.Length && column < columns; column++) Put(StageLayer.FRAME, keys[column].Trim(), column, rows - 1 - line);
        }

        // パレット
        foreach (var master in PartsManager.ShowableItems().Where(m => PaletteCategories.Contains(m.CategoryId.ToString())))
        {
            var item = NGUITools.AddChild(partsGrid.gameObject, partsPrefab);
            var clickParts = item.GetComponent<ClickParts>();
            item.name = clickParts.partsKey = master.PartsKey.ToString();
            clickParts.image.sprite2D = PartsManager.GetSprite(clickParts.partsKey);
            clickParts.longPressDelegate = ShowPartsDetail;
        }
        // Lays out the buttons added above.
        partsGrid.Reposition();

        playerPosition.transform.position = new Vector3(stageData.start_x, stageData.start_y, 0f);
        stageTimeLabel.text = GameManager.ExchangeTimeScore(stageTime, true, string.Empty, 500f);
        editCamera.ResetCameraPosition();
    }

    //----------------------------------------------------------------------------
    //	ClickPartsから
    //----------------------------------------------------------------------------
    public void SetLayer(StageLayer stageLayer)
    {
        layer = stageLayer;
    }

    public void SetPartsItem(GameObject item, Parts parts)
    {
        selectedPartsImage.sprite2D = parts.sprite;
    }

    /// <summary>
    /// 選んでいたパレットのボタンを選んでいない見た目に戻す
    /// </summary>
    public void ResetSelectedAnimation()
    {
        // Nothing to reset when no button is selected or it has no Animator.
        if (currentParts == null || currentParts.anime == null) return;
        currentParts.anime.SetBool("PlayAnimation", false);
        currentParts.imgRareFrame.color = Color.white;
        currentParts.GetComponent<UIButton>().defaultColor = Color.white;
    }

    /// <summary>
    /// プレイヤー位置の編集を切り替える(消しゴムで外したCanceledからは編集中に戻る)
    /// </summary>
    public void clickEditPos()
    {
        SelectedStateEditPlayerPos = SelectedStateEditPlayerPos == SelectState.Selected ? SelectState.Unselected : SelectState.Selected;
    }

    public void setDeleteSprite()
    {
        eraserParts.SetSprite();
    }

    /// <summary>
    /// Long-press handler for palette buttons: shows the part's name and description in a dialog.
    /// </summary>
    void ShowPartsDetail(string partsKey)
    {
        var parts = PartsManager.FindPartsFromCache(partsKey);
        DefaultDialog.ShowDialog(parts.GetName(), parts.GetDiscription());
    }

    //----------------------------------------------------------------------------
    //	EditItemから(位置はワールド座標、パーツは編集中のレイヤー)
    //----------------------------------------------------------------------------
    public GameObject PartsAt(Vector3 position)
    {
        int column, row;
        // Reads the current layer; a position outside the grid gives null rather than an index
        // exception.
        return Cell(position, out column, out row) ? grids[layer][column, row] : null;
    }

    /// <summary>
    /// パーツを置く(あったパーツと置き換える)。1ステージの上限を超えるなら置かない
    /// </summary>
    public void PutParts(string partsKey, Vector3 position)
    {
        int column, row;
        if (!Cell(position, out column, out row)) return;
        var old = grids[layer][column, row];
        // Placing the same key again does nothing, so it neither plays a sound nor counts against
        // a limit.
        if (old != null && old.name == partsKey) return;
        int max = MaxCount(partsKey);
        // Counts parts in the same limit group on the current layer, leaving out the part being
        // replaced. With 100 enemies and a limit of 100, swapping one enemy for another counts 99
        // and goes ahead, while a 101st on an empty cell counts 100 and is refused.
        if (max > 0 && grids[layer].Cast<GameObject>().Count(p => p != null && p != old && IsSameLimit(p.name, partsKey)) >= max)
        {
            SoundManager.PlaySE("Error");
            DefaultDialog.ShowDialog(Localization.Get("edit_screen_parts_limit"), max.ToString());
            return;
        }
        // The old object is destroyed only after the limit check passes, so a refused placement
        // leaves the cell as it was.
        if (old != null) Destroy(old);
        Put(layer, partsKey, column, row);
        SoundManager.PlaySE("PlaceItem");
    }

    public void EraseParts(Vector3 position)
    {
        var part = PartsAt(position);
        if (part == null) return;
        int column, row;
        // PartsAt found a part, so the cell is in range here.
        Cell(position, out column, out row);
        grids[layer][column, row] = null;
        Destroy(part);
        SoundManager.PlaySE("DeleteItem");
    }

    /// <summary>
    /// パーツを空いたマスへ動かす(動かす先が格子の外か、パーツがあるなら動かさない)
    /// </summary>
    public void MoveParts(Vector3 from, Vector3 to)
    {
        int column, row, toColumn, toRow;
        // Stops if either position is off the grid or the target cell is taken, which also stops a
        // part being moved onto its own cell.
        if (!Cell(from, out column, out row) || !Cell(to, out toColumn, out toRow) || grids[layer][toColumn, toRow] != null) return;
        var part = grids[layer][toColumn, toRow] = grids[layer][column, row];
        grids[layer][column, row] = null;
        // Cells map to local positions at multiples of CellSize, the inverse of Cell.
        part.transform.localPosition = new Vector3(toColumn * MapGenerator.CellSize, toRow * MapGenerator.CellSize, 0f);
        SoundManager.PlaySE("PlaceItem");
    }

    public void SetStartPosition(Vector3 position)
    {
        int column, row;
        if (!Cell(position, out column, out row)) return;
        // The start snaps to the nearest cell; a touch 3.4 cells right of the container gives
        // start_x = 3 * CellSize.
        stageData.start_x = column * MapGenerator.CellSize;
        stageData.start_y = row * MapGenerator.CellSize;
        playerPosition.transform.position = new Vector3(stageData.start_x, stageData.start_y, 0f);
        SoundManager.PlaySE("PlaceItem");
    }

    /// <summary>
    /// 1ステージに置ける数(上限のないパーツは0)
    /// </summary>
    static int MaxCount(string partsKey)
    {
        // Coins and coin boxes each have their own limit, and every enemy part shares one.
        if (partsKey == DefaultPartsKey.Coin) return Config.StageCoinMaxCount;
        if (partsKey == DefaultPartsKey.CoinBox) return Config.StageCoinBoxMaxCount;
        return IsEnemy(partsKey) ? Config.StageEnemyMaxCount : 0;
    }

    static bool IsEnemy(string partsKey)
    {
        return PartsManager.FindPartsFromCache(partsKey).category == PartsCategory.Enemy;
    }

    static bool IsSameLimit(string partsKey, string other)
    {
        // Enemies of different kinds count together, so any two enemy keys share the enemy limit;
        // other parts count only against their own key.
        return partsKey == other || (IsEnemy(partsKey) && IsEnemy(other));
    }

    /// <summary>
    /// Rounds the offset from the stage container to the nearest cell, so an offset of 2.6 cells
    /// gives index 3. The out values are set even when the result is false. The stage layer's size
    /// bounds both layers.
    /// </summary>
    bool Cell(Vector3 position, out int column, out int row)
    {
        var grid = grids[StageLayer.STAGE];
        column = Mathf.RoundToInt((position.x - mapGenerator.stageContainer.transform.position.x) / MapGenerator.CellSize);
        row = Mathf.RoundToInt((position.y - mapGenerator.stageContainer.transform.position.y) / MapGenerator.CellSize);
        return column >= 0 && row >= 0 && column < grid.GetLength(0) && row < grid.GetLength(1);
    }

    void Put(StageLayer stageLayer, string partsKey, int column, int row)
    {
        // Empty and eraser keys stand for an empty cell and spawn nothing.
        if (partsKey == "" || partsKey == DefaultPartsKey.Eraser) return;
        var container = stageLayer == StageLayer.STAGE ? mapGenerator.stageContainer : frameContainer;
        // The prefab is loaded from Resources/Parts by key and the instance is renamed to the bare
        // key, because Serialize and the limit checks read keys from object names.
        var part = Instantiate(Resources.Load<GameObject>("Parts/" + partsKey), container.transform);
        part.name = partsKey;
        part.transform.localPosition = new Vector3(column * MapGenerator.CellSize, row * MapGenerator.CellSize, 0f);
        grids[stageLayer][column, row] = part;
    }

    //----------------------------------------------------------------------------
    //	ボタン
    //----------------------------------------------------------------------------
    public void OnClickTime()
    {
        SoundManager.PlaySE("ButtonPositive");
        timePanel.Show();
    }

    public void OnClickSave()
    {
        Save();
        SoundManager.PlaySE("ButtonPositive");
    }

    /// <summary>
    /// 保存してワールドの一覧へ
    /// </summary>
    public void OnClickBack()
    {
        // Ignored while a fade is running, so a second tap cannot save and start another load.
        if (FadeManager.IsFading) return;
        Save();
        SoundManager.PlaySE("ButtonNegative");
        myLoadLevel(SceneName.Main, 0.3f, null, AdConfig.Interstitial.EditEnd());
    }

    /// <summary>
    /// 編集中のステージをテストプレイ(残機0、終わるとこの画面に戻る)
    /// </summary>
    public void OnClickTestPlay()
    {
        if (FadeManager.IsFading) return;
        SoundManager.PlaySE("ButtonPositive");
        // Applies without saving: the grids reach the stage data in memory, but the save file and
        // timestamps stay untouched.
        Apply();
        GameMaster.InstanceReference.SelectStageNo = WorldManager.GetStageIndex();
        GameMaster.SetGameMode(GameMode.PlayTest);
        GameManager.WorldStart();
        WorldManager.SelectStageData(GameMaster.InstanceReference.SelectStageNo);
        GameManager.InstanceReference.Retry = false;
        myLoadLevel(SceneName.Level, 0.3f);
    }

    /// <summary>
    /// ワールドのステージを選んで編集する。ステージ数と同じ番号ならステージを足す(1ワールドStageLevelUtils.StagesPerWorldまで)
    /// </summary>
    public void SelectStage(int index)
    {
        var world = WorldManager.GetWorldData();
        // Accepts any existing stage, or an index equal to the count to append one, below
        // StagesPerWorld. With 3 stages, 3 adds a fourth and 4 is refused.
        if (FadeManager.IsFading || index < 0 || index > world.StageDatas.Count || index >= StageLevelUtils.StagesPerWorld) return;
        // A new stage takes the current stage's area type.
        if (index == world.StageDatas.Count) world.StageDatas.Add(NewStage(stageData.area_type_no));
        // Saves the stage being left before switching; reloading the scene lets Awake read the
        // newly selected stage.
        Save();
        WorldManager.SelectStageData(index);
        myLoadLevel(SceneName.StageEdit, 0.3f);
    }

    /// <summary>
    /// 保存して、ワールドをアップロードする(確認ダイアログのOKで送り、ワールドの一覧へ)
    /// </summary>
    public void OnClickUpload()
    {
        Save();
        SoundManager.PlaySE("ButtonPositive");
        var world = WorldManager.GetWorldData();
        var dialog = UploadConfirmDialog.Create();
        // The upload starts only on OK, and the subscription ends when the dialog is destroyed. On
        // success the world gets its server id, the upload count is saved and the main scene
        // loads.
        dialog.ObserveOKClick().TakeUntilDestroy(dialog.gameObject).Subscribe(_ =>
            ObservableApis.UploadWorld(GameMaster.InstanceReference, world)
                .CatchIgnore((ApiErrorException e) => { })
                .Subscribe(root =>
                {
                    world.id = root.GetString("game_id");
                    GameMaster.GetSaveData().uploadCount++;
                    GameMaster.SetSaveData();
                    Destroy(dialog.gameObject);
                    myLoadLevel(SceneName.Main, 0.3f, null, AdConfig.Interstitial.WorldUpload());
                }));
    }

    //----------------------------------------------------------------------------
    //	保存
    //----------------------------------------------------------------------------
    /// <summary>
    /// 格子と時間をステージデータに書く
    /// </summary>
    void Apply()
    {
        stageData.data = Serialize(StageLayer.STAGE);
        // An empty frame layer is saved as an empty string rather than as rows of eraser keys.
        stageData.bg_data = grids[StageLayer.FRAME].Cast<GameObject>().Any(p => p != null) ? Serialize(StageLayer.FRAME) : string.Empty;
        stageData.time = stageTime;
    }

    void Save()
    {
        Apply();
        // The world and the stage get the same local timestamp before the save data is written.
        WorldManager.GetWorldData().updated = stageData.updated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        GameMaster.SetSaveData();
    }

    string Serialize(StageLayer stageLayer)
    {
        var grid = grids[stageLayer];
        int rows = grid.GetLength(1);
        // Builds rows from top to bottom with comma-joined keys, writing the eraser key for empty
        // cells. A 3x2 grid with one part P in the top-left gives P,0,0 then 0,0,0.
        return string.Join("\n", Enumerable.Range(0, rows).Select(line => string.Join(",",
            Enumerable.Range(0, grid.GetLength(0)).Select(column => grid[column, rows - 1 - line] != null ? grid[column, rows - 1 - line].name : DefaultPartsKey.Eraser).ToArray())).ToArray());
    }

    /// <summary>
    /// 新しいステージ(エリアの大きさの何もない格子、プレイヤーは最初の位置)
    /// </summary>
    public static StageData NewStage(int areaTypeNo)
    {
        string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // A row holds as many eraser keys as the area's StageWidth entry; the row count is
        // DefaultStageRows times the area's vertical size, for example 28 when that size is 2.
        string row = string.Join(",", Enumerable.Repeat(DefaultPartsKey.Eraser, (int)WorldManager.StageWidth[areaTypeNo - 1]).ToArray());
        return new StageData
        {
            area_type_no = areaTypeNo,
            start_x = Config.PlayerDefaultPositionX,
            start_y = Config.PlayerDefaultPositionY,
            data = string.Join("\n", Enumerable.Repeat(row, (int)(DefaultStageRows * new StageSize(areaTypeNo).Vertical)).ToArray()),
            created = now,
            updated = now,
        };
    }
}
