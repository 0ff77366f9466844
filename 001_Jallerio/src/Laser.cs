/*
 * Plays Laser_Start, then Laser, then Laser_End, then destroys the object. Each FunctionPlayEnd
 * callback installs the next step before starting the next animation, so that animation's end
 * triggers it. ForceEnd jumps straight to the end phase.
 */
using UnityEngine;

public class Laser : EnemyAttackBase {
    public Script_SpriteStudio_Root ssPartsRoot;
    public GameObject body;
    
    protected override void Start() {
        base.Start();
        // Forced so the start animation plays even if it is already the current index.
        ChangeAnime("Laser_Start", 1, true);
        // Multiplies whatever rate the prefab had, doubling the playback speed.
        ssPartsRoot.RateSpeed *= 2f;
        ssPartsRoot.FunctionPlayEnd = new Library_SpriteStudio.FunctionCallBackPlayEnd(StartEnd);
    }

    #region animation_calback
    public bool StartEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        ssPartsRoot.FunctionPlayEnd = new Library_SpriteStudio.FunctionCallBackPlayEnd(PlayingEnd);
        ChangeAnime("Laser", 1, false);

        return true;
    }
    public bool PlayingEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        ssPartsRoot.FunctionPlayEnd = new Library_SpriteStudio.FunctionCallBackPlayEnd(End);
        ChangeAnime("Laser_End", 1, false);

        return true;
    }
    public bool End(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll) {
        // The callback is cleared before Destroy so no further step is chained.
        ssPartsRoot.FunctionPlayEnd = null;
        Destroy(gameObject);

        return true;
    }
    #endregion

    /// <summary>
    /// Calls PlayingEnd directly, so Laser_End plays and End then destroys the object.
    /// </summary>
    public void ForceEnd() {
        PlayingEnd(ssPartsRoot, null);
    }
    protected virtual bool ChangeAnime(string name, int timesPlay, bool isForce = false) {
        // Returns false without replaying when the named animation is already current, unless
        // isForce is set.
        if(ssPartsRoot.IndexAnimation == ssPartsRoot.IndexGetAnimation(name) && !isForce) {
            return false;
        }

        ssPartsRoot.AnimationPlay(
                             ssPartsRoot.IndexGetAnimation(name),
                             timesPlay,
                             -1,
                             0.0f,
                             Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                             string.Empty,
                             int.MinValue,
                             string.Empty,
                             int.MaxValue
                             );
        return true;
    }
}
