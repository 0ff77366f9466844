/*
 * Maps a stage area type to width and height multipliers and a ceiling flag. The defaults are 1, 1
 * and no ceiling, and the constructor overrides them for five areas. The values are fixed after
 * construction.
 */
using UnityEngine;

//=============================================================================
/// <summary>
/// ステージのサイズを管理するクラス
/// </summary>
//=============================================================================
public class StageSize
{
    //-------------------------------------
    // ■メンバ変数
    //-------------------------------------
    private bool   hasCeiling  = false; // 天井は存在するか
    /// <summary>
    /// Multipliers, where 1 means the base size; Seaside gives 2 and Kabuki_za 1.5.
    /// </summary>
    private float  horizontal  = 1f;    // 横幅　枠線から右端の倍率
    private float  vertical    = 1f;    // 縦幅　枠線から上の倍率

    //=============================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    //=============================================================================
    public StageSize(int AreaType)
    {
        // AreaType is compared against StageArea values cast to int, and any value not listed
        // keeps the defaults. For example, Castle gives vertical 3, horizontal 1 and a ceiling.
        switch (AreaType)
        {
            case (int)StageArea.Seaside:     //海辺  
                horizontal = 2.0f;
                break;

            case (int)StageArea.Mountain:    //山
                vertical = 3.0f;
                break;

            case (int)StageArea.Cave:       // 地下
                hasCeiling = true;
                break;

            case (int)StageArea.Kabuki_za:  //歌舞伎座
                horizontal    = 1.5f;
                hasCeiling = true;
                break;

            case (int)StageArea.Castle:         // お城
                vertical = 3.0f;
                hasCeiling = true;
                break;
        }
    }

    //-------------------------------------------------------------------------
    // ■プロパティ
    //-------------------------------------------------------------------------
    public float Horizontal { get { return horizontal; } }
    public float Vertical { get { return vertical; } }
    public bool HasCeiling { get { return hasCeiling; } }
}
