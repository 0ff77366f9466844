/// <summary>
/// ステージレベルに関するユーティリティメソッド群
/// </summary>
public static class StageLevelUtils
{
    public const int StagesPerWorld = 4;

    /// <summary>
    /// ワールドの出荷限界数を取得
    /// </summary>
    /// <param name="stageLevel">ステージレベル</param>
    /// <returns>出荷限界数</returns>
    public static int WorldSlotLimit(int stageLevel)
    {
        // For example, stage level 1 gives 3 per world, and so 12 per stage.
        return stageLevel + 2;
    }

    /// <summary>
    /// ステージの出荷限界数を取得
    /// </summary>
    /// <param name="stageLevel">ステージレベル</param>
    /// <returns>出荷限界数</returns>
    public static int StageSlotLimit(int stageLevel)
    {
        return WorldSlotLimit(stageLevel) * StagesPerWorld;
    }

    /// <summary>
    /// ステージレベルを1つ上げるのに必要なお金
    /// </summary>
    public static int LevelUpCost(int stageLevel)
    {
        // The cost is fixed at 2000 for every level, and stageLevel is not read.
        return 2000;
    }
}
