/*
 * When HP reaches zero, the enemy plays a charge animation instead of dying at once. The
 * SpriteStudio end callbacks then chain Charge to Bomb to DeadEnd, and DeadEnd calls Explosion.
 * Explosion shows the effect, reparents it and destroys the enemy one frame later.
 */
using UnityEngine;

public class ExplosionEnemy : WallkingSmallEnemy
{
	/// <summary> 爆発エフェクト </summary>
	public GameObject bombEffectPref;
	public bool isChainExplosion;
    bool isCharging = false;

	[HideInInspector]
	public virtual void Explosion()
	{
		bombEffectPref.SetActive(true);
        // Moving the effect to the parent keeps it from being destroyed with this enemy.
        bombEffectPref.transform.SetParent(transform.parent);
		CoroutineCommon.CallWaitForOneFrame(() =>
		{
            Destroy(gameObject);
		});
        SoundManager.PlaySE("EnemyBomb_2");
    }

	[HideInInspector]
	public void ChainExplosion()
	{
		// Clearing the flag first makes a chained explosion fire at most once, 0.1 s later.
		if (isChainExplosion)
		{
			isChainExplosion = false;
			Invoke("Explosion", 0.1f);
		}
	}

	protected override void DeadCheck()
	{
        // isCharging keeps later calls from restarting the charge sequence.
        if (HP <= 0 && !isDead && !isCharging)
        {
            isCharging = true;
            hMove = false;
            animationUpdate = null;
            SoundManager.PlaySE("EnemyBomb");
            ChangeAnime("Charge", 1, false);
            ssPartsRoot.FunctionPlayEnd = Bomb;
        }
		if (transform.position.x < -2.0f && isKillItIfOutOfStage)
		{
			Destroy(gameObject);
		}
	}
    public bool Bomb(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ChangeAnime("Bomb", 1, false);
        ssPartsRoot.FunctionPlayEnd = DeadEnd;
        return true;
    }
    public bool DeadEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        Explosion();
        return true;
    }
}
