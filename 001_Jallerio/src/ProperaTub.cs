/*
 * Floating tub gimmick driven by outside trigger callbacks. While a foot collider stays above it,
 * it rises at floatingSpeed until floatingMax above its start height. Otherwise it sinks at
 * fallSpeed back to its start height. StatusUpdate picks the vertical velocity and
 * FixedStatusUpdate writes it into the rigidbody, turning the body kinematic when CheckFixedUpdate
 * fails. FirePunk ends this control once: it spawns an explosion, removes the punk objects and
 * leaves the body to gravity.
 */
using System;
using UnityEngine;

/// <summary>プロペラたらいギミックオブジェクト</summary>
public class ProperaTub : GimmickBase {
	/// <summary>たらいが破裂した時に出る子ゲームオブジェクト</summary>
	public GameObject punkObjects;
	/// <summary>移動するか</summary>
	public bool isMovableX;
	/// <summary>爆発位置ゲームオブジェクト</summary>
	public GameObject explosionPosition;
	/// <summary>爆発演出プレハブ</summary>
	public GameObject explosion;

	/// <summary>下降時の速さ</summary>
	public float fallSpeed = 2.0f;
	/// <summary>ぱんく時の重力</summary>
	public float punkGravity = 1.0f;
    /// <summary>上昇速度</summary>
	public float floatingSpeed = 10.0f;
    /// <summary>上昇時間</summary>
	public float floatingTime = 0.5f;
	/// <summary>上昇する最大値</summary>
	public float floatingMax = 35.0f;

	/// <summary>オフセット</summary>
	public float offset = 0.3f;
	//落下速度
	Vector2 fallVelocity;     
	//落下の開始位置
	Vector3 startPos;
	
	//乗ってるかを判定するフラグ
	bool isRidden;
	//浮かぶか判定するフラグ
	bool isPunk;
	
	//浮かぶ時間計測
	CommonLib.Timer timer;

	//浮かぶ速度
	Vector2 floatingVelocity;

	Vector2 calVelocity;
	
	//風船処理
	Vector2 balloonVelocity;
	int balloonDirection = 1;
	
	Rigidbody2D rigid;

    #region 初期処理
    /// <summary>初期処理</summary>
    protected override void Awake() {
		base.Awake();
		isLongAwakeDistance = true;
		rigid = gameObject.GetComponent<Rigidbody2D>();
	}

    /// <summary>初期化処理</summary>
	protected override void Start () {
		base.Start ();
		startPos = transform.position;

		fallVelocity = Vector2.zero;
		floatingVelocity = Vector2.zero;
		fallVelocity = Vector2.zero;
		balloonVelocity = Vector2.zero;

		//浮く時間計測の初期化
		timer = new CommonLib.Timer ();
		timer.waitingTime = floatingTime;
	}
    #endregion

    /// <summary>状態更新</summary>
    protected override void StatusUpdate(){
		// With x movement off, x is reset to the start x here and x velocity is zeroed in the
		// fixed update.
		if(!isMovableX){
			transform.position = CommonLib.to2DVector3(transform.position,startPos.x,transform.position.y);
		}
		
		base.StatusUpdate ();

		// After a punk these velocities stop changing, and FixedStatusUpdate no longer applies
		// them.
		if (GameManager.IsPlaying () && !isPunk) {
			if (isRidden) {
				fallVelocity.y = floatingSpeed * 1;
				
				//上がりきったら止める
				if (transform.position.y >= startPos.y + floatingMax) {
					fallVelocity.y = 0;
				}
			} else {
				// Not ridden, it sinks while at or above the start y. Once below it the speed is
				// 0, so it settles just under its start height.
				if (transform.position.y >= startPos.y) {
					fallVelocity.y = fallSpeed * -1;
				}
				else {
					fallVelocity.y = 0;
				}
			}
		}
	}

    #region トリガー
    /// <summary>トリガーに停滞したときの処理</summary>
    /// <param name="col">衝突したオブジェクトのCollider2D</param>
    public void FireStay2D(Collider2D col){
        // Tags listed first are ignored. Any other collider whose name contains Foot counts as
        // riding if its y plus offset exceeds this y; e.g. foot 1.8 + 0.3 = 2.1 against tub 2.0
        // rides.
        switch (col.tag) {
            //条件指定なのでタグの指定なし
            case "GhostBody":
            case "EnemyTrigger":
			case "Untagged":
			case "NoDamageAttack":
                break;
            default:
				if(col.name.Contains("Foot")){
					if (col.transform.position.y + offset > this.transform.position.y) {
						isRidden = true;
						timer.Enable = false;
						balloonDirection = 1;
					}
				}
               
				break;
        }
    }

	/// <summary>トリガーから退出時の処理</summary>
	/// <param name="col">衝突したオブジェクトのCollider2D</param>
    public void FireExit2D(Collider2D col){
        // Exit of an ignored tag only disables the timer. Exit of any other collider, even one
        // with no Foot in its name, clears the riding flag.
        switch (col.tag) {
            //条件指定なのでタグの指定なし
			case "GhostBody":
            case "EnemyTrigger":
			case "Untagged":
			case "NoDamageAttack":
				timer.Enable = false;
                break;
            default:
                isRidden = false;
				balloonDirection = 1;
				break;
        }
    }
    #endregion

    /// <summary>Fixed状態更新</summary>
	void FixedUpdate(){
		FixedStatusUpdate ();
	}


    /// <summary>Fixed状態更新</summary>
    protected override void FixedStatusUpdate() {
        if (CheckFixedUpdate()) {
            // The body is non-kinematic whenever this branch runs and is set kinematic in the else
            // branch when CheckFixedUpdate fails.
            if (rigid.isKinematic) {
				rigid.isKinematic = false;

			}
			if(!isMovableX){
				calVelocity = Vector2.zero;
				calVelocity.y = rigid.velocity.y;
				rigid.velocity = calVelocity;
			}

			if(!isPunk){
				// Before a punk the whole velocity is replaced, x included, and fallVelocity.x
				// stays 0, so the x lock above only matters after a punk.
				rigid.velocity = fallVelocity;
			}

		} else {
			rigid.isKinematic = true;
		}
	}
	


	/// <summary>ぱんく</summary>
    public void FirePunk(){
		// The isPunk guard makes later calls do nothing.
		if(!isPunk){
			SoundManager.PlaySE ("se_haretsu");
			isPunk = true;
			GameObject explosionTemp = Instantiate (explosion,transform.position,Quaternion.identity);

			//explosionTempに位置合わせ
			explosionTemp.transform.position = explosionPosition.transform.position;
			

			//爆発のDestroyerの設定
			Destroyer destroyer = explosionTemp.GetComponent<Destroyer>();
			destroyer.spawnFragment = false;

			//破壊処理
			Destroy(punkObjects,0.01f);

			//重力設定
			rigid.gravityScale = punkGravity;
		}
    } 
}
