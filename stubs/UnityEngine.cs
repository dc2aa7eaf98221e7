// Stand-in for the Unity engine: one scene in memory, and Engine.Frame() plays a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static List<IEnumerator> routines = new List<IEnumerator>();
		// Start once before an object's first Update, then Update, then the coroutines whose wait is over.
		public static void Frame(){
			foreach(GameObject o in objects.ToArray()){
				if(!o.activeInHierarchy)
					continue;
				if(!o.started){
					o.started = true;
					o.SendMessage("Start");
				}
				o.SendMessage("Update");
			}
			foreach(IEnumerator r in routines.ToArray()){
				WWW www = r.Current as WWW;
				WaitForSeconds time = r.Current as WaitForSeconds;
				if((www != null ? www.isDone : time == null || DateTime.Now >= time.until) && !r.MoveNext())
					routines.Remove(r);
			}
			Thread.Sleep(10);
		}
		public static void Clear(){
			objects.Clear();
			routines.Clear();
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	}

	public struct Quaternion {
		public static Quaternion identity;
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size){ this.center = center; this.size = size; }
		public bool Contains(Vector3 p){ return Math.Abs(p.x - center.x) <= size.x / 2 && Math.Abs(p.y - center.y) <= size.y / 2 && Math.Abs(p.z - center.z) <= size.z / 2; }
	}

	public class Object {
		// As in Unity, an object gone from the scene is false.
		public static implicit operator bool(Object o){ return o is GameObject g ? Engine.objects.Contains(g) : o != null; }
		/// <summary>
		/// Here the position and rotation are ignored, child objects are not copied and the clone
		/// starts active; Unity places the clone at position and copies the whole hierarchy.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			GameObject from = (GameObject)original;
			GameObject copy = new GameObject(from.name + "(Clone)");
			copy.transform.parent = from.transform.parent;
			foreach(Component c in from.components){
				Component part = (Component)c.MemberwiseClone();
				part.gameObject = copy;
				copy.components.Add(part);
			}
			return copy;
		}
		/// <summary>
		/// Empty here, and LoadLevelAsync never unloads anything; Unity keeps the target when a new
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target){ }
	}

	public class Component : Object {
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine(IEnumerator routine){
			if(routine.MoveNext())
				Engine.routines.Add(routine);
		}
	}

	public class Collider : Component {
		/// <summary>
		/// Defaults to false here, while a Unity collider starts enabled.
		/// </summary>
		public bool enabled;
		public Bounds bounds;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Texture { }
	public class Texture2D : Texture {
		public byte[] data;
	}

	public class Transform {
		public GameObject gameObject;
		public Transform parent;
		public Vector3 localPosition, localScale;
		/// <summary>
		/// Only local offsets are added here; Unity also applies each parent's rotation and scale.
		/// </summary>
		public Vector3 position { get { return parent == null ? localPosition : parent.position + localPosition; } }
		public Transform FindChild(string name){
			return Engine.objects.Find(o => o.transform.parent == this && o.name == name)?.transform;
		}
	}

	public class GameObject : Object {
		public string name, tag;
		public bool activeSelf = true;
		internal bool started;
		public Transform transform;
		internal List<Component> components = new List<Component>();
		public GameObject(string name){
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public void SetActive(bool value){ activeSelf = value; }
		public T AddComponent<T>() where T : Component, new(){
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>(){ return components.OfType<T>().FirstOrDefault(); }
		public void SendMessage(string methodName){
			foreach(Component c in components.ToArray()){
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(m != null)
					m.Invoke(c, null);
			}
		}
		public static GameObject Find(string name){ return Engine.objects.Find(o => o.activeInHierarchy && o.name == name); }
		public static GameObject FindGameObjectWithTag(string tag){ return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag){ return Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray(); }
	}

	public class WaitForSeconds {
		public DateTime until;
		public WaitForSeconds(float seconds){ until = DateTime.Now.AddSeconds(seconds); }
	}

	// A real HTTP GET with the runtime's client, so that http_proxy applies; a failed one gives no bytes.
	public class WWW {
		static HttpClient client = new HttpClient();
		public string url;
		Task<byte[]> download;
		public WWW(string url){
			this.url = url;
			download = client.GetByteArrayAsync(url).ContinueWith(t => t.IsFaulted ? new byte[0] : t.Result);
		}
		public bool isDone { get { return download.IsCompleted; } }
		public string text { get { return Encoding.UTF8.GetString(download.Result); } }
		public Texture2D texture { get { return new Texture2D { data = download.Result }; } }
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Kept in memory only and lost when the process ends, unlike Unity, which saves the values
		/// to disk.
		/// </summary>
		static Dictionary<string, int> values = new Dictionary<string, int>();
		public static bool HasKey(string key){ return values.ContainsKey(key); }
		public static int GetInt(string key){ return values.GetValueOrDefault(key); }
		public static void SetInt(string key, int value){ values[key] = value; }
		public static void DeleteAll(){ values.Clear(); }
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier = Environment.MachineName;
	}

	public static class Application {
		public static void OpenURL(string url){ Console.WriteLine("open url: " + url); }
		/// <summary>
		/// Only prints here and loads no scene; Unity starts loading the scene and returns an
		/// AsyncOperation.
		/// </summary>
		public static void LoadLevelAsync(string levelName){ Console.WriteLine("load level: " + levelName); }
	}
}
