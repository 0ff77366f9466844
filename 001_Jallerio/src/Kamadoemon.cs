/*
 * A walking furnace enemy that gives off smoke while active and can be knocked down by a player
 * attack. fireShuriken, hooked to the child EnemyBody's player-attack callback, stops movement and
 * smoke, plays DownSign then Down through chained FunctionPlayEnd callbacks, and schedules
 * Reignite after reigniteTime. Reignite plays Wakeup, whose end callback DownEnd3 restores
 * walking, smoke and the sound loop. isDown is shared by all of these and by the screen callbacks
 * so smoke doesn't restart while down.
 */
using UnityEngine;
using System.Collections;

public class Kamadoemon : WallkingSmallEnemy {

    public Smokes smokeObject;

    //---実はモーションのようなもの---//
    public SsAnimation charge_anime; // charge 始まる前に予測線
    public SsAnimation first_down_anime;
    public SsAnimation second_down_anime;
    public SsAnimation fire_anime;

    public float reigniteTime = 5;
    private bool isDown;
    private bool startUp;
	private bool isDiedStopSmoke = false;


    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
		// Smoke follows on-screen visibility, but coming back on screen while down doesn't start
		// it.
		InScreenCallBack = () => {
			if (!isDown) smokeObject.Play();
		};
		OutSideScreenCallBack = () => {
			smokeObject.Stop();
		};


		base.Start();

		// 時に端に来ると障害物がなくてもめくれてしまうので。
		if (enemyGround) {
			enemyGround.reversalDelegate = Reversal;
		}

        smokeObject.Stop();

        EnemyBody body = GetComponentInChildren<EnemyBody>();
        body.OnTrigger2DPlayerAttackCallBack = fireShuriken;


	}

	protected override bool StatusUpdate ()
	{
		if (base.StatusUpdate()) {
			// startUp makes smoke and sound begin once, on the first live update.
			if (!startUp) {
				smokeObject.Play();
                StartCoroutine(StartSmokeSE());
				startUp = true;
			}
			return true;
		} else {
			// isDiedStopSmoke limits this stop to one call after death.
			if (isDead && !isDiedStopSmoke) {
				smokeObject.Stop();
				isDiedStopSmoke = true;
			}
		}

		return false;
	}


	protected override void MoveHorizonal()
	{
		if (hMove) {
            GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localScale.x * moveSpeed * -1f, GetComponent<Rigidbody2D>().velocity.y);

		} else {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
        }
    }
	protected override void _Animation_Idling()
	{
		if (!isStarted) {
			ChangeAnime("Move",0,false);
		} else if (!isDead && !isDown)
		{
            ChangeAnime("Move", 0, false);
        }
	}

    public void fireShuriken()
    {
        // Hits while down are ignored, so Reignite is scheduled once per knockdown; its delay
        // counts from the hit, not from the end of the animations.
        if (!isDown)
        {
            isDown = true;
            hMove = false;
			smokeObject.Stop();
			// Invoke finds the method by name, so renaming Reignite breaks recovery.
			Invoke("Reignite", reigniteTime);
            ssPartsRoot.FunctionPlayEnd = DownEnd;
            ChangeAnime("DownSign", 1, false);
        }
    }

    public bool DownEnd(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = DownEnd2;
        ChangeAnime("Down", 1, false);
        return true;
    }
    public bool DownEnd2(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        return true;
    }
    public bool DownEnd3(Script_SpriteStudio_Root InstanceRoot, GameObject objectControll)
    {
        ssPartsRoot.FunctionPlayEnd = null;
        isDown = false;
        hMove = true;
		smokeObject.Play();
        // The sound loop ended when isDown was set, so it is started again here.
        StartCoroutine(StartSmokeSE());
        ChangeAnime("Move", 0, false);
		return true;
    }

    // 復活
    void Reignite()
    {
        if (!isDead)
        {
            // This replaces any pending end callback, so if reigniteTime is shorter than DownSign
            // plus Down, Wakeup cuts that chain short.
            ssPartsRoot.FunctionPlayEnd = DownEnd3;
            ChangeAnime("Wakeup", 1, false);
        }
    }

    private IEnumerator StartSmokeSE()
    {
        while (!isDead && !isDown)
        {
            // Off screen the loop keeps running but stays silent, checking again every 1 to 1.5 s.
            if (!IsOutSideScreen) SoundManager.PlaySE("EnemyMove002"); 
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 1.5f));
        }
        yield return null;
    }
}
