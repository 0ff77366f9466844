/*
 * Static helpers for a 2D Unity game: Transform extensions that rotate about Z toward a point or
 * angle, direction and distance tests between two positions, random sign and chance rolls, layer
 * changes, colours built from 0–255 integers, time-driven ping-pong offsets and a nested per-frame
 * timer. The direction helpers all go through GetDirectionVector, and the LookAt2D overloads that
 * compute a rotation go through GetForwardDiffPoint. Timer keeps its own state and only advances
 * when Update is called each frame.
 */
using System;
using Utilities;
using UnityEngine;

public static class CommonLib
{
	#region Constant
	/// <summary>
	/// Signs returned by the GetDirectionFor helpers; Circumference is a full turn in degrees, used
	/// for wrapping angles and for the 90-degree forward offset.
	/// </summary>
	public const int RightDirection = 1;
	public const int LeftDirection = -1;
	public const int UpDirection = 1;
	public const int DownDirection = -1;
	public const int Reversal = -1;
	public const int Circumference = 360;

	public const float floatInit = 0f;
	public const float intInit = 0f;

	#endregion

	#region Transform拡張

	/// <summary>
	/// 2D向き
	/// </summary>
	public static void LookAt2D(this Transform self, Transform target, Vector2 forward)
	{
		LookAt2D(self, target.position, forward);
	}

	/// <summary>
	/// 2D向き
	/// </summary>
	public static void LookAt2D(this Transform self, Transform target, Vector2 forward, float angle)
	{
		LookAt2D(self, target.position, forward, angle);
	}

	/// <summary>
	/// 2D向き
	/// </summary>
	public static void LookAt2D(this Transform self, Vector3 target, Vector2 forward)
	{
		// Atan2 gives the angle of the self-to-target vector from +X; subtracting the forward
		// offset turns the chosen forward axis toward the target. Example: forward up with the
		// target straight above gives 90 - 90 = 0, so no rotation.
		var adjustAngle = GetForwardDiffPoint(forward);
		var distance = target - self.position;
		var angle = Mathf.Atan2(distance.y, distance.x) * Mathf.Rad2Deg;
		self.rotation = Quaternion.AngleAxis(angle - adjustAngle, Vector3.forward);
	}

	/// <summary>
	/// 2D向き、角度からの指定
	/// </summary>
	/// <param name="self"></param>
	/// <param name="target"></param>
	/// <param name="forward"></param>
	/// <param name="angle"></param>
	public static void LookAt2D(this Transform self, Vector3 target, Vector2 forward, float angle)
	{
		var adjustAngle = GetForwardDiffPoint(forward);
		// The rotation comes from the given angle alone, shifted by the same forward offset.
		self.rotation = Quaternion.AngleAxis(angle - adjustAngle, Vector3.forward);
	}
	#endregion
	#region Vector拡張

	/// <summary>
	/// X,Y座標の値だけ書き換える
	/// </summary>
	public static Vector3 to2DVector3(Vector3 self, float x, float y)
	{
		// Returns a copy with new X and Y that keeps the original Z.
		var rVec = self;
		rVec.x = x;
		rVec.y = y;
		return rVec;
	}
	#endregion

	/// <summary>
	/// 0or1でランダム符号生成
	/// </summary>
	/// <returns>The sign.</returns>
	public static int RandomSign()
	{
		// Range returns a float in [0,1]; values up to 0.5 round to 0 (Unity rounds halves to
		// even) and give -1, the rest give 1, so each sign comes up about half the time.
		return Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f)) == 0? -1 : 1;
	}

	//true or false
	public static bool RandomBool(float percent)
	{
		// percent is a fraction of 1: 0.25 is true about a quarter of the time, 1 or more is
		// always true and a negative value never is.
		float fValue = UnityEngine.Random.Range(0f ,1f);

		if(fValue <= percent) 
		{
			return true;
		}

		return false;
	}
	
	public static void setLayerForChildren( GameObject baseObject, int layerNumber )
	{
		// Only direct children change; the base object and deeper descendants keep their layers,
		// unlike ChangeLayersRecursively.
		foreach ( Transform child in baseObject.transform )
		{
			child.gameObject.layer = layerNumber;
		}
	}
	
	private  static float GetForwardDiffPoint(Vector2 forward)
	{
		// Offset in degrees between the forward axis and +X: 90 for up, 0 for right and for any
		// other vector.
		if (forward.Equals(Vector2.up))
		{
			return  CommonLib.Circumference / 4f;
		}
		else if (forward.Equals(Vector2.right))
		{
			return 0f;
		}
		else
		{
			return 0f;
		}
	}

	public static Vector3 GetDirectionVector(Vector3 targetPosition, Vector3 startPosition)
	{
		Vector3 differencePoint = targetPosition - startPosition;
		// Scales the difference to length 1; when both positions are equal the magnitude is zero
		// and the components become NaN.
		return differencePoint / differencePoint.magnitude;
	}

	public static int GetDirectionForX(Vector3 targetPosition, Vector3 startPosition)
	{		
		// A zero or NaN x component fails the test and yields RightDirection.
		if (GetDirectionVector(targetPosition, startPosition).x < 0)
		{
			return LeftDirection;
		}
		else
		{
			return RightDirection;
		}
	}

	public static bool GetDirectionVertical(Vector3 targetPosition, Vector3 startPosition)
	{
		Vector3 direction = GetDirectionVector(targetPosition, startPosition);
		// A diagonal such as (1,1) counts as horizontal because the comparison is strict.
		if (Mathf.Abs(direction.y) > Mathf.Abs(direction.x))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Update adds Time.deltaTime and, once the total reaches waitingTime, resets to zero, calls
	/// FireDelegate if set and returns true for that frame only.
	/// </summary>
	public class Timer
	{
		bool isEnable = true;
		public float timer {get; private set;}
		public float waitingTime;
		
		public bool Enable
		{
			get
			{ 
				return isEnable;
			}
			set
			{
				isEnable = value;
				// Disabling also clears the elapsed time, so re-enabling starts a full wait.
				if (!value) timer = 0;
			}
		}
		
		public Utilities.Jallerio.VoidDelegate FireDelegate;
		
		public void TimerReset ()
		{
			timer = 0;
		}

		public bool Update()
		{
			if (Enable)
			{
				
				timer += Time.deltaTime;
				if (timer >= waitingTime)
				{
					// Overshoot is dropped: with waitingTime 1 and 0.4 s frames it fires on the
					// third frame at 1.2 and restarts from 0, not 0.2.
					timer = 0;
					if (FireDelegate != null)
						FireDelegate();
					return true;
				}
				return false;
				
			}
			else
				return false;
		}
	}

	public static float GetAim(Vector2 p1, Vector2 p2)
	{
		float x = p2.x - p1.x;
		float y = p2.y - p1.y;
		// Angle in degrees from p1 to p2, between -180 and 180; p1 (0,0) and p2 (0,1) give 90.
		float radian = Mathf.Atan2(y, x);
		return radian * Mathf.Rad2Deg;
	}

	public static int GetDirectionForY(Vector3 targetPosition, Vector3 startPosition)
	{
		if (GetDirectionVector(targetPosition, startPosition).y < 0)
		{
			return DownDirection;
		}
		else
		{
			return UpDirection;
		}
	}
		public static int GetDirectionForX(Vector3 targetPosition, Vector3 startPosition, out float distance)
		{	
			int directionX = 0;
			// The out value is the absolute x of the unit direction, not a world distance: target
			// (3,4) from the origin gives 0.6.
			distance = GetDirectionVector(targetPosition, startPosition).x;
			if (distance < 0)
			{
				directionX = LeftDirection;
			}
			else
			{
				directionX = RightDirection;
			}
			
			distance = Mathf.Abs(distance);
			
			return directionX;
		}

		public static int GetDirectionForY(Vector3 targetPosition, Vector3 startPosition, out float distance)
		{	
			int directionY = 0;
			// As in the X version, distance is the unit vector's |y|; (3,4) from the origin gives
			// 0.8.
			distance = GetDirectionVector(targetPosition, startPosition).y;
			if (distance < 0)
			{
				directionY = DownDirection;
			}
			else
			{
				directionY = UpDirection;
			}
			
			distance = Mathf.Abs(distance);
			
			return directionY;
		}

		/// <summary>
		/// Adds or removes at most one turn: 450 becomes 90 but 800 becomes 440, and both 360 and
		/// -360 become 0.
		/// </summary>
		public static float ModifyAngle(float angle)
		{
			//angleをCircumferenceの範囲にする
			if (Circumference <= angle)
			{
				angle -= Circumference;
			}
			else if (angle <= -Circumference)
			{
				angle += Circumference;
			}
			return angle;
		}
	#region // OLD

	/// <summary>
	/// Compares squared lengths, so no square root is needed; a target exactly at the distance
	/// counts as outside.
	/// </summary>
	public static bool InDistance(Vector3 targetPosition, Vector3 selfPosition, float distance)
	{
		Vector3 difference = targetPosition - selfPosition;


		float length = difference.sqrMagnitude;
		
		distance *= distance;
		
		if (difference.sqrMagnitude < distance)
			return true;
		return false;
	}
	
	public static bool InDistance(Vector3 targetPosition, Vector3 selfPosition, float distance, out float ratio)
	{
		Vector3 difference = targetPosition - selfPosition;
		
		
		float length = difference.sqrMagnitude;
		
		distance *= distance;
		
		// ratio is squared length over squared distance: 3 units away with distance 6 gives 9/36 =
		// 0.25, reaching 1 at the boundary. Both zero gives 0; zero distance with a nonzero length
		// gives infinity.
		if (length == 0f && distance == 0f) ratio = 0f;
		else ratio = length / distance;
		
		if (difference.sqrMagnitude < distance)
			return true;
		return false;
	}

	#endregion

	public static Color RGBColor(int r, int g, int b)
	{
		// Converts 0–255 channels to Unity's 0–1 floats and clamps out-of-range input: 128 gives
		// about 0.502, 300 gives 1, -5 gives 0; alpha stays at the constructor default of 1.
		float rfloat = r / 255f;
		float gfloat = g / 255f;
		float bfloat = b / 255f;
		
		if (rfloat > 1f) rfloat = 1f;
		else if (rfloat < 0f) rfloat = 0f;

		if (gfloat > 1f) gfloat = 1f;
		else if (gfloat < 0f) gfloat = 0f;

		if (bfloat > 1f) bfloat = 1f;
		else if (bfloat < 0f) bfloat = 0f;
		
		return new Color(rfloat, gfloat, bfloat);
		
	}

	public static Color RGBColor(int r, int g, int b, int a)
	{
		Color color = RGBColor(r, g, b);
		
		float afloat = a / 255f;
		
		if (afloat > 1f) afloat = 1f;
		else if (afloat < 0f) afloat = 0f;
		
		color.a = afloat;
		
		return color;
	}
	
	public static float PingPong(float moveForce, float duration, float offset, int direction)
	{
		// Mathf.PingPong bounces between 0 and |moveForce|; scaling time by |moveForce|/duration
		// makes each sweep take duration seconds, then offset shifts and direction signs it.
		// Example: force 2, duration 1, time 1.5 gives PingPong(3, 2) = 1.
		return direction * (Mathf.PingPong(Time.time * Mathf.Abs(moveForce) / duration, Mathf.Abs(moveForce)) + offset);
	}
	
	public static float PingPong2(float moveForce, float duration, float offset, int direction = 1)
	{
		// Same sweep without an offset; direction defaults to 1.
		return direction * Mathf.PingPong(Time.time * Mathf.Abs(moveForce) / duration, Mathf.Abs(moveForce));
	}

	public static void ChangeLayersRecursively(this Transform trans, string name)
	{
		// Sets this transform's layer, then recurses depth-first into every descendant.
		trans.gameObject.layer = LayerMask.NameToLayer(name);
		foreach (Transform child in trans)
			ChangeLayersRecursively(child, name);
	}
}
