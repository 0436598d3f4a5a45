// Stand-in for the Unity engine (not the engine): the plain components and assets that Mantra calls:
// colliders and Physics.Raycast (enabled BoxColliders as axis-aligned boxes, nothing else of physics),
// an orthographic Camera, AudioSource and AudioClip (no sound: a playing clip stays isPlaying for its length),
// Texture2D, Material, Shader, GUIContent and TextEditor (Copy and Paste on one clipboard string).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds (transform.TransformPoint (center), new Vector3 (Math.Abs (size.x * scale.x), Math.Abs (size.y * scale.y), Math.Abs (size.z * scale.z)));
			}
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }

		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity)
		{
			RaycastHit[] hits = RaycastAll (ray.origin, ray.direction, distance);
			hitInfo = hits.FirstOrDefault ();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit> ();
			direction = direction.normalized;
			foreach (var box in Engine.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components).OfType<BoxCollider> ().ToList ())
			{
				if (!box.enabled) continue;
				float? d = Enter (box.bounds, origin, direction);
				if (d.HasValue && d.Value <= distance) hits.Add (new RaycastHit { collider = box, distance = d.Value });
			}
			// Hits are sorted by distance here; Unity's RaycastAll gives its hits in no guaranteed
			// order.
			return hits.OrderBy (h => h.distance).ToArray ();
		}

		// The slab test: where the ray enters the box, or null.
		static float? Enter (Bounds b, Vector3 o, Vector3 d)
		{
			// An origin inside a box gives near 0 and so a hit at distance 0; Unity's raycasts do
			// not detect colliders that contain the ray's origin.
			float near = 0f, far = float.PositiveInfinity;
			float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs (dir[i]) < 1e-9f)
				{
					if (origin[i] < lo[i] || origin[i] > hi[i]) return null;
					continue;
				}
				float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
				near = Math.Max (near, Math.Min (t1, t2));
				far = Math.Min (far, Math.Max (t1, t2));
			}
			return near <= far ? near : (float?) null;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;

		public bool isOrthoGraphic { get { return true; } }

		public Vector3 ViewportToWorldPoint (Vector3 p)
		{
			float aspect = (float) Screen.width / Screen.height;
			// Camera rotation is ignored and p.z is added to the camera's z; Unity takes z as the
			// distance in front of the camera.
			return transform.position + new Vector3 ((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
		}

		public Vector3 ScreenToWorldPoint (Vector3 p) { return ViewportToWorldPoint (new Vector3 (p.x / Screen.width, p.y / Screen.height, p.z)); }
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }

		public int frequency { get; private set; }

		public float length { get { return (float) samples / frequency; } }

		/// <summary>A clip of that many samples; no sound is kept (blank).</summary>
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	/// <summary>The text of a data file of the project.</summary>
	public class TextAsset : Object
	{
		public TextAsset (string text) { this.text = text; }

		public string text { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		float startedAt = float.NegativeInfinity, pausedAt = -1f;

		public AudioClip clip;

		public bool isPlaying { get { return clip != null && pausedAt < 0f && Time.time < startedAt + clip.length; } }

		public void Play ()
		{
			startedAt = Time.time;
			pausedAt = -1f;
		}

		public void Pause ()
		{
			if (isPlaying) pausedAt = Time.time;
		}

		public void UnPause ()
		{
			if (pausedAt < 0f) return;
			startedAt += Time.time - pausedAt;
			pausedAt = -1f;
		}

		public void Stop () { startedAt = float.NegativeInfinity; pausedAt = -1f; }
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Object
	{
		readonly Color[] pixels;

		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public int width { get; private set; }

		public int height { get; private set; }

		public TextureWrapMode wrapMode { get; set; }

		public void SetPixel (int x, int y, Color color) { pixels[y * width + x] = color; }

		public Color GetPixel (int x, int y) { return pixels[y * width + x]; }

		public void Apply () { }

		public void Apply (bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new Shader; Unity's Shader.Find returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material (Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }

		public Texture2D mainTexture { get; set; }

		public Color color { get; set; }
	}

	public class GUIContent
	{
		public string text = string.Empty;
	}

	public class TextEditor
	{
		static string clipboard = string.Empty;

		public GUIContent content = new GUIContent ();

		public void SelectAll () { }

		public void Copy () { clipboard = content.text; }

		public void Paste () { content.text = clipboard; }
	}
}
