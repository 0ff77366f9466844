/// <summary>
/// Gathers the game's shared identifiers. String ids for part categories and for default part keys
/// sit beside int forms of some categories, scene-name strings, and small enums for items, game
/// modes, weapons, play states, stage areas and key-controller settings. The members hold only
/// values and no logic, so a key or category matches only when its string or number is equal.
/// </summary>
public static class PartsCategory {
	public const string  Block = "1";
	public const string Enemy = "2"; 
	public const string Gimmick = "3";
	public const string BGSeal = "4";
	public const string Other = "5";
	public const string PlayItem = "6";
	public const string Player = "7";
	public const string Gem = "8";
	public const string Coin = "9";
	public const string Girl = "10";

	/// <summary>
	/// These int forms repeat the numbers of six of the category strings. DecorationAsInt shares
	/// the value 4 with BGSeal.
	/// </summary>
	public const int BlockAsInt = 1;
	public const int PlayerAsInt = 7;
	public const int EnemyAsInt = 2;
	public const int GimmickAsInt = 3;
	public const int DecorationAsInt = 4;
	public const int GirlAsInt = 10;
}


public static class DefaultPartsKey {
    /// <summary>
    /// Keys are numeric strings with gaps between them, and they are compared as text. A value such
    /// as "01" would not match Block.
    /// </summary>
    public const string Eraser = "0";
    public const string Block = "1";
    public const string CoinBox = "2";
    public const string Takeyari = "6";
    public const string Coin = "8";
    public const string Goal = "9";
    public const string LeftSlope = "10";
    public const string RightSlope = "11";
    public const string BlockBottom = "96";

    public const string Stage2Block = "134";
    public const string CastleBlock = "135";
    public const string Stage2BlockLeftSlope = "136";
    public const string Stage2BlockRightSlope = "137";

    public const string CastleLeftSlope = "138";
    public const string CastleRightSlope = "139";

    public const string Stage2BlockUnder = "304";

    /// <summary>
    /// From Stage3 onward, each stage takes four consecutive keys in the order block, under, left
    /// slope, right slope. For example, Stage3 uses 305 to 308 and Stage10 uses 333 to 336.
    /// Stage2's keys (134, 136, 137, 304) do not follow this pattern.
    /// </summary>
    public const string Stage3Block = "305";
    public const string Stage3BlockUnder = "306";
    public const string Stage3BlockLeftSlope = "307";
    public const string Stage3BlockRightSlope = "308";

    public const string Stage4Block = "309";
    public const string Stage4BlockUnder = "310";
    public const string Stage4BlockLeftSlope = "311";
    public const string Stage4BlockRightSlope = "312";

    public const string Stage5Block = "313";
    public const string Stage5BlockUnder = "314";
    public const string Stage5BlockLeftSlope = "315";
    public const string Stage5BlockRightSlope = "316";

    public const string Stage6Block = "317";
    public const string Stage6BlockUnder = "318";
    public const string Stage6BlockLeftSlope = "319";
    public const string Stage6BlockRightSlope = "320";

    public const string Stage7Block = "321";
    public const string Stage7BlockUnder = "322";
    public const string Stage7BlockLeftSlope = "323";
    public const string Stage7BlockRightSlope = "324";

    public const string Stage8Block = "325";
    public const string Stage8BlockUnder = "326";
    public const string Stage8BlockLeftSlope = "327";
    public const string Stage8BlockRightSlope = "328";

    public const string Stage9Block = "329";
    public const string Stage9BlockUnder = "330";
    public const string Stage9BlockLeftSlope = "331";
    public const string Stage9BlockRightSlope = "332";

    public const string Stage10Block = "333";
    public const string Stage10BlockUnder = "334";
    public const string Stage10BlockLeftSlope = "335";
    public const string Stage10BlockRightSlope = "336";

    //出題ステージにも配置されるパーツ
    public const string StagePartsBase = "923"; // スタートベース

    //謎アイテム
    public const string Edayari = "337"; // 枝槍
    /// <summary>
    /// Edayari2 through Edayari10 continue the run from Edayari (337) up to 346, directly after
    /// Stage10BlockRightSlope.
    /// </summary>
    public const string Edayari2 = "338"; // 枝槍
    public const string Edayari3 = "339"; // 枝槍
    public const string Edayari4 = "340"; // 枝槍
    public const string Edayari5 = "341"; // 枝槍
    public const string Edayari6 = "342"; // 枝槍
    public const string Edayari7 = "343"; // 枝槍
    public const string Edayari8 = "344"; // 枝槍
    public const string Edayari9 = "345"; // 枝槍
    public const string Edayari10 = "346"; // 枝槍

}

/// <summary>
/// Non is the first member, so it is the default value of an unset ItemTag.
/// </summary>
public enum ItemTag {
    Non,
    Coin,
    CoinBox,
    Shuriken,
    Dummy,
    Change,
    Feaver,
}

public enum BundleType {
	Wallpaper,
	Sound,

}

public enum GameMode {
	/// <summary>
	/// The later members count up from Main = 0, so Play is 7. Inserting or reordering members
	/// changes every value after that point.
	/// </summary>
	Main = 0,
	PlayUser,
	PlayStory,
	PlayEvent,
	PlayEdit,
	PlayTest,
	WorldTestPlay,
	Play,

}

public static class SceneName{

	/// <summary>
	/// Each value equals its member name except Play, which holds "Select".
	/// </summary>
	public const string Splash = "Splash";
	public const string MyPage = "MyPage";
	public const string Play = "Select";
	public const string Main = "Main";
	public const string StageEdit = "StageEdit";
	public const string Level = "Level";
	public const string WorldClear = "WorldClear";
	public const string Warehouse = "Warehouse";
	public const string Shop = "Shop";
}

public enum DialogStyle{
	Buttons = 0,
}

public enum PlayerWeapon
{
    /// <summary>
    /// Non = 0, so an unset weapon reads as Non.
    /// </summary>
    Non = 0,
    Zetton,
    Zangeki,
    Shuriken,
}

public enum GamePlayState {
	/// <summary>
	/// Wait comes first, so it has the value 0 and is the default.
	/// </summary>
	Wait,
	Play,
	Clear,
	Dead,
	Destory,
}

/// <summary>
/// エリア番号(area_type_no)。1は基本のエリア
/// </summary>
public enum StageArea {
	/// <summary>
	/// The numbering starts at 2, which gives Mountain 3, Cave 4, Kabuki_za 5 and Castle 6. Both 0
	/// (the default) and 1 have no named member.
	/// </summary>
	Seaside = 2,
	Mountain,
	Cave,
	Kabuki_za,
	Castle,
}

public class DataConst {
	public enum KeyControllerSize {
		/// <summary>
		/// SMALL, NORMAL and LARGE are 0, 1 and 2 here. In KeyControllerRange, NORMAL and LARGE are
		/// 0 and 1, so members with the same name hold different numbers in the two enums.
		/// </summary>
		SMALL,
		NORMAL,
		LARGE,
	}

	public enum KeyControllerRange {
		NORMAL,
		LARGE,
	}
}
