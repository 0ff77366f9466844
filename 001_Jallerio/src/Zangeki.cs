/*
 * Applies a slash attack's hits. On start it points the sprite root under the same parent at the
 * front view's draw manager. When a trigger is entered during play, it damages enemies and spawns
 * a brief damage effect at the slash position. Enemy-tagged colliders take the hit directly. Body
 * colliders defer to the parent enemy and hit only if it is alive and accepts shuriken damage;
 * other tags are ignored.
 */
using UnityEngine;

public class Zangeki : MonoBehaviour
{
	void Start ()
    {
        // Needs a sprite root under the parent and a FrontView object with a draw manager.
        transform.parent.GetComponentInChildren<Script_SpriteStudio_Root>().InstanceManagerDraw = GameObject.Find("FrontView").GetComponent<Script_SpriteStudio_ManagerDraw>();
	}

    void OnTriggerEnter2D( Collider2D col){
        if (GameManager.IsPlaying() && col != null)
        {
            switch (col.tag)
            {
                case "Enemy":
                    EnemyBase enemyController = col.gameObject.GetComponent<EnemyBase>();
                    if (enemyController != null)
                    {
                        // The shuriken-damage flag is set before Damage is called, in the same
                        // order as the body branch below.
                        enemyController.IsShurikenDamage = true;

                        enemyController.Damage();

                        GameObject prefab = Instantiate(Resources.Load("Damage"), transform.position, Quaternion.identity, enemyController.transform) as GameObject;
                        prefab.transform.eulerAngles = new Vector3(0, 0, 0);
                        // The effect is parented to the enemy so it follows it, and is destroyed
                        // after 0.3 seconds.
                        Destroy(prefab, 0.3f);
                    }
                    break;


                // オバケの体で消えちゃうので別タグにした
                case "GhostBody":
                case "EnemyBody":
                    // Body colliders sit on child objects, so the enemy is found up the parent
                    // chain.
                    EnemyBase enemyBaseController = col.GetComponentInParent<EnemyBase>();
                    if (enemyBaseController == null)
                    {
                        break;
                    }

                    if (!enemyBaseController.IsDead() && enemyBaseController.canDamagingShuriken)
                    {
                        enemyBaseController.IsShurikenDamage = true;

                        enemyBaseController.Damage();

                        GameObject prefab = Instantiate(Resources.Load("Damage"), transform.position, Quaternion.identity, enemyBaseController.transform) as GameObject;
                        prefab.transform.eulerAngles = new Vector3(0, 0, 0);
                        Destroy(prefab, 0.3f);
                    }
                    break;

                
                case "Item":
                case "Decoration":
                    break;

                default:
			        break;
		    }
	    }
    }
}
