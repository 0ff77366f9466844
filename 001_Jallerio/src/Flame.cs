/*
 * Same behaviour as FireBall but with a fixed 1.5-second lifetime: it faces left once if moving
 * left, and when broken by a Shuriken it destroys that object and plays an explosion sound.
 */
using UnityEngine;

public class Flame : EnemyAttackBase {
    private bool isChecked;

    protected override void Start() {
        base.Start();
        Destroy(gameObject, 1.5f);
    }

    void Update() {
        if(!isChecked) {
            isChecked = true;
            if(GetComponent<Rigidbody2D>().velocity.x < 0f ) {
                transform.Rotate(Vector3.up, 180f);
            }
        }
    }

    protected override void Broken(GameObject collisionObject) {
        base.Broken(collisionObject);

        if(collisionObject.GetComponent<Shuriken>() != null) {
            Destroy(collisionObject);
            SoundManager.PlaySE("se_bakuhatsu");
        }
    }
}
