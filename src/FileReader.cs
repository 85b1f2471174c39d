/*
 * Loads a text config by name from the Resources folder Configs.
 */
using UnityEngine;

public class FileReader
{
	public static string ReadFile(string name)
	{
		return Resources.Load<TextAsset>("Configs/" + name).text;
	}
}
