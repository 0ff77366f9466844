/*
 * Builds a still preview of a part prefab on the UI layer under a given parent for the item
 * dictionary. CreatePreview instantiates the prefab by key, applies the offset and scale
 * components and the master-data rules, turns off physics, and strips enemy and gimmick behaviour.
 * It then enables only scripts marked with ItemDictionaryAnimatorAttribute. If the master lists
 * dictionary animations, PlayLoopAnimations cycles through them until the host object is
 * destroyed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UniRx;
using UArraySpace;

public static class BookUIUtils
{
    public static GameObject CreatePreview(
        GameObject host, Transform previewParent, string partsKey)
    {
        var part = Object.Instantiate(Resources.Load<GameObject>("Parts/" + partsKey));
        part.transform.SetParent(previewParent, false);

        var itemMaster = PartsManager.ItemMasters[partsKey];
        // Any offset set from this component is overwritten by the enemy-category rule below,
        // which replaces the whole localPosition, so for enemies it has no effect.
        var offset = part.GetComponent<ItemDictionaryOffset>();
        if (offset)
            part.transform.localPosition = offset.offset;
        var scale = part.GetComponent<ItemDictionaryScale>();
        if(scale)
            part.transform.localScale = scale.scale;

        // 特定カテゴリのオブジェクトは少し下にずらす
        if(itemMaster.CategoryId == PartsCategory.EnemyAsInt)
            part.transform.localPosition = new Vector3(0.0f, -0.6f, 0.0f);

        // 動かないように
        var rigidbody2D = part.GetComponent<Rigidbody2D>();
        if (rigidbody2D)
            rigidbody2D.simulated = false;
        // 不要なコンポーネントを削除
        foreach (var enemy in part.GetComponentsInChildren<EnemyBase>())
            Object.DestroyImmediate(enemy);
        // DestroyImmediate removes the components at once, so the MonoBehaviour scan below no
        // longer finds the enemy and gimmick scripts.
        foreach (var gimmick in part.GetComponentsInChildren<GimmickBase>())
            Object.DestroyImmediate(gimmick);
        // アニメーションを再生するコンポーネントを有効化
        foreach (var monoBehaviour in part.GetComponentsInChildren<MonoBehaviour>())
        {
            // With inherit set to false, the attribute must be declared on the component's own
            // type; an attribute only on a base class does not enable it.
            var attribute = monoBehaviour.GetType().GetCustomAttributes(typeof(ItemDictionaryAnimatorAttribute), false);
            if(attribute.Length >= 1)
                monoBehaviour.enabled = true;
        }
        // UIレイヤーで描画されるように
        foreach(var renderer in part.GetComponentsInChildren<SpriteRenderer>())
            renderer.gameObject.layer = 5;

        // アニメーション設定
        if (itemMaster.DictionaryAnimations != null)
        {
            var root = part.GetComponentInChildren<Script_SpriteStudio_Root>();
            // When the master lists animations but none resolve to an index, the array is empty
            // and no loop starts.
            var animations = itemMaster.DictionaryAnimations.ToAnimationIndices(root).ToArray();
            if (animations.Length >= 1)
            {
                // The loop is tied to host's lifetime rather than the part's, so it keeps running
                // until host is destroyed.
                Observable.FromMicroCoroutine(() => PlayLoopAnimations(root, animations))
                    .TakeUntilDestroy(host)
                    .Subscribe();
            }
        }

        return part;
    }

    /// <summary>
    /// Plays each index once in array order, waits frame by frame until that play ends, and then
    /// starts again from the first index. It never completes on its own.
    /// </summary>
    static IEnumerator PlayLoopAnimations(Script_SpriteStudio_Root root, int[] animations)
    {
        while (true)
        {
            foreach (var it in animations)
            {
                root.AnimationPlay(
                    it,
                    1,
                    -1,
                    0f,
                    Script_SpriteStudio_Root.PlayStyle.NO_CHANGE,
                    "",
                    int.MinValue,
                    "",
                    int.MaxValue
                );
                while (root.StatusIsPlaying)
                    yield return null;
            }
        }
    }
}
