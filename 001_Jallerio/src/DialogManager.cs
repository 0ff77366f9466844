/*
 * Keeps the list of open dialogs under a singleton UI root and ties a loading animation to the
 * next dialog shown. CreateLoadingAnime spawns the animation with no owner. The first Show after
 * that makes its dialog the owner, and dismissing that dialog destroys the animation.
 * DestroyDialogAnime clears both at once, and the static helpers load dialog prefabs from
 * Resources or add a web view panel under a caller's parent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダイアログの管理(DefaultUIにアタッチ)
/// </summary>
public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
    /// <summary>
    /// 表示中のダイアログ(古い順)
    /// </summary>
    public List<GameObject> dialogContainer = new List<GameObject>();

    /// <summary>
    /// ローディングアニメを出す場所
    /// </summary>
    public GameObject loadingParent;

    // 表示中のローディングアニメと、それを出したダイアログ
    GameObject loadingAnime;
    GameObject loadingAnimeOwner;

    //----------------------------------------------------------------------------
    //	ダイアログのプレハブ(Resources/Dialogs)
    //----------------------------------------------------------------------------
    public static GameObject DefaultDialogPrefab() { return Resources.Load<DefaultDialog>("Dialogs/DefaultDialog").gameObject; }
    public static GameObject ReviewDialogPrefab() { return Resources.Load<DefaultDialog>("Dialogs/ReviewDialog").gameObject; }
    public static GameObject ResourceDownloaderPrefab() { return Resources.Load<GameObject>("Dialogs/ResourceDownloaderDialog"); }
    public static GameObject MaintenancePrefab() { return Resources.Load<GameObject>("Dialogs/MaintenanceDialog"); }
    public static GameObject DownloadDialogPrefab() { return Resources.Load<GameObject>("Dialogs/DownloadDialog"); }
    public static GameObject NowLoadingDialogPrefab() { return Resources.Load<GameObject>("Dialogs/NowLoadingDialog"); }

    /// <summary>
    /// ダイアログをDefaultUIの下の一番上に出す
    /// </summary>
    public static void Show(GameObject dialog)
    {
        var self = Instance;
        // Passing false keeps the dialog's local position, rotation and scale rather than its
        // world ones.
        dialog.transform.SetParent(self.transform, false);
        self.dialogContainer.Add(dialog);
        // Only an animation that has no owner yet is claimed, so later dialogs never take it over.
        if (self.loadingAnime != null && self.loadingAnimeOwner == null)
        {
            self.loadingAnimeOwner = dialog;
        }
    }

    /// <summary>
    /// ダイアログを消す(ローディングアニメを出したダイアログならアニメも消す)
    /// </summary>
    public static void Dismiss(GameObject dialog)
    {
        var self = Instance;
        self.dialogContainer.Remove(dialog);
        // Removing a dialog that is not in the list does nothing, but the dialog is still
        // destroyed.
        if (dialog == self.loadingAnimeOwner)
        {
            DestroyDialogAnime();
        }
        Destroy(dialog);
    }

    /// <summary>
    /// ローディングアニメを出す(次に出すダイアログが消えるまで)
    /// </summary>
    public static void CreateLoadingAnime()
    {
        var self = Instance;
        // A second call while an animation is showing keeps the current animation and its owner.
        if (self.loadingAnime == null)
        {
            self.loadingAnime = NGUITools.AddChild(self.loadingParent, Resources.Load<GameObject>("Dialogs/LoadingAnime"));
            self.loadingAnimeOwner = null;
        }
    }

    public static void DestroyDialogAnime()
    {
        var self = Instance;
        if (self.loadingAnime != null)
        {
            Destroy(self.loadingAnime);
        }
        // The fields are reset even if the animation object was already destroyed elsewhere.
        self.loadingAnime = null;
        self.loadingAnimeOwner = null;
    }

    public static bool isShowLoadingAnime
    {
        get { return Instance.loadingAnime != null; }
    }

    /// <summary>
    /// parentの下にWebViewを出してurlを開く(sourceSizeがあればその枠に合わせる)
    /// </summary>
    public static WebViewPanel ShowHelpWebView(string url, GameObject parent, int close_show = 1, Utilities.Jallerio.VoidDelegate closed = null, WebViewSizeSource sourceSize = null)
    {
        // The panel is created under parent, not under this manager, so it is not tracked in
        // dialogContainer.
        var panel = NGUITools.AddChild(parent, Resources.Load<GameObject>("Dialogs/WebViewPanel")).GetComponent<WebViewPanel>();
        panel.ShowWeb(url, close_show, closed, WebViewPanel.ShowType.HELP, sourceSize);
        return panel;
    }
}
