/*
 * A block gimmick that reacts when a player or enemy part enters its trigger while the stage is
 * playing: it plays its Close animation and slides once over moveTime seconds. The trigger sets
 * status and stores the start position. StatusUpdate then advances the position each frame until
 * moveTimer reports completion. The timer's FireDelegate sets MoveEnd, which no case handles, so
 * the block stays where it ended.
 */
using UnityEngine;
using static CommonLib;

public class OneSideBlock : GimmickBase
{
	/// <summary>
	///状態の数値
	/// </summary>
	private enum Status
	{
		/// <summary>
		/// 静的.
		/// </summary>
		Static = 0,
		/// <summary>
		/// 左移動
		/// </summary>
		MoveLeft = 1,
		/// <summary>
		/// 右移動
		/// </summary>
		MoveRight = 2,
		/// <summary>
		/// 上移動
		/// </summary>
		MoveUp = 3,
		/// <summary>
		/// 下移動
		/// </summary>
		MoveDown = 4,
		/// <summary>
		/// 移動終了
		/// </summary>
		MoveEnd = 5,
	}

	/// <summary>
	/// 格納
	/// </summary>
	Vector3 restartPosition;
	/// <summary>
	/// The status.
	/// </summary>
	Status status;
	/// <summary>
	/// 移動中のタイマー
	/// </summary>
	Timer moveTimer;

	/// <summary>
	/// 部品ファイルのRoot
	/// </summary>
	public Script_SpriteStudio_Root ssPartsRoot;
	/// <summary>
	///移動時間
	/// </summary>
	public float moveTime = 2f;
	/// <summary>
	/// ブロックの左右上下の移動
	/// </summary>
	public bool stopWall = true;
	/// <summary>
	/// The size of the move.
	/// </summary>
	public float moveSize = 1f;
	/// <summary>
	/// The raycast distance.
	/// </summary>
	public float rayCastDistance = 0.25f;

	/// <summary>
	/// 生成時に呼ばれる処理
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		isLongAwakeDistance = true;
	}

	//開始時に呼ばれる処理
	protected override void Start ()
	{
		base.Start ();
		moveTimer = new Timer ();
		// waitingTime copies moveTime only once, here. Changing moveTime later alters the speed
		// used in StatusUpdate but not the duration.
		moveTimer.waitingTime = moveTime;
		moveTimer.FireDelegate += FinishedMovement;
	}

	//状態でのupdate
	protected override void StatusUpdate ()
	{
		base.StatusUpdate ();
		switch (status) {
		case Status.MoveLeft:
			// Speed is moveSize / moveTime per second; for example, 1 unit over 2 s moves 0.5
			// units a second. When the timer reports true, the position is set exactly to the
			// start plus moveSize, so frame-time rounding does not add up.
			if (!moveTimer.Update ()) {
				gameObject.transform.position += new Vector3 (moveSize / moveTime, 0, 0) * Time.deltaTime;
			} else {
				gameObject.transform.position = restartPosition + new Vector3 (moveSize, 0, 0);
			}
			break;
		case Status.MoveRight:
			if (!moveTimer.Update ()) {
				gameObject.transform.position -= new Vector3 (moveSize / moveTime, 0, 0) * Time.deltaTime;
			} else {
				gameObject.transform.position = restartPosition - new Vector3 (moveSize, 0, 0);
			}
			break;
		case Status.MoveDown:
			if (!moveTimer.Update ()) {
				gameObject.transform.position += new Vector3 (0, moveSize / moveTime, 0) * Time.deltaTime;
			} else {
				gameObject.transform.position = restartPosition + new Vector3 (0, moveSize, 0);
			}
			break;
		case Status.MoveUp:
			// This case moves and snaps the parent transform instead of this object. The snap
			// target is computed from this object's own start position, which MoveUp stored.
			if (!moveTimer.Update ()) {
				gameObject.transform.parent.position -= new Vector3 (0, moveSize / moveTime, 0) * Time.deltaTime;
			} else {
				gameObject.transform.parent.position = restartPosition - new Vector3 (0, moveSize, 0);
			}
			break;
		}
	}

	/// <summary>
	/// ブロックを左へ移動させる
	/// </summary>
	void MoveLeft ()
	{
		SoundManager.PlaySE ("Gimmick039");
		status = Status.MoveLeft;
		restartPosition = gameObject.transform.position;
	}

	/// <summary>
	/// ブロックを右へ移動させる
	/// </summary>
	void MoveRight ()
	{
		SoundManager.PlaySE ("Gimmick039");
		status = Status.MoveRight;
		restartPosition = gameObject.transform.position;
	}

	/// <summary>
	/// ブロックを下へ移動させる
	/// </summary>
	void MoveDown ()
	{
		SoundManager.PlaySE ("Gimmick039");
		status = Status.MoveDown;
		restartPosition = gameObject.transform.position;
	}

	/// <summary>
	/// ブロックを上へ移動させる
	/// </summary>
	void MoveUp ()
	{
		SoundManager.PlaySE ("Gimmick039");
		status = Status.MoveUp;
		restartPosition = gameObject.transform.position;
	}

	/// <summary>
	/// ブロックを移動させ終えた後の処理
	/// </summary>
	void FinishedMovement ()
	{
		status = Status.MoveEnd;
	}

	bool checkWall (int direction, bool isHorizontal)
	{
		// The ray starts one unit from the block's centre in the tested direction and reaches
		// rayCastDistance further, hitting only the Ground layer. For example, direction -1
		// horizontal starts at x-1 and looks 0.25 units left. The RaycastHit2D converts to true
		// when a collider is hit.
		Vector3 rayDirection = isHorizontal ? Vector3.right * direction : Vector3.up * direction;
		Vector3 rayOrigin = gameObject.transform.position;
		if (isHorizontal) {
			rayOrigin = gameObject.transform.position + new Vector3 (direction * 1f, 0.0f, 0.0f);
		} else {
			rayOrigin = gameObject.transform.position + new Vector3 (0.0f, direction * 1f, 0.0f);
		}

		LayerMask mask = 1 << LayerMask.NameToLayer ("Ground");
		return Physics2D.Raycast (rayOrigin, rayDirection, rayCastDistance, mask);
	}

	/// <summary>
	/// トリガーの当たり判定
	/// </summary>
	/// <param name="col">Col.</param>
	void OnTriggerEnter2D (Collider2D col)
	{
		// Requiring Static means only the first qualifying contact starts a move; later contacts
		// during or after the move are ignored.
		if (Playing && status == Status.Static) {
			switch (col.tag) {
			case "PlayerBody":
			case "PlayerHead":
			case "PlayerFoot":
			case "EnemyBody":
				ssPartsRoot.AnimationPlay (ssPartsRoot.IndexGetAnimation ("Close"));
				MoveUp ();
				break;
			}
		}
	}
}
