// Stand-in for Unity's 3D physics: Collider, a component whose enabled flag the code reads and sets; nothing
// collides and raycasts hit nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
	}

	public class BoxCollider : Collider
	{
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => false;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; }
	}
}
