/*
 * Reads and writes any JsonUtility-serializable object as JSON text in a file, logging the path
 * each time.
 */
using UnityEngine;
using System.IO;

public static class WorldExporterImporter
{
	public static T DeserializeFromFile<T>(string fullfilename)
	{
		Debug.Log("Reading from " + fullfilename);
		var str = File.ReadAllText(fullfilename);
		var o = JsonUtility.FromJson<T>(str);
		return o;
	}

	public static void SerializeToFile<T>(string fullfilename, T objectToSerialize)
	{
		Debug.Log("Saving to " + fullfilename);
		var str = JsonUtility.ToJson(objectToSerialize);
		// Replaces any existing file with the new text.
		File.WriteAllText(fullfilename, str);
	}
}
