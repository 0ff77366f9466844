/*
 * Launcher gimmick that periodically fires a shell, or switches on a burner, while the player is
 * within range. Awake finds the player and computes a launch direction from launchAngle. For
 * burners, Awake also builds one particle object parented to the block and leaves it inactive.
 * Start begins the endless AttackWait loop, which checks the player and calls Attack on a timer.
 * StatusUpdate returns at once, so nothing from the base update runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 射出ブロック
/// </summary>
public class LaunchBlock : GimmickBase {
	public enum DirectionType {
        Left,
        Right,
        Up,
        Down
    };

	public enum LaunchType {
		Shell,			// 貝
		Burner,			// バーナー
	};
	
	protected enum State {
		Wait,			// 待ち
		Firing,			// 射出中
	};
	
	public float launchSpeed = 5f;				// 射出速度
	public float launchInterval = 3f;			// 射出間隔
	public float enableDistance = 16f;          // 射出可能距離.
    public float waitTime = 2.0f;            // 攻撃間隔時間.
    public SsAnimation wait_anime;              // 待機．
	public SsAnimation launchAttack_anime;		// 射出攻撃．
	public LaunchType launch;					// 射出内容
	public GameObject launchPref;				// 射出するオブジェクト
	public DirectionType direction;
	public Vector3 launchPosition;				// 射出するオブジェクトの座標オフセット
	public float launchAngle;					// 射出角度
	public float launchWait;					// バーナー射出時間
	
	private GameObject launchContainer;			// 射出オブジェクトコンテナ
	protected GameObject playerObj;					// プレイヤーオブジェクト
	private Vector2 launchDirection;			// 射出方向
	protected State state;						// 状態

    protected DirectionType directionType;
	/// <summary>
	///  Interfaces to MonoBehaviour.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		playerObj = GameObject.FindWithTag("Player");
		Vector3 position = launchPosition;
		position += transform.position;
		// Angle 0 points up and the direction turns clockwise, so 90 degrees gives (1, 0). Shells
		// do not keep this value, because Attack overwrites launchDirection from the direction
		// setting.
		launchDirection = new Vector2 ( Mathf.Sin ( launchAngle * Mathf.PI / 180 ) , Mathf.Cos ( launchAngle * Mathf.PI / 180 ) );
		if ( launch == LaunchType.Burner ) {
			launchContainer = Instantiate ( launchPref , position , Quaternion.identity );
			GameObjectExtensions.SetParent(launchContainer , this.gameObject);
			// Two turns aim the particle object: a quarter turn about the down axis, then
			// launchAngle about the right axis.
			launchContainer.transform.Rotate ( Vector3.down , 90f );
			launchContainer.transform.Rotate ( Vector3.right , launchAngle );
			launchContainer.GetComponent<ParticleSystem> ().Play ();

			// The burner stays inactive until Attack enables it.
			launchContainer.SetActive(false);

		}
	}

	/// <summary>
	///  Interfaces to MonoBehaviour.
	/// </summary>
	// Use this for initialization
	protected override void Start() {
		base.Start();
        StartCoroutine(AttackWait());
	}

    IEnumerator AttackWait()
    {
        // Each cycle waits waitTime, restarts the "defo" animation and pauses 0.4 s before
        // checking. With the defaults that is one check every 2.4 seconds, plus launchWait after a
        // burner attack.
        ChangeAnime("defo", 1);
        while (true)
        {
            yield return new WaitForSeconds(waitTime);

            ChangeAnime("defo", 1);
            yield return new WaitForSeconds(0.4f);

            //死んでいない場合
            if (!playerControl.isDied)
            {
                //距離
                float distance = Vector2.Distance(playerControl.transform.position, transform.position);
                // The block fires only when the player is closer than enableDistance, which is 16
                // units by default.
                if (Mathf.Abs(distance) < enableDistance)
                {
                    Attack();
                    if (launch == LaunchType.Burner)
                    {
                        yield return new WaitForSeconds(launchWait);
                        launchContainer.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the named SpriteStudio animation timesPlay times without changing the play style, and
    /// always returns true.
    /// </summary>
    protected virtual bool ChangeAnime(string name, int timesPlay)
    {
        ssPartsRoot.AnimationPlay(
            /* anime       = */ ssPartsRoot.IndexGetAnimation(name),
            /* count       = */ timesPlay,
            /* start_frame = */ -1,
            /* button_rate = */ 0.0f,
            /* play_style  = */ Script_SpriteStudio_Root.PlayStyle.NO_CHANGE
        );
        return true;
    }

    public Script_SpriteStudio_Root ssPartsRoot;

    protected virtual void Attack(){
        // For all four directions RXscale becomes -1, which makes the velocity below
        // launchDirection * launchSpeed. rotation.z turns the shell to face its travel: 180 for
        // Right, 270 for Up, 90 for Down and 0 for Left.
        float RXscale = 1;
        Vector3 rotation = Vector3.zero;

        switch (launch) {
		case LaunchType.Shell :
			Vector3 position = launchPosition;
            if (direction == DirectionType.Right)
            {
                position.x *= 1;
                launchDirection = Vector2.right;
                RXscale = -1;
                rotation.z = 180;
            }
            if (direction == DirectionType.Left)
            {
                position.x *= 1;
                RXscale = -1;
                launchDirection = Vector2.left;
            }
            if (direction == DirectionType.Up)
            {
                position.y *= 1;
                launchDirection = Vector2.up;
                RXscale = -1;
                rotation.z = 270;
            }
            if (direction == DirectionType.Down)
            {
                position.y *= 1;
                RXscale = -1;
                launchDirection = Vector2.down;
                rotation.z = 90;
            }
			position += transform.position;
			// Each shell is a new instance parented to the block, and it overwrites
			// launchContainer. The burner path uses the single instance made in Awake instead.
			launchContainer = Instantiate ( launchPref , position , Quaternion.identity, this.transform );

			Rigidbody2D shellBody = launchContainer.GetComponent<Rigidbody2D>();
            // Example: direction Up with launchSpeed 5 gives a velocity of (0, 5).
            shellBody.velocity =  launchDirection * launchSpeed * -RXscale;
            launchContainer.transform.eulerAngles = rotation;
            // The firing sound is skipped when the loaded scene is named StageEdit.
            if (Application.loadedLevelName != "StageEdit")
            {
                SoundManager.PlaySE("Gimmick072");
            }
            break;
		case LaunchType.Burner :
			// The burner is switched on here; AttackWait turns it off after launchWait seconds.
			launchContainer.SetActive(true);
			break;
		}	
	}
	
	/// <summary>
	/// ステータスアップデート
	/// </summary>
	override protected void StatusUpdate()
	{
		return;
	}
	
	IEnumerator AttackStart()
	{
        yield return 0;
	}
	
	protected void _Animation_Attack()
	{
    }

    protected virtual bool ChangeAnime(SsAnimation anime, int timesPlay)
    {
        return true;
    }
}
