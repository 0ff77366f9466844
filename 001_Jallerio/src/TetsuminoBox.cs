/*
 * Acts as the stompable box attached to a Tetsumino. It turns player contact into damage on that
 * enemy. Feet or body contact also bounces the player off, and a player attack object is destroyed
 * on contact. Once the linked Tetsumino reports it is dead, the box ignores all further triggers.
 */
using UnityEngine;

public class TetsuminoBox : MonoBehaviour
{

    bool isDead = false;
    public GameObject TetsuminoObject = null;
    public GameObject playerObj = null;

    // Start is called before the first frame update
    void Start()
    {
        playerObj = GameObject.FindWithTag("Player");
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // No reactions while the game is not in its playing state or after the linked enemy has
        // died.
        if (!GameManager.IsPlaying() || isDead)
        {
            return;
        }

        switch (col.tag)
        {
            // 敵の頭に入った時
            case "PlayerFoot":
            case "PlayerBody":
                Damage();
                if (playerObj != null)
                {
                    // Bounces the player off the box using the enemy jump pattern with a value of
                    // 5.
                    playerObj.GetComponent<PlayerControl>().Jumping(JumpPattern.Enemy, 5.0f);
                }
                break;
            // 攻撃めり込んだら倒す
            case "PlayerAttack":
                Damage();
                Destroy(col.gameObject);
                break;
        }
    }

    private void Damage()
    {
        if (TetsuminoObject != null)
        {
            Tetsumino tetsumino = TetsuminoObject.GetComponent<Tetsumino>();
            if (tetsumino != null)
            {
                tetsumino.Damage();
                // The dead flag is copied from the enemy after each hit, so the box stops reacting
                // once the enemy dies.
                isDead = tetsumino.IsDead();
            }
        }
    }
}
