/*
 * Turns a single-result dialog stream into a Unit signal for OK or for Cancel. Single raises an
 * error unless exactly one result arrives.
 */
using UnityEngine;
using UniRx;
using System;


public static class DefaultDialogExtensions
{
    public static IObservable<Unit> OK(this IObservable<DialogResult> source)
    {
        return source.Single().Where(result => result == DialogResult.OK).AsUnitObservable();
    }

    public static IObservable<Unit> Cancel(this IObservable<DialogResult> source)
    {
        return source.Single().Where(result => result == DialogResult.Cancel).AsUnitObservable();
    }
}
