/*
 * A base for stage gimmicks that parks them while they are far from the player. Awake caches the
 * player, rigidbody, colliders and sprite renderers. When a GameMaster exists, Start shows either
 * the editor or the body sprite, makes colliders triggers in PlayEdit, and forces an initial
 * distance check. While playing, Update runs StatusUpdate only when on screen or flagged, and
 * rechecks distance on checkScreenTimer. ChangeOutSideScreen switches colliders, renderers,
 * kinematic state, SpriteStudio parts and subclass callbacks on entering and leaving range.
 * CheckFixedUpdate tells a caller whether fixed-step work may run, and freezes the body when it
 * may not.
 */
using System.Collections.Generic;
using UnityEngine;

public class GimmickBase : ChildColliderFireBase {
    const float DefaultInScreenCheckTime = 0.5f;

    public SsSprite ssSprite;
    public const int LoopAnimationFlag = 0;

    public GameObject editorSprite;
    public GameObject bodySprite;

    // Cache used gameobject
    protected GameObject playerObject;
    protected PlayerControl playerControl;

    protected bool isFacingRight;
    /// <summary>
    /// Radius passed to CommonLib.InDistance; replaced by longAwakeDistance in Start when
    /// isLongAwakeDistance is set.
    /// </summary>
    protected float awakeDistance = 35f;
    protected float longAwakeDistance = 35f;
    protected bool isStarted;
    protected bool isLongAwakeDistance;
    /// <summary>
    /// Gates how often distance is rechecked; its waitingTime is set in Start and stretched with
    /// distance while out of range.
    /// </summary>
    CommonLib.Timer checkScreenTimer = new CommonLib.Timer();
    /// <summary>
    /// Starts true, so the first in-range evaluation performs the enabling transition.
    /// </summary>
    public bool IsOutSideScreen = true;
    /// <summary>
    /// Holds the rigidbody's own isKinematic so it can be restored after being forced kinematic
    /// while out of range.
    /// </summary>
    bool forOutSideScreenKinematic;

    Rigidbody2D rigidbody2d;
    List<Collider2D> collider2ds = new List<Collider2D>();
    List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();

    // Child Class Delegate
    protected Utilities.Jallerio.VoidDelegate OutSideScreenCallBack;
    protected Utilities.Jallerio.VoidDelegate InScreenCallBack;

    Script_SpriteStudio_Root spritestudioPartsRoot;

    /// <summary>
    /// trueにすると,外部の画面にいてもFixedUpdateの処理を継続する
    /// </summary>
    protected bool canWorkFixedUpdateWhenOutSideScreen;
    /// <summary>
    /// trueにすると,外部の画面にいてもStatusUpdateの処理を継続する
    /// </summary>
    protected bool canWorkStatusUpdateWhenOutSideScreen;

    protected bool Playing { get { return GameManager.IsPlaying(); } }

    protected virtual void Awake() {
        playerObject = GameObject.FindWithTag("Player");
        rigidbody2d = gameObject.GetComponent<Rigidbody2D>();

        foreach(Collider2D c in GetComponents<Collider2D>()) { collider2ds.Add(c); }
        // GetComponentsInChildren also returns this object's own components, so those appear twice
        // in the list; toggling enabled twice gives the same result.
        foreach(Collider2D c in GetComponentsInChildren<Collider2D>()) { collider2ds.Add(c); }

        foreach(SpriteRenderer r in GetComponents<SpriteRenderer>()) { spriteRenderers.Add(r); }
        foreach(SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()) { spriteRenderers.Add(r); }

        spritestudioPartsRoot = GetComponentInChildren<Script_SpriteStudio_Root>();
    }

    bool isInitialized;

    protected virtual void Start() {
        // Captured before any out-of-range transition forces the body kinematic.
        if(rigidbody2d != null)
            forOutSideScreenKinematic = rigidbody2d.isKinematic;

        // All setup below, including the first distance check, happens only when a GameMaster is
        // in the scene; otherwise IsOutSideScreen stays true.
        if(FindObjectOfType<GameMaster>() != null) {
            // editor mode
            if(editorSprite != null) {
                editorSprite.SetActive(GameMaster.GetGameMode() == GameMode.PlayEdit);
            }
            if(bodySprite != null) {
                bodySprite.SetActive(GameMaster.GetGameMode() != GameMode.PlayEdit);
            }
            if(ssSprite != null)
                ssSprite.gameObject.SetActive(false);
            // Cache Object
            if(playerObject != null)
            {
                playerControl = playerObject.GetComponent<PlayerControl>();
            }
                

            // setting child item.
            if(GameMaster.GetGameMode() == GameMode.PlayEdit) {
                // In PlayEdit every collected collider becomes a trigger, so gimmicks do not
                // physically collide.
                foreach(Collider2D c in collider2ds) {
                    if(c != null) {
                        c.isTrigger = true;
                    }
                }
            }

            // setting camera check.
            if(isLongAwakeDistance)
                awakeDistance = longAwakeDistance;

            if(GameMaster.GetGameMode() != GameMode.PlayEdit) {
                checkScreenTimer.waitingTime = DefaultInScreenCheckTime;
                // forciblyOperate makes the check run without waiting for the timer, and applies
                // the transition even though IsOutSideScreen already starts true.
                CheckOutSideScreen(true);
            }
        }
    }

    /// <summary>
    /// Returns true only if a player exists, the gimmick has started or is flagged, the game is
    /// playing, and the gimmick is on screen or flagged. Every other case returns false after
    /// possibly zeroing velocity.
    /// </summary>
    protected bool CheckFixedUpdate() {
        if(playerObject)
            if(isStarted || canWorkFixedUpdateWhenOutSideScreen) {
                if(Playing) {
                    if(!IsOutSideScreen || canWorkFixedUpdateWhenOutSideScreen)
                        return true;
                }

                // Reached both when not playing and when playing but out of range; the velocity is
                // cleared if out of range or if the player has died.
                if(rigidbody2d != null) {
                    // UnityEditorより、画面外で固定化がとける（重力加算をして落ちていく）からそれを防ぐ。
                    if(IsOutSideScreen)
                        rigidbody2d.velocity = Vector2.zero;

                    // player died case
                    if(playerControl != null)
                        if(playerControl.isDied)
                            rigidbody2d.velocity = Vector2.zero;
                }
            }
        return false;
    }

    void Update() {
        if(Playing)
            if(playerObject != null) {
                // The first playing frame with a player only sets this flag, so StatusUpdate and
                // the distance check start on the following frame.
                if(!isInitialized) {
                    isInitialized = true;
                }
                else {
                    if(!IsOutSideScreen || canWorkStatusUpdateWhenOutSideScreen)
                        StatusUpdate();

                    CheckOutSideScreen();
                }
            }
    }


    /// <summary>
    /// Runs when the timer fires or when forced.
    /// </summary>
    private void CheckOutSideScreen(bool forciblyOperate = false) {
        if(playerObject != null) {
           
           if(checkScreenTimer.Update()|| forciblyOperate) {
                float distance = 0;
                Vector3 playerPosition = playerObject.transform.position;
                // A forced check before play measures from the stage start position rather than
                // the player's current position.
                if(forciblyOperate)
                    if(!Playing)
                        playerPosition = GameManager.GetStartPosition();

                bool inScreen = CommonLib.InDistance(playerPosition, transform.position, awakeDistance, out distance);
                if(!inScreen)
                    checkScreenTimer.waitingTime = DefaultInScreenCheckTime * distance;

                ChangeOutSideScreen(inScreen, forciblyOperate);
            }
        }
    }
    /// <summary>
    /// forciblyOperate applies either transition even when IsOutSideScreen already matches it.
    /// </summary>
    private void ChangeOutSideScreen(bool inScreen, bool forciblyOperate = false) {
        if(inScreen) {
            if(IsOutSideScreen || forciblyOperate) {
                if(rigidbody2d != null) {
                    rigidbody2d.isKinematic = forOutSideScreenKinematic;
                }

                foreach(Collider2D c in collider2ds) {
                    if(c != null) {
                        c.enabled = true;
                    }
                }
                foreach(SpriteRenderer r in spriteRenderers) {
                    if(r != null) {
                        r.enabled = true;
                    }
                }

                if(InScreenCallBack != null)
                    InScreenCallBack();

                isStarted = true;
                IsOutSideScreen = false;

                if(spritestudioPartsRoot != null)
                    spritestudioPartsRoot.transform.parent.gameObject.SetActive(true);
            }
        } else {
            if(!IsOutSideScreen || forciblyOperate) {
                if(rigidbody2d != null) {
                    // Saves the current kinematic state before overwriting it, so re-entering
                    // restores whatever the body had.
                    forOutSideScreenKinematic = rigidbody2d.isKinematic;

                    // Being kinematic keeps physics from moving the parked body.
                    rigidbody2d.isKinematic = true;
                }

                foreach(Collider2D c in collider2ds) {
                    if(c != null) {
                        c.enabled = false;
                    }
                }
                foreach(SpriteRenderer r in spriteRenderers) {
                    if(r != null) {
                        r.enabled = false;
                    }
                }

                if(ssSprite != null) {
                    ssSprite.Pause();
                    ssSprite.gameObject.SetActive(false);
                }

                if(OutSideScreenCallBack != null)
                    OutSideScreenCallBack();

                if(spritestudioPartsRoot != null)
                    spritestudioPartsRoot.transform.parent.gameObject.SetActive(false);

                IsOutSideScreen = true;
            }
        }
    }

    /// <summary>
    /// Mirrors the object by negating localScale.x and toggles isFacingRight; this does nothing
    /// while not playing.
    /// </summary>
    protected void Reversal() {
        if(Playing) {
            isFacingRight = !isFacingRight;
            Vector3 s = transform.localScale;
            s.x *= -1f;
            transform.localScale = s;
        }
    }

    /// <summary>
    /// Use Rigidbody.FixedUpdate can't manipulation, in this callback possible manipulation.
    /// </summary>
    protected virtual void FixedStatusUpdate() { }

    /// <summary>
    /// Public Status Update.
    /// </summary>
    protected virtual void StatusUpdate() { }

    /// <summary>
    /// These three use new virtual so subclasses override them at this level while still chaining
    /// to ChildColliderFireBase.
    /// </summary>
    protected new virtual void RedirectedOnTriggerEnter2D(Collider2D collider) {
        base.RedirectedOnTriggerEnter2D(collider);
    }

    protected new virtual void RedirectedOnTriggerStay2D(Collider2D collider) {
        base.RedirectedOnTriggerStay2D(collider);
    }

    protected new virtual void RedirectedOnTriggerExit2D(Collider2D collider) {
        base.RedirectedOnTriggerExit2D(collider);
    }

    /// <summary>
    /// Restarts only when the requested animation differs or the current one has reached its end
    /// frame; the same animation already playing is left untouched. It does nothing if either
    /// reference is null, and always returns true.
    /// </summary>
    protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay) {
        if(ssSprite != null && anime != null) {
            if(ssSprite.Animation != anime) {
                ssSprite.ResetAnimationStatus();
                ssSprite.ChangeAnimation(anime);
                ssSprite.PlayCount = timesPlay;
                ssSprite.Play();
            }
            else if(ssSprite._animeFrame == ssSprite._endAnimeFrame) {
                ssSprite.ChangeAnimation(anime);
                ssSprite.PlayCount = timesPlay;
                ssSprite.Play();
            }
        }

        return true;
    }
    /// <summary>
    /// Same rule as the first overload, applied to the given sprite instead of the ssSprite field.
    /// </summary>
    protected virtual bool ChangeAnime(SsSprite ssSprite, SsAnimation anime, int timesPlay) {
        if(ssSprite != null && anime != null) {
            if(ssSprite.Animation != anime) {
                ssSprite.ResetAnimationStatus();
                ssSprite.ChangeAnimation(anime);
                ssSprite.PlayCount = timesPlay;
                ssSprite.Play();
            } else if(ssSprite._animeFrame == ssSprite._endAnimeFrame) {
                ssSprite.ChangeAnimation(anime);
                ssSprite.PlayCount = timesPlay;
                ssSprite.Play();
            }
        }

        return true;
    }
    /// <summary>
    /// Also sets StartFrame before playing; expects ssSprite to be set, since it has no null check.
    /// </summary>
    protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay, float frame) {
        if(ssSprite.Animation != anime) {
            ssSprite.ResetAnimationStatus();
            ssSprite.ChangeAnimation(anime);
            ssSprite.PlayCount = timesPlay;
            ssSprite.StartFrame = frame;
            ssSprite.Play();
        }
        else if(ssSprite._animeFrame == ssSprite._endAnimeFrame) {
            ssSprite.ChangeAnimation(anime);
            ssSprite.PlayCount = timesPlay;
            ssSprite.StartFrame = frame;
            ssSprite.Play();
        }

        return true;
    }
}
