/*
 * A tear drop that, when canFlowering is set, splits into two copies under LevelView as soon as it
 * starts to fall, then removes itself. The two copies are pushed apart sideways. During play,
 * touching a wall, a special block or a player attack destroys the drop.
 */
using UnityEngine;

public class DropTear : MonoBehaviour
{
    public bool canFlowering = false;

    void Flowering()
    {
        Transform Parent = GameObject.Find("LevelView").transform;
        // Cleared before cloning so the two copies inherit false and do not split again.
        canFlowering = false;
        GameObject L_Tear = Instantiate(this.gameObject, Parent);
        GameObject R_Tear = Instantiate(this.gameObject, Parent);
        Destroy(gameObject);
        SoundManager.PlaySE("se_mizu_shot");

        R_Tear.transform.Rotate(Vector3.forward, -180f);

        // The net forces are (-100, 100) on the left copy and (100, 100) on the right one.
        L_Tear.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 100f);
        R_Tear.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 100f);
        L_Tear.GetComponent<Rigidbody2D>().AddForce(Vector2.right * -100f);
        R_Tear.GetComponent<Rigidbody2D>().AddForce(Vector2.right * 100f);
    }

    void Update()
    {
        if (canFlowering)
        {
            if (GetComponent<Rigidbody2D>().velocity.y < 0)
            {
                Flowering();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.IsPlaying())
        {
            switch (col.tag)
            {
                case ("Wall"):
                case ("SpecialBlock"):
                case ("PlayerAttack"):
                    Destroy(gameObject, 0.01f);
                    break;
            }
        }
    }
}
