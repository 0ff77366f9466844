/*
 * Item type whose pickup override only plays a fixed sound effect.
 */
using UnityEngine;

/// <summary>身代わりアイテム</summary>
public class MigawariItem : ItemBase {
    /// <summary>アイテム取得</summary>
    /// <remarks>音声</remarks>
    protected override void Getting() {
        SoundManager.PlaySE("se_syuriken_get");
    }
}
