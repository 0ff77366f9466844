/*
 * Mirrors whether any camera renders this object into isRendered, using Unity's visibility
 * callbacks.
 */
using UnityEngine;

public class Anchor : MonoBehaviour
{
    public bool isRendered;

    void OnBecameVisible ()
    {
        isRendered = true;
    }

    void OnBecameInvisible ()
    {
        isRendered = false;
    }
}
