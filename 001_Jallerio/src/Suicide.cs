using UnityEngine;
public class Suicide : MonoBehaviour
{
    public float DestroyTime = 1.0f;

    // Use this for initialization
    void Start()
    {
        // The whole object is removed DestroyTime seconds after Start runs.
        Destroy( gameObject , DestroyTime );
    }
}
