// Stand-in for the Unity engine's built-in components: cameras, renderers, text, physics, sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// The first active, enabled camera found is main here; Unity's main is the first enabled
		/// camera tagged MainCamera, and null when no camera has that tag.
		/// </summary>
		public static Camera main { get { var all = allCameras; return all.Length > 0 ? all[0] : null; } }
		public static Camera[] allCameras {
			get {
				var list = new List<Camera>();
				foreach (var go in Engine.Objects) {
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.isActiveAndEnabled) { list.Add(cam); }
				}
				return list.ToArray();
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			// The mapping is always orthographic because this camera has no perspective mode,
			// while Unity projects through the field of view when a camera is not orthographic.
			var local = new Vector3((p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (p.y / Screen.height * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f * Screen.width, (local.y / orthographicSize + 1f) / 2f * Screen.height, local.z);
		}
	}

	public class Texture : Object { }

	public sealed class Texture2D : Texture { }

	public sealed class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the name, even one that does not exist; Unity's Find
		/// gives null then.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public sealed class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
			color = source.color;
			name = source.name;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[System.NonSerialized] Material instance;

		// As the engine does, the first read of material gives this renderer its own copy (or a
		// default material).
		public Material material {
			get {
				if (instance == null) { sharedMaterial = instance = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); }
				return sharedMaterial;
			}
			set { sharedMaterial = instance = value; }
		}

		// A text's size follows its lines and characterSize; a mesh is a unit quad scaled.
		public Bounds bounds {
			get {
				var size = transform.lossyScale;
				var text = GetComponent<TextMesh>();
				if (text != null) {
					var lines = (text.text ?? string.Empty).Split('\n');
					int longest = 0;
					foreach (var l in lines) { longest = Mathf.Max(longest, l.TrimEnd('\r').Length); }
					size = Vector3.Scale(size, new Vector3(longest * text.characterSize * 0.5f, lines.Length * text.characterSize, 0f));
				}
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component { }

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
		public float characterSize = 1f;
		public Color color = Color.white;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class BoxCollider : Collider { }

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f, drag;
		[System.NonSerialized] Vector3 force;

		public void AddForce(Vector3 f) { force += f / mass; }

		// Simple physics: forces change the velocity, the velocity moves the transform.
		internal void step(float dt) {
			// No gravity acts here, unlike a Unity Rigidbody, which falls while useGravity is on,
			// as it is by default.
			velocity += force * dt;
			force = Vector3.zero;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			transform.position += velocity * dt;
		}
	}

	public sealed class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// A clip "plays" for its length, in game time.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		[System.NonSerialized] float startTime = -1f, pausedAt = -1f;

		public bool isPlaying {
			get {
				if (startTime < 0 || pausedAt >= 0 || clip == null) { return false; }
				return loop || Time.time < startTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
			}
		}
		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) {
			if (pausedAt >= 0 && delay == 0f) { startTime += Time.time - pausedAt; } else { startTime = Time.time + delay; }
			pausedAt = -1f;
			Debug.Log("Audio: " + name + " plays " + (clip == null ? "nothing" : clip.name) + ", volume " + volume);
		}
		public void Pause() { if (isPlaying) { pausedAt = Time.time; } }
		public void Stop() { startTime = pausedAt = -1f; }
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) {
			Debug.Log("Audio: " + name + " plays one shot " + (oneShot == null ? "nothing" : oneShot.name));
		}
		void Awake() { if (playOnAwake && clip != null) { Play(); } }
	}
}
