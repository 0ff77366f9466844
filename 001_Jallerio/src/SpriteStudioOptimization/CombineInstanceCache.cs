/*
 * Keeps one reusable CombineInstance array per GameObject for mesh combining. GetOrAdd returns the
 * existing component or attaches one. GetDirtyBuffer grows the array to a power of two and never
 * shrinks it. CleanBufferTail points unused entries at a private empty mesh that is created in
 * Awake and destroyed in OnDestroy.
 */
using UnityEngine;

namespace SpriteStudioOptimization
{
    /*! @brief  SpriteStudio用オブジェクトプール仕込み結合バッチ用配列バッファ */
    public class CombineInstanceCache: MonoBehaviour
    {
        private CombineInstance[] array = null;//!< 実パッファ・ポインタ
        private Mesh              dummyMesh;   //!< CombineInstance.mesh内包庫

        #region StaticMethods
        /*! @brief  ゲーム情報構造体の持つCache取得/生成に使いたい */
        public static CombineInstanceCache GetOrAdd(GameObject gameObject)
        {
            CombineInstanceCache cache = gameObject.GetComponent<CombineInstanceCache>();
            if(cache)
            {
                return cache;
            }
            return gameObject.AddComponent<CombineInstanceCache>();
        }
        #endregion
        #region Runtime
        /*! @brief   起動時の初期化処理 */
        private void Awake()
        {
            this.dummyMesh = new Mesh();
        }

        /*! @brief   のーとります直前の解放処理 */
        private void OnDestroy()
        {
            GameObject.Destroy(this.dummyMesh);
        }
        #endregion
        #region Cache
        /*! @brief  配列ポインタを取得し、必要な場合は更新を行う */
        public CombineInstance[] GetDirtyBuffer(int count)
        {
            int bit = NextHigherPowOfTwo(count);
            // The returned array may still hold entries from earlier calls and may be longer than
            // count. It is replaced only when it is too short.
            if((this.array == null) || (this.array.Length < bit))
            {
                this.array = new CombineInstance[bit];
            }
            return this.array;
        }

        /*! @brief  配列の使用済み末尾を参照を切ってキャッシュを延命させる処理 */
        public void CleanBufferTail(CombineInstance[] array, int startIndex)
        {
            /* 念のため参照を切る */
            int length = array.Length;
            for(int i=startIndex; i<length; ++i)
            {
                array[i].mesh = this.dummyMesh;
            }
        }
        #endregion
        #region Internal
        /// <summary>
        /// Copies the highest set bit of count - 1 into all lower bits and adds one: 5 becomes 4,
        /// then 7, then 8. 8 stays 8, 1 gives 1 and 0 gives 0.
        /// </summary>
        static private int NextHigherPowOfTwo(int count)
        {
            if(count < 0) return 0;

            count--;
            count |= count >> 1;
            count |= count >> 2;
            count |= count >> 4;
            count |= count >> 8;
            count |= count >> 16;
            return count + 1;
        }
        #endregion
    }
}
