/*
 * Plays up to four sound effects when a WakeUpAnimator wakes. Start subscribes to the animator's
 * wake-up notices for this object's lifetime. With no animationName, each notice plays the sounds;
 * otherwise the first notice only opens the way to the starts of that animation.
 */
using UniRx;
using UnityEngine;

namespace Decorations
{
    public class WakeUpSound : MonoBehaviour
    {
        public WakeUpAnimator animator;

        public string sound;

        public string sound2;

        public string sound3;

        public string sound4;

        public string animationName;

        void Reset()
        {
            animator = GetComponent<WakeUpAnimator>();
        }

        void Start()
        {
            if (string.IsNullOrEmpty(animationName))
            {
                animator.ObserveWakeUp()
                    .TakeUntilDestroy(gameObject)
                    .Subscribe(_ => PlaySound());
            }
            else
            {
                // After the first wake-up, the sounds play each time the named animation starts.
                animator.ObserveWakeUp().Take(1).ContinueWith(_ => ObservableSpriteStudioRoot.ObserveStart(animator.root, animationName))
                    .TakeUntilDestroy(gameObject)
                    .Subscribe(_ => PlaySound());
            }
        }

        void PlaySound()
        {
            // Without a SoundManager singleton nothing plays, and a warning is logged instead.
            if (!SingletonMonoBehaviour<SoundManager>.Instance)
            {
                Debug.LogWarning("SoundManager not found.");
                return;
            }

            // Each non-empty field plays in the same frame with the same arguments, so the sounds
            // overlap. Empty fields are skipped.
            if (!string.IsNullOrEmpty(sound))
            {
                SoundManager.PlaySE(sound, 1f, 0f, false);
            }

            if (!string.IsNullOrEmpty(sound2))
            {
                SoundManager.PlaySE(sound2, 1f, 0f, false);
            }

            if (!string.IsNullOrEmpty(sound3))
            {
                SoundManager.PlaySE(sound3, 1f, 0f, false);
            }

            if (!string.IsNullOrEmpty(sound4))
            {
                SoundManager.PlaySE(sound4, 1f, 0f, false);
            }
        }
    }
}
