/*
 * Lookups for parts: an item master dictionary keyed by parts key, rebuilt lazily from
 * GameMaster.ItemList, feeds the showable and per-category lists and the parts cache. Owned parts
 * are read and changed in the save data's MyPartsDatas, and cached Parts objects join a sprite and
 * prefab from Resources with the matching master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utilities.Jallerio;

/// <summary>
/// パーツの管理(アイテムマスタ、所有パーツ、パーツ素材)
/// </summary>
public class PartsManager : SingletonMonoBehaviour<PartsManager>
{
    public enum PartsCategory
    {
        Character = global::PartsCategory.PlayerAsInt,
    }

    /// <summary>
    /// The list and count last used to build itemMasters; only a different list object or a changed
    /// count triggers a rebuild.
    /// </summary>
    private static Dictionary<string, object> itemList;    // 変換元のアイテムマスタ
    private static int itemCount;
    private static readonly Dictionary<string, ItemMaster> itemMasters = new Dictionary<string, ItemMaster>();
    private static readonly Dictionary<string, Parts> partsCache = new Dictionary<string, Parts>();

    /// <summary>
    /// パーツKEY → アイテムマスタ(GameMaster.ItemListから作る、同じKEYは先の項目)
    /// </summary>
    public static Dictionary<string, ItemMaster> ItemMasters
    {
        get
        {
            var list = SingletonMonoBehaviour<GameMaster>.Instance.ItemList;
            if (list != itemList || list.Count != itemCount)
            {
                itemList = list;
                itemCount = list.Count;
                itemMasters.Clear();
                foreach (var item in list.Values)
                {
                    var itemMaster = ItemMaster.Parse((Dictionary<string, object>)item);
                    string key = itemMaster.PartsKey.ToString();
                    // When two items share a parts key, the one met first in the list's values
                    // wins.
                    if (!itemMasters.ContainsKey(key)) itemMasters.Add(key, itemMaster);
                }
            }
            return itemMasters;
        }
    }

    public static ItemMaster ItemMasterByPartsKey(string partsKey)
    {
        ItemMaster itemMaster;
        return ItemMasters.TryGetValue(partsKey, out itemMaster) ? itemMaster : null;
    }

    /// <summary>
    /// 表示するアイテム(並び順)
    /// </summary>
    public static List<ItemMaster> ShowableItems()
    {
        // OrderBy is stable, so masters with equal Sort keep their dictionary order.
        return ItemMasters.Values.Where(m => m.IsShow).OrderBy(m => m.Sort).ToList();
    }

    public static List<ItemMaster> ShowableAllItemsByCategory(int category)
    {
        // Filtering after the sort keeps the Sort order within the category.
        return ShowableItems().Where(m => m.CategoryId == category).ToList();
    }

    /// <summary>
    /// 所有パーツ(なければnull)
    /// </summary>
    public static MyParts GetMyParts(string partsKey)
    {
        // Linear search by parts key; gives the first match or null.
        return GameMaster.GetSaveData().MyPartsDatas.Find(p => p.partsKey == partsKey);
    }

    /// <summary>
    /// 所有パーツを増やす(初めてのパーツは新規、既存は再取得日時を更新)
    /// </summary>
    public static void AddMyParts(string partsKey, int count)
    {
        var myParts = GetMyParts(partsKey);
        if (myParts == null)
        {
            myParts = MyParts.Instance(partsKey);
            GameMaster.GetSaveData().MyPartsDatas.Add(myParts);
        }
        else
        {
            // Only an existing entry gets its acquisition time refreshed.
            myParts.getTime = Common.GetUnixTime(DateTime.Now);
        }
        // Example: owning 2 and adding 3 leaves 5; nothing is saved here, so the caller saves.
        myParts.count += count;
    }

    /// <summary>
    /// パーツ素材(一度作ったものを使い回す、マスタがあれば反映)
    /// </summary>
    public static Parts FindPartsFromCache(string partsKey)
    {
        Parts parts;
        // A cached Parts that Unity has destroyed compares equal to null, so it is created again.
        if (!partsCache.TryGetValue(partsKey, out parts) || parts == null)
        {
            parts = ScriptableObject.CreateInstance<Parts>();
            parts.name = parts.key = partsKey;
            parts.sprite = GetSprite(partsKey);
            parts.prefab = Resources.Load<GameObject>("Parts/" + partsKey);
            partsCache[partsKey] = parts;
        }
        var itemMaster = ItemMasterByPartsKey(partsKey);
        // The master is joined on every call, so a cached object picks up master changes.
        if (itemMaster != null) parts.JoinItemMaster(itemMaster);
        return parts;
    }

    /// <summary>
    /// アイテムマスタの全項目
    /// </summary>
    public List<ItemMaster> AllItemMasters()
    {
        return ItemMasters.Values.ToList();
    }

    public static Sprite GetSprite(string partsKey)
    {
        // Resources.Load gives null when no sprite exists at that path.
        return Resources.Load<Sprite>("PartsMasterImage/" + partsKey);
    }
}
