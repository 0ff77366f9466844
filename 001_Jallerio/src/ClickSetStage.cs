/*
 * Stage entry for building a set: a click passes the stage data and this object to
 * SelectStageSetDelegate instead of reporting an index.
 */
using UnityEngine;

public class ClickSetStage : ClickStage {

	public GameObject usedImage;

	public SelectDelegate SelectStageSetDelegate;

	public delegate void SelectDelegate(StageData data, GameObject obj);

	
	private bool isSelected;
	
	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			isSelected = value;
			// Setting false leaves usedImage unchanged; only true shows it.
			if (isSelected) {
				usedImage.SetActive (true);
			}
		}
	}

	public override void OnClickStage () {
		if (SelectStageSetDelegate != null) {
			SelectStageSetDelegate (stageData, gameObject);
		}
	}
}
