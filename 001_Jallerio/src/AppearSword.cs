/*
 * Cycles a sword gimmick between hidden and extended states, switching a SpriteStudio animation
 * and a 2D collider in step. Start runs as an endless coroutine. It waits WaitTime, then plays
 * Knife_out with the collider on and AppearEnd as the end callback. After AppearTime it plays
 * Knife_in with DisableEnd as the end callback and turns the collider off 0.2 seconds later. Each
 * callback clears FunctionPlayEnd before starting its resting animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppearSword : MonoBehaviour
{

    public BoxCollider2D col;
    public Script_SpriteStudio_Root ssPartsRoot;
    public float AppearTime = 2.0f;
    public float WaitTime = 2.0f;
    public string prefix = "wai";
    
    /// <summary>
    /// With the defaults the collider is off until 2 s, on from 2 s and off again at about 4.2 s,
    /// and the next extension starts at 6 s.
    /// </summary>
    IEnumerator Start()
    {
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation(prefix + "_Knife_nasi"),
                                        -1,
                                        -1,
                                        0.0f,
                                        Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                                        "",
                                        int.MinValue,
                                        "",
                                        int.MaxValue);

        col.enabled = false;
        while (true)
        {

            yield return new WaitForSeconds(WaitTime);
            // The callback is set before the out animation starts, so it is already in place for
            // that animation.
            ssPartsRoot.FunctionPlayEnd = AppearEnd;
            col.enabled = true;
            ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation("Knife_out"),
                                 1,
                                 -1,
                                 0.0f,
                                 Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                                 "",
                                 int.MinValue,
                                 "",
                                 int.MaxValue);

            // The sound effect is skipped while the current scene is StageEdit.
            if (Application.loadedLevelName != "StageEdit")
            {
                SoundManager.PlaySE("Gimmick063");
            }

            yield return new WaitForSeconds(AppearTime);

			// The collider stays active for 0.2 s into the retract animation instead of being cut
			// off the moment it starts.
			CoroutineCommon.CallWaitForSeconds (0.2f, () => {
				col.enabled = false;
			});

			ssPartsRoot.FunctionPlayEnd = DisableEnd;
            ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation("Knife_in"),
                                     1,
                                     -1,
                                     0.0f,
                                     Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                                     "",
                                     int.MinValue,
                                     "",
                                     int.MaxValue);


        }
    }

    public bool DisableEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // FunctionPlayEnd is cleared first so the resting animation that follows does not call
        // this method again.
        ssPartsRoot.FunctionPlayEnd = null;
        col.enabled = false;
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation(prefix +"_Knife_nasi"),
                                -1,
                                -1,
                                0.0f,
                                Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                                "",
                                int.MinValue,
                                "",
                                int.MaxValue);
        return true;
    }

    public bool AppearEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        // FunctionPlayEnd is cleared first so the extended resting animation that follows does not
        // call this method again.
        ssPartsRoot.FunctionPlayEnd = null;
        col.enabled = true;
        ssPartsRoot.AnimationPlay(ssPartsRoot.IndexGetAnimation(prefix +"_Knife_ari"),
                                -1,
                                -1,
                                0.0f,
                                Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                                "",
                                int.MinValue,
                                "",
                                int.MaxValue);
        return true;
    }
}
