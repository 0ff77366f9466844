/*
 * On the first player contact, removes its own collider, starts an animation, destroys itself
 * after half a second and calls ChangeCoin on every ChangeCoinBlock found in the scene.
 */
using UnityEngine;

public class ChangeCoinGimmick : GimmickBase
{
    public Script_SpriteStudio_Root ssPartsRoot;
    public BoxCollider2D collider;

    bool isPressing;
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.tag.Contains("Player")) { return; }
        // Blocks repeat triggers, because Unity carries out Destroy only later in the frame.
        if (isPressing) { return; }
        isPressing = true;

        Destroy(collider);
        Destroy(gameObject, 0.5f);
        ssPartsRoot.AnimationPlay(2, 1);

        var coinblocks = FindObjectsOfType<ChangeCoinBlock>();
        foreach (var c in coinblocks) { c.ChangeCoin(); }
    }
}
