/*
 * Exposes the application version and the patch notes. The notes are read from Patchnotes.txt in
 * StreamingAssets on first access and then cached.
 */
using System.Collections.Generic;
using Zenject;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using System.IO;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class PatchInfo
{
    public string Version { get
        {
            return Application.version;
        } }

    private List<string> _Patchnotes;

    public List<string> Patchnotes {
        get {
            if (_Patchnotes == null) {
                try {
                    string path = Path.Combine(Application.streamingAssetsPath, "Patchnotes.txt");
                    // The text is split on '¥', each note is trimmed and the order is reversed.
                    // For example, a file reading "A ¥ B ¥ C" yields [C, B, A].
                    _Patchnotes = File.ReadAllText(path).Split(new char[] { '¥' }).Select(t => t.Trim()).Reverse().ToList();
                }catch(System.Exception e)
                {
                    Debug.LogError(e);
                    _Patchnotes = new List<string>();
                }
            }
            return _Patchnotes;
        }
    }
}
