/*
 * A one-shot effect trigger. Outside PlayEdit it removes the editor icon, and the first
 * Player-tagged contact disables its collider. That contact instantiates lineworkPrefab under
 * EffectPanel and shows its children 1, 2 and 3 one at a time. The cycling stops after one second
 * or when this object is destroyed, and the spawned instance is then destroyed.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

public sealed class Linework : MonoBehaviour
{
    public GameObject lineworkPrefab;
    public GameObject icon;
    public Collider2D collider;
    private GameObject linework1;
    private GameObject linework2;
    private GameObject linework3;
    /// <summary>
    /// TimeSpan ticks are 100 nanoseconds, so 10,000,000 ticks is one second.
    /// </summary>
    private const long DURATION = 10000000L;
    private bool done = false;

    private void Start()
    {
        if (GameMaster.GetGameMode() != GameMode.PlayEdit)
        {
            Destroy(icon);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (GameMaster.GetGameMode() == GameMode.PlayEdit) return;
        // Contains matches any tag with Player in it, such as PlayerBody or PlayerFoot.
        if (!other.tag.Contains("Player")) return;
        if (done) return;

        // The done flag and the disabled collider both stop a second trigger.
        done = true;
        collider.enabled = false;
        var go = Instantiate(lineworkPrefab, GameObject.FindWithTag("EffectPanel").transform);
        
        linework1 = go.transform.Find("1").gameObject;
        linework2 = go.transform.Find("2").gameObject;
        linework3 = go.transform.Find("3").gameObject;
        
        // TakeUntil ends the stream after DURATION, TakeUntilDestroy ends it with this object, and
        // Finally destroys the spawned instance in either case, since it is parented elsewhere.
        Observable.FromCoroutine<Unit>((observer, cancel) => Animation(cancel, new[] {linework1, linework2, linework3}))
            .TakeUntil(Observable.Timer(new TimeSpan(DURATION)))
            .TakeUntilDestroy(gameObject)
            .Finally(() => { Destroy(go); })
            .Subscribe();
    }

    /// <summary>
    /// Loops until cancelled, making only element i active every 0.05 seconds; i cycles 0, 1, 2, 0
    /// across three objects.
    /// </summary>
    private IEnumerator Animation(CancellationToken cancel, GameObject[] gameObjects)
    {
        var i = 0;
        while (!cancel.IsCancellationRequested)
        {
            for (var j = 0; j < gameObjects.Length; j++)
            {
                if (j == i)
                {
                    gameObjects[j].SetActive(true);
                }
                else
                {
                    gameObjects[j].SetActive(false);
                }
            }

            i++;
            if (i >= gameObjects.Length) i = 0;

            yield return new WaitForSeconds(0.05f);
        } 
    }
}
