// Stand-in for the Unity engine (UnityEngine.dll), written for this project: the player loop.
// Player is what the host drives: it registers scene builders, loads scenes, runs frames of a fixed
// 1/60 s of simulated time, sets the touch and keys, and sends the application's pause and quit.
// World keeps the objects and calls the scripts' messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		/// <summary>
		/// Each frame moves simulated time on by exactly this step, whatever the wall clock does.
		/// In Unity, Time.deltaTime follows the real time between frames.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		public static void RegisterScene(string name, Action builder)
		{
			World.Scenes[name] = builder;
		}

		// Loads a scene at once, as the player does with the first scene of the build.
		public static void LoadScene(string name)
		{
			World.Load(name, false);
		}

		public static void Frame()
		{
			World.Frame();
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				World.Frame();
			}
		}

		public static void SetTouch(bool held, Vector3 position)
		{
			Input.s_mouseHeld = held;
			Input.s_mousePosition = position;
		}

		public static void PressKey(KeyCode key)
		{
			Input.s_keys.Add(key);
		}

		public static void ApplicationPause(bool paused)
		{
			World.Broadcast("OnApplicationPause", paused);
		}

		public static void Quit()
		{
			if (!QuitRequested)
			{
				QuitRequested = true;
				World.Broadcast("OnApplicationQuit", null);
				PlayerPrefs.Save();
			}
		}

		public static bool QuitRequested { get; internal set; }

		// What Application.internetReachability answers.
		public static NetworkReachability Reachability { get; set; }

		// Clears the world, time, input and the prefs held in memory, so a new run starts afresh.
		public static void Reset()
		{
			World.Clear();
			Time.Reset();
			Input.s_mouseHeld = false;
			Input.s_keys.Clear();
			PlayerPrefs.Unload();
			Resources.Unload();
			// The generator starts again from seed 0, so every run draws the same sequence. Unity
			// seeds Random differently at each startup.
			Random.s_random = new System.Random(0);
			QuitRequested = false;
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	internal static class World
	{
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> Objects = new List<GameObject>();

		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_loadQueue = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		// While a scene or a copy is being made, new objects wait for it to end before they wake.
		static int s_suspended;
		static List<GameObject> s_pending = new List<GameObject>();
		static List<Component> s_built = new List<Component>();
		static bool s_building;
		internal static int s_assetLoading;

		internal static IEnumerable<GameObject> ObjectsSnapshot
		{
			get { return Objects.ToArray(); }
		}

		internal static void Register(GameObject go)
		{
			if (s_assetLoading > 0)
			{
				return;
			}
			go.m_inWorld = true;
			Objects.Add(go);
			if (s_suspended > 0)
			{
				s_pending.Add(go);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (!go.m_inWorld)
			{
				return;
			}
			if (c is MonoBehaviour)
			{
				s_behaviours.Add((MonoBehaviour)c);
			}
			Physics2D.Track(c);
			if (s_suspended > 0)
			{
				if (s_building)
				{
					s_built.Add(c);
				}
				if (!s_pending.Contains(go))
				{
					s_pending.Add(go);
				}
				return;
			}
			if (c is MonoBehaviour)
			{
				Wake((MonoBehaviour)c);
			}
		}

		// Brings each behaviour under the object in line with its object's activity and its own
		// enabled flag: Awake once the object is active, then OnEnable or OnDisable.
		internal static void Refresh(GameObject go)
		{
			if (s_suspended > 0 || !go.m_inWorld || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour)
				{
					Wake((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				Refresh(child.gameObject);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_destroyed || !mb.gameObject.activeInHierarchy)
			{
				if (mb.m_enabledCalled)
				{
					mb.m_enabledCalled = false;
					Call(mb, "OnDisable", null);
				}
				return;
			}
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake", null);
			}
			bool enabled = mb.enabled && mb.gameObject.activeInHierarchy && !mb.m_destroyed;
			if (enabled && !mb.m_enabledCalled)
			{
				mb.m_enabledCalled = true;
				Call(mb, "OnEnable", null);
			}
			else if (!enabled && mb.m_enabledCalled)
			{
				mb.m_enabledCalled = false;
				Call(mb, "OnDisable", null);
			}
		}

		static void Suspend()
		{
			s_suspended++;
		}

		static void Resume()
		{
			if (--s_suspended > 0)
			{
				return;
			}
			List<GameObject> pending = s_pending;
			s_pending = new List<GameObject>();
			foreach (GameObject go in pending)
			{
				if (go.m_destroyed)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is MonoBehaviour)
					{
						Wake((MonoBehaviour)c);
					}
				}
			}
		}

		// Finds a message by name on the behaviour's class or its bases, private ones included, and
		// calls it with the argument when it takes one. An exception is logged, as Unity does.
		internal static bool Call(Component target, string name, object arg)
		{
			MethodInfo method = FindMethod(target.GetType(), name);
			if (method == null)
			{
				return false;
			}
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						if (found == null || m.GetParameters().Length > found.GetParameters().Length)
						{
							found = m;
						}
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_methods[key] = found;
			return found;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		internal static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken && mb.gameObject.activeInHierarchy)
				{
					Call(mb, name, arg);
				}
			}
		}

		static void Send(string name)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && Runs(mb))
				{
					Call(mb, name, null);
				}
			}
		}

		static void CallStarts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_started && Runs(mb))
					{
						mb.m_started = true;
						again = true;
						Call(mb, "Start", null);
					}
				}
			}
		}

		internal static void Frame()
		{
			Time.BeginFrame(Player.FrameTime);
			CallStarts();
			Time.s_fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && Time.s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				Time.s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.s_inFixedStep = true;
				Send("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
				Time.s_inFixedStep = false;
			}
			Send("Update");
			Send("LateUpdate");
			RunDestroys();
			RunLoads();
			Input.s_keys.Clear();
		}

		// As when the player quits: every object is destroyed, its scripts told with OnDestroy.
		internal static void Clear()
		{
			s_suspended = 0;
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.m_destroyed && go.transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			Objects.Clear();
			Scenes.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			s_loadQueue.Clear();
			s_pending.Clear();
			s_built.Clear();
			s_building = false;
			Physics2D.Clear();
		}

		internal static AsyncOperation QueueLoad(string name)
		{
			AsyncOperation op = new AsyncOperation();
			s_loadQueue.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		// A scene loads at the end of the frame that asked for it, as in Unity.
		static void RunLoads()
		{
			KeyValuePair<string, AsyncOperation>[] loads = s_loadQueue.ToArray();
			s_loadQueue.Clear();
			foreach (KeyValuePair<string, AsyncOperation> load in loads)
			{
				Load(load.Key, true);
				load.Value.isDone = true;
			}
		}

		internal static void Load(string name, bool additive)
		{
			Action builder;
			if (!Scenes.TryGetValue(name, out builder))
			{
				Debug.LogWarning("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in Objects.ToArray())
				{
					if (go.transform.m_parent == null && !go.m_keepOnLoad && !go.m_destroyed)
					{
						DestroyNow(go);
					}
				}
			}
			Suspend();
			s_building = true;
			try
			{
				builder();
				// Fields a scene would have linked are given a new child object of their name.
				for (int i = 0; i < s_built.Count; i++)
				{
					FillSerializedFields(s_built[i]);
				}
			}
			finally
			{
				s_building = false;
				s_built.Clear();
				Resume();
			}
		}

		static bool IsStubType(Type type)
		{
			string assembly = type.Assembly.GetName().Name;
			return assembly == "UnityEngine" || assembly == "Plugins";
		}

		internal static void FillSerializedFields(Component c)
		{
			if (IsStubType(c.GetType()))
			{
				return;
			}
			foreach (FieldInfo field in SerializedFields(c.GetType()))
			{
				Type type = field.FieldType;
				bool linkable = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && IsStubType(type) && !type.IsAbstract);
				if (!linkable || (Object)field.GetValue(c) != null)
				{
					continue;
				}
				GameObject child = new GameObject(field.Name);
				child.transform.SetParent(c.transform, false);
				if (type == typeof(GameObject))
				{
					field.SetValue(c, child);
				}
				else if (type == typeof(Transform))
				{
					field.SetValue(c, child.transform);
				}
				else
				{
					field.SetValue(c, child.AddComponent(type));
				}
			}
		}

		// Unity saves public fields and those marked SerializeField, and copies them on Instantiate.
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					{
						yield return f;
					}
				}
			}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Suspend();
			GameObject copy;
			try
			{
				copy = CopyHierarchy(source, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = position.HasValue ? position.Value : source.transform.position;
				copy.transform.localRotation = rotation.HasValue ? rotation.Value : source.transform.rotation;
				copy.transform.localScale = source.transform.lossyScale;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				Resume();
			}
			return original is Component ? map[original] : copy;
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_activeSelf = source.m_activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (!(c is Transform) && !c.m_destroyed)
				{
					map[c] = copy.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in source.transform.m_children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is string) && !(value is Delegate))
			{
				object copy = Activator.CreateInstance(value.GetType());
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					f.SetValue(copy, CopyValue(f.GetValue(value), map));
				}
				return copy;
			}
			return value;
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in s_destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time + 1e-5f)
				{
					s_destroyQueue.Remove(entry);
					if (!entry.Key.m_destroyed)
					{
						DestroyNow(entry.Key);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				foreach (Transform child in go.transform.m_children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (!(c is Transform))
					{
						DestroyComponent(c);
					}
				}
				go.m_destroyed = true;
				go.transform.m_destroyed = true;
				Transform parent = go.transform.m_parent;
				if (parent != null)
				{
					parent.m_children.Remove(go.transform);
				}
				Objects.Remove(go);
			}
			else if (obj is Transform)
			{
				DestroyNow(((Transform)obj).gameObject);
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_enabledCalled)
				{
					mb.m_enabledCalled = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.m_awoken)
				{
					Call(mb, "OnDestroy", null);
				}
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
			c.gameObject.m_components.Remove(c);
			Physics2D.Forget(c);
		}
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}
}
