// Stand-in for the Unity engine (UnityEngine.dll), written for this project: time, input, the
// application, logging, player prefs, resources and the small static services the game calls.
// Time is simulated (a fixed 1/60 s a frame), so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float s_deltaTime;
		internal static float s_fixedAccumulator;
		internal static bool s_inFixedStep;

		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		// Inside FixedUpdate it is the fixed step, as in Unity.
		public static float deltaTime
		{
			get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; }
		}

		static Time()
		{
			Reset();
		}

		internal static void Reset()
		{
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			s_deltaTime = 0f;
			s_fixedAccumulator = 0f;
			s_inFixedStep = false;
		}

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			realtimeSinceStartup += frameTime;
			s_deltaTime = frameTime * timeScale;
			time += s_deltaTime;
		}
	}

	public static class Input
	{
		internal static bool s_mouseHeld;
		internal static Vector3 s_mousePosition;
		internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		/// <summary>
		/// Only the left button (0) can be held here; Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_mouseHeld;
		}

		// A key the host presses is down and up again within the frame.
		public static bool GetKeyUp(KeyCode key)
		{
			return s_keys.Contains(key);
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, unlike Unity, which reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed name here; Unity gives the model of the device the game runs on.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// isPlaying is always true and isEditor always false here, whereas Unity reports whether
		/// play mode is on and whether the code runs in the editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		public static NetworkReachability internetReachability
		{
			get { return Player.Reachability; }
		}

		/// <summary>
		/// Only writes the URL to the console; Unity opens it in the browser or the app that
		/// handles it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Player.Quit();
		}

		public static void LoadLevelAdditive(string name)
		{
			World.QueueLoad(name);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return World.QueueLoad(name);
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput,
		Hidden
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFit,
		AspectFill
	}

	public static class Handheld
	{
		/// <summary>
		/// Only writes the path to the console and returns; Unity plays the movie full screen.
		/// </summary>
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("PlayFullScreenMovie: " + path);
		}
	}

	public static class Debug
	{
		/// <summary>
		/// False in every run here; Unity gives true in development builds and in the editor.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		// Pauses the editor; a player build goes on.
		public static void Break()
		{
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run draws the same numbers, unlike Unity, whose generator starts
		/// from a different seed each run.
		/// </summary>
		internal static System.Random s_random = new System.Random(0);

		public static float value
		{
			get { return (float)s_random.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : s_random.Next(min, max);
		}
	}

	// Kept in PlayerPrefs.json in the folder that GAME_DATA_DIR names, else the working folder; each
	// value keeps its type, so an int read as a string gives the default, as in Unity.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return Path.Combine(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder, "PlayerPrefs.json");
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (KeyValuePair<string, string[]> entry in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
						{
							string text = entry.Value[1];
							s_values[entry.Key] = entry.Value[0] == "int" ? (object)int.Parse(text, CultureInfo.InvariantCulture) : text;
						}
					}
				}
				return s_values;
			}
		}

		internal static void Unload()
		{
			s_values = null;
		}

		public static void Save()
		{
			Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> entry in Values)
			{
				object v = entry.Value;
				saved[entry.Key] = v is int ? new string[] { "int", ((int)v).ToString(CultureInfo.InvariantCulture) }
					: new string[] { "string", (string)v };
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(saved, new JsonSerializerOptions { WriteIndented = true }));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}
	}

	// Loads from the Resources folder beside the program: text assets from .json or .txt files,
	// prefabs from .prefab files that name their components one type a line ("child/Type" for one on
	// a child object; linked fields are filled as a scene's are), and a blank asset of the asked kind
	// for each placeholder file of art or sound.
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void Unload()
		{
			s_loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object asset;
			if (s_loaded.TryGetValue(key, out asset))
			{
				return asset;
			}
			string folder = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(folder))
			{
				return null;
			}
			string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path) && Loads(type, Path.GetExtension(f)));
			if (file == null)
			{
				return null;
			}
			asset = Create(file, type);
			asset.name = Path.GetFileName(path);
			s_loaded[key] = asset;
			return asset;
		}

		static bool Loads(Type type, string extension)
		{
			Type made = Kind(extension);
			return made != null && (type.IsAssignableFrom(made) || (type == typeof(Sprite) && made == typeof(Texture2D)));
		}

		static Type Kind(string extension)
		{
			switch (extension)
			{
				case ".json":
				case ".txt":
					return typeof(TextAsset);
				case ".prefab":
					return typeof(GameObject);
				case ".png":
					return typeof(Texture2D);
				case ".mat":
					return typeof(Material);
				case ".wav":
					return typeof(AudioClip);
				default:
					return null;
			}
		}

		static Object Create(string file, Type type)
		{
			Type kind = Kind(Path.GetExtension(file));
			if (kind == typeof(TextAsset))
			{
				return new TextAsset(File.ReadAllText(file));
			}
			if (kind == typeof(GameObject))
			{
				World.s_assetLoading++;
				try
				{
					GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(file));
					foreach (string line in File.ReadAllLines(file))
					{
						string entry = line.Trim();
						if (entry.Length > 0)
						{
							int slash = entry.LastIndexOf('/');
							Child(prefab, slash < 0 ? "" : entry.Substring(0, slash)).AddComponent(FindType(entry.Substring(slash + 1)));
						}
					}
					// As in a scene, the links a prefab was saved with are objects of their own.
					foreach (Component c in prefab.GetComponentsInChildren<Component>(true))
					{
						World.FillSerializedFields(c);
					}
					return prefab;
				}
				finally
				{
					World.s_assetLoading--;
				}
			}
			if (type == typeof(Sprite))
			{
				return new Sprite();
			}
			return (Object)Activator.CreateInstance(kind);
		}

		// The object at a path of names under the prefab, made when missing.
		static GameObject Child(GameObject prefab, string path)
		{
			Transform t = prefab.transform;
			foreach (string name in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Transform next = t.Find(name);
				if (next == null)
				{
					next = new GameObject(name).transform;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t.gameObject;
		}

		static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = assembly.GetType(name) ?? assembly.GetTypes().FirstOrDefault(c => c.Name == name && typeof(Component).IsAssignableFrom(c));
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					return t;
				}
			}
			throw new UnityException("No component type named " + name);
		}

		/// <summary>
		/// Frees nothing and returns an operation that is already done; Unity unloads the assets
		/// nothing references over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}
	}

	public class TextAsset : Object
	{
		string m_text;

		public TextAsset(string text)
		{
			m_text = text;
		}

		public string text
		{
			get { return m_text; }
		}
	}

	// No network here: a request loads nothing into the texture.
	public class WWW
	{
		public WWW(string url)
		{
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
		}
	}

	public class WWWForm
	{
		readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

		/// <summary>
		/// Keeps only the file name for each field and drops the bytes; Unity's form sends the
		/// contents as well.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			m_fields[fieldName] = fileName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute
	{
	}

	// A component that needs another on its object gets it added first, as in Unity.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		internal Type m_type;

		public RequireComponent(Type type)
		{
			m_type = type;
		}
	}
}
