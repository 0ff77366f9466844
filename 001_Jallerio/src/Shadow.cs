/*
 * Plays a character entrance and exit effect. Show mirrors the object for the arrival side, pushes
 * the scroll object with physics forces and scales it with iTween. The completion callback
 * activates the character matching the current character id, fades the scroll and hides it half a
 * second later. Set shows the character at once without the scroll. Dismiss fades the character,
 * hides it after 0.3 s and destroys the object after 0.6 s. Update drives the spin and the fades.
 */
using UnityEngine;
using System.Collections;

/// <summary>主人公の影みたいなの</summary>
public class Shadow : MonoBehaviour {
    #region ゲームオブジェクト
    /// <summary>忍道オブジェクト</summary>
    public GameObject nindo;
    /// <summary>なづなオブジェクト</summary>
    public GameObject nazuna;
    /// <summary>巻物オブジェクト</summary>
    public GameObject makimono;
    #endregion

    /// <summary>巻物フェードフラグ</summary>
	bool fadeoutMakimono = false;
    /// <summary>キャラフェードフラグ</summary>
	bool fadeoutCharacter = false;

    /// <summary>更新処理</summary>
    void Update()
    {
        if (makimono.activeSelf)
        {
            // Spins at 720 degrees per second, two turns a second, while active.
            makimono.transform.Rotate(Vector3.back * 360.0f * Time.deltaTime * 2f);
            if (fadeoutMakimono)
            {
                Color col = makimono.GetComponent<SpriteRenderer>().color;
                // Alpha drops per frame, not per second: at 0.025 it takes 40 frames to reach 0,
                // and the 0.05 branch below takes 20.
                col.a -= 0.025f;
                makimono.GetComponent<SpriteRenderer>().color = col;
            }
        }
        if (fadeoutCharacter)
        {
            // Any id other than 33 fades the nazuna object.
            if (GameMaster.CharacterId == 33)
            {
                Color col = nindo.GetComponent<SpriteRenderer>().color;
                col.a -= 0.025f;
                nindo.GetComponent<SpriteRenderer>().color = col;
            }
            else
            {
                Color col = nazuna.GetComponent<SpriteRenderer>().color;
                col.a -= 0.05f;
                nazuna.GetComponent<SpriteRenderer>().color = col;
            }
        }
    }
	
    #region 状態遷移
    /// <summary>巻物を飛ばして表示する</summary>
    /// <param name="isRight">右から来たか</param>
    public void Show(bool isRight = true){
		Vector3 scale = transform.localScale;
		// The scale is multiplied rather than set, so each call with isRight true flips x again.
		scale.x *= isRight ? -1 : 1;
		transform.localScale = scale;

        makimono.GetComponent<Rigidbody2D>().AddForce(Vector2.right * (isRight ? -1 : 1) * 120f);
        makimono.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 500.0f);
        
        Hashtable args = new Hashtable();
		args.Add("time", 0.3f);
		args.Add("x", 0.8f);
		args.Add("y", 0.8f);
		args.Add("oncomplete", "CompleteHandler");
		args.Add("oncompletetarget", gameObject);
		// After the 0.3 s scale tween to 0.8, iTween calls CompleteHandler on this object.
		iTween.ScaleTo(makimono, args);
	}

    /// <summary>キャラクターを表示状態に設定</summary>
    /// <param name="isRight">右から来たか</param>
    public void Set(bool isRight = true){
		Vector3 scale = transform.localScale;
		scale.x *= isRight ? -1 : 1;
		transform.localScale = scale;

		// Ids other than 33 and 34 leave both characters hidden.
		nindo.SetActive(GameMaster.CharacterId == 33);
		nazuna.SetActive(GameMaster.CharacterId == 34);
		makimono.SetActive(false);
	}

	void CompleteHandler() {
		nindo.SetActive(GameMaster.CharacterId == 33);
		nazuna.SetActive(GameMaster.CharacterId == 34);

		fadeoutMakimono = true;
		Invoke("HideMakimono", 0.5f);
	}

	void HideMakimono() {
		makimono.SetActive(false);
	}

	public void Dismiss() {
        fadeoutCharacter = true;
		Invoke("HideCharacter", 0.3f);
		Destroy(gameObject, 0.6f);
	}

	void HideCharacter() {
        fadeoutCharacter = false;
		nindo.SetActive(false);
		nazuna.SetActive(false);
	}
    #endregion
}
