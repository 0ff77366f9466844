/*
 * Reports hits by an enemy attack through BrokenDelegate during play, passing the object it hit.
 * Walls and special blocks break it unless isBlockThrough is set, while the player's body and
 * attacks always do. Other tags are ignored.
 */
using UnityEngine;
using Utilities.Jallerio;

public class EnemyAttackBody : MonoBehaviour
{
    public GameObjectDelegate BrokenDelegate;
    public bool isBlockThrough = false;
    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.IsPlaying())
        {
            switch (col.tag)
            {
                case ("Wall"):
                case ("SpecialBlock"):
                    if (!isBlockThrough)
                    {
                        // The delegate is unset when nothing has hooked it, so it is checked
                        // before the call.
                        if (BrokenDelegate != null)
                        {
                            BrokenDelegate(col.gameObject);
                        }
                    }
                    break;
                case ("PlayerBody"):
                case ("PlayerAttack"):
                    if (BrokenDelegate != null)
                    {
                        BrokenDelegate(col.gameObject);
                    }
                    break;
            }
        }
    }    
}
