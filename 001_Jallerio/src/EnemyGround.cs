/*
 * Tests each physics step whether this object's position lies on the "Ground" layer. When that
 * test goes from true to false, it calls reversalDelegate and then ignores further edges for
 * checkDelay seconds.
 */
using UnityEngine;
using Utilities.Jallerio;

public class EnemyGround : MonoBehaviour
{
	public bool onGround;
	private bool onCheck;
    public VoidDelegate reversalDelegate = null;
	public float checkDelay = 0.1f;

	void Start()
	{
		if (reversalDelegate != null)
		{
			// Checking is armed only if a delegate is already assigned when Start runs.
			onCheck = true;
		}
	}

	void FixedUpdate()
	{
		// A linecast from the position to itself tests that single point only.
		bool onLand = Physics2D.Linecast (transform.position, transform.position, 1 << LayerMask.NameToLayer ("Ground"));
		if (onCheck) {
			if (onGround && !onLand) {
                if(reversalDelegate != null)
                {
                    reversalDelegate();
                    onCheck = false;
                    Invoke("OnCheckDelay", checkDelay);
                }
            }
		}

		onGround = onLand;
    }

	public bool OnGround()
	{
		return onGround;
	}

	void OnCheckDelay()
	{
		onCheck = true;
	}
}
