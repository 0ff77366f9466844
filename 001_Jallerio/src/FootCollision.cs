using UnityEngine;

/// <summary>
/// Head trigger of an enemy: a player's foot entering it counts as a stomp, kills the enemy and removes it.
/// </summary>
public class FootCollision : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D col)
	{
        try
        {
            if (GameManager.IsPlaying())
            {
                // Exceptions, such as no player in the scene, are logged instead of breaking the
                // physics callback.
                PlayerControl player = FindObjectOfType<PlayerControl>();
                if (col.gameObject == player.playerBody.footCollider.gameObject)
                {
                    player.FeetStomping();
                    EnemyBase enemy = GetComponentInParent<EnemyBase>();
                    if (enemy != null) enemy.ForceDead();
                    // The parent is destroyed, so this trigger must sit on a child of the enemy
                    // root.
                    Destroy(transform.parent.gameObject);
                }
            }
		}
        catch(System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
