using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the chosen locale. Each locale is a text file Resources/Locales/{locale}.txt
/// of id=text lines with {0}-style arguments, and has a flag picture of the same name; an id that a
/// locale lacks falls back to English, and an id that English lacks shows as itself. The chosen
/// locale is kept in prefs.
/// </summary>
public class Localizer
{
	public class LocaleParameters
	{
		public string translation;
	}

	private const string DefaultLocale = "en";

	private const string LocaleKey = "Locale";

	/// <summary>
	/// The locales in the order the language pop-up shows them.
	/// </summary>
	private static readonly string[] Locales = { "en", "fi" };

	private static Localizer _instance;

	/// <summary>
	/// The texts of each locale read so far.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> m_texts = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Locale name to its flag.
	/// </summary>
	public Dictionary<string, Sprite> localeFlags;

	public static Localizer Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Localizer();
			}
			return _instance;
		}
	}

	private Localizer()
	{
		localeFlags = new Dictionary<string, Sprite>();
		foreach (string locale in Locales)
		{
			localeFlags.Add(locale, Resources.Load<Sprite>("Locales/" + locale));
		}
	}

	/// <summary>
	/// Read from prefs on each use, so a new save starts in English.
	/// </summary>
	public string CurrentLocale
	{
		get { return HPlayerPrefs.GetString(LocaleKey, DefaultLocale); }
	}

	public Sprite CurrentLocaleImage
	{
		get { return localeFlags[CurrentLocale]; }
	}

	/// <summary>
	/// Keeps the locale and rewrites the localised meshes now shown; the other screens write their
	/// texts again when they are next shown.
	/// </summary>
	public void SetLocale(string locale)
	{
		HPlayerPrefs.SetString(LocaleKey, locale);
		HPlayerPrefs.Save();

		foreach (TextMeshLocale mesh in Object.FindObjectsOfType<TextMeshLocale>())
		{
			mesh.Translate();
		}
	}

	/// <summary>
	/// The text formatted with the given arguments; a null argument shows as nothing.
	/// </summary>
	public LocaleParameters Resolve(string id, object a = null, object b = null)
	{
		return new LocaleParameters() { translation = string.Format(Text(id), a, b) };
	}

	/// <summary>
	/// How many English texts have ids that start with prefix.
	/// </summary>
	public int CountTexts(string prefix)
	{
		int count = 0;
		foreach (string id in Texts(DefaultLocale).Keys)
		{
			if (id.StartsWith(prefix))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Fits the mesh to the text and gives the text unformatted, for the caller to write.
	/// </summary>
	public static LocaleParameters FormatTextMesh(TextMesh mesh, TextMeshParameters parameters, string id)
	{
		LocaleParameters p = new LocaleParameters() { translation = Instance.Text(id) };
		Fit(mesh, parameters, p.translation);
		return p;
	}

	/// <summary>
	/// Writes the text formatted with args into the mesh.
	/// </summary>
	public static void ResolveDynamicToTextMesh(TextMesh mesh, TextMeshParameters parameters, string id, params object[] args)
	{
		string text = string.Format(Instance.Text(id), args);
		Fit(mesh, parameters, text);
		mesh.text = text;
	}

	/// <summary>
	/// Parameters are missing while a screen that caches them in Start has not started yet; the mesh
	/// then keeps its size.
	/// </summary>
	private static void Fit(TextMesh mesh, TextMeshParameters parameters, string text)
	{
		if (parameters != null)
		{
			parameters.Fit(mesh, text);
		}
	}

	private string Text(string id)
	{
		string text;
		if (Texts(CurrentLocale).TryGetValue(id, out text) || Texts(DefaultLocale).TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	private Dictionary<string, string> Texts(string locale)
	{
		Dictionary<string, string> found;
		if (!m_texts.TryGetValue(locale, out found))
		{
			found = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("Locales/" + locale).text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
				{
					found[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
				}
			}
			m_texts.Add(locale, found);
		}
		return found;
	}
}
