/*
 * Loads player settings from a name=value text file when the object is injected, and writes them
 * back whenever the settings-change signal fires. Load runs as an injection method, and Init
 * subscribes Save one frame later, sampled to at most one save per frame.
 */
using System;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false)]
public class PlayerSettingsLoader
{
	[Inject] PlayerSettings playerSettings;
	[Inject] Signal.GameSettingsChanged gameSettingsChanged;
	[Inject] PathLibrary pathLibrary;

	[Inject]
	void Load()
	{
		if (File.Exists(pathLibrary.SettingsFile))
		{
			var lines = File.ReadAllLines(pathLibrary.SettingsFile);
			foreach (var line in lines)
			{
				try
				{
					// For a line such as "volume=3", the setting named volume is set to 3. A name
					// that matches no setting or several settings makes Single throw; the error is
					// logged and the next line is read.
					if (line.Contains("="))
					{
						var name = line.Split('=')[0];
						var value = line.Split('=')[1].ToInt();
						playerSettings.AllSettings().Single(s => s.name == name).Set(value);
						Debug.Log("Setting " + name + " = " + value);
					}
				}
				catch (Exception)
				{
					Debug.LogError("Error parsing settings line: " + line);
				}
			}
		}
		else
		{
			Debug.LogWarning("Settings not found.");
		}
	}

	[Inject]
	void Init()
	{
		gameSettingsChanged.AsObservable.DelayFrame(1).SampleFrame(1).SubscribeVoid(Save);
	}

	public void Save()
	{
		// Writes one name=value line per setting, in AllSettings order, and creates the folder
		// first so the write has somewhere to go.
		var content = playerSettings.AllSettings().Select(s => s.name + "=" + s.value).Cat("\n");
		Directory.CreateDirectory(pathLibrary.Directory);
		File.WriteAllText(pathLibrary.SettingsFile, content);
	}
}
