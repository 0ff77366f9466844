/*
 * Adds a world detail panel reference to the follower world list.
 */
using UnityEngine;

/// <summary>
/// マイページから開くワールド一覧パネル(選んだワールドの詳細パネルつき)
/// </summary>
public class MyPageWorldListPanel : FollowerWorldListPanel
{
	public WorldDetailPanel detailPanel;
}
