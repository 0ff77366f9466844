/*
 * Each frame, copies the target's y onto this object while keeping its own x and z.
 */
using UnityEngine;

public class TrackAnimation : MonoBehaviour
{
    public Transform target = null;

    private void Start()
    {

    }

    private void Update()
    {
        Vector3 targetPos = transform.position;
        targetPos.y = target.position.y;

        transform.position = targetPos;
    }
}
