// Stand-in for the engine's player loop and services (UnityEngine): the host calls Engine.Frame
// once a frame; input, screen, platform and the data folder are plain values that the host sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

		/// <summary>Empties the scene, as loading a new one does.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) go.DestroyTree();
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			Physics.Reset();
		}

		/// <summary>
		/// One frame: Start on behaviours that have not started, then FixedUpdate and a physics
		/// step, Update and LateUpdate, each on enabled behaviours of active objects. At the end of
		/// the frame the screenshots asked for are written and coroutines resume.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			for (bool any = true; any; ) {
				any = false;
				foreach (Behaviour b in Live()) {
					if (b.started) continue;
					b.started = any = true;
					Call(b, "Start");
				}
			}
			foreach (Behaviour b in Live()) if (b.started) Call(b, "FixedUpdate");
			Physics.Step(deltaTime);
			foreach (Behaviour b in Live()) if (b.started) Call(b, "Update");
			foreach (Behaviour b in Live()) if (b.started) Call(b, "LateUpdate");
			Application.WriteScreenshots();
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> r in routines.ToArray())
				if (r.Key.destroyed || !r.Value.MoveNext()) routines.Remove(r);
		}

		static List<Behaviour> Live()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.FindAll(b => b.enabled && b.gameObject.activeInHierarchy);
		}

		static void Call(Behaviour b, string method)
		{
			// A behaviour turned off earlier in the same pass is skipped.
			if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) return;
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) m.Invoke(b, null);
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistent");
		/// <summary>The level the game asked for last, and the URL it opened last.</summary>
		public static string loadedLevelName = string.Empty;
		public static string openedURL = string.Empty;

		public static void LoadLevel(string name) { loadedLevelName = name; }
		public static void OpenURL(string url) { openedURL = url; }

		static readonly List<string> screenshots = new List<string>();

		/// <summary>
		/// Written at the end of the frame, as the engine does. A relative name lands in
		/// persistentDataPath; there is no renderer, so the file is blank.
		/// </summary>
		public static void CaptureScreenshot(string filename) { screenshots.Add(filename); }

		internal static void WriteScreenshots()
		{
			foreach (string filename in screenshots) {
				Directory.CreateDirectory(persistentDataPath);
				File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);
			}
			screenshots.Clear();
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool[] mouseButtons = new bool[3];
		public static readonly List<Touch> touches = new List<Touch>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
	}

	/// <summary>There is no editor console, so logged messages go nowhere.</summary>
	public static class Debug
	{
		public static void Log(object message) { }
	}

	public static class Social
	{
		/// <summary>The best score reported to each leaderboard.</summary>
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
			callback(true);
		}
	}

	public class Texture : Object { }

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (GameObject go in Engine.objects) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.activeInHierarchy) found.Add(c);
				}
				return found.ToArray();
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
