/*
 * Holds a world's data and its list index for a play entry.
 */
using UnityEngine;

public class ClickWorldPlay : BaseLogic
{
    [HideInInspector]
    public WorldData mWorldData;

    public int index;
}
