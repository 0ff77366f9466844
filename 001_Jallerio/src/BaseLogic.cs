/*
 * Base class for scene logic that wraps scene loading, login and two server fetches, so derived
 * scenes can call them directly. RestoreItemBox and GetItemMaster send requests through ApiManager
 * with this component as the owner. They then parse the JSON reply and update GameMaster's shared
 * state before invoking the optional completion. RestoreItemBox also replaces the stored access
 * token and saves, so calls that depend on the token should wait for its completion.
 */
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------
//	各シーンのロジックの基底クラス
//----------------------------------------------------------------------------
public class BaseLogic : MonoBehaviour
{
    //----------------------------------------------------------------------------
    //	画面起動/更新処理
    //----------------------------------------------------------------------------
    protected virtual void Start()
    {
    }

    /// <summary>
    /// Empty virtual hook; derived scenes override it, and calling base does nothing.
    /// </summary>
    protected virtual void Update()
    {
    }

    //----------------------------------------------------------------------------
    //	シーン遷移(time秒かけてフェードする。0ならすぐに遷移)
    //----------------------------------------------------------------------------
    public void myLoadLevel(string level, float time, Utilities.Jallerio.VoidDelegate completion = null, InterstitialAdConfig interstitialAdConfig = null)
    {
        // Only forwards to SceneHelper; the optional completion and ad config are passed through
        // unchanged.
        SceneHelper.LoadScene(level, time, completion, interstitialAdConfig);
    }

    //----------------------------------------------------------------------------
    //	ログイン(終わったらcompletion)
    //----------------------------------------------------------------------------
    public void DoLogin(System.Action completion)
    {
        GameMaster.Login(this, completion);
    }

    //----------------------------------------------------------------------------
    //	アイテムボックスの復元(サーバーにある所有パーツを戻す)
    //----------------------------------------------------------------------------
    public void RestoreItemBox(System.Action completion)
    {
        // Concatenating onto an empty string means a null token is sent as an empty value rather
        // than a null entry.
        var param = new Dictionary<string, string> { { "access_token", "" + GameMaster.Instance.access_token } };
        ApiManager.Request(this, "/items/itembox", param, (WWW response) =>
        {
            var root = MiniJsonUtils.ParseToDictionary(response.text);
            // The reply carries a refreshed token, which replaces the stored one before the items
            // are applied.
            GameMaster.Instance.access_token = root.GetString("access_token");
            foreach (Dictionary<string, object> item in root.GetList("items"))
            {
                // Each item_id is mapped to a parts key and its volume added to the owned count,
                // so volume must be an integer string.
                PartsManager.AddMyParts(Utilities.Jallerio.Common.GetItemPartsKeyByItemID(item.GetString("item_id")), int.Parse(item.GetString("volume")));
            }
            // Saves once after the loop, so the refreshed token and the restored parts are stored
            // together.
            GameMaster.SetSaveData();
            if (completion != null) completion();
        });
    }

    //----------------------------------------------------------------------------
    //	アイテムマスタの取得(GameMaster.ItemList、item_id → 項目)
    //----------------------------------------------------------------------------
    public void GetItemMaster(System.Action completion)
    {
        ApiManager.Request(this, "/files/product.json", null, (WWW response) =>
        {
            // Replaces the whole master with the reply's products object; earlier entries are not
            // kept.
            GameMaster.Instance.ItemList = MiniJsonUtils.ParseToDictionary(response.text).GetDictionary("products");
            if (completion != null) completion();
        });
    }

    //----------------------------------------------------------------------------
    //	アプリの中断(中断するときはセーブデータを書き出す)
    //----------------------------------------------------------------------------
    public void PauseGame(bool pause)
    {
        // Only pausing writes; resuming does nothing.
        if (pause) GameMaster.SetSaveData();
    }

    //----------------------------------------------------------------------------
    //	起動時に渡された検索文字列の確認(この版では渡されることがない)
    //----------------------------------------------------------------------------
    public void CheckSearchString()
    {
    }
}
