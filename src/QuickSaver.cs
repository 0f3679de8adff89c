/*
 * Saving and loading share one fixed quicksave path.
 */
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class QuickSaver : AbstractSaver {
	public void Load() {
		Load(pathLibrary.Directory + "/quicksave" + extension);
	}

	public void Save() {
		Save(pathLibrary.Directory + "/quicksave" + extension, "Quick save");
	}
}
