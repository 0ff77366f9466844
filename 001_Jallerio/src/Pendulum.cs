/*
 * Gimmick that hands itself to the player object's SetParent while the player's foot trigger is
 * inside it, and passes null when the foot leaves. Both handlers act only while the game is
 * playing. The swing, sorting and line fields are inspector settings.
 */
using UnityEngine;

/// <summary>振り子ギミックオブジェクト</summary>
public class Pendulum : GimmickBase {
    /// <summary>振り子の軸ゲームオブジェクト</summary>
    public GameObject pivotObjectTransform = null;
    /// <summary>振り子の錘ゲームオブジェクト</summary>
    public GameObject pendulumObjectTransform = null;
    public int sortingOrder = 0;

    public float moveDistance = 3.0f;
    public Vector2 force = Vector2.zero;
    public float moveSpeed = 0.1f;
    /// <summary>最大角度</summary>
    public float maxAngle = 180.0f;

    /// <summary>sortingLayerName</summary>
    public string sortingLayerName = "Ground";

    /// <summary>振り子の開始位置</summary>
    Vector3 startPos;
    /// <summary>振り子の移動位置</summary>
    Vector3 movePos;
    /// <summary>振り子の角度</summary>
    float angle = 0.0f;
    /// <summary>LineRenderer</summary>
    LineRenderer lineRenderer;


    int direction = 1;

    #region トリガー
    /// <summary>トリガーに侵入時処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider</param>
    protected virtual void OnTriggerEnter2D(Collider2D col) {
        // Contacts are ignored while the game is not playing. A foot that leaves during that time
        // leaves this object set as the player's parent until a later exit.
        if (GameManager.IsPlaying()) {
            if (col.tag == "PlayerFoot") {
				// playerObject is inherited from GimmickBase and is not null-checked here.
				playerObject.SetParent(this.gameObject);
			}
		}
    }

	/// <summary>トリガー終了時処理</summary>
	/// <param name="col">衝突したオブジェクトのCollider</param>
    protected virtual void OnTriggerExit2D(Collider2D col) {
        if (GameManager.IsPlaying()) {
            if (col.tag == "PlayerFoot") {
				playerObject.SetParent(null);
			}
		}
    }
    #endregion
}
