/*
 * Keeps a fixed group of two, three, four or any number of objects and marks at most one as
 * chosen. Select calls a caller-supplied apply callback on every member in declaration order,
 * passing true for the member at the chosen index and false for the rest. An index outside the
 * group passes false to all of them, which clears the selection. The fixed-size selectors also
 * expose members by index and by First/Second-style properties, where an out-of-range index reads
 * as null.
 */
using System;
using UniRx;

public sealed class BinaryObjectSelector<T>
    where T : class
{
    /// <summary>
    /// Called once per member with whether it is the selected one; what selecting means is left
    /// entirely to this callback.
    /// </summary>
    private readonly Action<T, bool> apply;
    private readonly T first;
    private readonly T second;

    public BinaryObjectSelector(Action<T, bool> apply, T first, T second)
    {
        this.apply = apply;
        this.first = first;
        this.second = second;
    }

    /// <summary>
    /// 0 gives first and 1 gives second; any other index gives null instead of throwing.
    /// </summary>
    public T this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return first;
                case 1:
                    return second;
                default:
                    return null;
            }
        }
    }

    public T First
    {
        get { return first; }
    }

    public T Second
    {
        get { return second; }
    }

    /// <summary>
    /// Members are always visited first then second, whatever the index: Select(1) calls
    /// apply(first, false) and then apply(second, true).
    /// </summary>
    public void Select(int index)
    {
        switch (index)
        {
            case 0:
                apply(first, true);
                apply(second, false);
                break;
            case 1:
                apply(first, false);
                apply(second, true);
                break;
            // Any other index, such as -1, deselects both.
            default:
                apply(first, false);
                apply(second, false);
                break;
        }
    }
}

/// <summary>
/// Three-member form of the same pattern; Select(2) calls apply with false, false, true in that
/// order.
/// </summary>
public sealed class TrinaryObjectSelector<T>
    where T : class
{
    private readonly Action<T, bool> apply;
    private readonly T first;
    private readonly T second;
    private readonly T third;

    public TrinaryObjectSelector(Action<T, bool> apply, T first, T second, T third)
    {
        this.apply = apply;
        this.first = first;
        this.second = second;
        this.third = third;
    }

    /// <summary>
    /// An index of 3 or a negative index gives null.
    /// </summary>
    public T this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return first;
                case 1:
                    return second;
                case 2:
                    return third;
                default:
                    return null;
            }
        }
    }

    public T First
    {
        get { return first; }
    }

    public T Second
    {
        get { return second; }
    }

    public T Third
    {
        get { return third; }
    }

    public void Select(int index)
    {
        switch (index)
        {
            case 0:
                apply(first, true);
                apply(second, false);
                apply(third, false);
                break;
            case 1:
                apply(first, false);
                apply(second, true);
                apply(third, false);
                break;
            case 2:
                apply(first, false);
                apply(second, false);
                apply(third, true);
                break;
            // An out-of-range index deselects all three.
            default:
                apply(first, false);
                apply(second, false);
                apply(third, false);
                break;
        }
    }
}

/// <summary>
/// Four-member form of the same pattern; Select(3) calls apply with false, false, false, true.
/// </summary>
public sealed class QuaternaryObjectSelector<T>
    where T : class
{
    private readonly Action<T, bool> apply;
    private readonly T first;
    private readonly T second;
    private readonly T third;
    private readonly T fourth;

    public QuaternaryObjectSelector(Action<T, bool> apply, T first, T second, T third, T fourth)
    {
        this.apply = apply;
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    /// <summary>
    /// Indexes 0 to 3 map to the four members; anything else gives null.
    /// </summary>
    public T this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return first;
                case 1:
                    return second;
                case 2:
                    return third;
                case 3:
                    return fourth;
                default:
                    return null;
            }
        }
    }

    public T First
    {
        get { return first; }
    }

    public T Second
    {
        get { return second; }
    }

    public T Third
    {
        get { return third; }
    }

    public T Fourth
    {
        get { return fourth; }
    }

    public void Select(int index)
    {
        switch (index)
        {
            case 0:
                apply(first, true);
                apply(second, false);
                apply(third, false);
                apply(fourth, false);
                break;
            case 1:
                apply(first, false);
                apply(second, true);
                apply(third, false);
                apply(fourth, false);
                break;
            case 2:
                apply(first, false);
                apply(second, false);
                apply(third, true);
                apply(fourth, false);
                break;
            case 3:
                apply(first, false);
                apply(second, false);
                apply(third, false);
                apply(fourth, true);
                break;
            // An out-of-range index deselects all four.
            default:
                apply(first, false);
                apply(second, false);
                apply(third, false);
                apply(fourth, false);
                break;
        }
    }
}

/// <summary>
/// Any number of members, passed as params; with no members, Select makes no calls.
/// </summary>
public sealed class NaryGameObjectSelector<T>
    where T : class
{
    private readonly Action<T, bool> apply;
    private readonly T[] gameObjects;

    public NaryGameObjectSelector(Action<T, bool> apply, params T[] gameObjects)
    {
        this.apply = apply;
        // The array is copied, so later changes to the caller's array do not alter the group;
        // passing a null array throws here.
        this.gameObjects = new T[gameObjects.Length];
        Array.Copy(gameObjects, this.gameObjects, gameObjects.Length);
    }

    public T this[int index]
    {
        // Unlike the fixed-size selectors, an out-of-range index throws IndexOutOfRangeException
        // rather than returning null.
        get { return gameObjects[index]; }
    }

    public void Select(int index)
    {
        for (int i = 0; i < this.gameObjects.Length; ++i)
        {
            // An index outside the array matches no position, so every member gets false; an
            // object stored at two positions gets one call per position.
            apply(this.gameObjects[i], i == index);
        }
    }
}
