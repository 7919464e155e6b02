// Stand-in for the Unity engine: the built-in components and assets the scripts touch; they hold
// their state (camera size, collider size, texture size, text) and nothing is drawn or played.
using System.Text;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
	}

	public sealed class AudioSource : Behaviour { }

	public sealed class GUITexture : Behaviour { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class TextAsset : Object
	{
		readonly byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
	}
}
