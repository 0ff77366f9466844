/*
 * Starts a disco effect when the player enters its trigger. It plays the DecoDisco sound, shows
 * the animation root, spawns a backdrop child and destroys itself after duration seconds. Outside
 * play-edit mode the editor icon is removed, and the object also destroys itself once the player's
 * IsChangingAnimation flag is seen as true.
 */
using UnityEngine;

using System;
using UniRx;
using UniRxExtensions;

public sealed class Disco : MonoBehaviour
{
    public float duration = 15f;

    public GameObject backdropPrefab;

    public Collider2D collider;

    public GameObject icon;

    public Transform anchor;

    public Script_SpriteStudio_Root root;

    GameObject backdrop;

    bool done;

    void OnDestroy()
    {
        if (backdrop) Destroy(backdrop);
        // Stopping the sound here covers both the timed destroy and the early one set up in Start.
        SoundManager.StopSE("DecoDisco");
    }

    void Start()
    {
        if (GameMaster.GetGameMode() != GameMode.PlayEdit) Destroy(icon);

        var player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();

        player.ObserveEveryValueChanged(x => x.IsChangingAnimation).TakeFirst(x => x)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => Destroy(gameObject));
    }

    void LateUpdate()
    {
        // Each frame, pins the anchor to the point centred horizontally and 100 pixels below the
        // top of the screen, flattened to z 0.
        var pos = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height - 100f, 0f)).origin;
        pos.z = 0f;
        anchor.transform.position = pos;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (GameMaster.GetGameMode() == GameMode.PlayEdit) return;

        // Contains matches any tag with "Player" in it, such as "PlayerBody".
        if (!other.tag.Contains("Player")) return;

        if (done) return;
        done = true;

        SoundManager.PlaySE("DecoDisco");
        collider.enabled = false;
        root.gameObject.SetActive(true);
        backdrop = Instantiate(backdropPrefab, transform);
        backdrop.transform.localPosition = new Vector3(0f, 0f, 7f);
        Destroy(gameObject, duration);
    }
}
