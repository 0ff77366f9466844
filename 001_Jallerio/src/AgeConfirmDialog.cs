/*
 * Loads the age confirmation dialog prefab from Resources and exposes the clicks of its four
 * buttons as observables. Each Observe method builds its stream from the button's onClick on the
 * first call, applies Share, and caches the result in the matching field. Later calls return that
 * same stream, so every subscriber goes through one shared onClick subscription. The button fields
 * must be assigned before the first Observe call.
 */
using System;
using UnityEngine;
using UniRx;

public class AgeConfirmDialog : MonoBehaviour
{
    public UIButton under16Button;
    public UIButton under20Button;
    public UIButton over20Button;
    public UIButton closeButton;

    /// <summary>
    /// Each of these stays null until its Observe method first runs, which makes stream creation
    /// lazy.
    /// </summary>
    IObservable<Unit> under16ButtonClick;
    IObservable<Unit> under20ButtonClick;
    IObservable<Unit> over20ButtonClick;
    IObservable<Unit> closeButtonClick;

    public static AgeConfirmDialog Create()
    {
        // Returns a new clone each call, and the clone is not parented or shown here.
        var prefab = Resources.Load<AgeConfirmDialog>("Dialogs/AgeConfirmDialog");
        return Instantiate(prefab);
    }

    public IObservable<Unit> ObserveUnder16ButtonClick()
    {
        return under16ButtonClick ??
            (under16ButtonClick = under16Button.onClick.AsObservable().Share());
    }

    public IObservable<Unit> ObserveUnder20ButtonClick()
    {
        return under20ButtonClick ??
            (under20ButtonClick = under20Button.onClick.AsObservable().Share());
    }

    public IObservable<Unit> ObserveOver20ButtonClick()
    {
        return over20ButtonClick ??
            (over20ButtonClick = over20Button.onClick.AsObservable().Share());
    }

    public IObservable<Unit> ObserveCloseButtonClick()
    {
        return closeButtonClick ??
            (closeButtonClick = closeButton.onClick.AsObservable().Share());
    }
}
