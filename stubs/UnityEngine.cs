// Stand-in for the Unity engine, which cannot run here: only the UnityEngine members that src/
// calls, plus Engine, the frame loop that the host drives in Unity's place.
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

		public static void DontDestroyOnLoad(Object target) { }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o && this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class GameObject : Object
	{
		internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : MonoBehaviour
		{
			T component = Activator.CreateInstance<T>();
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			Engine.Call(component, "Awake");
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject;

		public object StartCoroutine(IEnumerator routine) { return Engine.Start(this, null, routine); }
		public object StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public object StartCoroutine(string methodName, object value)
		{
			MethodInfo method = GetType().GetMethod(methodName, Engine.AnyInstance);
			object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
			return Engine.Start(this, methodName, (IEnumerator)method.Invoke(this, args));
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Engine.Routine r in Engine.routines)
				if (r.owner == this && r.name == methodName)
					r.done = true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Reads the file at once; a coroutine that yields it goes on at the next frame.
	// It holds no native resource, so Dispose has nothing to free.
	public class WWW : IDisposable
	{
		public readonly string text;
		public WWW(string url) { text = File.ReadAllText(url); }
		public void Dispose() { }
	}

	public static class Time
	{
		public static float realtimeSinceStartup { get { return Engine.time; } }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	// Kept in memory; Save writes them beside the program, and the next start reads them back.
	// Ints are written in the invariant culture, so a change of device language keeps them readable.
	public static class PlayerPrefs
	{
		internal static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, string> prefs = Read();

		internal static Dictionary<string, string> Read()
		{
			return prefs = File.Exists(path)
				? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
				: new Dictionary<string, string>();
		}

		public static int GetInt(string key, int defaultValue) { return prefs.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue) { return prefs.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void Save() { File.WriteAllLines(path, prefs.Select(p => p.Key + "\t" + p.Value)); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	/// <summary>
	/// The host's frame loop (not a Unity member). Time is simulated: each Frame advances it by the
	/// step given, delivers the messages sent from native code, resumes the coroutines that are due
	/// and calls LateUpdate on every live behaviour.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public IEnumerator body;
			public int frame;
			public float due;
			public bool done;
		}

		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly Queue<string[]> messages = new Queue<string[]>();
		internal static float time;
		static int frameCount;

		public static void Frame(float seconds = 0.02f, params Touch[] touches)
		{
			time += seconds;
			frameCount++;
			Input.touches = touches;
			while (messages.Count > 0)
				Deliver(messages.Dequeue());
			foreach (Routine r in routines.ToArray())
				if (!r.done && r.frame < frameCount && r.due <= time)
					Step(r);
			routines.RemoveAll(r => r.done);
			foreach (GameObject obj in objects.ToArray())
				foreach (MonoBehaviour b in obj.components.ToArray())
					Call(b, "LateUpdate");
			Input.touches = new Touch[0];
		}

		/// <summary>Runs frames until that much game time has passed.</summary>
		public static void Run(float seconds)
		{
			for (float end = time + seconds; time < end; )
				Frame(Math.Min(0.02f, end - time));
		}

		/// <summary>Ends the program and starts it again: objects, coroutines, time and the native
		/// stand-ins' state are gone; PlayerPrefs come back as last saved.</summary>
		public static void Restart()
		{
			foreach (GameObject obj in objects)
			{
				obj.destroyed = true;
				obj.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			routines.Clear();
			messages.Clear();
			time = 0;
			PlayerPrefs.Read();
			standin.AdNative.Clear();
			standin.PayNative.Clear();
		}

		/// <summary>A first start after install: Restart with no saved PlayerPrefs.</summary>
		public static void Reset()
		{
			File.Delete(PlayerPrefs.path);
			Restart();
		}

		/// <summary>Queued for the next frame, as Unity does with UnitySendMessage.</summary>
		public static void SendMessage(string objectName, string methodName, string message)
		{
			messages.Enqueue(new[] { objectName, methodName, message });
		}

		static void Deliver(string[] m)
		{
			GameObject target = objects.Find(o => o.name == m[0]);
			if (target == null)
				Debug.Log("SendMessage: no GameObject named " + m[0]);
			else
				foreach (MonoBehaviour b in target.components.ToArray())
					Call(b, m[1], m[2]);
		}

		internal static void Call(MonoBehaviour target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, AnyInstance, null, args.Select(a => a.GetType()).ToArray(), null);
			if (m != null)
				m.Invoke(target, args);
		}

		internal static object Start(MonoBehaviour owner, string name, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, name = name, body = body };
			routines.Add(r);
			Step(r);
			return r;
		}

		static void Step(Routine r)
		{
			if (r.body.MoveNext())
			{
				r.frame = frameCount;
				r.due = r.body.Current is WaitForSeconds w ? time + w.seconds : time;
			}
			else
				r.done = true;
		}
	}
}
