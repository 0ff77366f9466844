using System;
using UnityEngine;

public static class GridUtils
{
    /// <summary>
    /// Makes the grid hold count children: missing ones are created by create(index) and put under the grid, extra
    /// ones from the end are removed, then the grid lays them out again.
    /// </summary>
    public static void AddOrRemoveChildren(UIGrid grid, int count, Func<int, GameObject> create)
    {
        var children = grid.GetChildList();
        for (int i = children.Count - 1; i >= count; i--)
        {
            // 同じフレームで数え直せるよう、先に外してから破棄する
            children[i].parent = null;
            UnityEngine.Object.Destroy(children[i].gameObject);
        }
        for (int i = children.Count; i < count; i++)
        {
            create(i).transform.SetParent(grid.transform, false);
        }
        grid.Reposition();
    }
}
