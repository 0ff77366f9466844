/*
 * Base for enemy attacks. Start hooks the attack body's break callback to Broken, which by default
 * destroys the attack a moment later; subclasses can override Broken.
 */
using UnityEngine;

public class EnemyAttackBase : MonoBehaviour
{
    public EnemyAttackBody attackBody;

    protected virtual void Start()
    {
        if (attackBody != null)
        {
            // Plain assignment replaces any handler already set.
            attackBody.BrokenDelegate = Broken;
        }
    }

    protected virtual void Broken(GameObject collisionObject)
    {
        Destroy(gameObject, 0.01f);
    }
}
