/*
 * Shows a string of digits as a row of child sprite objects under this transform. Existing
 * children are reused in order, the prefab is instantiated when more are needed, and children past
 * the string's length are destroyed. Each character is turned into an index through the decode
 * table and passed with the sprite array to the child's EditNumber component. An empty string
 * hides every child's renderer but keeps the children for later calls.
 */
using UnityEngine;

//-------------------------------------------------------------------------
// 数値のスプライトを表示する
//-------------------------------------------------------------------------
public class EditNumberFont : MonoBehaviour
{
    //-------------------------------------
	// ■定数
    //-------------------------------------
    // フォント間のスペース
    private const float FontSize = -0.1f;
    
	//-------------------------------------
	// ■パロメータ
	//-------------------------------------
    // プレハブ
    [SerializeField]
    private GameObject editNumberPrefab = null;
    /// <summary>
    /// Set in the inspector; the setter is private, so other code can read the prefab but not
    /// replace it.
    /// </summary>
    public GameObject EditNumberPrefab
    {
        get
        {
            return editNumberPrefab;
        }
        private set
        {
            editNumberPrefab = value;
        }
    }
    
    // 数値テクスチャ
    [SerializeField]
    private Sprite[] spriteImage = new Sprite[ 10 ];
    /// <summary>
    /// Sprites are indexed by digit value, so entry 0 is the sprite for '0' and entry 9 the sprite
    /// for '9'.
    /// </summary>
    public Sprite[] SpriteImage
    {
        get
        {
            return spriteImage;
        }
        set
        {
            spriteImage = value;
        }
    }

    //=============================================
    /// <summary>
    /// スタート
    /// </summary>
    //=============================================
    void Start()
    {
    }

    //=============================================
    /// <summary>
    /// テキスト変更通知
    /// ステージ数表示等で使用
    /// </summary>
    /// <param name="text">該当テキスト</param>
    //=============================================
    public void SetText( string text )
    {
        // Only the exact empty string takes this path; the children stay in place, so a later call
        // can enable them again.
        if( text == string.Empty )
        {
            // テキストが空っぽなら
            
            // 子フォントを非表示にする
            foreach( Transform tran in transform )
            {
                // Assumes every child carries a SpriteRenderer.
                SpriteRenderer srender = tran.gameObject.GetComponent< SpriteRenderer >();
                srender.enabled = false;
            }
            
            return;
        }

        // 左端のフォントの位置
        int   startFont = 0;
        // 右端のフォントの位置
        int endFont = text.Length - 1;
        
        // 抽出フォント
        foreach( char ch in text )
        {
            // Positions are right-anchored: for "123" with a parent x scale of 1, the digits land
            // at local x -0.2, -0.1 and 0, so the last character always sits at 0 and earlier ones
            // step left.
            GameObject digit = null;
            
            // Child i is reused for character i, which keeps the existing children in the same
            // order as the text.
            if( startFont < transform.childCount )
            {
                // 既存の子がいれば

                // 子を取得する
                digit = transform.GetChild( startFont ).gameObject;
            }
            else
            {
                // 新しく生成する
                digit = Instantiate( EditNumberPrefab ) as GameObject;
                // The new child is parented here and its scale reset to 1, so its size follows
                // this object's scale.
                digit.transform.parent = transform;
                digit.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
            }

            // フォント位置を更新する
            digit.transform.localPosition = new Vector3( ( endFont - startFont ) * FontSize * transform.localScale.x, 0.0f, 0.0f);

            // 数字抽出
            int n = decode.IndexOf( ch );

            // テキスト編集
            EditNumber     editNumber = digit.GetComponent< EditNumber >();
                           // n is the character's index in "0123456789", or -1 for a character
                           // outside the table; the value is passed on unchanged.
                           editNumber.SetNumber( spriteImage, n );
            SpriteRenderer srender    = digit.GetComponent< SpriteRenderer >();
                           // Re-enabled on every call because an earlier empty-string call may
                           // have hidden this child.
                           srender.enabled = true;
            
            // 現在の描画位置カウントアップ
            startFont++;
        }
        
        // 描画位置初期化
        startFont = 0;

        // 子数値フォントがテキストの文字数を超えていたら削除する
        foreach( Transform tran in transform )
        {
            // With 5 children and text "12", children 2, 3 and 4 are scheduled for destruction
            // after 0.01 seconds; children 0 and 1 are kept.
            if( text.Length <= startFont )
            {
                Destroy( transform.GetChild( startFont ).gameObject, 0.01f );
            }
            startFont++;
        }
    }

    // 変換テーブルの文字配列
    static string decode = "0123456789";
}
