/*
 * A mutable pair of integer map coordinates that can be compared with integers, another point or a
 * Vector2.
 */
using UnityEngine;

/*! @brief  マップ上の座標 */
public struct MapPoint
{
    public int x;
    public int y;

    public void SetPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public bool Equals(int x, int y)
    {
        return this.x == x && this.y == y;
    }

    public bool Equals(MapPoint point)
    {
        return this.x == point.x && this.y == point.y;
    }

    public bool Equals(Vector2 vec)
    {
        // The casts truncate toward zero, so (3.9, -0.5) matches (3, 0).
        return (int)vec.x == this.x && (int)vec.y == this.y;
    }
}
