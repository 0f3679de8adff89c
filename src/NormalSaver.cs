/*
 * Lists the existing .save files in the save directory and picks the first free numbered name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class NormalSaver : AbstractSaver {
	public IEnumerable<string> ListExistingSaveFiles() {
		var files = Directory.GetFiles(pathLibrary.Directory, "*" + extension);
		return files.Select(Path.GetFileName);
	}

	/// <summary>
	/// Tries game_1 to game_1000 and returns the first without a .save file. First throws if all
	/// 1000 exist.
	/// </summary>
	public string FindNextAvailableFile() {
		return Enumerable.Range(1, 1000).Select(i => "game_" + i).
			First(n => !File.Exists(Path.Combine(pathLibrary.Directory, n + extension)));
	}
}
