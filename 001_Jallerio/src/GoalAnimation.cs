/*
 * Holds two sprite and animation pairs set in the inspector or through the properties. When a
 * PlayerBody enters the trigger, it plays each animation once on its sprite through GimmickBase's
 * sprite-taking ChangeAnime. That call does nothing for a null pair and does not restart an
 * animation already mid-play. Because the base disables colliders while out of range, this trigger
 * only fires near the player.
 */
using UnityEngine;

public class GoalAnimation : GimmickBase {
    [SerializeField]
    private SsSprite chayaSsSprite;
    public SsSprite ChayaSsSprite {
        get { return chayaSsSprite; }
        set { chayaSsSprite = value; }
    }

    [SerializeField]
    private SsSprite koyaSsSprite;
    public SsSprite KoyaSsSprite {
        get { return koyaSsSprite; }
        set { koyaSsSprite = value; }
    }
    [SerializeField]
    private SsAnimation chayaAnimation;
    public SsAnimation ChayaAnimation {
        get { return chayaAnimation; }
        set { chayaAnimation = value; }
    }
    [SerializeField]
    private SsAnimation koyaAnimation;
    public SsAnimation KoyaAnimation {
        get { return koyaAnimation; }
        set { koyaAnimation = value; }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if(col.tag == "PlayerBody") {
            ChangeAnime(ChayaSsSprite, ChayaAnimation, 1);
            ChangeAnime(KoyaSsSprite, KoyaAnimation, 1);
        }   
    }	
}
