/*
 * Holds one item definition built from a decoded key/value record and resolves its localized name.
 * Parse reads the required numeric fields as strings and turns empty strings into 0. It copies
 * three optional fields only when their keys are present and otherwise leaves their defaults.
 */
using System.Collections.Generic;
using System;
using LitJson;

public class ItemMaster
{
    public int               Id;
    public int               ItemId;
    public int               CategoryId;
    public int               PartsKey;
    public int               CostCoin;
    public int               BuyCoin;
    public int               BuyDia;
    public int               Sort;
    public int               MaxSize;
    public bool              IsShow;
    public bool              AvailableInDecorationShop;
    public int               PartExtraCount;
    public List<object>      DictionaryAnimations;

    public ItemMaster() { }

    /*! @brief  パーツKEY、カテゴリから対応するローカライズ済み文字列を取得 */
    public string GetName()
    {
        return Localization.Get(GetNameKey(this.PartsKey, this.CategoryId), true);
    }

    /// <summary>
    /// Categories 1 to 4 all yield the same key, so PartsKey 12 gives "Item_Name_12". Any other
    /// category throws InvalidOperationException, so GetName fails for such items.
    /// </summary>
    private static string GetNameKey(int partsKey, int categoryId)
    {
        switch (categoryId)
        {
            case 1: // 敵    
                return "Item_Name_" + partsKey;

            case 2: // 動く床
                return "Item_Name_" + partsKey;

            case 3: // ギミック
                return "Item_Name_" + partsKey;

            case 4: // 背景
                return "Item_Name_" + partsKey;

            default:
                throw new InvalidOperationException();
        }
    }

    public static ItemMaster Parse(Dictionary<string, object> item)
    {
        ItemMaster itemMaster = new ItemMaster();
        // These keys are read with the indexer, so a record missing any of them throws
        // KeyNotFoundException.
        itemMaster.Id = ToInt(item["id"] as string);
        itemMaster.ItemId = ToInt(item["item_id"] as string);
        itemMaster.CategoryId = ToInt(item["category_id"] as string);
        itemMaster.PartsKey = ToInt(item["parts_key"] as string);
        itemMaster.CostCoin = ToInt(item["cost_coin"] as string);
        itemMaster.BuyCoin = ToInt(item["buy_coin"] as string);
        itemMaster.BuyDia = ToInt(item["buy_dia"] as string);
        itemMaster.Sort = ToInt(item["sort"] as string);
        itemMaster.MaxSize = ToInt(item["max_size"] as string);
        itemMaster.IsShow = ToBool(item["is_show"]);
        if (item.ContainsKey("available_in_decoration_shop"))
        {
            itemMaster.AvailableInDecorationShop = ToBool(item["available_in_decoration_shop"]);
        }
        if (item.ContainsKey( "part_extra_count" ) ) {
            // The value must be a boxed Int64, because any other boxed type fails the unboxing
            // cast before it is narrowed to int.
            itemMaster.PartExtraCount = (int)( (Int64)item["part_extra_count"] );
        }
        if (item.ContainsKey("dictionary_animations"))
        {
            itemMaster.DictionaryAnimations = (List<object>)(item["dictionary_animations"]);
        }

        return itemMaster;
    }

    private static int ToInt(string value)
    {
        // An empty string maps to 0, and anything else goes to int.Parse, which throws on text
        // that is not an integer.
        return value != string.Empty ? int.Parse(value) : 0;
    }

    private static string ToString(object value)
    {
        return value as string ?? string.Empty;
    }

    /// <summary>
    /// Only a string holding a nonzero integer gives true: "1" is true, while "0", "" or a
    /// non-string value is false.
    /// </summary>
    private static bool ToBool(object value)
    {
        return ToInt(ToString(value)) != 0;
    }
}
