/*
 * Fills the search result list through DataScroller with one of two row prefabs. The official and
 * user entry points differ only in the prefab, and each created row is parented to the grid, reset
 * in scale and local position, then handed with its data dictionary to the caller's action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
    /// <summary>
    /// 検索結果のスクロールビュー。公式とユーザーのワールドで行のプレハブを替え、DataScrollerでグリッドに並べる
    /// </summary>
    public class SearchScrollView : MonoBehaviour
    {
        public UIScrollView scrollView;
        public UIScrollBar scrollBar;
        public UIGrid grid;
        public DataScroller dataScroller;

        public GameObject officialItemPrefab;
        public GameObject userItemPrefab;

        public void ApplyOfficialContent(List<IDictionary> data, Action<GameObject, IDictionary> action)
        {
            Apply(officialItemPrefab, data, action);
        }

        public void ApplyUserContent(List<IDictionary> data, Action<GameObject, IDictionary> action)
        {
            Apply(userItemPrefab, data, action);
        }

        private void Apply(GameObject prefab, List<IDictionary> data, Action<GameObject, IDictionary> action)
        {
            dataScroller.Show(scrollView, scrollBar, grid, prefab, data, (go, dictionary) =>
            {
                // SetParent keeps the world position, so scale and local position are reset
                // afterwards to seat the row in grid space before the caller fills it.
                go.SetParent(grid.gameObject);
                go.ResetScale();
                go.ResetLocalPosition();
                action(go, dictionary);
            });
        }
    }
}
