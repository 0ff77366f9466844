/*
 * Pools deactivated clones of effect prefabs, keyed by prefab name. AddEffect puts one inactive
 * clone into the pool; GetEffect activates and returns the first inactive clone, and when every
 * clone is active it reuses them in turn.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities.Jallerio;

public class EffectObjectManager : SingletonMonoBehaviour<EffectObjectManager>
{
    public Dictionary<string, List<GameObject>> Effects = new Dictionary<string, List<GameObject>>();

    public int maxSameEffectNum = 12;

    void OnDestroy()
    {
    }

    public void AddEffect( GameObject go,bool AttachRigidbody = true)
    {
        if (!Effects.ContainsKey(go.name))
        {
            //初期化
            Effects[go.name] = new List<GameObject>() ;
        }
        //既に最大数以上ならスルー
        if (Effects[go.name].Count > maxSameEffectNum)
        {
            return;
        }

        GameObject clone = (GameObject)Instantiate(go, Vector3.zero, Quaternion.identity);

        Effects[go.name].Add(clone);
        clone.SetActive(false);

    }

    int lastGetNum = 0;
    public GameObject GetEffect(GameObject go,bool isRigidBody = true)
    {
        // Only an unseen name gets a clone here, so a name filled only through GetEffect keeps a
        // single clone.
        if (!Effects.ContainsKey(go.name))
        {
            AddEffect(go, true);
        }

        //使われていないエフェクトを返す。
        GameObject effect = null;

        for (int i = 0; i < Effects[go.name].Count; i++)
        {
            effect = Effects[go.name][i];
            if (!effect.activeInHierarchy)
            {
                lastGetNum = i;
                effect.SetActive(true);
                return effect;
            }
        }

        //使われて居なかったら、順番に使っていく。
        lastGetNum = (lastGetNum + 1) % Effects[go.name].Count;
        effect = Effects[go.name][lastGetNum];
        effect.SetActive(true);
        return effect;
    }
}
