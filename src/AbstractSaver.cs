/*
 * Writes and reads save files in the injected save directory. Save creates the directory, writes a
 * JSON descriptor, then serializes a newly instantiated game-state object into the file; any
 * exception is logged, not rethrown. Load replaces the current scene with the main scene and binds
 * a GlobalInfo holding the file path into the new scene's container.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public abstract class AbstractSaver {

	[Inject] DiContainer diContainer;
	[Inject] PatchInfo versionInfo;
	[Inject] ZenjectSceneLoader sceneLoader;
	[Inject] protected PathLibrary pathLibrary;

	

	public string extension => ".save";
	public void Load(string fullfilename) {
		if (File.Exists(fullfilename)) {
			Debug.Log("Loading from " + fullfilename);
			// The lambda adds bindings to the new scene's container, and the log line below runs
			// once loading has started, not when it finishes.
			sceneLoader.LoadSceneAsync(SceneNames.MainScene, LoadSceneMode.Single, (Container) => { SetupContainer(Container, fullfilename); });
			
			Debug.Log("Loading done.");
		}
		else {
			Debug.LogWarning("File not found: "+fullfilename);
		}
	}

	

	void SetupContainer(DiContainer Container, string filename) {
		Container.BindInstance(new GlobalInfo() {
			filename = filename
		});
	}

	

	public void Save(string fullfilename, string givenname) {

		try {
			Directory.CreateDirectory(pathLibrary.Directory);
			var desc = new SaveFileDesc() {
				name = givenname,
				timesaved = DateTime.Now.ToString("dd.MM.yy HH:mm"),
				version = versionInfo.Version
			};
			{
				var output = JsonUtility.ToJson(desc);
				// The descriptor path adds .desc to the full save path, so quicksave.save gets
				// quicksave.save.desc.
				File.WriteAllText(fullfilename + ".desc", output);
				{
					var world = diContainer.Instantiate<SerializableRepresentationOfGameState>();
					world.Serialize();
					WorldExporterImporter.SerializeToFile<SerializableRepresentationOfGameState>(fullfilename, world);
				}
			}
		}
		catch (Exception e) {
			Debug.LogError(e);
		}
	}

	
}
