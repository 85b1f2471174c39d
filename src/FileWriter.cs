/*
 * Writes text to a file, appending to it unless overwrite is true.
 */
using System.IO;

public class FileWriter
{
	public static void WriteFile(string path, string text, bool overwrite)
	{
		using (StreamWriter writer = new StreamWriter(path, !overwrite))
		{
			writer.Write(text);
		}
	}
}
