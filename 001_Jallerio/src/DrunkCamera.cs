/*
 * On player contact, enables a Twirl image effect on the main camera for time seconds, adding the
 * component if it is missing. The Editor object is kept only in play-edit mode.
 */
using UnityEngine;
using System.Collections;

public class DrunkCamera : MonoBehaviour
{
    public GameObject Editor;

    private UnityStandardAssets.ImageEffects.Twirl twirl = null;
    public float time = 5f;

    // Use this for initialization
    void Start()
    {
        if (GameMaster.GetGameMode() != GameMode.PlayEdit)
        {
            Destroy(Editor);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.tag.Contains("Player"))
            return;

        twirl = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Twirl>();
        if (twirl == null)
        {
            twirl = Camera.main.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Twirl>();
        }
        else
        {
            twirl.enabled = true;
        }
        StartCoroutine(Drunking());
    }

    IEnumerator Drunking()
    {
        float startTime = Time.time;
        // The effect is re-enabled every frame. If runs overlap, one that ends early turns the
        // effect off for at most a frame before a run still in progress turns it back on.
        while (Time.time - startTime < time)
        {
            twirl.enabled = true;
            yield return 0;
        }
        twirl.enabled = false;
    }
}
