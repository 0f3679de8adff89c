using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DoNewGame : MonoBehaviour
{
	public GameObject fadepanel;
	public int size;

	public int[] sizes;
	public Button[] sizebuttons;

	// start
	void Start ()
	{
		// Assumes sizebuttons has at least as many entries as sizes.
		for (int i = 0; i < sizes.Length; i++) 
		{
			// Copy of the loop index so each listener captures its own value rather than the final
			// value of i.
			int _i = i;
			sizebuttons[i].onClick.AddListener(() => SetSize(sizes[_i], sizebuttons[_i]));
			// Applies the size preset in the inspector when it matches one of the offered sizes.
			if (size == sizes[i])
			{
				SetSize(sizes[i], sizebuttons[i]);
			}
		}
	}

	public void OpenDialog ()
	{
		fadepanel.SetActive (true);
		this.gameObject.SetActive (true);
	}

	// close dlg
	public void CloseDialog ()
	{
		fadepanel.SetActive (false);
		this.gameObject.SetActive (false);
	}

	// set size
	public void SetSize (int x, Button btn)
	{
		size = x;
	}

	// generate button
	public void Generate ()
	{
		Debug.Log ("Generate " + size);
		// A single-mode load makes MainScene the active scene and unloads MainMenu when it takes effect.
		SceneManager.LoadScene ("MainScene");

		CloseDialog();
	}

	// close dilog
	public void Cancel ()
	{
		CloseDialog ();
	}
}
