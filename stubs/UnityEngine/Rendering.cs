// Stand-in for Unity's rendering: renderers, materials, shaders, particles and Graphics.activeTier keep what the
// code sets, except material properties, line positions and Animator parameters, which are taken and dropped;
// nothing is drawn (GUILayout included) and no Animator clip plays.

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			color = source.color;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;

		public void SetColor(string name, Color value) { }
		public void SetFloat(string name, float value) { }
		public void SetTextureOffset(string name, Vector2 value) { }
	}

	public class Renderer : Component
	{
		Material shared, own;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial
		{
			get => shared ?? (shared = new Material { name = name });
			set => shared = value;
		}
		/// <summary>The renderer's own copy of its shared material, made on first use as Unity does.</summary>
		public Material material
		{
			get => own ?? (own = new Material(sharedMaterial));
			set => own = shared = value;
		}
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AssetBundle : Object
	{
	}

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Mesh : Object
	{
	}

	public struct CombineInstance
	{
		public Mesh mesh;
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
	}

	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsTier { Tier1, Tier2, Tier3 }
}

namespace UnityEngine
{
	public static class Graphics
	{
		public static Rendering.GraphicsTier activeTier { get; set; } = Rendering.GraphicsTier.Tier3;
	}
}
