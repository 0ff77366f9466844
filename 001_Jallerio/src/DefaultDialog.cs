/*
 * Creates and runs the game's generic modal dialogs. The static factories instantiate a prefab
 * from DialogManager and set its style and text; callers then add buttons and call Show. Each
 * button added through AddButton plays a sound, runs the caller's callback and then dismisses the
 * dialog. ShowDialogAsync wraps this in a cold observable that emits one DialogResult and
 * completes. DismissAsync plays the body's scale tween in reverse and signals when it ends.
 * isFinishShown ties Show, the dismiss paths and ShowFinished together.
 */
using UnityEngine;
using System;
using UniRx;
using Jallerio.Remake.UI.Dialog;
using Jallerio.ID5.UI.Dialogs;
using Utilities.Jallerio;
using Jallerio.ID5.Local;
using Jallerio.ID5.AppInfo;

public class DefaultDialog : MonoBehaviour
{
    public enum DialogFixedStyle
        {
        GemNotEnoughConfirmation,//ジェム不足状態の警告
        GemBuyConfirmation,//ジェム購入確認
        CoinNotEnoughConfirmation,//コイン不足状態の警告
        CoinBuyConfirmation,//コイン購入確認
        StaminaRecoveryConfirmation,//スタミナ回復確認
        AddItemBoxConfirmation,//取得するとアイテムボックスをオーバーする警告
        AddStageFrameConfirmation,//ステージ枠追加確認
    }
    public DefaultDialogButton buttonPref;
    public DialogStyle dialogStyle;


    [Header("ダイアログ")]
    public GameObject layout1;//subjectがない場合
    public GameObject layout2;//subjectがある場合
    public UILabel subject;
    public UILabel body1;
    public UILabel body2;
    public GameObject dialogBody;
    public UITexture background;
    public UIGrid gridButtonsContainer;

    /// <summary>
    /// Show sets this to true and both dismiss paths set it to false. ShowFinished removes the
    /// dialog only while it is false, so it does nothing while the dialog is shown.
    /// </summary>
    bool isFinishShown = false;
    VoidDelegate notificationCompletion;
    VoidDelegate movieSelected;
    bool tapCancel = false;

    /// <summary>
    /// Calls in this class such as Instantiate(title: ..., message: ...) resolve to this factory,
    /// while Instantiate with a GameObject or component argument resolves to Unity's clone. The
    /// dialog is returned unshown and has no buttons; callers add buttons and then call Show.
    /// </summary>
    public static DefaultDialog Instantiate(DialogStyle style = DialogStyle.Buttons, string title = "", string message = "")
    {
        GameObject dialogObject = Instantiate(DialogManager.DefaultDialogPrefab());
        DefaultDialog dialog = dialogObject.GetComponent<DefaultDialog>();
        dialog.SetStyle(style);
        dialog.SetValues(title, message);
        
        return dialog;
    }

    public static DefaultDialog Review(DialogStyle style = DialogStyle.Buttons, string title = "", string message = "")
    {
        // Follows the same path as Instantiate but starts from the review prefab.
        GameObject dialogObject = Instantiate(DialogManager.ReviewDialogPrefab());
        DefaultDialog dialog = dialogObject.GetComponent<DefaultDialog>();
        dialog.SetStyle(style);
        dialog.SetValues(title, message);
        
        return dialog;
    }

    public static ResourceDownloaderDialog ShowResourceDownloaderDialog()
    {
        // Only clones the prefab and returns its component; showing it is left to the caller.
        GameObject dialogObject = Instantiate(DialogManager.ResourceDownloaderPrefab());
        ResourceDownloaderDialog dialog = dialogObject.GetComponent<ResourceDownloaderDialog>();

        return dialog;
    }

    public static GameObject ShowMaintenanceDialog() {
        var dialog = Instantiate(DialogManager.MaintenancePrefab());
        // Needs an active object named "DefaultUI". If there is none, GameObject.Find returns null
        // and .transform throws.
        dialog.transform.SetParent(GameObject.Find("DefaultUI").transform, false);

        return dialog;
    }

    public static void ShowNotification(string title = "", string message = "", float showTime = 1.5f, VoidDelegate completion = null)
    {
        if (completion != null) {
            completion ();
        }
    }

    /// <summary>
    /// When only title is given, it is moved to message. For example, SetValues("Hello", "") shows
    /// layout1 with body1 "Hello". SetValues("T", "M") shows layout2 with subject "T" and body2
    /// "M".
    /// </summary>
    public void SetValues(string title = "", string message = "")
    {
        if (string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(title))
        {
            message = title;
            title = string.Empty;
        }

        if (string.IsNullOrEmpty(title))
        {
            layout1.SetActive(true);
            layout2.SetActive(false);

            subject.text = title;
            body1.text = message;
        }
        else
        {
            layout1.SetActive(false);
            layout2.SetActive(true);

            subject.text = title;
            body2.text = message;
        }
    }

    public void SetStyle(DialogStyle style)
    {
        dialogStyle = style;
    }

    /// <summary>
    /// The button gets a wrapped callback rather than selected itself. A Blue button plays
    /// "ButtonNegative" and every other color plays "ButtonPositive". The wrapper then runs
    /// selected and finally Dismiss, so every button added here closes the dialog after its
    /// callback.
    /// </summary>
    public DefaultDialogButton AddButton(
        DDButtonColor color = DDButtonColor.White,
        string title = "",
        VoidDelegate selected = null,
        bool isEnable = true)
    {
        DefaultDialogButton button = (DefaultDialogButton)Instantiate(buttonPref);

        VoidDelegate callback = () =>
        {
            if (color == DDButtonColor.Blue)
            {
                SoundManager.PlaySE("ButtonNegative");
            }
            else
            {
                SoundManager.PlaySE("ButtonPositive");
            }

            if (selected != null)
            {
                selected();
            }

            Dismiss();
        };
            
        button.SetValue(
            color,
            title,
            callback);
        
        // Each button is parented to the grid, and the grid is repositioned on every add so the
        // layout updates as buttons arrive.
        button.transform.SetParent(gridButtonsContainer.transform,false);
        gridButtonsContainer.Reposition();

        // A disabled button loses its collider so it takes no clicks, and is then shown grayed
        // out.
        if(false == isEnable){
            button.GetComponent<Collider>().enabled = false;
            button.enabled = false;
            button.SetColor(DDButtonColor.DarkGray);
        }

        return button;
    }

    public DefaultDialogButton AddOKButton(VoidDelegate selected = null, bool isRed = true)
    {
        // Passing isRed as false gives a Blue button, which makes it play the negative sound.
        return AddButton(isRed ? DDButtonColor.Red : DDButtonColor.Blue, Localization.Get("generic_button_1"), selected);
    }

    public DefaultDialogButton AddYesButton(VoidDelegate selected = null, bool isRed = true)
    {
        return AddButton(isRed ? DDButtonColor.Red : DDButtonColor.Blue, Localization.Get("generic_button_5"), selected);
    }

    public DefaultDialogButton AddCancelButton(VoidDelegate selected = null)
    {
        var button = AddButton(DDButtonColor.Blue, Localization.Get("generic_button_2"), selected);
        // SelectedDelegate is the wrapped callback from AddButton, so pressing Escape plays the
        // sound, runs selected and dismisses, just as a click does.
        button.SetClickOnEscape(true);

        return button;
    }

    public DefaultDialogButton AddNoButton(VoidDelegate selected = null)
    {
        var button = AddButton(DDButtonColor.Blue, Localization.Get("generic_button_6"), selected);
        button.SetClickOnEscape(true);

        return button;
    }

    /// <summary>
    /// 動画ボタン(録画のシェア)が押された時の処理
    /// </summary>
    public void OnMovieButton(VoidDelegate selected)
    {
        movieSelected = selected;
    }

    /// <summary>
    /// Does nothing until OnMovieButton has stored a delegate, and unlike AddButton callbacks it
    /// does not dismiss the dialog.
    /// </summary>
    public void OnClickMovie()
    {
        if (movieSelected != null)
        {
            SoundManager.PlaySE("ButtonPositive");
            movieSelected();
        }
    }

    /// <summary>
    /// The flag is set before DialogManager.Show, so a ShowFinished call during or after showing
    /// leaves the dialog in place.
    /// </summary>
    public void Show()
    {
        isFinishShown = true;
        dialogBody.GetComponent<TweenScale>().PlayForward();
        background.enabled = true;

        DialogManager.Show(gameObject);
    }

    public void OnDismissNotification()
    {
        if (!tapCancel)
        {
            if (notificationCompletion != null)
            {
                notificationCompletion();
            }

            DialogManager.Dismiss(gameObject);
            SoundManager.PlaySE("ButtonPositive");
        }
    }

    public void Dismiss(bool immediate = false)
    {
        // Subscribes straight away, so the dismissal starts now and its completion is ignored.
        DismissAsync(immediate).Subscribe();
    }

    public IObservable<Unit> DismissAsync(bool immediate = false)
    {
        // Cold: nothing happens until Subscribe, and each subscription starts its own dismissal.
        return new DismissObservable(this, immediate);
    }

    public void ShowFinished()
    {
        // Only the dismiss paths clear isFinishShown, so a dialog is torn down here only after one
        // of them has run.
        if (!isFinishShown)
        {
            background.enabled = false;
            DialogManager.Dismiss(gameObject);
        }
    }


    /// <summary>
    /// With cancelCallback, Cancel is added first and takes the Escape key. Without it, only OK is
    /// added and Escape triggers OK. Passing okCallback as null still adds an OK button that just
    /// dismisses.
    /// </summary>
    public static DefaultDialog ShowDialog(string title = "", string message = "",
                        VoidDelegate okCallback = null,VoidDelegate cancelCallback = null)
    {
        var dialog = Instantiate(title: title, message: message);
        if(cancelCallback != null)
            dialog.AddCancelButton(cancelCallback);
        var okButton = dialog.AddOKButton(okCallback);
        if(cancelCallback == null)
            okButton.SetClickOnEscape(true);

        dialog.Show();

        return dialog;
    }

    public static IObservable<DialogResult> ShowDialogAsync(string title = "", string message = "",
       DialogButtons buttons = DialogButtons.OK)
    {
        // Cold: each Subscribe creates and shows a new dialog, and nothing appears until then.
        return new ShowDialogObservable(title, message, buttons);
    }

    private class ShowDialogObservable : IObservable<DialogResult>
    {
        readonly string title;
        readonly string message;
        readonly DialogButtons buttons;

        public ShowDialogObservable(string title, string message, DialogButtons buttons)
        {
            this.title = title;
            this.message = message;
            this.buttons = buttons;
        }

        public IDisposable Subscribe(IObserver<DialogResult> observer)
        {
            // Each handler checks this flag, so after the first result or after the subscriber
            // disposes, further presses no longer reach the observer. Disposing does not close the
            // dialog; the button's own wrapper still dismisses it.
            var subscription = new BooleanDisposable();
            var dialog = DefaultDialog.Instantiate(title: title, message: message);

            switch (buttons)
            {
                case DialogButtons.OK:
                    dialog.AddOKButton(() =>
                    {
                        if (subscription.IsDisposed)
                        {
                            return;
                        }

                        observer.OnNext(DialogResult.OK);
                        observer.OnCompleted();
                        subscription.Dispose();
                    }).SetClickOnEscape(true);
                    break;
                case DialogButtons.OKCancel:
                    dialog.AddCancelButton(() =>
                    {
                        if (subscription.IsDisposed)
                        {
                            return;
                        }

                        observer.OnNext(DialogResult.Cancel);
                        observer.OnCompleted();
                        subscription.Dispose();
                    });
                    dialog.AddOKButton(() =>
                    {
                        if (subscription.IsDisposed)
                        {
                            return;
                        }

                        observer.OnNext(DialogResult.OK);
                        observer.OnCompleted();
                        subscription.Dispose();
                    });
                    break;
                case DialogButtons.YesNo:
                    // No reports Cancel and Yes reports OK, so callers can handle YesNo and
                    // OKCancel the same way.
                    dialog.AddNoButton(() =>
                    {
                        if (subscription.IsDisposed)
                        {
                            return;
                        }

                        observer.OnNext(DialogResult.Cancel);
                        observer.OnCompleted();
                        subscription.Dispose();
                    });
                    dialog.AddYesButton(() =>
                    {
                        if (subscription.IsDisposed)
                        {
                            return;
                        }

                        observer.OnNext(DialogResult.OK);
                        observer.OnCompleted();
                        subscription.Dispose();
                    });
                    break;
                default:
                    // Any other value makes Subscribe throw before Show runs.
                    throw new InvalidOperationException("Unknown dialog buttons.");
            }

            dialog.Show();

            return subscription;
        }
    }
    class DismissObservable : IObservable<Unit>
    {
        readonly DefaultDialog dialog;
        readonly bool immediate;

        public DismissObservable(DefaultDialog dialog, bool immediate)
        {
            this.dialog = dialog;
            this.immediate = immediate;
        }

        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            // Clearing the flag first lets ShowFinished hide the background and dismiss at once.
            // The observer gets OnNext and OnCompleted synchronously, before Subscribe returns.
            if (immediate)
            {
                dialog.isFinishShown = false;
                dialog.ShowFinished();
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return Disposable.Empty;
            }

            var tweenScale = dialog.dialogBody.GetComponent<TweenScale>();

            // The handler is subscribed before PlayReverse so the finish event cannot be missed,
            // and Take(1) keeps only the first finish. Disposing this subscription stops the
            // signal but not the tween.
            var subscription = tweenScale.onFinished.AsObservable().Take(1).Subscribe(_ =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            });
            dialog.isFinishShown = false;
            tweenScale.PlayReverse();

            return subscription;
        }
    }

    /// <summary>
    /// Always adds Cancel, which gets Escape, then OK; either button closes the dialog after its
    /// callback.
    /// </summary>
    public static void ShowFixedStyleDialog(DialogFixedStyle style,int value = 0, VoidDelegate yesSelected = null, VoidDelegate noSelected = null)
    {
        DefaultDialog dialog = DefaultDialog.Instantiate();
        dialog.SetFixedStyle(style, value);
        dialog.AddCancelButton(noSelected);
        dialog.AddOKButton(yesSelected);
        dialog.Show();
    }

    public static void ShowNotEnoughCoinsDialog(int coins)
    {
        // The text goes into the title slot with an empty message. SetValues then moves it into
        // the body, so it shows in the message-only layout with a single OK button that Escape
        // also triggers.
        var message = Localization.Format("dialog_text_2", coins);
        var title = string.Empty;
        DefaultDialog.ShowDialog(
            message,
            title,
            okCallback:()=>{});
    }

    public static void ShowNotEnoughGemsDialog(int gems)
    {
        var title = Localization.Get("Payment_NotEnoughGem");
        var message = Localization.Get("Payment_NotEnoughGemMessage");

        // Both texts are non-empty, so this uses the layout with a subject.
        DefaultDialog.ShowDialog(
            title,
            message,
            okCallback:()=>{});
    }

    public static IObservable<DialogResult> ShowCoinBuyingConfirmationAsync(int coins)
    {
        // The "#,0" format groups thousands, so 12345 becomes "12,345" with the current culture's
        // separator.
        var item = Localization.Get("Item_Name_8") + " " + coins.ToString("#,0");
        var message = Localization.Format("dialog_text_8", item);
        // The text is passed as the title with an empty message, so SetValues shows it as the
        // body.
        return ShowDialogAsync(message,buttons:DialogButtons.YesNo);
    }

    public static IObservable<DialogResult> ShowDecorationBuyingConfirmationAsync(string partsKey, int category)
    {
        var message = Localization.Format("dialog_text_8", PartUtils.GetName(partsKey, category));
        return ShowDialogAsync(message,buttons:DialogButtons.YesNo);
    }

    /// <summary>
    /// Placeholders are filled from value. For example, value 1500 puts "1,500" into %%GEM%%. Cases
    /// that pass an empty message end up with their title text in the body layout.
    /// </summary>
    void SetFixedStyle(DialogFixedStyle style,int value = 0)
    {
        switch (style)
        {
            case DialogFixedStyle.GemBuyConfirmation:
                this.SetValues(Localization.Get("Shop_GemBuyDialogTitle").Replace("%%GEM%%", "" + value.ToString("#,0")), "");
                break;
            case DialogFixedStyle.CoinBuyConfirmation:
                this.SetValues(Localization.Get("in_game_currency_purchase_screen_1").Replace("%%COIN%%", value.ToString("#,0")), "");
                break;
            case DialogFixedStyle.GemNotEnoughConfirmation:
                this.SetValues(Localization.Get("Payment_NotEnoughGem"), Localization.Get("Payment_NotEnoughGemMessage"));
                break;
            case DialogFixedStyle.CoinNotEnoughConfirmation:
                this.SetValues(Localization.Get("gacha_purchase_screen_4"), "");
                break;
            case DialogFixedStyle.StaminaRecoveryConfirmation:
                this.SetValues(Localization.Get("shop_top_screen_9"), "");
                break;
            case DialogFixedStyle.AddItemBoxConfirmation:
                // "D" formats without grouping, so 3 becomes "3". The count and the GemNumber text
                // are wrapped in NGUI color tags.
                this.SetValues(Localization.Get("Message_ItemBoxOver_Title"), Localization.Get("Message_ItemBoxOver_Message").Replace("%%COUNT%%", "[ff0000]" + value.ToString("D") + Localization.Get("GemNumber") + "[-]"));
                break;
            case DialogFixedStyle.AddStageFrameConfirmation:
                this.SetValues(Localization.Get("add_stage_num"), "");
                break;
        }
    }
}
