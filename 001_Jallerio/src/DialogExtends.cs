/*
 * One dialog component used for several contents: a takeover code with expiry, an item-box
 * overflow message, a purchase confirmation and recording settings, each filled by its own method
 * before Show is called. Show and Dismiss play the body's scale tween forward and back.
 * ShowFinished runs when a tween ends and unregisters from DialogManager only after a dismiss,
 * tracked by isFinishShown. Buttons from AddButton close the dialog after running the caller's
 * delegate, and the purchase buttons start closing before calling the stored delegates. Recording
 * toggles read and write their settings through Movie.
 */
using UnityEngine;
using Utilities.Jallerio;

public class DialogExtends : MonoBehaviour
{
    public DefaultDialogButton buttonPref;

    [Header("ダイアログ")]
    public GameObject dialogBody;       //!< ダイアログのルートオブジェクト
    public UITexture background;        //!< 後ろの背景用オブジェクト
    public UIGrid gridButtonsContainer; //!< ボタンを生成するグリッド

    // ダイアログの状態
    private bool isFinishShown = false;         // 表示が終わったかフラグ

    [Header("引き継ぎコード用")]
    public UILabel lblCode;
    public UILabel lblExpiryDate;

    [Header("アイテム購入")]
    public UILabel lblPurchaseMessage;
    public UILabel lblPurchaseMessageGem;
    public UILabel lblPurchaseMessageParts;
    public UILabel lblAddtional1;
    public UILabel lblAddtional2;
    /// <summary>
    /// Called by OnClickPurchase with partsKey and by OnClickReturn; each is skipped while null.
    /// </summary>
    private StringDelegate purchaseCompletion = null;
    private VoidDelegate purchaseCanceled = null;
    private string partsKey = string.Empty;

    [Header("アイテムオーバー")]
    public UILabel lblTitle;
    public UILabel lblMessage;

    [Header("個別設定")]
    public DefaultDialogButton btnStageRec;
    public DefaultDialogButton btnEditRec;
    public DefaultDialogButton btnLastVideo;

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
        DefaultDialogButton button = Instantiate(buttonPref) as DefaultDialogButton;
        // Blue plays ButtonPositive and other colors play ButtonNegative. The caller's delegate
        // runs before Dismiss, so the dialog is still marked as shown while it runs.
        VoidDelegate sel = delegate(){

                if (color == DDButtonColor.Blue)
                    SoundManager.PlaySE("ButtonPositive");
                else
                    SoundManager.PlaySE("ButtonNegative");

                if (selected != null)
                    selected();
                Dismiss();
        };
        button.SetValue(color, title, sel);
        gridButtonsContainer.AddChild(button.transform);
        button.gameObject.ResetScale();
        button.gameObject.ResetLocalPosition();
        gridButtonsContainer.repositionNow = true;
    }

    //! ダイアログを表示
    public void Show()
    {
        isFinishShown = true;

        dialogBody.GetComponent<TweenScale>().PlayForward();
        background.enabled = true;

        DialogManager.Show(gameObject);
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

    public void TakeoverCodeShow(string code = "", string expiryDate = "")
    {
        lblCode.text = code;
        // The expiry text replaces the %%DATETIME%% token in the localized string; the code label
        // takes the raw code.
        lblExpiryDate.text = Localization.Get("Dialog_TakeoverCode_0").Replace("%%DATETIME%%", expiryDate);

        Show();
    }

    public void OnClickReturn()
    {
        SoundManager.PlaySE("ButtonNegative");
        // The closing tween starts first and the cancel delegate runs after it; OnClickPurchase
        // keeps the same order.
        Dismiss();
        if(purchaseCanceled != null)
            purchaseCanceled();
    }

    public void OnClickPurchase()
    {
        SoundManager.PlaySE("ButtonPositive");
        Dismiss();
        if(purchaseCompletion != null)
            purchaseCompletion(partsKey);
    }

    public void ItemOverShow(int limitOver)
    {
        lblTitle.text = Localization.Get("Message_ItemBoxOver_Title");
        // The count is wrapped in NGUI color tags so it shows red. For example, limitOver 5 puts
        // [ff0000]5, then the GemNumber text, then [-] in place of %%COUNT%%.
        lblMessage.text = Localization.Get("Message_ItemBoxOver_Message").Replace("%%COUNT%%", "[ff0000]" + limitOver.ToString("D") + Localization.Get("GemNumber") + "[-]");

        Show();
    }

    //! 録画設定を表示
    public void ShowRecodingAdvanced()
    {
        // Each toggle shows blue ON or red OFF from the current Movie setting and keeps its own
        // click handler, so every press flips it again.
        bool isOn = Movie.IsStageRecOn();
        btnStageRec.SetValue(isOn ? DDButtonColor.Blue : DDButtonColor.Red, isOn ? "ON" : "OFF", OnClickStageRec);

        isOn = Movie.IsEditRecOn();
        btnEditRec.SetValue(isOn ? DDButtonColor.Blue : DDButtonColor.Red, isOn ? "ON" : "OFF", OnClickEditRec);

        btnLastVideo.SetValue(DDButtonColor.White, Localization.Get("Check"), OnClickLastVideo);
        // The OK button closes the dialog through AddButton's wrapper; each call to this method
        // adds one more OK button to the grid.
        AddButton(DDButtonColor.White, "OK", null);
        Show();
    }

    //! 面録画ボタンクリック
    private void OnClickStageRec()
    {
        bool isOn = Movie.IsStageRecOn();
        SoundManager.PlaySE(isOn ? "ButtonNegative" : "ButtonPositive");

        // The button is redrawn from the state read before the flip, so it shows the new state: a
        // setting read as on becomes red OFF, and then false is written. OnClickEditRec follows
        // the same steps.
        btnStageRec.SetValue(isOn ? DDButtonColor.Red : DDButtonColor.Blue, isOn ? "OFF" : "ON", OnClickStageRec);
        Movie.SetStageRecOn(!isOn);
    }

    //! 編集録画ボタンクリック
    private void OnClickEditRec()
    {
        bool isOn = Movie.IsEditRecOn();
        SoundManager.PlaySE(isOn ? "ButtonNegative" : "ButtonPositive");

        btnEditRec.SetValue(isOn ? DDButtonColor.Red : DDButtonColor.Blue, isOn ? "OFF" : "ON", OnClickEditRec);
        Movie.SetEditRecOn(!isOn);
    }

    //! 内部の最新の録画をシェア
    private void OnClickLastVideo()
    {
        // Shares with two empty arguments and leaves the dialog open.
        Movie.ShareMovie (string.Empty, string.Empty);
        SoundManager.PlaySE("ButtonPositive");
    }
}
