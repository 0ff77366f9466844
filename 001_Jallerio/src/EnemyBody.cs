/*
 * Handles the trigger contacts of an enemy's body collider and turns the enemy round through
 * ReversalDelegate, which its owner assigns. Entering a wall or block trigger always turns a live
 * enemy. Touching another enemy body turns it only when that body lies ahead and
 * ReversalAfterHitEnemy is set. A player attack is passed on to OnTrigger2DPlayerAttackCallBack.
 * After a turn, the first trigger collider on this object is made solid for one frame by
 * ColliderOut. The item timer sets isReversalItem when it elapses, and leaving an "Item" trigger
 * resets it.
 */
using UnityEngine;
using System.Collections;
using Utilities.Jallerio;
using static CommonLib;

public class EnemyBody : MonoBehaviour
{
    public bool ReversalAfterHitEnemy = true;

    /// <summary>
    /// When false, the enter and exit handlers, the stay handler and the timer tick in Update all
    /// do nothing.
    /// </summary>
    public bool canReversal = true;

    public VoidDelegate ReversalDelegate;
    public VoidDelegate DamageDelegate;
    public VoidDelegate OnTrigger2DPlayerAttackCallBack;

    /// <summary>
    /// Taken from this object or a parent in Awake. IsDead and IsTargetIsForward are called on it
    /// without a null check, so an EnemyBase must exist above.
    /// </summary>
    private EnemyBase enemyBase;

    private Timer reversalItemTimer = new Timer();

    const float ReversalItemTime = 5f;

    private bool isReversalItem = false;

    void Awake()
    {
        enemyBase = transform.gameObject.GetComponentInParent<EnemyBase>();
        // The timer starts disabled, and Update ticks it only while Enable is true.
        reversalItemTimer.waitingTime = ReversalItemTime;
        reversalItemTimer.Enable = false;
    }

    void Reversal()
    {
        if(ReversalDelegate != null)
        {
            ReversalDelegate();
        }
    }

    /// <summary>
    /// Switches the trigger to a solid collider for one frame and then back. With no trigger found,
    /// it only waits one frame.
    /// </summary>
    IEnumerator ColliderOut(Collider2D triger)
    {
        if (triger != null)
        {
            triger.isTrigger = false;
            yield return 0;
            triger.isTrigger = true;
        }
        else
        {
            yield return 0;
        }
    }

    void OnTriggerStayForReversal(Collider2D col)
    {
        if (canReversal && col != null)
        {
            if (!enemyBase.IsDead())
            {
                // Turns only toward a contact ahead, but the collider toggle below runs for any
                // contact while alive.
                bool onTargetIsForward = enemyBase.IsTargetIsForward(col.transform.position);
                if (onTargetIsForward)
                {
                    Reversal();
                }

                Collider2D triger = null;

                // Uses the first collider on this object that has isTrigger set. If there is none,
                // triger stays null and ColliderOut only waits a frame.
                foreach (var item in GetComponents<Collider2D>())
                {
                    if (item.isTrigger)
                    {
                        triger = item;
                        break;
                    }
                }

                StartCoroutine(ColliderOut(triger));
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.IsPlaying() && canReversal)
        {
            switch (col.tag)
            {
                case "Item":
                    {
                        // Leaving an "Item" trigger restarts the count from zero, disables the
                        // timer and clears isReversalItem.
                        reversalItemTimer.TimerReset();
                        reversalItemTimer.Enable = false;
                        isReversalItem = false;
                    }
                    break;
            }
        }
    }

    void Update()
    {
        if (canReversal)
        {
            if (reversalItemTimer.Enable && GameManager.IsPlaying())
            {
                if (reversalItemTimer.Update())
                {
                    isReversalItem = true;
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.IsPlaying() && canReversal)
        {
            switch (col.tag)
            {
                case "PlayerAttack":
                    {
                        if(OnTrigger2DPlayerAttackCallBack != null)
                        {
                            OnTrigger2DPlayerAttackCallBack();
                        }
                    }
                    break;
                // Matched explicitly so that a foot contact does nothing here.
                case "PlayerFoot":
                    break;
                case "EnemyBody":
                    {
                        bool onTargetIsForward = enemyBase.IsTargetIsForward(col.transform.position);
                        // IsTargetIsForward is evaluated before the dead check, so it runs even
                        // for a dead enemy.
                        if (ReversalAfterHitEnemy && !enemyBase.IsDead())
                        {
                            if (onTargetIsForward)
                            {
                                Reversal();
                            }
                        }
                    }
                    break;
                case "Wall":
                case "SpecialBlock":
                // Walls and blocks turn a live enemy whichever side the contact is on, unlike the
                // "EnemyBody" case. They also stop the item timer.
                case "JellyBlock":
                    {
                        reversalItemTimer.Enable = false;
                        if (!enemyBase.IsDead())
                        { 
                            Reversal();
                            Collider2D triger = null;

                            foreach (var item in GetComponents<Collider2D>())
                            {
                                if (item.isTrigger)
                                {
                                    triger = item;
                                    break;
                                }
                            }

                            StartCoroutine(ColliderOut(triger));
                        }
                    }
                    break;
            }
        }
    }
}
