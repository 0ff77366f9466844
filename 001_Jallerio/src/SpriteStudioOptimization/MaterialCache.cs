/*
 * Hands out shared Material arrays by exact length so callers avoid allocating. Awake creates one
 * array for each length from 0 to 31, and GetDirtyBuffer returns the one matching the requested
 * length, shared by every caller.
 */
using UnityEngine;

namespace SpriteStudioOptimization
{
    /*! @brief  SpriteStudio用マテリアル配列バッファ */
    public class MaterialCache: MonoBehaviour
    {
        private Material[][] arrays;//!< 配列ポインタ群

        #region StaticMethods
        /*! @brief  ゲーム情報構造体の持つCache取得/生成に使いたい */
        public static MaterialCache GetOrAdd(GameObject gameObject)
        {
            MaterialCache cache = gameObject.GetComponent<MaterialCache>();
            if(cache)
            {
                return cache;
            }
            return gameObject.AddComponent<MaterialCache>();
        }
        #endregion
        #region Cache
        /*! @brief   配列ポインタを返す。サイズは32以上には対応しない */
        public Material[] GetDirtyBuffer(int count)
        {
            /* 抑制条件は適宜調整。不安になるならクリッピング */
            if(!Application.isPlaying || (count < 0) || (count >= 32))
            {
                // Outside play mode, or for a count of 32 or more, a new array is allocated
                // instead, so count 40 gives a fresh Material[40].
                return new Material[count];
            }
            return this.arrays[count];
        }
        #endregion
        #region Runtime
        /*! @brief   起動時の初期化処理 */
        private void Awake()
        {
            /* 配列は小さな物をたくさん作ってアロケーションを少なくする */ 
            arrays = new Material[32][];
            for(int i=0; i<arrays.Length; ++i)
            {
                arrays[i] = new Material[i];
            }
        }
        #endregion
    }
}
