/// <summary>
/// Builds localized part names by joining a per-category key prefix with the part key and looking
/// the result up with Localization.Get. The string overload of LocalizationPrefixForCategory reads
/// only the first character as a digit, so "2" and "25" both give category 2. An unknown category
/// gives a null prefix, and concatenation treats null as empty, so the bare part key is then looked
/// up.
/// </summary>
public static class PartUtils
{
    public static string LocalizationPrefixForCategory(int category)
    {
        switch (category)
        {
            case PartsCategory.BlockAsInt:
                return "ground_";
            case PartsCategory.EnemyAsInt:
                return "mascot_";
            case PartsCategory.GimmickAsInt:
                return "trap_";
            case PartsCategory.DecorationAsInt:
                return "Item_Name_";
            default:
                return null;
        }
    }

    public static string LocalizationPrefixForCategory(string category)
    {
        if (category == null || category.Length == 0)
        {
            return null;
        }

        return LocalizationPrefixForCategory(category[0] - '0');
    }

    public static string GetName(int partsKey, int category)
    {
        return Localization.Get(LocalizationPrefixForCategory(category) + partsKey, true);
    }

    public static string GetName(string partsKey, int category)
    {
        return Localization.Get(LocalizationPrefixForCategory(category) + partsKey, true);
    }

    public static string GetName(string partsKey, string category)
    {
        return Localization.Get(LocalizationPrefixForCategory(category) + partsKey, true);
    }
}
