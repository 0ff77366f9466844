/*
 * Exposes the OK button's clicks as an observable and leaves the response to each subscriber.
 */
using System;
using UnityEngine;
using UniRx;
using Utilities.Jallerio;

public sealed class MaintenanceDialog : MonoBehaviour
{
	public UIButton okButton;

    // OKボタンがクリックされた時のイベントを返す
    public IObservable<Unit> OKClickAsObservable()
    {
        return okButton.onClick.AsObservable();
    }
}
