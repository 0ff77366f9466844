using System;
using System.Collections;
using UnityEngine;
using UniRx;

/// <summary>
/// Shows the label after 0.5 s, then signals done 0.5 s later.
/// </summary>
public class CM : MonoBehaviour
{
    public GameObject label;
    private AsyncSubject<Unit> done;
    private IEnumerator Start() {
        yield return new WaitForSeconds(0.5f);
        label.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        // If nobody called ObserveDone before the second delay, the subject is made here, so a
        // later call still gets the signal.
        ObserveDone();
        done.OnNext(Unit.Default);
        done.OnCompleted();
    }

    public IObservable<Unit> ObserveDone()
    {
        // AsyncSubject replays its single value to subscribers who arrive after completion.
        return done ?? (done = new AsyncSubject<Unit>());
    }
}
