/*
 * Spike that hides 5 units below where it was placed, slides out toward maxDirection when the
 * player comes near, pauses, then slides back. Update runs the Wait, Movement, ReturnWait and
 * Return states and decides each transition. FixedUpdate moves the object by direction * MoveSpeed
 * while moving out, and backward at half speed while returning. OnReturn is invoked after a delay;
 * it shows the sprite again, enables the collider and starts the return.
 */
using UnityEngine;

/// <summary>
/// ゆっくり動くとげ.
/// </summary>
public class MoveDamageBlock : MonoBehaviour {

    // course.
    enum State
    {
        Wait,       // 待機.
        Movement,   // 移動.
        ReturnWait, // 待機して戻る.
        Return,      // 戻る.

    }

    State state;


    GameObject playerObj;   // Player object.

    public Vector2 direction;            // 移動方向 x, y それぞれの方向(+ or -) || (+ and +) || (+ and -) || (- and -) || (- and +) || (- or -)の２通り.

    Vector3 startPos;                   // 開始位置.


	public GameObject editorSprite;
	public Script_SpriteStudio_Root ssPartsRoot;
	public GameObject collider;
	public Vector2 maxDirection;

	/// <summary>
	///  MonoBehaviour.
	/// </summary>
	private void Start() {
        startPos = transform.position;
		// The start position is 5 units down. The object is moved there only while the game is
		// playing; otherwise it stays where it was placed.
		startPos.y -= 5f;
		if ( GameManager.IsPlaying() ) {
			transform.position = startPos;
		}
        playerObj = GameObject.FindWithTag("Player");
    }

    /// <summary>
    ///  MonoBehaviour.
    /// </summary>
    private void Update() {

		if ( GameManager.IsPlaying() ) {

			switch (state) {
			case State.Movement:
				Vector2 pos = transform.position;
				if ( direction.x != 0f && direction.y == 0f ) {
					pos.x += direction.x > 0f ? 0.5f : -0.5f;
				} else if ( direction.y != 0f && direction.x == 0f ) {
					pos.y += direction.y > 0f ? 0.5f : -0.5f;
				} else {
					pos.x += direction.x > 0f ? 0.5f : -0.5f;
					pos.y += direction.y > 0f ? 0.5f : -0.5f;
				}
				bool dontUp = false;
				if ( dontUp && direction.y < 0f ) {
					state = State.ReturnWait;
					ssPartsRoot.FlagHideForce = true;
					collider.SetActive(false);
					Invoke("OnReturn", 1.5f);

				} else {

					// The stop is reached within 1 unit of startPos + maxDirection. An upward move
					// waits 0.5 s before returning; any other move hides the spike, disables its
					// collider and waits 3.5 s.
					if(CommonLib.InDistance(startPos + (Vector3)maxDirection, transform.position,1f))
					{
						state = State.ReturnWait;
						if (direction.y > 0)
						{
							Invoke("OnReturn", 0.5f);
						}else{
							ssPartsRoot.FlagHideForce = true;
							collider.SetActive(false);
							Invoke("OnReturn", 3.5f);
						}

					}
				}

				break;
			case State.Return:
				// Within 0.5 units the spike snaps exactly to startPos and waits for the player
				// again.
				if (Vector2.Distance(startPos, transform.position) <= 0.5f ) {
					transform.position = startPos;
					state = State.Wait;
				}
				break;
			case State.Wait:

				float distance;
				// Horizontal spikes measure only vertical distance, and vertical spikes only
				// horizontal distance. Diagonal spikes use the straight distance divided by 1.5,
				// so with MoveStartDistance 5 they start when the player is 7.5 units away.
				if (direction.x != 0f && direction.y == 0f)
				{
					distance = Mathf.Abs(playerObj.transform.position.y - transform.position.y);
				}
				else if (direction.y != 0f && direction.x == 0f)
				{
					distance = Mathf.Abs(playerObj.transform.position.x - transform.position.x);
				}
				else
				{
					distance = Vector2.Distance(playerObj.transform.position, transform.position)/1.5f;
				}
            	if (distance <= MoveStartDistance){
					state = State.Movement;
				}
				break;
			default:
				break;
			}


		}
	}

	private void OnReturn()
	{
		collider.SetActive(true);
		ssPartsRoot.FlagHideForce = false;
		state = State.Return;
	}

	/// <summary>
	///  MonoBehaviour.
	/// </summary>
	private void FixedUpdate()
	{
		// Movement is skipped while time is paused at timeScale 0.
		if ( GameManager.IsPlaying() && Time.timeScale != 0f ) {
			Vector2 pos = transform.position;
			switch (state) {
			case State.Movement:
				pos +=direction * MoveSpeed;
				break;
			case State.Return:
				// Example: with the default MoveSpeed of 0.25 and direction (0, 1), the spike
				// moves 0.25 up per step going out and 0.125 down per step coming back.
				pos +=direction * MoveSpeed / 2 * -1;
				break;
			default:
				break;
			}
			transform.position = pos;
		}
	}

    public float MoveSpeed = 0.25f;              // 移動スピード.
    public float MoveStartDistance = 5.0f;     // とげが出てくる距離.
}
