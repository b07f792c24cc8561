// Stand-in for UnityEngine's services: Debug, Application, PlayerPrefs, Resources, JsonUtility, Input, Screen, settings, Animator, WWW, the Android bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		private static void Write(LogType type, object message)
		{
			Application.RaiseLog(message == null ? "Null" : message.ToString(), Environment.StackTrace, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }

		public static void LogWarning(object message) { Write(LogType.Warning, message); }

		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogError(object message, Object context) { Write(LogType.Error, message); }

		public static void LogException(Exception e) { Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return Environment.StackTrace; }
	}

	public enum SystemLanguage { Chinese = 6, Czech = 7, English = 10, French = 14, German = 15, Hungarian = 18, Italian = 21, Japanese = 22, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, Slovak = 32, Spanish = 34, Vietnamese = 39 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// The host sets these as the device would report them.
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string bundleIdentifier = "com.example.game";

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
			{
				logMessageReceived(condition, stackTrace, type);
			}
		}

		// Where the game's files are kept: a folder that the UNITY_PERSISTENT_DATA_PATH setting names, by default one under the temp folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-standin");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The build's StreamingAssets folder, which a player always has.
		public static string streamingAssetsPath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "StreamingAssets")).FullName; } }

		/// <summary>
		/// Nothing is opened here: the URL is only added to Host.OpenedUrls, whereas Unity hands it
		/// to the system browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

		public static void LoadLevel(string name) { Engine.LoadScene(name, false); }

		public static void LoadLevelAdditive(string name) { Engine.LoadScene(name, true); }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value; }

		/// <summary>
		/// The value is parsed from whatever string was stored, so SetString("k", "5") makes
		/// GetInt("k") return 5, whereas Unity keeps each type apart and returns the default value
		/// for a key stored under another type.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return int.TryParse(GetString(key, null), out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static float GetFloat(string key, float defaultValue = 0)
		{
			float v;
			return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void DeleteAll() { Values.Clear(); }

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

		// Forgets what is in memory, so that the next read loads the saved file, as a new start of the program does.
		internal static void Reload() { values = null; }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		// Reads src/Resources, copied beside the program; text files become TextAssets. Art is not shipped: other types load as null.
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Concat(Directory.GetFiles(dir, Path.GetFileName(path))).FirstOrDefault();
			if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
			{
				// An asset is its serialised fields as JSON.
				Object asset = (Object)Activator.CreateInstance(type, true);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
				asset.name = Path.GetFileName(path);
				return asset;
			}
			if (file == null || !type.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.AllObjects<T>().ToArray(); }

		// The array's element type is the asked type, so callers can cast it to that type's array.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			Object[] found = Engine.AllObjects<Object>().Where(type.IsInstanceOfType).ToArray();
			Object[] result = (Object[])Array.CreateInstance(type, found.Length);
			found.CopyTo(result, 0);
			return result;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Serialises public and [SerializeField] fields, as Unity's JsonUtility does.
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			return ToNode(obj).ToJsonString(new JsonSerializerOptions(JsonSerializerOptions.Default) { WriteIndented = prettyPrint });
		}

		// As in Unity, null or empty text gives null; other text that is not JSON throws.
		public static T FromJson<T>(string json) { return string.IsNullOrEmpty(json) ? default(T) : (T)FromNode(JsonNode.Parse(json), typeof(T)); }

		public static void FromJsonOverwrite(string json, object objectToOverwrite) { FromNode(JsonNode.Parse(json), objectToOverwrite.GetType(), objectToOverwrite); }

		/// <summary>
		/// Public readonly fields are included here, whereas Unity does not serialise readonly
		/// fields; nested class types are also handled whether or not they carry [Serializable],
		/// which Unity requires.
		/// </summary>
		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized);
		}

		private static JsonNode ToNode(object value)
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (type.IsEnum)
			{
				return JsonValue.Create(Convert.ToInt32(value));
			}
			if (type.IsPrimitive || value is string)
			{
				return JsonValue.Create(value);
			}
			if (value is IList)
			{
				JsonArray array = new JsonArray();
				foreach (object item in (IList)value)
				{
					array.Add(ToNode(item));
				}
				return array;
			}
			JsonObject node = new JsonObject();
			foreach (FieldInfo f in Fields(type))
			{
				node[f.Name] = ToNode(f.GetValue(value));
			}
			return node;
		}

		// A nested object that the field already holds is filled in place, as Unity's serializer does.
		private static object FromNode(JsonNode node, Type type, object existing = null)
		{
			if (node == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, node.GetValue<int>());
			}
			if (type.IsPrimitive || type == typeof(string))
			{
				return node.Deserialize(type);
			}
			if (type.IsArray || typeof(IList).IsAssignableFrom(type))
			{
				Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (JsonNode n in node.AsArray())
				{
					list.Add(FromNode(n, item));
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array a = Array.CreateInstance(item, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			object obj = existing ?? Activator.CreateInstance(type, true);
			JsonObject o = node.AsObject();
			foreach (FieldInfo f in Fields(type))
			{
				JsonNode value;
				if (o.TryGetPropertyValue(f.Name, out value))
				{
					f.SetValue(obj, FromNode(value, f.FieldType, f.GetValue(obj)));
				}
			}
			return obj;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) { }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}

	public enum KeyCode
	{
		None = 0, Space = 32, A = 97, D = 100, Q = 113,
		LeftControl = 306, Mouse0 = 323
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Input is state that the host sets, as a device would: keys, mouse, touches and axes.
	public static class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static Touch[] currentTouches = new Touch[0];
		public static Vector3 mousePosition;

		// Host side: presses or releases a key (or a mouse button as KeyCode.Mouse0 + n); Down/Up hold for the next frame.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key))
			{
				down.Add(key);
			}
			else if (!pressed && held.Remove(key))
			{
				up.Add(key);
			}
		}

		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		public static void SetTouches(params Touch[] touches) { currentTouches = touches; }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			axes.Clear();
			currentTouches = new Touch[0];
			mousePosition = Vector3.zero;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}

		/// <summary>
		/// This returns the raw value unchanged, whereas Unity smooths GetAxis over time toward the
		/// raw value.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		public static int touchCount { get { return currentTouches.Length; } }

		public static Touch[] touches { get { return currentTouches.ToArray(); } }

		public static Touch GetTouch(int index) { return currentTouches[index]; }
	}

	public enum CursorLockMode { None = 0, Locked = 1 }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
		public static bool fullScreen = true;
		public static float dpi = 320;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

		/// <summary>
		/// A fixed pair of resolutions is returned whatever the display is, whereas Unity lists the
		/// modes the display supports.
		/// </summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
			}
		}

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

	public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

	public static class QualitySettings
	{
		private static int level = 3;
		public static int vSyncCount = 1;
		public static int masterTextureLimit;
		public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
		public static float shadowDistance = 40;
		public static int shadowCascades = 2;
		public static ShadowResolution shadowResolution = ShadowResolution.Medium;
		public static int pixelLightCount = 2;

		public static int GetQualityLevel() { return level; }

		/// <summary>
		/// Only the index is stored; vSyncCount, shadows and the other fields keep their values,
		/// whereas Unity applies the chosen level's settings.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class SystemInfo
	{
		public static int graphicsMemorySize = 2048;
		public static string operatingSystem = Environment.OSVersion.ToString();
		public static string deviceModel = "Stand-in device";
	}

	public class RuntimeAnimatorController : Object { }

	public class AnimatorOverrideController : RuntimeAnimatorController { }

	public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	// Plays named states from a start time between 0 and 1; a state's normalizedTime goes on from there over its length (stateLength, 1 s by default) with the loop.
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorUpdateMode updateMode;
		public float speed = 1f;
		public float stateLength = 1f;
		private AnimatorStateInfo state;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = 17;
				foreach (char ch in name)
				{
					hash = hash * 31 + ch;
				}
				return hash;
			}
		}

		/// <summary>
		/// The layer argument is ignored and there is a single current state, so
		/// GetCurrentAnimatorStateInfo gives the same state for every layerIndex, whereas Unity
		/// keeps separate state for each layer.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
		{
			state = new AnimatorStateInfo { shortNameHash = stateNameHash, normalizedTime = Mathf.Clamp01(normalizedTime) };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

		private void Update()
		{
			float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			state.normalizedTime += dt * speed / stateLength;
		}
	}

	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}

	// A real HTTP request over HttpClient; as a yield it waits until the answer is in.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Task task;
		private byte[] body;
		private string failure;
		private Texture2D loadedTexture;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, (byte[])null) { }

		public WWW(string url, WWWForm form) : this(url, form.data) { }

		public WWW(string url, byte[] postData)
		{
			task = Fetch(url, postData);
		}

		private async Task Fetch(string url, byte[] postData)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					body = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, ServerHost.Redirect(new Uri(url)));
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
				body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
				{
					responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				}
				if (!response.IsSuccessStatusCode)
				{
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }

		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>
		/// Progress jumps from 0 to 1 when the task completes, whereas Unity reports fractional
		/// progress while the download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public int bytesDownloaded { get { return isDone && body != null ? body.Length : 0; } }

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone ? body : null; } }

		public string text { get { return isDone && body != null ? Encoding.UTF8.GetString(body) : ""; } }

		public Texture2D texture
		{
			get
			{
				if (loadedTexture == null && bytes != null)
				{
					loadedTexture = new Texture2D(2, 2);
					loadedTexture.LoadImage(bytes);
				}
				return loadedTexture;
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		/// <summary>
		/// The request is not aborted here and runs to its end, whereas Unity's Dispose aborts a
		/// WWW that is still in progress.
		/// </summary>
		public void Dispose() { }
	}

	// The Android bridge on a device that is not rooted: static and instance calls answer default values and are recorded.
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<string> Calls = new List<string>();
		// The apps installed on the device: only these have a launch intent.
		public static readonly List<string> InstalledPackages = new List<string>();
		protected readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		protected static T Answer<T>(string what, object[] args)
		{
			Calls.Add(what + "(" + string.Join(",", args) + ")");
			if (what.EndsWith(".getLaunchIntentForPackage") && !InstalledPackages.Contains((string)args[0]))
			{
				return default(T);
			}
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default(T);
		}

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(className + "." + methodName, args); }

		public void CallStatic(string methodName, params object[] args) { Answer<object>(className + "." + methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(className + "." + methodName, args); }

		public T GetStatic<T>(string fieldName) { return Answer<T>(className + "." + fieldName, new object[0]); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, false); }
	}
}
