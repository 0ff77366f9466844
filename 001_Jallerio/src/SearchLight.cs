using System.Linq;
using UnityEngine;

public class SearchLight : MonoBehaviour {
    /// <summary>時間</summary>
    private float timeLine;

    /// <summary>移動速度</summary>
    public float moveSpeed;

    /// <summary>移動距離</summary>
    public float moveDistance;

    /// <summary>移動力</summary>
    public float MoveForce;

    /// <summary>初期位置座標</summary>
    public Vector3 startPos;

    /// <summary> The target(ターゲット) </summary>
    Transform target;

    /// <summary>
    /// The is find player(プレイヤーを見つけたか)
    /// </summary>
    private bool isFindPlayer;

    /// <summary>
    /// The appear(発見フラグ)
    /// </summary>
    private bool appear;
    
    /// <summary>
    /// The can find(見つけられるかどうか)
    /// </summary>
    private bool canFind;

    /// <summary>
    /// The black(ブラックプレハブ)
    /// </summary>
    public GameObject black;

    /// <summary>
    /// The appear collider(発見時のコライダー)
    /// </summary>
    public Collider2D appearCollider;

    /// <summary>
    /// The black object(ブラックオブジェクト)
    /// </summary>
    private GameObject blackObj;

    /// <summary>
    /// The ss parts root(参照ルート)
    /// </summary>
    public Script_SpriteStudio_Root ssPartsRoot;

    /// <summary>
    /// The editor object(編集オブジェクト)
    /// </summary>
    public GameObject editor;
    
    private PlayerControl player;

    /// <summary>
    /// Gets or sets the time line(時間経過を取得・設定)
    /// </summary>
    /// <value>The time line(時間経過)</value>
    public float TimeLine {
        get { return this.timeLine; }
        set { this.timeLine = value; }
    }
    
    /// <summary>
    /// Start this instance(初期化処理)
    /// </summary>
    private void Start() {
        if (GameMaster.GetGameMode() != GameMode.PlayEdit) {
            Destroy(editor);
        }

        startPos = transform.position;
        ssPartsRoot.gameObject.SetActive(false);

        // Throws in Start when no object is tagged Player or it has no PlayerControl.
        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        target = player.transform;

    }

    /// <summary>
    /// Update this instance(更新処理)
    /// </summary>
    private void Update() {
        // The light removes itself whenever the player is changing animation.
        if(player.IsChangingAnimation) {
            Destroy(gameObject);
            return;
        }

        if (isFindPlayer) {
            Vector3 move = target.transform.position;
            // Sits 1 unit above the player and 1 unit nearer the camera in z.
            move.z += -1.0f;
            move.y += 1.0f;
            transform.position = move;
        }
    }

    /// <summary>
    /// Lates the update(遅い更新)
    /// </summary>
    private void LateUpdate() {
        if (!isFindPlayer && appear) {
            Vector3 offset = Vector3.zero;

            this.TimeLine += Time.deltaTime * moveSpeed;

            // Traces a Lissajous-like path around the start point; y swings 3 units at most, x
            // swings up to 3 times moveDistance times MoveForce.
            offset.y = Mathf.Sin(this.TimeLine * moveDistance * this.MoveForce) * 3.0f;
            offset.x = Mathf.Sin(this.TimeLine) * 3.0f * moveDistance * this.MoveForce;
            transform.position = this.startPos + offset;
        }

    }

    /// <summary>
    /// This method will be called when it is about to destroy the game object(オブジェクト削除時処理)
    /// </summary>
    private void OnDestroy() {
        if (blackObj != null) {
            Destroy(blackObj.gameObject);
        }
    }

    /// <summary>
    /// Raises the trigger enter2 d event(当たり判定)
    /// </summary>
    /// <param name="col">The col(当たった2Dコライダー)</param>
    private void OnTriggerEnter2D(Collider2D col) {
        if (GameMaster.GetGameMode() == GameMode.PlayEdit) {
            return;
        }

        // Any tag containing "Player" counts, including body and foot colliders.
        if (!col.tag.Contains("Player")) {
            return;
        }

        if (!appear) {
            // The first contact starts a 20 second lifetime, shows the light and allows capture
            // only after one second.
            Destroy(this.gameObject, 20f);
            ssPartsRoot.gameObject.SetActive(true);
            appear = true;
            blackObj = Instantiate(black, this.transform);
            blackObj.transform.localPosition = new Vector3(0, 0, 7f);

            // The appear collider is removed so later contacts use the remaining collider.
            Destroy(appearCollider);
            CoroutineCommon.CallWaitForSeconds(1f, () => canFind = true);
        } else if (canFind) {
            // The light joins the player's parent and layer so it follows and draws alongside the
            // player.
            transform.parent = target.parent;
            NGUITools.SetChildLayer(transform, target.gameObject.layer);
            isFindPlayer = true;
        }
    }
}
