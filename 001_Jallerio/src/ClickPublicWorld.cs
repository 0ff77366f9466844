/*
 * Clicking play stores this entry's world data in WorldManager, then calls SelectedWorldDelegate
 * if one is attached.
 */
using UnityEngine;
using Utilities.Jallerio;

public class ClickPublicWorld : BaseLogic
{
    [HideInInspector]
    private WorldData mWorldData;
    public VoidDelegate SelectedWorldDelegate;

    public void OnClickWorldPlay()
    {
        WorldManager.SetWorldData (mWorldData);

        if (SelectedWorldDelegate != null) {
            SelectedWorldDelegate ();
        }
    }
}
