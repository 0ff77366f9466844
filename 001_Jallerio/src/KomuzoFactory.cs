/*
 * Spawns komuzoObject at komuzoSpawnPosition, one per createIntervalTime cycle, until komuzoNumber
 * have been made. StatusUpdate fires instantiate when the timer elapses and otherwise shows the
 * stand animation while the timer is enabled. A spawn is skipped for the cycle if the leftward
 * raycast is blocked. After the last spawn the factory disables itself and shows endAnimation.
 */
using UnityEngine;

public class KomuzoFactory : GimmickBase {
    public int komuzoNumber = 10;
    public float createIntervalTime = 3f;
    public float rayCastDistance = 0.5f;

    public GameObject komuzoObject;
    public GameObject rayCastPosition;
    public GameObject komuzoSpawnPosition;

    public SsAnimation makingAnimation;
    public SsAnimation standAnimation;
    public SsAnimation chargeAnimation;
    public SsAnimation endAnimation;

    bool isEnable = true;

    int instanceCount;

    CommonLib.Timer timer;

    protected override void Start() {
        base.Start();
        timer = new CommonLib.Timer();
        timer.waitingTime = createIntervalTime;

        ChangeAnime(endAnimation, 0);
    }
    protected override void StatusUpdate() {
        base.StatusUpdate();

        if (isEnable)
        {
            if (timer.Update())
            {
                instantiate();
            }
            else if (timer.Enable)
            {
                ChangeAnime(standAnimation, 0);
            }
        }
    }

    void instantiate() {
        bool hitRayCast = checkHitRayCast();

        if(hitRayCast) {
            ChangeAnime(standAnimation, 0);
            return;
        }
        
        // The spawn is chained through AnimationFinished: after the charge animation, spawn and
        // play the making animation; after that, clear the callback, count, resume the timer, and
        // stop at the limit. With komuzoNumber 10, the tenth completion sets isEnable false.
        ssSprite.AnimationFinished = (SsSprite sprite) => {
            Instantiate(komuzoObject, komuzoSpawnPosition.transform.position, Quaternion.identity);

            ssSprite.AnimationFinished = (SsSprite sprite2) => {
                ssSprite.AnimationFinished = null;
                instanceCount++;
                timer.Enable = true;

                if(komuzoNumber <= instanceCount) {
                    isEnable = false;
                    ChangeAnime(endAnimation, 0);
                }
            };

            ChangeAnime(makingAnimation, 1);
        };

        // The timer is stopped while the charge and making animations play, so no second cycle
        // overlaps.
        timer.Enable = false;
        ChangeAnime(chargeAnimation, 1);
    }

    bool checkHitRayCast() {
        // The mask covers every layer except Player and Item, so only other objects block
        // spawning.
        int layerMask = ~((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Item")));
        bool result = Physics2D.Raycast(rayCastPosition.transform.position, Vector3.right * -1,  rayCastDistance, layerMask);

        return result;
    }
}
