/*
 * A shell that, when canFlowering is set, starts rotated to 270 degrees and bursts once its
 * vertical velocity turns negative. The burst clones itself four times as sparks, destroys the
 * original and plays sounds. Each spark is destroyed after destroySparkTime.
 */
using UnityEngine;

public class Fireworks : EnemyAttackBase {
    public float destroySparkTime = 3.0f;
    public bool canFlowering = false;

    protected override void Start() {
        base.Start();
        if(canFlowering)
            transform.eulerAngles = new Vector3(0, 0, 270);
    }
    
    void Flowering() {
        // Cleared before Instantiate so the clones copy false; their Start skips the 270 rotation
        // and their Update never bursts again.
        canFlowering = false;
        GameObject spark1 = Instantiate(gameObject) as GameObject;
        GameObject spark2 = Instantiate(gameObject) as GameObject;
        GameObject spark3 = Instantiate(gameObject) as GameObject;
        GameObject spark4 = Instantiate(gameObject) as GameObject;

        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(gameObject);

        SoundManager.PlaySE("se_hanabi_bomb");

        spark1.transform.eulerAngles = new Vector3(0, 0, 90);
        spark2.transform.eulerAngles = new Vector3(0, 0, 90);
        spark3.transform.eulerAngles = new Vector3(0, 0, 90);
        spark4.transform.eulerAngles = new Vector3(0, 0, 90);

        // The upward forces 75, 100, 100, 75 and the horizontal forces -200, -100, 100, 200 give a
        // fan that is symmetric about the burst point.
        spark1.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 75.0f);
        spark2.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 100.0f);
        spark3.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 100.0f);
        spark4.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 75.0f);

        spark1.GetComponent<Rigidbody2D>().AddForce(Vector2.right * -200.0f);
        spark2.GetComponent<Rigidbody2D>().AddForce(Vector2.right * -100.0f);
        spark3.GetComponent<Rigidbody2D>().AddForce(Vector2.right * 100.0f);
        spark4.GetComponent<Rigidbody2D>().AddForce(Vector2.right * 200.0f);

        Destroy(spark1, destroySparkTime);
        Destroy(spark2, destroySparkTime);
        Destroy(spark3, destroySparkTime);
        Destroy(spark4, destroySparkTime);

        SoundManager.PlaySE("se_hanabi_fall", 0.25f);
    }

    void Update() {
        if(canFlowering)
            if(GetComponent<Rigidbody2D>().velocity.y < 0)
                Flowering();
    }
}
