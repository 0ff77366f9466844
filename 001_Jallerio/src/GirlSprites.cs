/*
 * Maps character ids 0 to 8 to sprite paths under Resources. It also converts part keys from 1001
 * upward into those ids by subtracting 1001, so key 1005 gives id 4 and the path ending
 * Character_3.
 */
using System;
using UnityEngine;


public static class GirlSprites
{
    // 透過勇者：Character_Character_7、隣の勇者：Character_Character_8、筋肉勇者：Character_Character_9
    // 魔導勇者：Character_Character_3、緊急脱出勇者：Character_Character_4、刀勇者：Character_Character_2、飛び道具勇者：Character_Character_6、パンチ勇者：Character_Character_5

    public static Sprite LoadSprite(int id)
    {
        // Resources.Load returns null when no sprite exists at the path. An id outside 0 to 8
        // throws before any load.
        return Resources.Load<Sprite>(GetResourceName(id));
    }
    
    public static string GetResourceName(int id)
    {
        switch (id)
        {
            // key:1001 勇者 
            case 0:
                return "Characters/Character_Character_1";
            // key:1002 透過勇者 
            case 1:
                return "Characters/Character_Character_7";
            // key:1003 隣の勇者 
            case 2:
                return "Characters/Character_Character_8";
            // key:1004 筋肉勇者 
            case 3:
                return "Characters/Character_Character_9";
            // key:1005 魔導勇者 
            case 4:
                return "Characters/Character_Character_3";
            // key:1006 緊急脱出勇者 
            case 5:
                return "Characters/Character_Character_4";
            // key:1007 刀勇者 
            case 6:
                return "Characters/Character_Character_2";
            // key:1008 飛び道具勇者 
            case 7:
                return "Characters/Character_Character_6";
            // key:1009 パンチ勇者 
            case 8:
                return "Characters/Character_Character_5";
            default:
                throw new InvalidOperationException();
        }
    }

	public static int PartsKeyToCharacterId(int key)
	{
		if (key <= 1000)
		{
			throw new InvalidOperationException(); // 1001 ～ 1009しか有り得ない。
		}

		// Keys above 1009 pass this check but yield ids of 9 or more, which GetResourceName
		// rejects.
		return key - 1001;
	}
    
	public static int PartsKeyToCharacterId(string key)
	{
		int i;
		// Any string that does not parse as an int, including null, throws. A parsed value goes
		// through the same range check as the int overload.
		if (int.TryParse(key, out i))
		{
			return PartsKeyToCharacterId(i);
		}
		else
		{
			throw new InvalidOperationException();
		}
    }
}
