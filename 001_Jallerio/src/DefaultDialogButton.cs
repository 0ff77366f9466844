/*
 * A dialog button whose stored delegate runs on a UI click and also from an Escape session when
 * escape handling is on. SetClickOnEscape replaces any earlier session through a SerialDisposable,
 * and OnDestroy ends the current one.
 */
using UnityEngine;
using System;
using UniRx;
using Utilities.Jallerio;

public class DefaultDialogButton : MonoBehaviour
{
    public UILabel lblButtonTitle;

    public VoidDelegate SelectedDelegate;

    private bool clickOnEscape = false;
    private SerialDisposable escapeSessionDisposable = new SerialDisposable();

    public void SetValue(
        DDButtonColor color = DDButtonColor.White,
        string title = "",
        VoidDelegate selected = null)
    {
        SetColor(color);
        lblButtonTitle.text = title;
        // DefaultDialog passes its wrapper here, so both a click and Escape run the full sound,
        // callback and dismiss sequence.
        SelectedDelegate = selected;
    }

    public void SetColor(DDButtonColor color = DDButtonColor.White)
    {
    }

    public void SetClickOnEscape(bool value)
    {
        clickOnEscape = value;
        // Setting this to null disposes the previous session, so turning escape handling on twice
        // never leaves two sessions alive.
        escapeSessionDisposable.Disposable = null;

        if (clickOnEscape)
        {
            var session = EscapeManager.Default.BeginSession();
            session.Subscribe(_ =>
            {
                if (SelectedDelegate != null)
                {
                    SelectedDelegate();
                }
            });
            escapeSessionDisposable.Disposable = session;
        }
    }

    void OnDestroy()
    {
        escapeSessionDisposable.Dispose();
    }

    public void OnClickButton(UIButton button)
    {
        if (SelectedDelegate != null)
        {
            SelectedDelegate();
        }
    }

    /// <summary>
    /// Once escape handling is off, the component disables itself and Unity stops calling Update.
    /// </summary>
    void Update()
    {
        if (!clickOnEscape)
        {
            this.enabled = false;
        }
    }
}
