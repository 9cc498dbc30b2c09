// Stand-in for the Unity engine (UnityEngine.dll), written for this project: renderers, materials,
// text meshes, cameras, sound and effects. Nothing is drawn and nothing is heard: each keeps the
// values set on it, so the game's state can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public enum TextureFormat
	{
		RGB24,
		DXT1
	}

	// A blank texture: reading the screen into it leaves it blank, and it encodes as an empty image.
	public class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

		T Get<T>(string property, T defaultValue)
		{
			object v;
			return m_properties.TryGetValue(property, out v) ? (T)v : defaultValue;
		}

		public bool HasProperty(string property)
		{
			return m_properties.ContainsKey(property);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return Get("_MainTex_Offset", Vector2.zero); }
			set { m_properties["_MainTex_Offset"] = value; }
		}

		public Color GetColor(string property) { return Get(property, Color.white); }
		public void SetColor(string property, Color value) { m_properties[property] = value; }
		public Texture GetTexture(string property) { return Get<Texture>(property, null); }
		public void SetTexture(string property, Texture value) { m_properties[property] = value; }
		public void SetFloat(string property, float value) { m_properties[property] = value; }
		public void SetVector(string property, Vector4 value) { m_properties[property] = value; }
	}

	// Nothing reads a shader vector back, so it carries none of its values.
	public struct Vector4
	{
		public static implicit operator Vector4(Vector3 v) { return new Vector4(); }
	}

	public class Renderer : Component
	{
		[SerializeField]
		bool m_enabled = true;
		[SerializeField]
		Material m_material;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		// Unity gives each renderer its own copy of its material on first use.
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					m_material = new Material();
					m_material.name = gameObject.name;
				}
				return m_material;
			}
			set { m_material = value; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { m_material = value; }
		}

		// A renderer is taken as a unit quad under its transform.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField]
		Color m_color = Color.white;

		public Sprite sprite;

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		[SerializeField]
		string m_text = "";
		[SerializeField]
		Color m_color = Color.white;
		[SerializeField]
		float m_characterSize = 1f;

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public float characterSize
		{
			get { return m_characterSize; }
			set { m_characterSize = value; }
		}
	}

	// An orthographic camera whose view is m_orthographicSize units tall on each side of its centre.
	public class Camera : Behaviour
	{
		[SerializeField]
		float m_orthographicSize = 5f;

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled)
					{
						cameras.Add(c);
					}
				}
				return cameras.ToArray();
			}
		}

		float UnitsPerPixel
		{
			get { return 2f * m_orthographicSize / Screen.height; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = position - transform.position;
			return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
		}

		// No 3D collider is ever hit, so the ray carries nothing.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray();
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		[SerializeField]
		float m_volume = 1f;
		[SerializeField]
		float m_pitch = 1f;

		public AudioClip clip;
		public bool loop;

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_pitch; }
			set { m_pitch = value; }
		}

		// With no sound, a clip plays until it is stopped.
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public int maxParticles = 1000;

		public void Play()
		{
		}
	}

	public class Animator : Behaviour
	{
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	// 3D colliders hold the touch areas of the UI; with no 3D physics, rays hit none of them.
	public class Collider : Component
	{
		[SerializeField]
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
