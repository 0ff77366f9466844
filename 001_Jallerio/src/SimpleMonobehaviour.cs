using UnityEngine;

/// <summary>
/// A placeholder component whose Start and Update do nothing.
/// </summary>
public class SimpleMonobehaviour : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
