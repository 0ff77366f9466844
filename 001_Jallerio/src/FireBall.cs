/*
 * An enemy projectile that destroys itself after DestoryTime seconds. On its first Update it turns
 * 180 degrees about the y axis if it is moving left. When Broken by an object carrying Shuriken,
 * it also destroys that object and plays an explosion sound.
 */
using UnityEngine;

public class FireBall : EnemyAttackBase {
    public float DestoryTime = 7f;
    private bool isChecked;

    protected override void Start() {
        base.Start();
        Destroy(gameObject, DestoryTime);
    }

    void Update() {
        // Runs once, so the facing is fixed from the first observed horizontal velocity.
        if(!isChecked) {
            isChecked = true;
            if(GetComponent<Rigidbody2D>().velocity.x < 0f ) {
                transform.Rotate(Vector3.up, 180f);
            }
        }
    }

    protected override void Broken(GameObject collisionObject)
    {
        base.Broken(collisionObject);

        if (collisionObject.GetComponent<Shuriken>() != null)
        {
            Destroy(collisionObject);
            SoundManager.PlaySE("se_bakuhatsu");
        }
    }
}
