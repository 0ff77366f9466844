/*
 * A one-shot quake triggered by the player outside play-edit mode. It sets the tracking camera's
 * Earthquake flag and drops rocks around the player for up to ten seconds. The flag is cleared in
 * Finally when spawning stops, whether through the timer or because this object was destroyed.
 * Each rock falls on its own coroutine.
 */
using UniRx;
using UnityEngine;
using System.Collections;
using System;

public sealed class Earthquake : MonoBehaviour
{
    public GameObject rockPrefab;

    public GameObject icon;

    public Collider2D collider;

    private bool done;

    void Start()
    {
        if (GameMaster.GetGameMode() != GameMode.PlayEdit)
            Destroy(icon);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (GameMaster.GetGameMode() == GameMode.PlayEdit)
            return;

        if (!other.tag.Contains("Player"))
            return;

        if (done)
            return;
        done = true;

        collider.enabled = false;

        var trackingCamera = Camera.main.GetComponent<TrackingCamera>();

        // DoOnSubscribe and Finally bracket the spawning, so the camera flag stays on exactly as
        // long as rocks are being generated.
        Observable.FromCoroutine(GenerateRocks)
            .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(10d)))
            .TakeUntilDestroy(gameObject)
            .DoOnSubscribe(() => trackingCamera.Earthquake = true)
            .Finally(() => trackingCamera.Earthquake = false)
            .Subscribe();
    }

    IEnumerator GenerateRocks()
    {
        while (true)
        {
            // One rock per 0.1 s gives roughly 100 rocks over the ten seconds.
            yield return new WaitForSeconds(0.1f);
            var player = GameObject.FindWithTag("Player");
            var rock = Instantiate(rockPrefab, GameObject.Find("FrontView").transform);
            // Each rock is placed at world height 15, within 10 units to either side of the
            // player.
            rock.transform.position = new Vector3(player.transform.position.x + UnityEngine.Random.Range(-10f, 10f), 15f, 0f);
            // Not bound to the ten-second limit, so rocks already spawned keep falling after
            // spawning stops, but only while this object exists.
            Observable.FromCoroutine(() => FallRock(rock.transform)).TakeUntilDestroy(gameObject).Subscribe();
        }
    }

    static IEnumerator FallRock(Transform rock)
    {
        while (true)
        {
            var pos = rock.localPosition;
            // The step is per frame: 0.5 plus the frame time, about 0.517 at 60 frames per second.
            // The rock is removed once its local y reaches -2.
            pos.y -= 0.5f + Time.deltaTime;

            if (pos.y <= -2f)
            {
                Destroy(rock.gameObject);
                yield break;
            }

            rock.localPosition = pos;

            yield return null;
        }
    }
}
