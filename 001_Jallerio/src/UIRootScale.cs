/*
 * Runs every frame, also in the editor, to keep the sibling UIRoot in ConstrainedOnMobiles mode.
 * It sets a manual height that grows when the screen is taller than the manualWidth×manualHeight
 * shape.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootScale : MonoBehaviour
{
	private UIRoot uiRoot_;

	[HideInInspector] public int manualWidth = 960;
	[HideInInspector] public int manualHeight = 640;

	/// <summary>
	///  Ratio to set ManualHeight value to UIRoot.
	/// （UIRoot に設定する ManualHeight値設定用倍率）
	/// </summary>
	public float ratio {
		get {
			if(!uiRoot_)
				return 1.0f;
			return (float)Screen.height / uiRoot_.manualHeight;
		}
	}

	void Awake () {
		uiRoot_ = GetComponent<UIRoot>();
	}

	// Update is called once per frame
	void Update () {
		if(!uiRoot_ || manualWidth <= 0 || manualHeight <= 0)
			return;

		int newManualHeight = manualHeight;

		// A 1024×768 screen against 960×640 gives (768·960)/(1024·640) = 1.125, so manualHeight
		// becomes 720. Wider screens give at most 1 and keep 640.
		float aspectRatio = (float)(Screen.height * manualWidth) / (float)(Screen.width * manualHeight);
		if(aspectRatio > 1.0f)
		{
			newManualHeight = (int)(newManualHeight * aspectRatio);
		}

		if(uiRoot_.scalingStyle != UIRoot.Scaling.ConstrainedOnMobiles)
		{
			uiRoot_.scalingStyle = UIRoot.Scaling.ConstrainedOnMobiles;
		}
		if(uiRoot_.manualHeight != newManualHeight)
		{
			uiRoot_.manualHeight = newManualHeight;
		}
		if(uiRoot_.maximumHeight < int.MaxValue)
		{
			uiRoot_.maximumHeight = int.MaxValue;
		}
	}
}
