// Stand-in for the Unity engine (UnityEngine): objects, components, messages, coroutines, time,
// plain physics and the frame loop that the host drives. Only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		internal object MemberwiseCloneInternal() { return MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only GameObjects can be copied here, since the original is cast to GameObject; Unity
			// also accepts a component and clones its whole object.
			return (T)(Object)((GameObject)(Object)original).Clone(null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var copy = Instantiate(original) as GameObject;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return (T)(Object)copy;
		}

		//フレームの最後に削除する
		public static void Destroy(Object obj)
		{
			// Anything but a GameObject is ignored, and no OnDestroy is sent; Unity also destroys
			// single components and calls OnDestroy.
			Engine.AtEndOfFrame(() => (obj as GameObject)?.Remove());
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal bool mActive = true;
		internal bool mDestroyed;
		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			mComponents.Add(transform);
			Engine.Roots.Add(this);
			foreach (var type in components.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(type);
			}
		}

		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy
		{
			get { return mActive && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { mActive = value; }

		public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			mComponents.Add(component);
			return component;
		}

		public static GameObject Find(string name) { return Engine.ActiveObjects().FirstOrDefault(go => go.name == name); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An unknown tag simply matches nothing here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.ActiveObjects().Where(go => go.tag == tag).ToArray(); }

		//子とコンポーネントごと複製する
		internal GameObject Clone(Transform parent)
		{
			// The copy keeps the original's name; Unity's Instantiate adds "(Clone)" to it.
			var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { tag = tag, mActive = mActive };
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (var component in mComponents.Skip(1))
			{
				// This is a shallow field copy: references to objects inside the original still
				// point there, whereas Unity remaps them to the copy's own objects. Awake and
				// Start come at the next Step, not during Instantiate.
				var c = (Component)component.MemberwiseCloneInternal();
				c.gameObject = copy;
				(c as MonoBehaviour)?.ResetMessages();
				copy.mComponents.Add(c);
			}
			foreach (var child in transform.mChildren.ToArray())
			{
				child.gameObject.Clone(copy.transform);
			}
			return copy;
		}

		internal void Remove()
		{
			transform.SetParent(null, false);
			Engine.Roots.Remove(this);
			foreach (var go in Engine.Walk(this))
			{
				go.mDestroyed = true;
			}
		}
	}

	public class Transform : Component
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : Vector3.Divide(Quaternion.Inverse(mParent.rotation) * (value - mParent.position), mParent.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			var worldPosition = position;
			var worldRotation = rotation;
			var worldScale = lossyScale;
			if (mParent != null) { mParent.mChildren.Remove(this); } else { Engine.Roots.Remove(gameObject); }
			mParent = newParent;
			if (mParent != null) { mParent.mChildren.Add(this); } else if (!gameObject.mDestroyed) { Engine.Roots.Add(gameObject); }
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = mParent == null ? worldScale : Vector3.Divide(worldScale, mParent.lossyScale);
			}
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; } = new Vector2(1, 1);
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken;
		internal bool mStarted;

		internal void ResetMessages() { mAwoken = false; mStarted = false; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { mRoutine = routine, mOwner = this };
			// This runs even when the object is inactive; Unity refuses to start a coroutine
			// there.
			Engine.Advance(coroutine);
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)findMethod(methodName).Invoke(this, null));
		}

		//Awake・Start・Updateなどのメッセージを呼ぶ
		internal void SendMessage(string methodName, params object[] args)
		{
			findMethod(methodName)?.Invoke(this, args);
		}

		//型とメソッド名ごとに一度だけ探す（Updateは毎フレーム呼ばれる）
		static Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

		MethodInfo findMethod(string methodName)
		{
			var key = (GetType(), methodName);
			if (!sMethods.TryGetValue(key, out var method))
			{
				sMethods[key] = method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			return method;
		}
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator mRoutine;
		internal MonoBehaviour mOwner;
		internal object mWait;
		internal int mFrame;
		internal float mResumeTime;
		internal bool mDone;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public int order;
		public DefaultExecutionOrder(int order) { this.order = order; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute { }

	public static class Time
	{
		/// <summary>
		/// Every frame is exactly one sixtieth of a second, and Time.time follows the frame count
		/// (frame 90 gives 1.5); Unity measures the real elapsed time.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get { return Engine.Frame / 60f; } }
	}

	public static class Random
	{
		static System.Random sRandom = new System.Random();
		public static int Range(int min, int max) { return sRandom.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
	}

	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.GetTempPath();
		public static string identifier { get; set; } = "com.example.game";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed, whatever the host's display; Unity reports the running device's
		/// screen.
		/// </summary>
		public static int width { get { return 1125; } }
		public static int height { get { return 2436; } }
		public static Rect safeArea { get { return new Rect(0, 102, 1125, 2202); } }
	}

	//ゲームの外の資産（プレハブ）をパスで返す
	public static class Resources
	{
		static Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

		public static void Add(string path, GameObject asset)
		{
			asset.transform.SetParent(null, false);
			Engine.Roots.Remove(asset);
			sAssets[path] = asset;
		}

		public static Object Load(string path) { return sAssets.TryGetValue(path, out var asset) ? asset : null; }
		public static void UnloadUnusedAssets() { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> sValues;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> values
		{
			get
			{
				return sValues ?? (sValues = File.Exists(FilePath)
					? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
					: new Dictionary<string, int>());
			}
		}

		public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) ? v : defaultValue; }
		/// <summary>
		/// Values reach the file only through Save; Unity also writes them when the application
		/// quits.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void Save() { File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class ScreenCapture
	{
		//白い1x1のPNG（画面の代わり）
		static readonly byte[] sBlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

		public static void CaptureScreenshot(string filename)
		{
			Engine.AtEndOfFrame(() => File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), sBlankPng));
		}
	}

	public class Camera : Behaviour { }
	public class Renderer : Behaviour { }
	public class MeshRenderer : Renderer { }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger { get; set; }
		public bool enabled { get; set; } = true;
		internal abstract void WorldBounds(out Vector3 min, out Vector3 max);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void WorldBounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				var p = transform.TransformPoint(center + Vector3.Scale(size, corner));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override void WorldBounds(out Vector3 min, out Vector3 max)
		{
			var s = transform.lossyScale;
			var r = radius * Mathf.Max(Mathf.Max(Math.Abs(s.x), Math.Abs(s.y)), Math.Abs(s.z));
			var c = transform.TransformPoint(center);
			min = c - new Vector3(r, r, r);
			max = c + new Vector3(r, r, r);
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
	}

	//エンジンのフレーム処理（ホストが呼ぶ）
	public static class Engine
	{
		public static List<GameObject> Roots = new List<GameObject>();
		public static int Frame;
		static List<Coroutine> sCoroutines = new List<Coroutine>();
		static List<Action> sEndOfFrame = new List<Action>();
		static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();

		public static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.mChildren.ToArray())
			{
				foreach (var g in Walk(child.gameObject)) { yield return g; }
			}
		}

		public static IEnumerable<GameObject> ActiveObjects()
		{
			return Roots.ToArray().SelectMany(Walk).Where(go => go.activeInHierarchy);
		}

		public static IEnumerable<T> Active<T>()
		{
			return ActiveObjects().SelectMany(go => go.mComponents.OfType<T>()).ToArray();
		}

		internal static void AtEndOfFrame(Action action) { sEndOfFrame.Add(action); }

		//シーンを空にする
		public static void Clear()
		{
			Roots.Clear();
			sCoroutines.Clear();
			sEndOfFrame.Clear();
			sTouching.Clear();
		}

		//Awakeのあと実行順にStartを呼ぶ
		public static void StartPending()
		{
			var pending = Active<MonoBehaviour>().Where(b => !b.mStarted).ToList();
			foreach (var b in pending.Where(b => !b.mAwoken))
			{
				b.mAwoken = true;
				b.SendMessage("Awake");
			}
			// Execution order sorts only these Start calls, and Awake and Update run in hierarchy
			// order, whereas Unity applies the order to all of them.
			foreach (var b in pending.Where(b => b.enabled).OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0))
			{
				b.mStarted = true;
				b.SendMessage("Start");
			}
		}

		public static void Step()
		{
			Frame++;
			SceneManagement.SceneManager.LoadPending();
			StartPending();
			stepPhysics();
			foreach (var b in Active<MonoBehaviour>().Where(b => b.mStarted && b.enabled))
			{
				b.SendMessage("Update");
			}
			for (int i = 0; i < sCoroutines.Count; i++)
			{
				var c = sCoroutines[i];
				if (!c.mDone && c.mOwner.gameObject.activeInHierarchy && isReady(c)) { Advance(c); }
			}
			sCoroutines.RemoveAll(c => c.mDone || !c.mOwner.gameObject.activeInHierarchy);
			var actions = sEndOfFrame.ToArray();
			sEndOfFrame.Clear();
			foreach (var action in actions) { action(); }
		}

		static bool isReady(Coroutine c)
		{
			if (c.mFrame >= Frame) { return false; }
			if (c.mWait is WaitForSeconds) { return Time.time >= c.mResumeTime - 0.0001f; }
			if (c.mWait is Coroutine inner) { return inner.mDone; }
			return true;
		}

		internal static void Advance(Coroutine c)
		{
			if (!c.mRoutine.MoveNext())
			{
				c.mDone = true;
				return;
			}
			c.mWait = c.mRoutine.Current;
			c.mFrame = Frame;
			if (c.mWait is WaitForSeconds wait) { c.mResumeTime = Time.time + wait.mSeconds; }
			if (!sCoroutines.Contains(c)) { sCoroutines.Add(c); }
		}

		//剛体とエージェントを動かし、トリガーの出入りを知らせる
		static void stepPhysics()
		{
			// There is no gravity, drag or collision response here: only ConstantForce changes
			// velocity, while Unity's bodies fall by default.
			foreach (var body in Active<Rigidbody>().Where(b => !b.isKinematic))
			{
				var force = body.GetComponent<ConstantForce>();
				if (force != null && force.enabled) { body.velocity += force.force * Time.deltaTime; }
				body.transform.position += body.velocity * Time.deltaTime;
			}
			foreach (var agent in Active<AI.NavMeshAgent>()) { agent.Walk(); }

			var colliders = Active<Collider>().Where(c => c.enabled).ToArray();
			var touching = new HashSet<(Collider, Collider)>();
			foreach (var trigger in colliders.Where(c => c.isTrigger))
			{
				trigger.WorldBounds(out var tMin, out var tMax);
				foreach (var other in colliders.Where(c => c != trigger && c.gameObject != trigger.gameObject))
				{
					other.WorldBounds(out var oMin, out var oMax);
					// Overlap is tested on axis-aligned world bounds, so a sphere or a rotated box
					// counts as its enclosing box, and no Rigidbody is needed; Unity tests the
					// real shapes and needs a Rigidbody on one side.
					if (tMin.x <= oMax.x && oMin.x <= tMax.x && tMin.y <= oMax.y && oMin.y <= tMax.y && tMin.z <= oMax.z && oMin.z <= tMax.z)
					{
						touching.Add((trigger, other));
					}
				}
			}
			foreach (var pair in touching.Where(p => !sTouching.Contains(p))) { sendTrigger("OnTriggerEnter", pair); }
			foreach (var pair in sTouching.Where(p => !touching.Contains(p) && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
			{
				sendTrigger("OnTriggerExit", pair);
			}
			sTouching = touching;
		}

		static void sendTrigger(string message, (Collider trigger, Collider other) pair)
		{
			foreach (var b in pair.trigger.gameObject.mComponents.OfType<MonoBehaviour>().ToArray()) { b.SendMessage(message, pair.other); }
			foreach (var b in pair.other.gameObject.mComponents.OfType<MonoBehaviour>().ToArray()) { b.SendMessage(message, pair.trigger); }
		}
	}
}
