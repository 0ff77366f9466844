/*
 * Platform that sinks after the player stands on it for a while, and shatters if the player was
 * carried into it by a wall. The inherited trigger logic calls OnAction on landing, StayAction
 * while the player stands and OffAction when they leave. OnAction arms canFall and parents the
 * player to the block. StatusUpdate counts updates while armed and sets isFalling past
 * DefaultFallTimeLimit. FixedStatusUpdate then lowers the block only on steps where StayAction has
 * reported the player since the last step.
 */
using UnityEngine;

public class LittleFallBlock : SpecialBlock
{
	public GameObject BreakableBlockChild;
	public GameObject BreakableBlockChildSmall;

	public int FragmentNumbers = 2;                  //カケラ生成個数
	public int DefaultFallTimeLimit = 10;

	private int vec = 1;                             //落ちる方向
	private const float DefaultFallForce = 0.07f;    //落ちる力

	public SsAnimation FallAnimetion;                 //落下アニメーション
	public SsAnimation StandAnimation;                //待機アニメーション
	private bool isFalling = false;                   //落下しているか
	private bool canFall = false;					  //落下できるように
	private int fallTimeLimit = 0;                    //落ちるまでのカウント
	private bool isBroken = false;					  //壊れている
	private bool onPlayer = false;					  //乗っているかどうか
	protected override void Start()
	{
		base.Start();
		// With vec set to -1, each fall step subtracts DefaultFallForce from y.
		vec = -1;
	}

	//ブロックが乗られたら呼ばれる関数
	protected override void OnAction()
	{
		base.OnAction();
		canFall = true;
		if (playerObject != null)
		{
			//壁にめり込んでいたら
			if (playerObject.transform.parent != null && playerObject.transform.parent.tag == "Wall"
				&& playerObject.transform.parent != this.gameObject.transform)
			{
				//左右に動く壁の場合
				if (CommonLib.GetDirectionVector(playerObject.transform.parent.transform.position, gameObject.transform.position).x == 0
					)
				{
					Broken();
				}
			}
			//壊れていない場合

			//プレイヤーと親子
			if( !isBroken)
				playerObject.SetParent(gameObject);



			}
	}

	//ブロックに乗られたら呼ばれる関数
	protected override void StayAction()
	{
		onPlayer = true;
	}

	//プレイヤーが離れたら呼ばれる関数
	protected override void OffAction()
	{
		// Leaving disarms the block, resets the count and stops any fall, so a later landing
		// starts the delay over.
		if (playerObject != null)
			playerObject.SetParent(null);
		canFall = false;
		isFalling = false;
		fallTimeLimit = 0;
		ChangeAnime(StandAnimation, 0);
		onPlayer = false;
	}

	//通常時
	protected override void StatusUpdate()
	{
		base.StatusUpdate();

		if (!isFalling)
		{
			if (canFall)
			{
				// The count runs only while armed. With DefaultFallTimeLimit 10, the block starts
				// falling on the 11th update after landing.
				fallTimeLimit = fallTimeLimit + 1;
				ChangeAnime(FallAnimetion, 0);
			}
			else
			{
				ChangeAnime(StandAnimation, 0);
			}
			if (fallTimeLimit > DefaultFallTimeLimit && !isFalling)
			{
				isFalling = true;
			}
		}
	}

	void FixedUpdate()
	{
		FixedStatusUpdate();
	}

	/**
	 *	ステータスアップデート
	 */
	override protected void FixedStatusUpdate()
	{

		// Each passing step lowers the block by 0.07 and consumes onPlayer. The fall therefore
		// pauses on steps with no StayAction report and resumes when one arrives.
		if (isFalling && CheckFixedUpdate() && onPlayer)
		{
			Vector3 position = transform.position;
			position.y += DefaultFallForce * vec;
			transform.position = position;
			if (position.y < -25.0f)
			{
				// Below y -25 the player is detached first, so destroying the block does not take
				// them with it.
				if (playerObject.transform.parent != null)
				{
					playerObject.transform.parent = null;
				}
				Destroy(gameObject);
			}
			onPlayer = false;
		}
	}


	/// <summary>
	/// Switches the SsSprite to the given animation and plays it.
	/// </summary>
	protected override bool ChangeAnime(SsAnimation anime, int timesPlay)
	{
		ssSprite.ChangeAnimation(anime);
		ssSprite.Play();
		return true;
	}

	private void Broken()
	{
		isBroken = true;
		// Each loop spawns one large and one small fragment at the block's x and y with z 0,
		// pushed upward with random sideways force and spin. A FragmentNumbers of 2 gives four
		// pieces.
		for (int i = 0; i < FragmentNumbers; i++)
		{
			var block = Instantiate(BreakableBlockChild, new Vector3(transform.position.x, transform.position.y, 0), Quaternion.identity).GetComponent<Rigidbody2D>();
			block.AddForce(new Vector2(Random.Range(-200, 200), Random.Range(700, 1100)));
			block.AddTorque(Random.Range(700, 1100));

			var smallBlock = Instantiate(BreakableBlockChildSmall, new Vector3(transform.position.x, transform.position.y, 0), Quaternion.identity).GetComponent<Rigidbody2D>();
			smallBlock.AddForce(new Vector2(Random.Range(-200, 200), Random.Range(700, 1100)));
			smallBlock.AddTorque(Random.Range(700, 1100));
		}
		if (playerObject.transform.parent != null)
		{
			playerObject.transform.parent = null;
		}

		SoundManager.PlaySE("se_break");

		Destroy(gameObject);

	}
}
