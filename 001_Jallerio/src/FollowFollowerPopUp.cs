/*
 * Shows a follow or follower list for one user in a grid, with two tab buttons to switch between
 * them. SetFollowingData records the user and, once its games search returns, opens the follow
 * tab. Each tab switch clears the grid, requests the matching list and tints the chosen button.
 * Every reply refreshes the shared access token in GameMaster, and a request counter lets only the
 * newest reply fill the grid. A row can open that user's public stages in a PublicStagePopUp,
 * which needs SetParentPanel to have been called first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using System;

public class FollowFollowerPopUp : MonoBehaviour
{

    public enum ListType
    {
        Follow,
        Follower
    }

    public UIGrid ScrollView;
    public GameObject FollowSelectItemPrefab;
    public GameObject FollowerSelectItemPrefab;
    public GameObject WorldDetailPanelPrefab;
    public PublicStagePopUp PublicStagePopUpPrefab;
    public UIButton FollowButton;
    public UIButton FollowerButton;
    public UIButton closeButton;

    private MyPageWorldListPanel worldListPanel;
    private GameObject parentPanel;
    /// <summary>
    /// String copies of the last accepted follow or follower reply, rebuilt on every accepted
    /// reply.
    /// </summary>
    private List<Dictionary<string, string>> worldListFollow;
    private IList rawDataList;
    private string selectedUserId = string.Empty;
    /// <summary>
    /// Incremented for each list request; a reply counts only if its captured number still matches.
    /// </summary>
    private int requestCount;

    /// <summary>
    /// Exposes close-button clicks as a UniRx stream so the owner can subscribe and close the
    /// pop-up.
    /// </summary>
    public System.IObservable<Unit> CloseClickAsObservable()
    {
        return this.closeButton.onClick.AsObservable();
    }

    public void SetParentPanel(GameObject parentPanel)
    {
        this.parentPanel = parentPanel;
    }

    public void SetFollowingData(string userId)
    {
        // Cached here because ShowFollowerWorldList later dismisses this list panel.
        worldListPanel = gameObject.GetComponent<MyPageWorldListPanel>();

        var uploadData = new Dictionary<string, string>();
        uploadData.Add("access_token", "" + GameMaster.Instance.access_token);
        uploadData.Add("user_id", userId);
        // Kept so the tab buttons, which take no argument, can reload lists for the same user.
        selectedUserId = userId;
        ApiManager.Request(this, "/games/search", uploadData,
        delegate (WWW response)
        {
            // ハッシュテーブルの取得 
            IDictionary hashtable = (Json.Deserialize(response.text) as IDictionary);
            GameMaster.Instance.access_token = hashtable["access_token"] as string;

            // リストデータの取得 
            IList responseList = Json.Deserialize("[" + response.text + "]") as IList;
            foreach (IDictionary dic in responseList)
            {
                rawDataList = dic["games"] as IList;
            }

            SoundManager.PlaySE("ButtonPositive");
            SetFollow();
        });
    }

    #region ボタン系
    public void SetFollow()
    {
        SoundManager.PlaySE("ButtonPositive");
        ClearScrollItem();
        SetItem(selectedUserId, ListType.Follow);
        SetButtonColor(ListType.Follow);
    }

    public void SetFollower()
    {
        SoundManager.PlaySE("ButtonPositive");
        ClearScrollItem();
        SetItem(selectedUserId, ListType.Follower);
        SetButtonColor(ListType.Follower);
    }
    #endregion

    #region リスト系
    private void ClearScrollItem()
    {
        foreach (Transform child in ScrollView.gameObject.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        ScrollView.Reposition();
    }

    private void SetItem(string userId, ListType type)
    {
        // Built before the request but run only from its reply. It reads worldListFollow and the
        // captured type, so the follower tab marks each row IsFollower. Each entry must hold all
        // six source keys, or the indexer throws.
        System.Action ShowFollowList = delegate
        {
            foreach (var input in worldListFollow)
            {
                GameObject itemObject = Instantiate(FollowSelectItemPrefab) as GameObject;
                MyPageFollowingSelectItem followingItem = itemObject.GetComponent<MyPageFollowingSelectItem>();
                itemObject.SetParent(ScrollView.gameObject);
                followingItem.IsFollower = type == ListType.Follower;
                followingItem.FollowerData = new Dictionary<string, string>
                {
                    { "name", "" + input["username"] },
                    { "user_id", "" + input["user_id"] },
                    { "stage_count", "" + input["game_count"]},
                    { "follow_count", "" + input["follow_count"]},
                    { "superplayer_id", "" + input["superplayer_id"]},
                    { "follow", "" + input["follow"] },
                };
                followingItem.gameObject.ResetScale();
                followingItem.gameObject.ResetLocalPosition();
            }
            ScrollView.Reposition();
            ScrollView.repositionNow = true;

            // ScrollView初期化
            ScrollView.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        };

        var uploadData = new Dictionary<string, string>();
        uploadData.Add("access_token", "" + GameMaster.Instance.access_token);
        uploadData.Add("user_id", userId);
        string url = string.Empty;
        string jsonTag = string.Empty;
        switch(type)
        {
            case ListType.Follow:
                url = "/users/follow_list";
                jsonTag = "follows";
                break;
            case ListType.Follower:
                url = "/users/follower_list";
                jsonTag = "followers";
                break;
        }
        // Example: opening Follow and then Follower gives requests 1 and 2; if the Follow reply
        // lands last, 1 no longer equals requestCount and that reply is dropped.
        int request = ++requestCount;
        ApiManager.Request(this, url, uploadData, delegate (WWW response)
        {
            // ハッシュテーブルの取得 
            IDictionary hashtable = (Json.Deserialize(response.text) as IDictionary);
            // The token is updated before the stale check, so even a dropped reply refreshes it.
            GameMaster.Instance.access_token = hashtable["access_token"] as string;
            // Only the reply to the latest tab fills the list, so switching tabs never mixes entries.
            if (request != requestCount)
                return;
            IList rawList = hashtable[jsonTag] as IList;
            worldListFollow = new List<Dictionary<string, string>>();
            IListExchangeToList(rawList, worldListFollow);

            ShowFollowList();
        });
    }

    /// <summary>
    /// Copies each JSON object into a string dictionary. A value that is not a string becomes null
    /// through the as cast, and the "" + concatenation in ShowFollowList then shows it as an empty
    /// string.
    /// </summary>
    private void IListExchangeToList(IList ilist, List<Dictionary<string, string>> list)
    {

        foreach (IDictionary dic in ilist)
        {
            Dictionary<string, string> input = new Dictionary<string, string>();
            foreach (var key in dic.Keys)
            {
                input.Add(key as string, dic[key] as string);
            }
            list.Add(input);
        }
    }
    #endregion

    public void ShowFollowerWorldList(string user_id)
    {
        SoundManager.PlaySE("ButtonPositive");
        // The new pop-up goes under parentPanel rather than this object, and it is given the same
        // parent so its own start-game handling can hide it.
        var popup = NGUITools.AddChild(parentPanel, PublicStagePopUpPrefab.gameObject).GetComponent<PublicStagePopUp>();
        popup.SetParentPanel(parentPanel);
        popup.SetPublicStageData(user_id);
        worldListPanel.DissmissNotSound();
    }

    /// <summary>
    /// Only the default colour changes: the selected tab gets a darker tint and the other stays
    /// plain white.
    /// </summary>
    private void SetButtonColor(ListType type)
    {
        Color colorNotSelect = new Color(1.0f, 1.0f, 1.0f);
        Color colorSelect = new Color(0.7529412f, 0.7529412f, 0.7529412f);

        switch (type)
        {
            case ListType.Follow:
                FollowButton.defaultColor = colorSelect;
                FollowerButton.defaultColor = colorNotSelect;
                break;
            case ListType.Follower:
                FollowButton.defaultColor = colorNotSelect;
                FollowerButton.defaultColor = colorSelect;
                break;
        }
    }
}
