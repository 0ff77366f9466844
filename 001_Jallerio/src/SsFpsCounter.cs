using UnityEngine;

/// <summary>
/// FPSのカウンター
/// </summary>
public class SsFpsCounter : MonoBehaviour
{
	/// <summary>
	/// latest interval.
	/// </summary>
	private double lastInterval;
	/// <summary>
	/// frames counter.
	/// </summary>
	private int frames;
	/// <summary>
	/// FPS.
	/// </summary>
	private float fps;
	/// <summary>
	/// FPSが更新される間隔.
	/// </summary>
	private float updateInterval = 0.5f;	// unit seccond.

	/// <summary>
	///開始時に呼ばれる処理.
	/// </summary>
	public void Start ()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	/// <summary>
	///GUI処理する.
	/// </summary>
	public void OnGUI ()
	{
		GUILayout.Label ("" + fps.ToString ("f2"));
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update ()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;

		// The rate is averaged over at least updateInterval seconds of real time, unaffected by
		// timeScale. For example, 31 frames in 0.52 s gives about 59.6.
		if (timeNow > lastInterval + updateInterval) {
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}
}
