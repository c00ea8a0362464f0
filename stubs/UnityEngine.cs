// Stand-in for Unity's engine (UnityEngine), which no registry serves: only the members that src/ calls,
// and the engine loop that the start program (Player.cs) runs: Awake at AddComponent, Start before the
// first Update, Update each frame, coroutines, DestroyImmediate; game time at 1/30 s a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		public static void DestroyImmediate(Object o)
		{
			if (o is GameObject go)
				foreach (var c in go.components.ToArray()) DestroyImmediate(c);
			if (o is Component comp) comp.gameObject.components.Remove(comp);
			if (o is not null) o.destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Component GetComponent(Type type) => gameObject.components.FirstOrDefault(type.IsInstanceOfType);
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		/// <summary>
		/// Unlike Unity, where the Transform is one of the GameObject's components, this transform
		/// is not in components, so GetComponent(typeof(Transform)) gives null here.
		/// </summary>
		public Transform transform = new Transform();

		public GameObject(string name) { this.name = name; }

		public Component AddComponent(Type type) => AddComponent(type, null);

		// setup stands for the values a loaded scene gives a component before its Awake
		internal Component AddComponent(Type type, Action<Component> setup)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			setup?.Invoke(c);
			if (c is MonoBehaviour b)
			{
				Engine.behaviours.Add(b);
				b.Send("Awake");
			}
			return c;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;

		internal void Step()
		{
			bool more = false;
			Engine.Try(() => more = routine.MoveNext());
			Engine.coroutines.Remove(this);
			if (!more) return;
			// Any yielded value but WaitForSeconds, a Coroutine included, resumes on the next
			// frame here, while Unity waits for a yielded Coroutine to finish.
			resumeAt = Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0.001f);
			Engine.coroutines.Add(this);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

		public static void print(object message) => Console.WriteLine(message);

		// Unity calls Awake, Start, Update and OnApplicationPause by name
		internal void Send(string message)
		{
			var key = (GetType(), message);
			if (!methods.TryGetValue(key, out var m))
				methods[key] = m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (m != null) Engine.Try(() => m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
		}
	}

	internal static class Engine
	{
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static int frame;

		internal static void Frame()
		{
			Time.time = ++frame / 30f;
			foreach (var b in behaviours.ToArray())
			{
				if (b && !b.started)
				{
					b.started = true;
					b.Send("Start");
				}
				if (b) b.Send("Update");
			}
			foreach (var c in coroutines.ToArray())
				if (!c.owner) coroutines.Remove(c);
				else if (Time.time + 0.0001f >= c.resumeAt) c.Step();
			behaviours.RemoveAll(b => !b);
		}

		internal static void Send(string message)
		{
			foreach (var b in behaviours.ToArray())
				if (b) b.Send(message);
		}

		// as Unity's console: an exception is printed and the game goes on
		internal static void Try(Action action)
		{
			try { action(); }
			catch (Exception e) { Console.WriteLine(e); }
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Both follow Frame's fixed 1/30 s step here, while Unity's deltaTime and
		/// realtimeSinceStartup follow the real clock.
		/// </summary>
		public static float realtimeSinceStartup => time;
		public static float deltaTime => 1 / 30f;
	}

	public static class Screen
	{
		/// <summary>
		/// Always 1024 by 768 here; Unity reports the actual screen.
		/// </summary>
		public static int width => 1024;
		public static int height => 768;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
	}

	public static class Application
	{
		internal static bool quitting;

		/// <summary>
		/// Only prints and sets quitting for the start program, where Unity's Quit ends a built
		/// player.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			quitting = true;
		}

		public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL " + url);
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float magnitude => MathF.Sqrt(x * x + y * y);

		public void Normalize()
		{
			float m = magnitude;
			this = m > 1E-05f ? new Vector2(x / m, y / m) : new Vector2(0, 0);
		}

		public void Scale(Vector2 s) { x *= s.x; y *= s.y; }

		public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
	}

	public struct Vector3
	{
		public float x, y, z;
	}

	public static class Mathf
	{
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Floor(float f) => MathF.Floor(f);
		public static float Round(float f) => MathF.Round(f);
		public static float Abs(float f) => Math.Abs(f);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
	}

	public static class Random
	{
		// UNITY_RANDOM_SEED makes a run repeatable
		static System.Random random = int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int seed) ? new System.Random(seed) : new System.Random();

		public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
		public static float value => (float)random.NextDouble();

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2 * MathF.PI);
				return new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * MathF.Sqrt(value);
			}
		}
	}

	// kept in a file between runs: UNITY_PLAYERPREFS names it, else playerprefs.txt beside the build; one name=value a line
	public static class PlayerPrefs
	{
		static string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs => prefs ??= File.Exists(path)
			? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
			: new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
		public static int GetInt(string key, int defaultValue) => int.TryParse(GetString(key, null), out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue) => float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		public static void SetString(string key, string value) => Prefs[key] = value;
		public static void SetInt(string key, int value) => Prefs[key] = value.ToString();
		public static void SetFloat(string key, float value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void Save() => File.WriteAllLines(path, Prefs.Select(p => p.Key + "=" + p.Value));
	}

	// reads src/Assets/Resources/, copied beside the build
	public static class Resources
	{
		internal static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) => LoadAll(Path.GetDirectoryName(path), typeof(AudioClip)).FirstOrDefault(c => c.name == Path.GetFileName(path));

		/// <summary>
		/// The type argument is ignored: only .wav files, made into AudioClips, come back, where
		/// Unity returns the folder's assets of that type.
		/// </summary>
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir, "*.wav").OrderBy(f => f).Select(f => new AudioClip(f, path)).ToArray();
		}
	}

	public class AudioClip : Object
	{
		internal float length;
		internal string path;

		internal AudioClip(string file, string folder)
		{
			name = Path.GetFileNameWithoutExtension(file);
			path = folder + "/" + name;
			byte[] wav = File.ReadAllBytes(file);
			length = (wav.Length - 44) / (float)BitConverter.ToInt32(wav, 28);
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		float end;

		/// <summary>
		/// No sound is made and loop is ignored, so isPlaying turns false once the clip's length
		/// has passed, where Unity keeps a looping clip playing.
		/// </summary>
		public bool isPlaying => Time.time < end;

		public void Play()
		{
			Console.WriteLine(gameObject.name + " plays " + clip.path);
			end = Time.time + clip.length;
		}

		public void Stop() => end = 0;
	}
}
