/*
 * Keeps a SpriteStudio decoration asleep until the player's body touches it, then plays its
 * wake-up animations in order. Start sets the sleeping look only in the scene named "Level"; in
 * any other scene it turns the collider off, so the decoration can never wake there. A contact
 * sets done, shows the root, starts the WakeUp coroutine tied to this object's lifetime and sends
 * a notice through a lazily made subject that other components can listen to. With recycle, the
 * end of the coroutine clears done so the decoration can wake again; without it, the object is
 * destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

namespace Decorations
{
    public class WakeUpAnimator : MonoBehaviour
    {
        public Script_SpriteStudio_Root root;

        public Collider2D collider;

        public bool hiddenInSleep;

        public int sleepAnimation;

        public List<int> wakeUpAnimations = new List<int>();

        public bool loop;

        public bool recycle;

        public float delay;

        bool done;

        Subject<Unit> wakeUp;

        public IObservable<Unit> ObserveWakeUp()
        {
            // The subject is created on first request, so listeners can subscribe in their own
            // Start whatever the call order. If nobody has asked for it, no notice is sent.
            return wakeUp ?? (wakeUp = new Subject<Unit>());
        }

        void Reset()
        {
            root = GetComponentInChildren<Script_SpriteStudio_Root>();
            collider = GetComponent<Collider2D>();
        }

        void OnDestroy()
        {
            if (wakeUp == null)
                return;

            wakeUp.Dispose();
        }

        void Start()
        {
            if (SceneManager.GetActiveScene().name == "Level")
            {
                if (hiddenInSleep)
                {
                    root.gameObject.SetActive(false);
                }
                else
                {
                    root.AnimationPlay(sleepAnimation);
                }
            }
            else
            {
                collider.enabled = false;
            }
        }

        void OnTriggerEnter2D(Collider2D otherCollider)
        {
            if (!otherCollider.tag.Contains("PlayerBody"))
                return;

            if (done)
                return;

            // Set before anything else, so further contacts during the sequence are ignored.
            done = true;

            if (!root.gameObject.activeSelf) root.gameObject.SetActive(true);

            if (recycle)
            {
                WakeUp().ToObservable()
                    .TakeUntilDestroy(gameObject)
                    .Subscribe(_ => done = false);
            }
            else
            {
                WakeUp().ToObservable()
                    .TakeUntilDestroy(gameObject)
                    .Subscribe();
            }

            if (wakeUp == null)
                return;

            // Fires at contact time, before the delay and the animations run.
            wakeUp.OnNext(Unit.Default);
        }

        IEnumerator WakeUp()
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            // Every entry except the last plays once, and the inner loop waits until it stops, so
            // the animations run one after another. For example, [2, 5, 7] plays 2, then 5, then 7
            // with the loop setting. The list needs at least one entry, because an empty list
            // makes the last index -1.
            for (var i = 0; i < wakeUpAnimations.Count - 1; i++)
            {
                root.AnimationPlay(wakeUpAnimations[i], 1);

                while (root.StatusIsPlaying)
                {
                    yield return null;
                }
            }

            root.AnimationPlay(wakeUpAnimations[wakeUpAnimations.Count - 1], loop ? 0 : 1);

            while (root.StatusIsPlaying)
            {
                yield return null;
            }

            if (!recycle)
                Destroy(gameObject);
        }
    }
}
