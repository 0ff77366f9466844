/*
 * Controls the stage editor's orthographic camera. It places the camera at a start position
 * shifted by an aspect margin, moves it by drag deltas or by a 0–1 fraction of the map, and eases
 * it back when it passes one of four boundary markers. Update checks the markers every frame and
 * starts EasingBack for any axis out of range. While an easing runs, a flag makes
 * AddCameraPosition ignore input on that axis.
 */
using UnityEngine;
using System.Collections;

public class StageEditCamera : MonoBehaviour
{
	private const float DefaultMinLimitX = 10.7f;
	private const float DefaultMinLimitY = 3.95f;
	private const float DefaultMinLimitZ = -10f;

	public MapGenerator mapGenerator;
	public Transform Left;
	public Transform Bottom;
	public Transform Right;
	public Transform Top;

	/// <summary>
	/// Stays 0 unless ResetCameraPosition runs on a screen whose aspect differs from 1.78 by 0.01
	/// or more; MovingMap also reads it.
	/// </summary>
	private float aspectMargineX;
	private const float DefaultScreenHeight = 640f;
	private const float DefaultScreenWidth = 1138f;
	private const float DefaultAspect = 1.78f;
	private const float DefaultDiffalence = 89f;
	private const float DefaultGoalWidth = 15f;
	private const float DefaultSkyHeight = 6.3f;
	private Camera camera;
	private bool isEasingHorizontal = false;
	private bool isEasingVertical = false;

	public void ResetCameraPosition(float size = 6.8f)
	{
		// The camera is cached here, so SetCameraSize needs ResetCameraPosition to have run first.
		camera = base.GetComponent<Camera>();
		camera.orthographicSize = size;
		float currentAspect = Screen.width / (float)Screen.height;
		// At an aspect within ±0.01 of 1.78 the margin is left unchanged.
		if (currentAspect + 0.01f > StageEditCamera.DefaultAspect && StageEditCamera.DefaultAspect > currentAspect - 0.01f)
		{
		}
		else
		{
			float heightRatio = StageEditCamera.DefaultScreenHeight / Screen.height;
			float width = Screen.width * heightRatio;
			// For 1024x768: heightRatio 0.833, width 853.3, margin (1138 - 853.3) / 89 ≈ 3.2, so
			// the camera starts at x ≈ 7.5.
			this.aspectMargineX = (StageEditCamera.DefaultScreenWidth - width) / StageEditCamera.DefaultDiffalence;
		}
		base.transform.localPosition = new Vector3(StageEditCamera.DefaultMinLimitX - this.aspectMargineX, StageEditCamera.DefaultMinLimitY, StageEditCamera.DefaultMinLimitZ);
	}

	private void Start()
	{
		// The right and top markers follow the map's extents, while each keeps its other
		// coordinates.
		this.Right.transform.position = new Vector3(this.mapGenerator.xMax - 9.4f, this.Right.transform.position.y, this.Right.transform.position.z);
		this.Top.transform.position = new Vector3(this.Top.transform.position.x, this.mapGenerator.yMax - 1.4f, this.Top.transform.position.z);
	}

	private void Update()
	{
		if (base.transform.position.x < this.Left.position.x)
		{
			base.StartCoroutine(this.EasingBack(this.Left, true));
		}
		if (base.transform.position.x > this.Right.position.x)
		{
			base.StartCoroutine(this.EasingBack(this.Right, true));
		}
		if (base.transform.position.y < this.Bottom.position.y)
		{
			base.StartCoroutine(this.EasingBack(this.Bottom, false));
		}
		if (base.transform.position.y > this.Top.position.y)
		{
			base.StartCoroutine(this.EasingBack(this.Top, false));
		}
	}

	private IEnumerator EasingBack(Transform point, bool isHorizontal)
	{
		float target = 0f;
		if (isHorizontal)
		{
			target = point.position.x;
			this.isEasingHorizontal = true;
		}
		else
		{
			target = point.position.y;
			this.isEasingVertical = true;
		}
		if (isHorizontal)
		{
			// Each frame moves 10% of the remaining distance and stops once within 0.01 of the
			// marker.
			while (Mathf.Abs(base.transform.position.x - target) > 0.01f)
			{
				Vector3 pos = base.transform.position;
				pos.x = target;
				base.transform.position = Vector3.Lerp(base.transform.position, pos, 0.1f);
				yield return null;
			}
			// Clearing the flag gives this axis back to AddCameraPosition.
			this.isEasingHorizontal = false;
		}
		else
		{
			while (Mathf.Abs(base.transform.position.y - target) > 0.01f)
			{
				Vector3 pos = base.transform.position;
				pos.y = target;
				base.transform.position = Vector3.Lerp(base.transform.position, pos, 0.1f);
				yield return null;
			}
			this.isEasingVertical = false;
		}
		yield break;
	}

	public void SetCameraSize(float size = 6.8f)
	{
		this.camera.orthographicSize = size;
	}

	public void AddCameraPosition(float addX, float addY)
	{
		Vector3 pos = base.transform.localPosition;
		// An axis being eased keeps its current value, so drag input can't fight the easing.
		if (!this.isEasingHorizontal)
		{
			pos.x = base.transform.localPosition.x + addX;
		}
		if (!this.isEasingVertical)
		{
			pos.y = base.transform.localPosition.y + addY;
		}
		base.transform.localPosition = pos;
	}

	public void MovingMap(float x = -1f, float y = -1f)
	{
		// The limits run from the aspect-shifted start to xMax - 15 + margin and yMax - 6.3.
		Vector2 MinLimit = new Vector2(StageEditCamera.DefaultMinLimitX - this.aspectMargineX, StageEditCamera.DefaultMinLimitY);
		Vector2 MaxLimit = new Vector2(this.mapGenerator.xMax - StageEditCamera.DefaultGoalWidth + this.aspectMargineX, this.mapGenerator.yMax - StageEditCamera.DefaultSkyHeight);
		Vector3 pos = base.transform.localPosition;
		// -1 means "not given"; y is used only when x is -1, so passing both moves x alone. For
		// example, x = 0.5 puts the camera midway between the horizontal limits.
		if (x != -1f)
		{
			float mapWidth = MaxLimit.x - MinLimit.x;
			pos.x = MinLimit.x + mapWidth * x;
		}
		else if (y != -1f)
		{
			float mapHeight = MaxLimit.y - MinLimit.y;
			pos.y = MinLimit.y + mapHeight * y;
		}
		base.transform.localPosition = pos;
	}
}
