/*
 * Runs delayed callbacks for code that has no MonoBehaviour, by starting coroutines on a hidden
 * runner object that is created on first use and kept across scene loads.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// MonoBehaviourの外から待ってから処理を呼ぶ(シーンをまたいで残る実行用オブジェクトで回す)
/// </summary>
public static class CoroutineCommon
{
    private class Runner : MonoBehaviour { }

    private static Runner runner;

    private static Runner GetRunner()
    {
        // Unity's overloaded null check also recreates the runner if its object was destroyed.
        if (runner == null)
        {
            var go = new GameObject("CoroutineCommon");
            GameObject.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        return runner;
    }

    public static void CallWaitForSeconds(float seconds, Action action)
    {
        GetRunner().StartCoroutine(WaitForSeconds(seconds, action));
    }

    public static void CallWaitForOneFrame(Action action)
    {
        GetRunner().StartCoroutine(WaitForOneFrame(action));
    }

    private static IEnumerator WaitForSeconds(float seconds, Action action)
    {
        // This is a scaled wait, so a time scale of 0 holds the callback back.
        yield return new WaitForSeconds(seconds);
        action();
    }

    private static IEnumerator WaitForOneFrame(Action action)
    {
        yield return null;
        action();
    }
}
