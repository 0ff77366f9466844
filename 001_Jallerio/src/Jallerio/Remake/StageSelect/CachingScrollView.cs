/*
 * Keeps a fixed set of empty container objects, one per cache slot, and shows one of them inside
 * the scroll view's grid at a time. Items are parented into a slot with ApplyItemToCache.
 * ApplyGrid parks every slot inactive under the scroll view's parent, then activates the chosen
 * slot, moves it under the grid and resets the scroll position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jallerio.Remake.StageSelect
{
	/// <summary>
	/// スクロールビューで管理するグリッドを一括で変更するクラス
	/// グリッドにはセル毎のPrefabを配置する
	/// </summary>
    public class CachingScrollView
    {
        private readonly UIScrollView _scrollView;
        private readonly List<GameObject> _cacheGrids;
        private readonly UIGrid _uiGrid;
        private readonly UIScrollBar _scrollBar;
        private readonly GameObject _shelterGameObject;

        public CachingScrollView(UIScrollView scrollView, UIGrid uiGrid, UIScrollBar scrollBar, int cacheCount)
        {
            _scrollView = scrollView;
            _uiGrid = uiGrid;
            _scrollBar = scrollBar;
            // Slots that are not on show are parked here, under the scroll view's parent rather
            // than inside the scroll view.
            _shelterGameObject = scrollView.transform.parent.gameObject;
            _cacheGrids = this.MakeChacheGrids(cacheCount);
        }
        
        /// <summary>
        /// 表示するグリッドを変更する
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GameObject ApplyGrid(int index)
        {
            this.MoveToShelter();
            // The index must lie in 0 to cacheCount - 1, or the list indexer throws.
            _cacheGrids[index].SetActive(true);
            _cacheGrids[index].transform.parent = this._uiGrid.gameObject.transform;
            _scrollView.ResetPosition();
            return _cacheGrids[index];
        }

        public void ApplyItemToCache(int index, List<GameObject> gameObjects)
        {
            var grid = _cacheGrids[index];
            // Items added to a slot that is not on show stay hidden until ApplyGrid shows that
            // slot.
            gameObjects.ForEach(o => this.AddChild(grid, o));
        }

        public void ApplyItemToCache(int index, GameObject child)
        {
            var parent = this._cacheGrids[index];
            this.AddChild(parent, child);
        }

        private void MoveToShelter()
        {
            _cacheGrids.ForEach(o =>
            {
                o.gameObject.transform.parent = _shelterGameObject.gameObject.transform;
                o.SetActive(false);
            });
        }

        private List<GameObject> MakeChacheGrids(int cacheCount)
        {
            var list = new List<GameObject>();
            for (var i = 0; i < cacheCount; i++)
            {
                var parent = new GameObject();
                parent.name = string.Format("Shelter{0}GameObject", i);
                parent.gameObject.transform.parent = _scrollView.gameObject.transform;
                // New slots start inactive under the scroll view; the first ApplyGrid moves all of
                // them to the shelter.
                parent.SetActive(false);
                list.Add(parent);
            }
            return list;
        }

        private void AddChild(GameObject parent, GameObject child)
        {
            child.transform.parent = parent.transform;
        }

		public void DeleteAllChildren(int index)
		{
			var grid = this._cacheGrids[index];
			foreach (Transform child in grid.transform)
			{
				Object.Destroy(child.gameObject);
			}
		}
    }
}
