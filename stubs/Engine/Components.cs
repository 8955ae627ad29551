// Stand-in for Unity's built-in components and assets (Camera, AudioSource/AudioClip, SpriteRenderer,
// Sprite, Texture2D, TextAsset, Collider2D, CanvasGroup, Canvas): plain state the scripts set and
// read; Texture2D writes real PNGs through ImageSharp. Not Unity's code.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);
		static Camera mainCamera;

		/// <summary>The camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				if (mainCamera == null) { GameObject go = GameObject.FindWithTag("MainCamera"); mainCamera = go == null ? null : go.GetComponent<Camera>(); }
				return mainCamera;
			}
			internal set { mainCamera = value; }
		}

		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float vx = (p.x / Screen.width - rect.x) / rect.width, vy = (p.y / Screen.height - rect.y) / rect.height;
			Vector3 local = new Vector3((vx * 2 - 1) * orthographicSize * aspect, (vy * 2 - 1) * orthographicSize, p.z);
			return transform.TransformPoint(new Vector3(local.x / transform.lossyScale.x, local.y / transform.lossyScale.y, local.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = transform.InverseTransformPoint(w);
			l = Vector3.Scale(l, transform.lossyScale);
			float vx = (l.x / (orthographicSize * aspect) + 1) / 2, vy = (l.y / orthographicSize + 1) / 2;
			return new Vector3((vx * rect.width + rect.x) * Screen.width, (vy * rect.height + rect.y) * Screen.height, l.z);
		}
	}

	public class AudioClip : Object
	{
		public float length;
		/// <summary>A silent clip.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] public int playCount;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float startedAt;

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && clip != null && clip.length > 0 && Time.time - startedAt >= clip.length) playing = false;
				return playing && !paused;
			}
		}
		public void Play() { playing = true; paused = false; startedAt = Time.time; playCount++; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing) paused = true; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public float pixelsPerUnit = 100f;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? string.Empty : texture.name };
		}
	}

	public sealed class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
		public override string ToString() { return content; }
	}

	public enum TextureFormat { Alpha8, ARGB32, RGB24, RGBA32 }

	public class Texture2D : Object
	{
		[NonSerialized] Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.format = format;
			Resize(width, height);
		}

		public bool Resize(int w, int h)
		{
			width = w; height = h;
			pixels = new Color[w * h];
			return true;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// Copies only as many colours as both arrays hold; Unity reports an error when the array
		/// is smaller than width times height.
		/// </summary>
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		/// <summary>
		/// Does nothing here, where Unity uploads the pixels to the GPU; this class reads its pixel
		/// array directly.
		/// </summary>
		public void Apply() { }

		/// <summary>Reads the screen into the texture: the renderer stand-in's screen is blank (white).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height && y + destY < height; y++)
				for (int x = 0; x < (int)source.width && x + destX < width; x++)
					pixels[(y + destY) * width + x + destX] = Color.white;
		}

		public byte[] EncodeToPNG()
		{
			using (Image<Rgba32> image = new Image<Rgba32>(width, height))
			{
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						// RGB24 is written as RGBA with alpha forced to 255, where Unity writes a
						// PNG without an alpha channel.
						image[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, format == TextureFormat.RGB24 ? (byte)255 : c.a);
					}
				using (MemoryStream ms = new MemoryStream())
				{
					image.SaveAsPng(ms);
					return ms.ToArray();
				}
			}
		}
	}

	/// <summary>2D physics stand-in: every collider is a circle (radius scaled by the object's scale).</summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal virtual float baseRadius { get { return 0.5f; } }
		internal Vector2 worldCentre() { return transform.TransformPoint(offset); }
		internal float worldRadius()
		{
			Vector3 s = transform.lossyScale;
			return baseRadius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}
		[NonSerialized] internal readonly int serial = ++made;
		static int made;
		public Collider2D() { PlayerLoop.colliders.Add(this); }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override float baseRadius { get { return radius; } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	/// <summary>
	/// No members here, unlike Unity's Canvas with its render mode, scale factor and sorting
	/// settings.
	/// </summary>
	public sealed class Canvas : Behaviour
	{
	}
}
