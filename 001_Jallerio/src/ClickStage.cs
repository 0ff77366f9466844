/*
 * Stage list entry: assigning StageData shows the area thumbnail and a shortened name, and a click
 * reports this entry's index through SelectStageDelegate.
 */
using UnityEngine;
using Utilities.Jallerio;

public class ClickStage : MonoBehaviour {
	
	[HideInInspector]
	public int index;

	public UISprite imgStage;

	public UILabel lblName;
	
	protected StageData stageData;

	public IntegerDelegate SelectStageDelegate;
	
	public virtual StageData StageData {
		get {
			return stageData;
		}
		set {
			stageData = value;
			if (stageData != null) {
				imgStage.spriteName = Common.GetThumbnailAreaName (stageData.area_type_no);
				
				if (lblName != null) {
					string name = stageData.name;
				    // Names longer than 8 characters keep their first 8 plus "...", so a
				    // 10-character name shows as 11 characters.
				    if (name.Length > 8) {
				        name = name.Remove(8);
				        name += "...";
				    }
				    lblName.text = name;
				}
			}
		}
	}
	
	// マップステージクリック
	public virtual void OnClickStage () {
		if (SelectStageDelegate != null) {
			SelectStageDelegate (index);
		}
	}	
}
