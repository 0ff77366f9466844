// Stand-in for UnityEngine.Collider (3D): a component whose enabled flag the code reads and sets; nothing collides.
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
}
