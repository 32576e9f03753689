// Stand-in for Unity's runtime services: Time, Screen, Application, Input (a keyboard and tilt
// device fed by the host or a test), Random, Resources, and the rendering, camera and audio
// components (no screen and no sound device: they keep their state for the scripts to read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal const float c_fFrame = 1f / 30f;
		public static float timeScale = 1;
		/// <summary>
		/// Fixed at 1/30 s and settable in this stub, unlike Unity, where deltaTime is read-only
		/// and measured for each frame.
		/// </summary>
		public static float deltaTime = c_fFrame;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static int loadedLevel = -1;
		public static string persistentDataPath = "save";
		/// <summary>Loads the level at the end of the frame, as Unity does.</summary>
		public static void LoadLevel(int index) { Engine.s_nLoadLevel = index; }
	}

	public enum KeyCode { A, D, E, Q, S, W, Escape, Menu }

	public static class Input
	{
		static HashSet<KeyCode> s_setHeld = new HashSet<KeyCode>(), s_setDown = new HashSet<KeyCode>(), s_setUp = new HashSet<KeyCode>();
		public static Vector3 acceleration { get; set; }

		public static bool GetKey(KeyCode key) { return s_setHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_setDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_setUp.Contains(key); }

		/// <summary>Not part of Unity: the device presses or releases a key before the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && s_setHeld.Add(key)) s_setDown.Add(key);
			if (!held && s_setHeld.Remove(key)) s_setUp.Add(key);
		}
		internal static void EndFrame() { s_setDown.Clear(); s_setUp.Clear(); }
		internal static void Reset() { s_setHeld.Clear(); EndFrame(); acceleration = Vector3.zero; }
	}

	public static class Random
	{
		static System.Random s_rand = new System.Random();
		public static int seed { set { s_rand = new System.Random(value); } }
		public static int Range(int min, int max) { return max <= min ? min : s_rand.Next(min, max); }
		/// <summary>
		/// The maximum is never returned here, because NextDouble stays below 1, while Unity's
		/// float Range can return its maximum.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_rand.NextDouble() * (max - min); }
	}

	public static class Resources
	{
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
		static readonly string[] s_aryAudio = { ".wav", ".ogg", ".mp3" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object prefab;
			if (Engine.Prefabs.TryGetValue(path, out prefab))
				return type.IsInstanceOfType(prefab) ? prefab : null;
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object o;
				if (ext == ".xml" || ext == ".txt") o = new TextAsset(File.ReadAllText(file));
				else if (s_aryAudio.Contains(ext)) o = new AudioClip();
				else o = new Texture2D();
				o.name = Path.GetFileName(path);
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string _text) { text = _text; }
		public override string ToString() { return text; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class Shader : Object
	{
		static Dictionary<string, Shader> s_dic = new Dictionary<string, Shader>();
		public static Shader Find(string _name)
		{
			Shader s;
			if (!s_dic.TryGetValue(_name, out s)) s_dic[_name] = s = new Shader { name = _name };
			return s;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader = Shader.Find("Diffuse");
		internal Material Copy() { return (Material)MemberwiseClone(); }
	}

	public class GUIContent
	{
		public string text = "";
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material() };
		public Material material { get { return materials[0]; } set { materials[0] = value; } }

		internal override void CopyTo(Component clone, Func<object, object> remap)
		{
			((Renderer)clone).enabled = enabled;
			((Renderer)clone).materials = materials.Select(m => m.Copy()).ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main
		{
			get { return Engine.SceneObjects().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop in this stub, whereas Unity clears it when a clip that
		/// does not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
