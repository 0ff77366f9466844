/*
 * Records one owned part, and Instance builds new ones.
 */
using System;
using UnityEngine;

using Collections = System.Collections;


public class MyParts
{
    public int id;
    public string partsKey;         // 種類を決めるKEY
    public int count = 0;           // 未使用数
    public bool isNew;              // true=新規
    public bool isFavorite = false; // true=お気に入り
    public long getTime = 0;        // 生成もしくは再取得日時(dateTimeから変換したUnix時刻(秒))

    //------------------------------------------------------------------------------------
    /*! @brief  パーツを新規生成して返す */
    //------------------------------------------------------------------------------------
    public static MyParts Instance(string partsKey = "1")
    {
        // A new part gets its key ("1" when none is given), isNew set, no favorite, a count of 0
        // and the current local time converted by Common.GetUnixTime. id stays 0.
        MyParts part = new MyParts();
        part.partsKey = partsKey;
        part.isFavorite = false;
        part.isNew = true;
        part.count = 0;
        part.getTime = Utilities.Jallerio.Common.GetUnixTime(DateTime.Now );
        return part;
    }
}
