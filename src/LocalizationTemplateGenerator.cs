/*
 * Ten frames after injection, writes every English key and value, sorted by key, as "key = value"
 * lines after a short header to the template file from PathLibrary, creating its directory first.
 */
using System.IO;
using System.Linq;
using UniRx;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class LocalizationTemplateGenerator
{
	[Inject] PathLibrary pathLibrary;
	[Inject] Localization localization;
	
	[Inject]
	void Init()
	{
		Observable.TimerFrame(10).SubscribeVoid(Export);
	}
	
	public void Export()
	{
		var content = "# Localization template\n\n";
		content += "# Change the following two lines:\n";
		foreach(var kvp in localization.allDicts["English"].OrderBy(e=>e.Key))
		{
			content += kvp.Key + " = " + kvp.Value + "\n";
		}
		Directory.CreateDirectory(pathLibrary.Directory);
		File.WriteAllText(pathLibrary.TemplateFile, content);
	}
}
