/*
 * Stores the given time, truncated toward zero to a whole number.
 */
using UnityEngine;

/// <summary>
/// ドラム式の数字選択(分・秒)
/// </summary>
public class DrumUIItem : MonoBehaviour
{
    public int _time;

    public void Create(float time)
    {
        _time = (int)time;
    }
}
