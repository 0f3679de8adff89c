/*
 * Builds file paths inside Unity's persistent data folder for the graph, settings, localization
 * template, icons and screenshots, as one injected single instance.
 */
using System.IO;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class PathLibrary
{
	public string Directory => Application.persistentDataPath;
	public string GraphFile => Path.Combine(Directory, "graph.di");
	public string SettingsFile => Path.Combine(Directory, "settings.ini");
	public string TemplateFile => Path.Combine(Directory, "LocalizationTemplate.txt");
	public string IconFileBase => Path.Combine(Directory, "Type");

	/// <summary>
	/// Tries screenshot1.png, screenshot2.png and so on, and returns the first name with no file
	/// yet; it does not create that file.
	/// </summary>
	public string GetScreenshotName()
	{
		int i = 1;
		while (File.Exists(Directory + "/screenshot" + i + ".png"))
		{
			i++;
		}
		return Directory + "/screenshot" + i + ".png";
	}
}
