/*
 * Lazily loads effect prefabs from Resources on first access and caches each one in its own field.
 * Each getter reloads while its field is null, so a missing resource is looked up again on every
 * read.
 */
using UnityEngine;

public class EffectManager
{
    UnityEngine.GameObject explosion;
    /// <summary>
    /// Explosion's setter is private, so outside code cannot replace it; the other four properties
    /// have public setters, and assigning null forces the next read to load from Resources again.
    /// </summary>
    public UnityEngine.GameObject Explosion
    {
        get{
            if( explosion == null )
            {
                explosion = Resources.Load<GameObject>("Effects/Explosion");
            }
            return explosion;
        }
        private set{
            explosion = value;
        }
    }

    UnityEngine.GameObject getCoinEffect;
    public UnityEngine.GameObject GetCoinEffect
    {
        get{
            if( getCoinEffect == null )
            {
                getCoinEffect = Resources.Load<GameObject>("Effects/GetCoinEffect");
            }                
            return getCoinEffect;
        }
        set{
            getCoinEffect = value;
        }
    }

    UnityEngine.GameObject getSenryouEffect;
    public UnityEngine.GameObject GetSenryouEffect
    {
        get{
            if( getSenryouEffect == null )
            {
                getSenryouEffect = Resources.Load<GameObject>("Effects/GetSenryouEffect");
            }
            return getSenryouEffect;
        }
        set{
            getSenryouEffect = value;
        }
    }

    UnityEngine.GameObject itemOpen;
    public UnityEngine.GameObject ItemOpen
    {
        get{
            if( itemOpen == null )
            {
                itemOpen = Resources.Load<GameObject>("Effects/ItemOpen");
            }
            return itemOpen;
        }
        set{
            itemOpen = value;
        }
    }

    UnityEngine.GameObject damageKawarimi;
    /// <summary>
    /// Loads the prefab at Effects/MigawariEffect, a path that differs from the property name.
    /// </summary>
    public UnityEngine.GameObject DamageKawarimi
    {
        get{
            if(damageKawarimi == null)
            {
                damageKawarimi = Resources.Load<GameObject>("Effects/MigawariEffect");
            }
            return damageKawarimi;
        }
        set{
            damageKawarimi = value;
        }
    }
}
