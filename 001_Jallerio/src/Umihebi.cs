/*
 * An enemy attack type that holds an array of body transforms, with empty Start and Update.
 */
using UnityEngine;

public class Umihebi : EnemyAttackBase {
    public Transform[] bodies;

    void Start ()
    {
    }

    void Update ()
    {
    }
}
