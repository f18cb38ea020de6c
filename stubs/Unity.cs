// Stand-in for the Unity engine, which is not rebuilt here: only what src/ calls, on an Android phone,
// and a frame loop (Engine) that runs on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		/// <summary>
		/// Only a null check here; Unity's operator also gives false for a destroyed object.
		/// </summary>
		public static implicit operator bool(Object o) {
			return (object)o != null;
		}
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) {
		}
	}

	public class Sprite : Object {
	}

	public class GameObject : Object {
		private List<MonoBehaviour> components = new List<MonoBehaviour>();

		public T GetComponent<T>() where T : MonoBehaviour {
			return (T)components.Find(c => c is T);
		}

		public T AddComponent<T>() where T : MonoBehaviour, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Engine.Fresh.Add(c);
			return c;
		}
	}

	public class MonoBehaviour : Object {
		public GameObject gameObject;

		public void StartCoroutine(IEnumerator routine) {
			Engine.Step(routine);
		}
	}

	public static class Engine {
		//Each frame: a scene that was asked for, Start() of new components, Update() of all, then coroutines whose wait is over
		public static Action<int> Build;
		public static int NextScene = -1;
		public static List<MonoBehaviour> Fresh = new List<MonoBehaviour>();
		private static List<MonoBehaviour> live = new List<MonoBehaviour>();
		public static List<Routine> routines = new List<Routine>();
		private static int frame;
		private static float now;

		public class Routine {
			public IEnumerator body;
			public int frame;
			public float at;
		}

		public static void Frame(float seconds) {
			if (NextScene >= 0) {
				Fresh.Clear();
				live.Clear();
				routines.Clear();
				int scene = NextScene;
				NextScene = -1;
				Build(scene);
			}
			frame++;
			now += seconds;
			Time.deltaTime = seconds;
			MonoBehaviour[] started = Fresh.ToArray();
			Fresh.Clear();
			live.AddRange(started);
			foreach (MonoBehaviour b in started)
				Call(b, "Start");
			foreach (MonoBehaviour b in live.ToArray())
				Call(b, "Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.frame < frame && r.at <= now) {
					routines.Remove(r);
					Step(r.body);
				}
			}
		}

		private static void Call(MonoBehaviour b, string method) {
			MethodInfo m = b.GetType().GetMethod(method, Type.EmptyTypes);
			try {
				if (m != null && m.Invoke(b, null) is IEnumerator r)
					Step(r);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
		}

		public static void Step(IEnumerator body) {
			if (!body.MoveNext())
				return;
			WaitForSeconds w = body.Current as WaitForSeconds;
			routines.Add(new Routine { body = body, frame = frame, at = w == null ? 0 : now + w.seconds });
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForSecondsRealtime : WaitForSeconds {
		public WaitForSecondsRealtime(float seconds) : base(seconds) {
		}
	}

	public enum RuntimePlatform { Android }

	public static class Application {
		/// <summary>
		/// Always Android here; Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo {
		public float latitude, longitude, altitude;
	}

	public class LocationService {
		public bool isEnabledByUser;
		public LocationServiceStatus status;
		public LocationInfo lastData;

		/// <summary>
		/// Only sets the status; in Unity the service then moves to Running or Failed by itself.
		/// </summary>
		public void Start() {
			status = LocationServiceStatus.Initializing;
		}

		public void Stop() {
			status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input {
		public static LocationService location = new LocationService();
	}

	public class WWWForm {
		public Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string name, string value) {
			fields[name] = value;
		}

		public void AddField(string name, int value) {
			fields[name] = value.ToString();
		}
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public string text = "";
	}

	public class UnityWebRequest {
		private string url;
		private WWWForm form;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public static UnityWebRequest Post(string url, WWWForm form) {
			return new UnityWebRequest { url = url, form = form };
		}

		public object SendWebRequest() {
			//A real HTTP POST, done at once; the coroutine goes on the next frame. Unreachable: the text stays empty
			try {
				downloadHandler.text = new HttpClient().PostAsync(url, new FormUrlEncodedContent(form.fields)).Result.Content.ReadAsStringAsync().Result;
			} catch (Exception) {
			}
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(int sceneBuildIndex) {
			Engine.NextScene = sceneBuildIndex;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Object {
		public string text = "";
	}

	public class InputField : Object {
		public string text = "";
	}

	public class Button : Object {
		public bool interactable = true;
	}

	public class Image : Object {
		public Sprite sprite;
	}
}

namespace UnityEngine.Android {
	public static class Permission {
		public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";

		/// <summary>
		/// Only logs here; Unity shows the Android permission dialog.
		/// </summary>
		public static void RequestUserPermission(string permission) {
			Debug.Log("Permission asked: " + permission);
		}
	}
}
