/*
 * Shows a long list in a scroll view page by page, with 30 rows per page and at most 5 pages. Show
 * stores the view parts, the prefab, the data and a per-row callback, then starts page 1.
 * OnChangeScrollEvent starts the next page only when the scroll bar has reached its end and no
 * page is loading. The ShowWorldList coroutine drops rows by status and instantiates the current
 * page's rows, handing each one to the callback. It then repositions the grid and the scroll bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
    /// <summary>
    /// データの取得件数が多いスクロールビュー表示用に必要な付属処理をまとめたクラス
    /// </summary>
    public class DataScroller : MonoBehaviour 
	{
        private const int COUNT_OF_MAXLINE = 30;
        private const int MAXPAGE = 5;

        private UIScrollView _scrollView;
        private UIScrollBar _scrollBar;
        private UIGrid _uiGrid;
        private bool _isScrollDataLoading;
        private List<IDictionary> _originalData;
        private Action<GameObject, IDictionary> _addAction;
        private int _scrollIndex;
        private GameObject _prefab;

        /// <summary>
        /// 初期表示用処理
        /// </summary>
        /// <param name="scrollView"></param>
        /// <param name="scrollBar"></param>
        /// <param name="grid"></param>
        /// <param name="prefab"></param>
        /// <param name="data"></param>
        /// <param name="action"></param>
        public void Show(UIScrollView scrollView, UIScrollBar scrollBar, UIGrid grid, GameObject prefab, List<IDictionary> data, Action<GameObject, IDictionary> action)
        {
            this._scrollView = scrollView;
            this._scrollBar = scrollBar;
            this._uiGrid = grid;
            this._prefab = prefab;
            // Page numbers start at 1, and page 1 also clears the grid's old children.
            this._scrollIndex = 1;
            this._originalData = data;
            this._addAction = action;

            StartCoroutine(this.ShowWorldList(this._originalData));
        }

        /// <summary>
        /// スクロールイベント発生時のスクロールビュー更新処理
        /// </summary>
        public void OnChangeScrollEvent()
        {
            // Integer division gives the last page number. With 70 rows, (70 - 1) / 30 = 2, so
            // page 2 still starts page 3 but nothing follows page 3. An empty list gives (0 - 1) /
            // 30 = 0, which stops at once.
            if (this._isScrollDataLoading || this._originalData == null 
                || this._scrollIndex > (this._originalData.Count - 1)/COUNT_OF_MAXLINE 
                || this._scrollIndex >= MAXPAGE
                || this._scrollBar.value < 1f)
            {
                return;
            }
            _scrollIndex++;
            StartCoroutine(this.ShowWorldList(this._originalData));
        }

        /// <summary>
        /// WorldListを生成するメソッド
        /// </summary>
        /// <param name = "listData"></param>
        private IEnumerator ShowWorldList(List<IDictionary> listData)
        {
            _isScrollDataLoading = true;
            yield return null;
            //子の削除
            if (_scrollIndex == 1) DeleteAllChildren(_uiGrid);
            // This yield lets Unity finish the deferred Destroy calls, so on page 1 the childCount
            // check below starts from an empty grid.
            yield return null;
            var showPage = _scrollIndex;//コルーチンの表示直前のデータのページを保存しておく

            if (listData != null)
            {
                //投稿者削除のワールドを除外する
                var removeData = new List<IDictionary>();
                foreach (var item in listData)
                {
                    //status====0     投稿者削除のワールド
                    //status====99     規約違反のため、プレイ不可能のワールド
                    if ((string)item["status"] == "0" || (string)item["status"] == "99")
                    {
                        removeData.Add(item);
                    }
                }

                foreach (var item in removeData)
                {
                    // Rows are removed from the passed list itself, which Show stored as the
                    // original data, so later pages index into the already filtered list.
                    listData.Remove(item);
                }

                //各ワールドのプレハブを生成
                if (_uiGrid.transform.childCount < listData.Count && _uiGrid.transform.childCount < showPage * COUNT_OF_MAXLINE)
                {
                    var dialog = NowLoadingDialog.Create();

                    // With 70 items on page 2, 70-30 = 40 fill the page, so the limit is 30+30 = 60;
                    // on page 3 only 10 are left, so it is 70.
                    var limit = listData.Count - ((showPage - 1) * COUNT_OF_MAXLINE) < COUNT_OF_MAXLINE ? listData.Count : COUNT_OF_MAXLINE + (showPage - 1) * COUNT_OF_MAXLINE;

                    for (var i = (showPage - 1) * COUNT_OF_MAXLINE; i < limit; i++)
                    {
                        var pairData = listData[i];
                        // The instance is created without a parent; placing it is left to the
                        // callback.
                        var worldItem = Instantiate(_prefab);
                        this._addAction(worldItem, pairData);
                    }

                    yield return null;

                    _uiGrid.repositionNow = true;

                    //最初はスクロールバーを一番上にするために
                    //あとは最後の表示位置を参照
                    if (showPage == 1)
                    {
                        _scrollView.ResetPosition();
                        // Invoke calls the scroll view's method by name 0.1 seconds later, not in
                        // this frame.
                        _scrollView.Invoke("UpdateScrollbars", 0.1f);
                    }
                    else
                    {
                        // Puts the bar where the earlier pages ended, assuming pages of equal
                        // height: page 2 gives 1/2 = 0.5 and page 3 gives 2/3.
                        _scrollBar.value = (float)(showPage - 1) / showPage;
                        _scrollView.Invoke("UpdatePosition", 0.1f);
                    }

                    yield return null;

                    dialog.Dismiss();
                }
            }
            // Set from the start of the load, so scroll events meanwhile start no other page.
            _isScrollDataLoading = false;
        }

		public void DeleteAllChildren(UIGrid grid)
		{
			if (grid == null) return;
			foreach (Transform child in grid.transform)
			{
				Destroy(child.gameObject);
			}
		}
	}
}
