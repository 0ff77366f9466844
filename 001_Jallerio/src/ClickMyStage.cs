/*
 * Assigning null to StageData hides areaFrame and shows this object's UISprite; a non-null value
 * shows the frame, passes the data to the base setter and hides the sprite.
 */
using UnityEngine;
using Utilities;

public class ClickMyStage : ClickStage
{
    public GameObject areaFrame;

    [HideInInspector]
    public override StageData StageData
    {
        get { 
            return stageData;
        }
        set {
            // Null is not passed to the base setter, so this branch leaves stageData as it was.
            if (value == null) {
                this.areaFrame.SetActive (false);
                this.GetComponent<UISprite> ().enabled = true;
            }
            else {
                this.areaFrame.SetActive (true);
                base.StageData = value;
                this.GetComponent<UISprite> ().enabled = false;
            }
        }
    }
}
