/*
 * Plain data containers for a user's saved state. SaveData holds account fields, currencies,
 * progress counters and lists of stages, worlds and owned parts. WorldData groups a list of
 * StageData with its metadata. The types carry no behavior, so any consistency between their
 * fields is up to the code that fills them.
 */
using System.Collections.Generic;
using System;

public class SaveData
{
    public  bool    isProvisional;                              //!< true:仮取得データ
	public	long	id                = 0;				    	//!< ユーザーID
    public  int     coin              = 0;                    //!< コイン
    public  int     gem               = 0;
    public  int     coin_box          = 0;                    //!< コインあつめ残り
    public  int     stage_level       = 0;                    //!< クリアしたステージレベル[0,1,2,...]  ステージlevel
    public  int     box_level         = 1;                    //!< ボックス次ステージの解放ステージレベル[4,8,12...]
    public  int     playCount         = 0;                    //!< あそんだかいすう
    public	int		uploadCount		  = 0;					//!< おくったかいすう
    public  int     character_id      = 0;                    //!< アギラ
    public  string  name              = string.Empty;         //!< 名前
	public string term_code = "";						      //!< 利用規約のハッシュ登録
    public  string  auth_token        = string.Empty;         //!< 認証トークン
	public	string	device_id		  = string.Empty;         //!< デバイスID
	public	string	secret_key		  = string.Empty;         //!< シークレットキー
    public	string	udid		      = string.Empty;         //!< デバイスID
    /// <summary>
    /// The lists start empty rather than null, so items can be added to a freshly constructed
    /// SaveData without a null check.
    /// </summary>
    public  List<StageData>  MyStageDatas = new List<StageData>();
    public  List<WorldData>  WorldDatas = new List<WorldData>();
    public  List<MyParts>    MyPartsDatas = new List<MyParts>();   // 所有パーツデータ一覧
    public  int              home_kaburin_count;
    public  Int64            last_home_kaburin_time;
}

public class WorldData
{
    public int area_type_no = 0;
    /// <summary>
    /// StageDatas is the only collection here. The remaining fields, including id and user_id, are
    /// all strings that default to empty rather than null.
    /// </summary>
    public List<StageData> StageDatas = new List<StageData>();
    public string id = string.Empty;
    public string name = string.Empty;
    public string created = string.Empty;
    public string updated = string.Empty;
    public string user_id = string.Empty;
    public string favorite = string.Empty;
    public string bad = string.Empty;
    public string follow = string.Empty;
    public string user_name = string.Empty;
}

public class StageData
{
    public int area_type_no = 0;
    public int cleared = 0;
    public float start_x = 0.0f;
    public float start_y = 0.0f;
	public int is_boss = 0;
	public int time = 300;
	public string data = string.Empty;     // ステージ内キャラクター 本家表示ではmapDataです
    public string created = string.Empty;
    public string updated = string.Empty;
    /// <summary>
    /// Stage contents are kept as strings in data and bg_data, and both are empty on a StageData
    /// that has not been filled.
    /// </summary>
    public string bg_data = string.Empty;
    public string name = string.Empty;
}
