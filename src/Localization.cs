/*
 * Holds per-language string tables loaded from .txt files in subdirectories of
 * StreamingAssets/Localization, each file named after its language, and resolves keys against the
 * selected Language. Loading runs at injection, after which ApplyLanguage picks a language by
 * index into AvailableLanguages, where English comes first. Get falls back to the dictionary named
 * by the current language's "fallback" entry and returns "?" plus the key when neither has it.
 * ParseLocalizationInfo adds entries only to languages already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Zenject;

[Bind]
public class Localization
{
	public string Language = "English";
	public Dictionary<string, Dictionary<string, string>> allDicts = new Dictionary<string, Dictionary<string, string>>();
	public string[] AvailableLanguages;

	/// <summary>
	/// Returns null, with a warning, when the current language has no "fallback" entry or names a
	/// language that is not loaded.
	/// </summary>
	public Dictionary<string, string> fallbackDict()
	{
		if (curDict != null)
		{
			if (!curDict.ContainsKey("fallback"))
			{
				Debug.LogWarning("No fallback dictionary specified.");
			}
			else
			{
				var fallbackdictname = curDict["fallback"];
				if (!allDicts.ContainsKey(fallbackdictname))
				{
					Debug.LogWarning("Fallback dictionary " + fallbackdictname + " not found.");
				}
				else return allDicts[fallbackdictname];
			}
		}
		return null;
	}

	/// <summary>
	/// Throws KeyNotFoundException if Language names a language that was not loaded.
	/// </summary>
	private Dictionary<string, string> curDict { get { return allDicts[Language]; } }

	public bool ContainsKey(string s)
	{
		return curDict.ContainsKey(s);
	}

	public string Get(string key, params object[] par)
	{
		if (key == null)
			return "??null";
		if (curDict.ContainsKey(key))
		{
			// Literal backslash-n sequences become <br> and underscores become soft hyphens; then
			// "$1", "$2" take par[0], par[1], so "Has $1 of $2" with (3, 10) gives "Has 3 of 10".
			var transl = curDict[key].Replace(@"\n", @"<br>").Replace("_", "\u00AD");
			for (var i = 0; i < par.Length; i++)
				transl = transl.Replace("$" + (i + 1), par.SafeGetByIndex(i)?.ToString());
			return transl;
		}
		else if (fallbackDict() != null && fallbackDict().ContainsKey(key))
		{
			Debug.Log("Using fallback localization for: " + key + "=" + fallbackDict()[key]);
			var transl = fallbackDict()[key].Replace(@"\n", @"<br>").Replace("_", "\u00AD");
			for (var i = 0; i < par.Length; i++)
				transl = transl.Replace("$" + (i + 1), par.SafeGetByIndex(i)?.ToString());
			return transl;
		}
		else return "?" + key;
	}

	/// <summary>
	/// Returns null whenever the current language lacks the key, even if the fallback dictionary
	/// has it.
	/// </summary>
	public string SafeGet(string key)
	{
		if (curDict.ContainsKey(key)) return Get(key);
		else return null;
	}

	public void Put(string language, string key, string value)
	{
		if (allDicts.ContainsKey(language))
		{
			// Dictionary.Add throws on an existing key; ParseLocalizationInfo catches and logs
			// that.
			allDicts[language].Add(key, value);
		}
		else
		{
			Debug.LogWarning("Language " + language + " not found.");
		}
	}


	[Inject]
	private void LoadFromFiles(PlayerSettingsLoader psl, PlayerSettings settings)
	{
		string dir = Path.Combine(Application.streamingAssetsPath, "Localization");
		// Only files one level down inside subdirectories are read; files directly in Localization
		// are skipped.
		var dirs = Directory.GetDirectories(dir);
		foreach (var file in dirs.SelectMany(Directory.GetFiles))
		{
			if (Path.GetExtension(file).ToLower() != ".txt") continue;
			LoadLanguage(file);
		}
		// OrderBy is stable, so English comes first and the rest keep dictionary order;
		// PlayerSettings.Language indexes this array.
		AvailableLanguages = allDicts.Keys.OrderBy(l => l == "English" ? 0 : 1).ToArray();
		Debug.Log("Available languages = " + AvailableLanguages.Cat(", "));
		ApplyLanguage(settings);
	}

	private void LoadLanguage(string path)
	{
		// Files with the same name in different subdirectories merge into one dictionary; the
		// first key loaded wins and later duplicates are logged and skipped.
		var language = Path.GetFileNameWithoutExtension(path);
		Dictionary<string, string> dict;
		if (allDicts.ContainsKey(language))
		{
			dict = allDicts[language];
		}
		else
		{
			dict = new Dictionary<string, string>();
			allDicts.Add(language, dict);
		}
		var lines = File.ReadAllLines(path);
		foreach (var line in lines)
		{
			if (!line.Contains("=")) continue;
			// Only the text between the first and second '=' becomes the value.
			var tokens = line.Split('=');
			var key = tokens[0].Trim();
			var value = tokens[1].Trim();
			if (dict.ContainsKey(key))
			{
				Debug.LogWarning("Duplicate key " + key + " in " + language);
				continue;
			}
			dict.Add(key, value);
		}
		Debug.Log("Loaded " + language + " with " + dict.Count + " entries.");
	}

	public void ParseLocalizationInfo(LocalizationInfo li)
	{

		// Blank lines are skipped; a line without '=' throws when reading tokens[1], which the
		// catch logs before moving to the next line.
		var lines = li.Content.Split('\n');
		foreach (var line in lines)
		{
			try
			{
				if (line.Trim() == string.Empty) continue;
				var tokens = line.Split('=');
				Put(li.Language, tokens[0].Trim(), tokens[1].Trim());
			}
			catch (Exception e)
			{
				Debug.LogWarning("Error parsing localization line " + line + " - " + e.Message);
			}
		}

	}

	public void ApplyLanguage(PlayerSettings s)
	{
		// An index beyond the available languages falls back to English.
		if (s.Language.value < AvailableLanguages.Count()) Language = AvailableLanguages[s.Language.value];
		else Language = "English";
	}
}
