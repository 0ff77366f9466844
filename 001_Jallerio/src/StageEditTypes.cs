/// <summary>
/// エディットの選択状態(消しゴム、プレイヤー位置の編集)。Canceledは消しゴムを選んで一時的に外した状態
/// </summary>
public enum SelectState
{
    Unselected,
    Selected,
    Canceled,
}

/// <summary>
/// 編集するレイヤー。STAGEはステージのパーツ(StageData.data)、FRAMEは背景の飾り(StageData.bg_data)
/// </summary>
public enum StageLayer
{
    STAGE,
    FRAME,
}
