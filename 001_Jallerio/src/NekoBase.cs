using UnityEngine;

/// <summary>
/// 火の玉を飛ばすネコたちのベース
/// 小、黒のどっちも継承
/// </summary>
public class NekoBase : JumpingEnemy {

	public SsAnimation backAway_anime;
	public EnemyGround enemyRearGround;

	public GameObject weaponPref;
	public float attackSpeed = 10f;	// spawn power
	public float attackInterval = 2f;	// アニメーションの間隔
	public float attackWaitInterval = 0.4f; // アニメーションを挟む
	public float attackingDistance = 15;	// この値に入ったら攻撃スタート
	public float nearWarningDistance = 8;	// 逆ベクトルを向く
	public int attackConsecutive = 5;   // how many required to attack

	protected bool isAttacking, canAttack = true;
	protected bool isNearWarning;
	/// <summary>
	/// Despite the name, the code sets this true when the player is to the left.
	/// </summary>
	protected bool onPlayersRight = true; // 右にプレイヤーがいるなら
	// a bit ugly, but we need that data in this way.
	public int moveDirection;	// 1 -> right, -1 -> left, others -> no

}
