// Stands in for UnityEngine's platform services: Application, Screen, SystemInfo, PlayerPrefs, Debug, WWW,
// TouchScreenKeyboard, LayerMask, UnityException and the inspector attributes. Files live on the local disk; nothing goes on the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum ScreenOrientation { AutoRotation }

	public enum TouchScreenKeyboardType { NumberPad, NamePhonePad }

	public static class Application
	{
		private static string s_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "com.solrario.NoticeMeSenpai");

		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate;

		// The shipped streaming assets, copied beside the program.
		public static string dataPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		// Set by the player loop's caller (tests use a fresh folder); made when read, as the engine's always exists.
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(s_persistentDataPath); return s_persistentDataPath; }
			set { s_persistentDataPath = value; }
		}

		// Set by Quit; the player loop stops when it sees it.
		public static bool QuitRequested;

		// The player sets this: it builds again the scene of that index, as the engine would load it at the end of the frame.
		public static Action<int> OnLoadLevel;
		internal static int s_levelToLoad = -1;

		public static void Quit() { QuitRequested = true; }

		public static void LoadLevel(int index) { s_levelToLoad = index; }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		// Nothing is drawn, so the shot is a blank picture of the screen's size.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new Texture2D(Screen.width * superSize, Screen.height * superSize).EncodeToPNG());
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 1280;
		public static ScreenOrientation orientation;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
	}

	public static class SystemInfo
	{
		public static int maxTextureSize = 4096;

		public static string operatingSystem { get { return "Android OS (" + Environment.OSVersion + ")"; } }

		// Like the engine's on Android: a hex digest of this machine's id.
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
		}
	}

	// Kept in PlayerPrefs.txt in persistentDataPath, one "key<TAB>value" a line; read again when that folder changes.
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.txt";

		private static Dictionary<string, int> s_ints;
		private static string s_loadedFrom;

		public static bool HasKey(string key) { return _Ints().ContainsKey(key); }

		public static int GetInt(string key)
		{
			int value;
			_Ints().TryGetValue(key, out value);
			return value;
		}

		public static void SetInt(string key, int value) { _Ints()[key] = value; Save(); }

		public static void DeleteAll() { _Ints().Clear(); Save(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, int> pair in _Ints())
				sb.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
			File.WriteAllText(_Path(), sb.ToString());
		}

		private static string _Path() { return Path.Combine(Application.persistentDataPath, FILE_NAME); }

		private static Dictionary<string, int> _Ints()
		{
			string path = _Path();
			if (s_ints == null || s_loadedFrom != path)
			{
				s_ints = new Dictionary<string, int>();
				s_loadedFrom = path;
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						int tab = line.LastIndexOf('\t');
						s_ints[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
					}
				}
			}
			return s_ints;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	// Reads local files at once, so it is done when made:
	// jar:file://A!/assets/X reads A/X (A is Application.dataPath), file://P reads P,
	// http(s)://H/P reads P from the folder MapHost gave H ("" or a trailing / reads index.html);
	// any other address, or a missing file, ends with error set.
	public class WWW : IDisposable
	{
		private static Dictionary<string, string> s_hostFolders = new Dictionary<string, string>();

		private byte[] m_bytes = new byte[0];
		private string m_error;

		public static void MapHost(string host, string folder) { s_hostFolders[host] = folder; }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public WWW(string url)
		{
			string path = _LocalPath(url);
			if (path == null || !File.Exists(path))
				m_error = "Couldn't resolve or open " + url;
			else
				m_bytes = File.ReadAllBytes(path);
		}

		public bool isDone { get { return true; } }
		public string error { get { return m_error; } }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

		public void Dispose() { m_bytes = new byte[0]; }

		private static string _LocalPath(string url)
		{
			if (url.StartsWith("jar:file://"))
				return url.Substring("jar:file://".Length).Replace("!/assets/", "/");
			if (url.StartsWith("file://"))
				return url.Substring("file://".Length);
			Uri uri;
			string folder;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Scheme.StartsWith("http") || !s_hostFolders.TryGetValue(uri.Host, out folder))
				return null;
			string local = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
			return Path.Combine(folder, local.Length == 0 || local.EndsWith("/") ? local + "index.html" : local);
		}
	}

	public class TouchScreenKeyboard
	{
		// The keyboard shown now, or null.
		public static TouchScreenKeyboard s_open;

		public string text;
		public bool active = true;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			s_open = new TouchScreenKeyboard();
			s_open.text = text;
			return s_open;
		}

		// The player types text into the keyboard shown and closes it; false when none is shown.
		public static bool Type(string text)
		{
			if (s_open == null)
				return false;
			s_open.text = text;
			s_open.active = false;
			s_open = null;
			return true;
		}
	}

	public struct LayerMask
	{
		private static readonly string[] s_builtinLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(s_builtinLayers, layerName); }
	}

	public class UnityException : Exception { }

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class DisallowMultipleComponent : Attribute { }
}
