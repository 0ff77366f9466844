/*
 * Runs a modal dialog with three views: payment confirmation, birth-date entry and birth-date
 * confirmation, chosen by mDialogAgeStatus. Show sets the shown flag, plays the body's scale tween
 * forward, lays out the view for the current status and registers with DialogManager. Dismiss
 * plays the tween back, and ShowFinished, which runs when either tween ends, unregisters only
 * after a dismiss. Year, month and day are typed into inputs whose values ChangedValue clamps,
 * then read back from the labels as text by getDate and getDateConfirm, and as numbers by GetYear,
 * GetMonth and GetDay. Within this class only Show calls ChangeView, so a status change needs
 * ChangeView to be called again.
 */
using UnityEngine;
using System;
using Utilities.Jallerio;

public class DialogAgeInput : MonoBehaviour
{
    public DefaultDialogButton buttonPref;

    [Header("ダイアログ")]
    public GameObject dialogBody;       //!< ダイアログのルートオブジェクト
    public UITexture background;        //!< 後ろの背景用オブジェクト
    public UIGrid gridButtonsContainer; //!< ボタンを生成するグリッド
	
    [Header("課金確認と生年月日のGameObject")]
    public GameObject objPaymentConfirm;
    public GameObject objAgeInput;
    public GameObject objAgeInputConfirm;

    [Header("生年月日")]
    public UILabel lblExample;
    public UILabel lblYear;
    public UILabel lblMonth;
    public UILabel lblDay;

    [Header("生年月日の確認")]
    public UILabel lblYMDConfirm;

    // ダイアログの状態
    private bool isFinishShown = false;         // 表示が終わったかフラグ

    /// <summary>
    /// Picks the view ChangeView shows; any value other than PaymentConfirm or AgeInput falls
    /// through to the birth-date confirmation view.
    /// </summary>
    public DialogAgeStatus mDialogAgeStatus;

    //! ボタンを追加
    /*! @param DDButtonColor color
        色
        @param string title
        ボタンに表示するテキスト
        @param VoidDelegate selected
        選択されたときに呼ばれるデリゲート
    */
    public void AddButton(DDButtonColor color = DDButtonColor.White, string title = "", VoidDelegate selected = null)
    {
        // Each call makes a new button from the prefab and adds it to the grid, so buttons pile up
        // across calls.
        DefaultDialogButton button = Instantiate(buttonPref) as DefaultDialogButton;
        // The wrapper plays a sound before the caller's delegate: blue plays ButtonNegative and
        // every other color plays ButtonPositive. It does not close the dialog.
        VoidDelegate sel = delegate(){
                if (color == DDButtonColor.Blue)
                    SoundManager.PlaySE("ButtonNegative");
                else
                    SoundManager.PlaySE("ButtonPositive");

                if (selected != null)
                    selected();
            };
        button.SetValue(color, title, sel);
        gridButtonsContainer.AddChild(button.transform);
        // Scale and position are reset after the button is parented, so the grid, flagged to
        // reposition, lays it out from a clean transform.
        button.gameObject.ResetScale();
        button.gameObject.ResetLocalPosition();
        gridButtonsContainer.repositionNow = true;
    }

    //! ダイアログを表示
    public void Show()
    {
        // Set before the tween starts, so that ShowFinished, run at the end of the opening tween,
        // does not unregister the dialog.
        isFinishShown = true;

        dialogBody.GetComponent<TweenScale>().PlayForward();
        background.enabled = true;

        ChangeView ();

        DialogManager.Show(gameObject);

        // The example label is visible only when Config.IsLocalJapane is true.
        lblExample.gameObject.SetActive(Config.IsLocalJapane);
    }

    //! ダイアログを閉じる
    public void Dismiss()
    {
        isFinishShown = false;
        dialogBody.GetComponent<TweenScale>().PlayReverse();
    }

    //! ダイアログの表示が終わった時に呼ばれる
    public void ShowFinished()
    {
        // Runs after both the opening and the closing tween. Only once Dismiss has cleared the
        // flag does it hide the backdrop and unregister.
        if(!isFinishShown)
        {
            // 表示が終わった
            background.enabled = false;
            DialogManager.Dismiss(gameObject);
        }
        else
        {
            // こっちは表示が終わったので何もしない
        }
    }

    public void ChangeView()
    {
        if (mDialogAgeStatus == DialogAgeStatus.PaymentConfirm) {
            objPaymentConfirm.SetActive (true);
            objAgeInput.SetActive (false);
            objAgeInputConfirm.SetActive (false);
            // The payment view uses a taller body, 550 instead of 450, and moves the button grid
            // down to -210 instead of -150 to fit the larger content.
            dialogBody.GetComponent<UISprite>().height = 550;
            gridButtonsContainer.transform.localPosition = Vector2.up * -210f;
        } else if (mDialogAgeStatus == DialogAgeStatus.AgeInput) {
            objPaymentConfirm.SetActive (false);
            objAgeInput.SetActive (true);
            objAgeInputConfirm.SetActive (false);
            dialogBody.GetComponent<UISprite>().height = 450;
            gridButtonsContainer.transform.localPosition = Vector2.up * -150f;
        } else {
            objPaymentConfirm.SetActive (false);
            objAgeInput.SetActive (false);
            objAgeInputConfirm.SetActive (true);
            dialogBody.GetComponent<UISprite>().height = 450;
            gridButtonsContainer.transform.localPosition = Vector2.up * -150f;
        }
    }

    /// <summary>
    /// Text that is not a number, including an empty field, is left as it is. The edited field is
    /// found by comparing the input's label with the three date labels. For example, year 1850
    /// becomes 1900, month 15 becomes 12 and day 0 becomes 1. Days are capped at 31 whatever the
    /// month, so a 31st of February passes here.
    /// </summary>
    public void ChangedValue(UIInput input)
    {
        int value;
        if (!int.TryParse (input.value, out value)) {
            return;
        }
        if (input.label == lblYear) {
            if (int.Parse (input.value) < 1900) {
                input.value = 1900.ToString ("D");
            } else if (int.Parse (input.value) > DateTime.Now.Year) {
                input.value = DateTime.Now.Year.ToString ("D");
            }
        } else if (input.label == lblMonth) {
            if (int.Parse (input.value) > 12) {
                input.value = 12.ToString ("D");
            } else if (int.Parse (input.value) < 1) {
                input.value = 1.ToString ("D");
            }
        } else if (input.label == lblDay) {
            if (int.Parse (input.value) > 31) {
                input.value = 31.ToString ("D");
            } else if (int.Parse (input.value) < 1) {
                input.value = 1.ToString ("D");
            }
        }
    }

    public void ShowConfirm(){
        // Puts the slash-joined date into the localized confirm text at its {0} placeholder.
        lblYMDConfirm.text = Localization.Get ("age_confilm_1").Replace ("{0}", getDateConfirm ());
    }

    public bool CheckAge(){
        DateTime checkDate;

        // Only checks that year/month/day parse as a date under the current culture, so an
        // impossible day that ChangedValue let through makes this false. No age limit is compared
        // here.
        return DateTime.TryParse (getDate (), out checkDate);
    }

    public string getDate(){
        return lblYear.text + "/" + lblMonth.text + "/" + lblDay.text;
    }

    public string getDateConfirm(){
        string language = Localization.language;

        string s;

        if (language == "English") {
            s = lblYear.text + "/" + lblMonth.text + "/" + lblDay.text;
        } else {
            s = lblYear.text + "/" + lblMonth.text + "/" + lblDay.text;
        }

        return s;
    }

    public int GetYear ()
    {
        // int.Parse throws FormatException when the label holds no number, for example before
        // anything is entered; this applies to all three getters.
        return int.Parse (lblYear.text);
    }

    public int GetMonth ()
    {
        return int.Parse (lblMonth.text);
    }

    public int GetDay ()
    {
        return int.Parse (lblDay.text);
    }
}
