/*
 * An explosion that lives one second and cycles through its sprites. It can only hit during the
 * first half-second, after which its collider is turned off. During play, touching a special block
 * opens the BreakableBlock on it, and touching an enemy body calls ChainExplosion on the
 * ExplosionEnemy found from that collider.
 */
using System.Collections;
using UnityEngine;

public class EnemyExplosion : MonoBehaviour
{
    public Sprite[] sprites;

    public SpriteRenderer spr;

    float ExplosionAnimationTime = 1.0f;

    float DamageTime = 0.5f;

    void Start ()
    {
        Destroy(gameObject, ExplosionAnimationTime);
        StartCoroutine("DamageColliderDisable");
        StartCoroutine(ChangeSprite());
	}

    IEnumerator ChangeSprite()
    {
        // 炎のアニメーション、スプライトを切り替える。
        int count = sprites.Length;
        int current = 0;

        while(true)
        {
            spr.sprite = sprites[current];
            // The index wraps with modulo, so 4 sprites run 0, 1, 2, 3, 0. At 0.15 s per frame,
            // seven frames show before the one-second destroy. sprites must not be empty, because
            // the first read would be out of range.
            current = ++current % count;
            yield return new WaitForSeconds(0.15f);
        }
    }

    IEnumerator DamageColliderDisable()
    {
        yield return new WaitForSeconds(DamageTime);
        Collider2D collider = gameObject.GetComponent<Collider2D>();
        if (collider != null)
        {
            collider.enabled = false;
        }
    }

	void OnTriggerEnter2D(Collider2D col)
	{
        if (GameManager.IsPlaying())
		{
			OnTrigger(col);
		}
	}

    void OnTrigger(Collider2D col)
    {
        switch (col.tag)
        {
            case ("SpecialBlock"):
                BreakableBlock block = col.GetComponent<BreakableBlock>();
                if (block != null)
                {
                    block.Open();
                }
                break;
            case ("EnemyBody"):
                // Searches the collider's object and its parents, so the tagged collider may sit
                // below the ExplosionEnemy.
                ExplosionEnemy explosionEnemy = col.GetComponentInParent<ExplosionEnemy>();
                if (explosionEnemy != null)
                {
                    explosionEnemy.ChainExplosion();
                }
                break;
        }
    }
}
