/*
 * Platform that oscillates along one axis from its start position and carries the player. Contact
 * callbacks parent the player to the block on landing and while standing, and unparent them on
 * leaving. Each StatusUpdate sets one axis of movePos from CommonLib.PingPong2 with force,
 * duration and offset, passing -1 for the reversed types. It then places the block at startPos +
 * movePos.
 */
using UnityEngine;
using System;


public class MoveBlock : SpecialBlock
{
	public Type type;

	public float DefaultMoveForce = 4f;
	protected int vec = 1;
	protected Vector3 startPos;
	protected Vector3 movePos;
	protected float deltaTime = 0f;
	protected static readonly float offset = 2.0f;
	public float duration = 3f;

	private int DefaultMovePos
	{
		get { return 2;}
	}

	public enum Type
	{
		BottomToTop,
		TopToBottom,
		RightToLeft,
		LeftToRight
	}
	protected override void Awake()
	{
		base.Awake();
		// Keeps the status update running off screen, so the block's path continues while unseen.
		canWorkStatusUpdateWhenOutSideScreen = true;
	}

	protected override void Start()
	{
		base.Start();
		// startPos is read after base.Start, and every later position is computed from it.
		startPos = transform.position;
	}

	protected override void OnAction()
	{
		if (playerObject != null)
			playerObject.SetParent(gameObject);

	}

	protected override void StayAction()
	{
		if (playerObject != null)
			playerObject.SetParent(gameObject);
	}

	protected override void OffAction()
	{
		if (playerObject != null)
			playerObject.SetParent(null);
	}

	protected override void StatusUpdate()
	{
		base.StatusUpdate();
		switch (type)
		{
			case Type.BottomToTop:
				movePos.y = CommonLib.PingPong2(DefaultMoveForce, duration, offset);
				break;
			case Type.TopToBottom:
				movePos.y = CommonLib.PingPong2(DefaultMoveForce, duration, offset, -1);
				break;
			case Type.LeftToRight:
				movePos.x = CommonLib.PingPong2(DefaultMoveForce, duration, offset);
				break;
			case Type.RightToLeft:
				movePos.x = CommonLib.PingPong2(DefaultMoveForce, duration, offset, -1);
				break;
		}

		transform.position = startPos + movePos;
	}

}
