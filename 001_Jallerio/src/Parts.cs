/*
 * Asset describing a part's display data. JoinItemMaster overwrites its numeric settings from an
 * ItemMaster, and the name and description are looked up by key.
 */
using UnityEngine;
using Utilities;

using Collections = System.Collections;

public class Parts : ScriptableObject
{
    public string key = "1";
	public string category = "1";
    public string about = "enemy about";
    public string weak = "enemy week point.";
    public int cost = 1;         // 必要コイン数
    public int sort = 1;
    public int maxSize = 0;     //!< 最大所持数 0は無制限
    public bool isShow;
    public Sprite sprite;
    public GameObject prefab;

    public void JoinItemMaster( ItemMaster itemMaster )
    {
        // Integers become strings, so PartsKey 12 gives key "12". about, weak, sprite and prefab
        // are left as they were.
        key = itemMaster.PartsKey + "" ;
		category = itemMaster.CategoryId + "";
        cost = itemMaster.CostCoin ;
        sort = itemMaster.Sort ;
        maxSize = itemMaster.MaxSize ;
        isShow = itemMaster.IsShow ;
    }

    /*! @brief  パーツKEYから対応するローカライズ済み文字列を取得 */
    public string GetName()
    {
        return Localization.Get("Item_Name_" + key, true) ;
    }

    public string GetDiscription()
    {
        return Localization.Get("Item_Desc_" + key, true);
    }
}
