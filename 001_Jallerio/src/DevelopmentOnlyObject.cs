/*
 * Awake does nothing either way; in Start, a build that is not a debug build shows a one-button
 * dialog whose button callback is empty.
 */
using UnityEngine;

public class DevelopmentOnlyObject : MonoBehaviour
{
    void Awake ()
    {
        if (Debug.isDebugBuild)
            return;
    }

    void Start ()
    {
        if (!Debug.isDebugBuild)
        {
            var dialog = DefaultDialog.Instantiate (DialogStyle.Buttons,
                "デバッグがオンになっています",
                "絶対にこのままリリースしないでください");
            dialog.AddButton(DDButtonColor.White, "はい", () =>
                {
                      
                }
            , true);
            dialog.Show();
        }
    }
}
