// Stand-in for UnityEngine.Camera: a component that keeps what the code sets; nothing is rendered. It maps
// world points to the screen (and screen points to rays) as an orthographic camera looking along z does.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public float orthographicSize { get; set; } = 1f;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float pixels = Screen.height / 2f / orthographicSize;
			var p = position - transform.position;
			return new Vector3(Screen.width / 2f + p.x * pixels, Screen.height / 2f + p.y * pixels, p.z);
		}

		/// <summary>The ray through a screen point, as WorldToScreenPoint maps it back, looking along z.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float pixels = Screen.height / 2f / orthographicSize;
			return new Ray(transform.position + new Vector3((position.x - Screen.width / 2f) / pixels, (position.y - Screen.height / 2f) / pixels, 0f), Vector3.forward);
		}
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 origin { get; }
		public Vector3 direction { get; }
	}
}
