/*
 * Shows action buttons for the world currently held by WorldManager: favorite, follow, share and
 * report. Show reads follow, favorite and bad as "1"/"0" strings and compares the player's id with
 * the world's owner to set local flags. SetLabel then draws the buttons from those flags, and the
 * click handlers are attached. Follow and favorite change only inside server callbacks, which flip
 * the flag, write it back into the world data and redraw. Report asks for confirmation and sends
 * the same request as favorite with isLike false. ShowFinished unregisters only after Dismiss, as
 * in the other dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utilities.Jallerio;

public class DialogShare : MonoBehaviour
{
    public DefaultDialogButton buttonPref;

    [Header("ダイアログ")]
    public GameObject dialogBody;       //!< ダイアログのルートオブジェクト
    public UITexture background;        //!< 後ろの背景用オブジェクト
    public UIGrid gridButtonsContainer; //!< ボタンを生成するグリッド

    [Header("ボタン")]
    public DefaultDialogButton btnFavorite;
    public DefaultDialogButton btnFollow;
    public DefaultDialogButton btnShare;
    public DefaultDialogButton btnBad;

    // ダイアログの状態
    private bool isFinishShown = false;         // 表示が終わったかフラグ
    private bool isBad = false;
    private bool isFavorite = false;
    private bool isFollow = false;
    private bool isMyWorld = false;

    //! ボタンを追加
    public void AddButton(DDButtonColor color = DDButtonColor.White, string title = "", VoidDelegate selected = null)
    {
        DefaultDialogButton button = Instantiate(buttonPref) as DefaultDialogButton;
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

        // Flags are reloaded from world data on every Show, and the callbacks write changes back
        // there, so state carries over when the dialog is reopened.
        isFollow = WorldManager.GetWorldData().follow == "1";
        isFavorite = WorldManager.GetWorldData().favorite == "1";
        isBad = WorldManager.GetWorldData().bad == "1";
        // Compared as strings: the numeric player id turned to text against the world's user_id.
        isMyWorld = SingletonMonoBehaviour<GameMaster>.Instance.id.ToString() == WorldManager.GetWorldData().user_id;

        SetLabel();

        // Assignment replaces any earlier handler, so repeated Show calls do not stack them.
        btnFavorite.SelectedDelegate = OnClickFavorite;
        btnFollow.SelectedDelegate = OnClickFollow;
        btnShare.SelectedDelegate = OnClickShare;
        btnBad.SelectedDelegate = OnClickBad;
    }

    //! ボタンの表示を更新
    public void SetLabel()
    {
        if (isFavorite) {
            btnFavorite.lblButtonTitle.text = Localization.Get("Share_Text_Favorite_Done");
            btnFavorite.SetColor(DDButtonColor.SkyBlue);
        } else {
            btnFavorite.lblButtonTitle.text = Localization.Get("Share_Text_Favorite");
            btnFavorite.SetColor(DDButtonColor.Blue);
        }

        // On the player's own world the follow button always has the unfollowed blue look,
        // whatever isFollow holds.
        if (isMyWorld) {
            btnFollow.lblButtonTitle.text = Localization.Get("Share_Text_Follow");
            btnFollow.SetColor(DDButtonColor.Blue);
        } else if (isFollow) {
            btnFollow.lblButtonTitle.text = Localization.Get("Share_Text_Follow_Done");
            btnFollow.SetColor(DDButtonColor.SkyBlue);
        } else {
            btnFollow.lblButtonTitle.text = Localization.Get("Share_Text_Follow");
            btnFollow.SetColor(DDButtonColor.Blue);
        }

        btnShare.lblButtonTitle.text = Localization.Get("Share_Text_Sare");
        btnShare.SetColor(DDButtonColor.Blue);

        btnBad.lblButtonTitle.text = Localization.Get("Share_Text_Bad");
        btnBad.SetColor(DDButtonColor.Blue);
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
    }

    //! フォローボタンクリック
    public void OnClickFollow()
    {
        SoundManager.PlaySE("ButtonPositive");

        // Following oneself is handled locally with a message dialog and no request.
        if (!isMyWorld) {
            string userId = string.Empty + WorldManager.GetWorldData().user_id;
            string userName = WorldManager.GetWorldData().user_name;
            // Asks for the opposite of the current follow state; the flag flips only inside the
            // callback passed here.
            WorldManager.UserFollow(this, !isFollow, null, userId, delegate(){
                    isFollow = !isFollow;
                    WorldManager.GetWorldData().follow = isFollow ? "1" : "0";
                    SetLabel();
                }, userName, null);
        } else {
            DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("Follow_Can_Not_Myself"), string.Empty);
            dialog.AddOKButton(null, false);
            dialog.Show();
        }
    }

    //! シェアボタンクリック
    public void OnClickShare()
    {
        SoundManager.PlaySE("ButtonPositive");
        Common.ShareGame(null);
    }

    //! お気に入りボタンクリック
    public void OnClickFavorite()
    {
        SoundManager.PlaySE("ButtonPositive");
        Evaluate(true);
    }

    //! 通報ボタンクリック
    public void OnClickBad()
    {
        // Once a report has gone through, the button only shows an error dialog.
        if (!isBad) {
            SoundManager.PlaySE("ButtonPositive");
            DefaultDialog dialog = DefaultDialog.Instantiate(DialogStyle.Buttons, Localization.Get("Report_Conf_Title"), Localization.Get("Report_Conf_Message"));
            dialog.AddCancelButton(null);
            // The report is sent only from the OK button of the confirmation dialog; Cancel does
            // nothing further.
            dialog.AddOKButton(delegate(){
                    Evaluate(false);
                }, true);
            dialog.Show();
        } else {
            Common.ShowErrorDialog("DialogMessage_AlreadyBad");
        }
    }

    //! 評価を送信
    private void Evaluate(bool isLike = true)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("access_token", string.Empty + SingletonMonoBehaviour<GameMaster>.Instance.access_token);
        param.Add("game_id", string.Empty + WorldManager.GetWorldData().id);

        // Posts the access token and world id to /games/like or /games/bad; the response's
        // access_token replaces the stored one before the result is handled.
        ApiManager.Request(this, "/games/" + (isLike ? "like" : "bad"), param, (WWW response) => {
            IDictionary json = (IDictionary)Json.Deserialize(response.text);
            SingletonMonoBehaviour<GameMaster>.Instance.access_token = (string)json["access_token"];

            // A like response toggles favorite locally, so a like sent on an already favorited
            // world clears it and shows DialogMessage_AlreadyFavorite. The cached favorite list in
            // GameMaster is cleared.
            if (isLike) {
                isFavorite = !isFavorite;
                WorldManager.GetWorldData().favorite = isFavorite ? "1" : "0";
                GameMaster.WorldListFavorite = null;
                if (isFavorite)
                    DefaultDialog.ShowNotification(Localization.Get("Favorite_Comp_Title"), Localization.Get("Favorite_Comp_Message"), 1.5f, null);
                else
                    DefaultDialog.ShowNotification(Localization.Get("DialogMessage_AlreadyFavorite"), string.Empty, 1.5f, null);
            } else {
                // isBad is set only when the notification's completion delegate runs, while
                // SetLabel below runs right away.
                DefaultDialog.ShowNotification(Localization.Get("Report_Comp_Title"), string.Empty, 1.5f, delegate(){
                        isBad = true;
                        WorldManager.GetWorldData().bad = isBad ? "1" : "0";
                    });
            }

            // The report label does not depend on isBad, so this redraw changes only the favorite
            // button.
            SetLabel();
        }, null);
    }
}
