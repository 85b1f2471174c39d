// The server folder of the online stand-ins (GameSparks, Facebook, Google Play and Game Center): plain JSON files shared by every
// device on this machine. HOST_SERVER names it; without it, the folder beside the device data (<data folder>-server).
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

internal static class ServerFolder
{
	public static string FilePath(string file)
	{
		string folder = Environment.GetEnvironmentVariable("HOST_SERVER");
		if (string.IsNullOrEmpty(folder)) folder = UnityEngine.Application.persistentDataPath.TrimEnd('/', '\\') + "-server";
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, file);
	}

	public static JsonObject Read(string file) { return Change(file, root => false); }

	// Reads the file, lets change edit it and writes it back when change says so; the file is held open alone meanwhile,
	// so two devices never change it at once.
	public static JsonObject Change(string file, Func<JsonObject, bool> change)
	{
		string path = FilePath(file);
		for (int attempt = 0; ; attempt++)
		{
			try
			{
				using FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				string text = new StreamReader(stream, Encoding.UTF8, false, 4096, true).ReadToEnd();
				JsonObject root = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text).AsObject();
				if (change(root))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
					stream.SetLength(0);
					stream.Write(bytes, 0, bytes.Length);
				}
				return root;
			}
			catch (IOException) when (attempt < 400)
			{
				Thread.Sleep(5);
			}
		}
	}

	// The object under key, made when missing.
	public static JsonObject Obj(JsonObject parent, string key)
	{
		if (!(parent[key] is JsonObject found)) parent[key] = found = new JsonObject();
		return found;
	}

	public static JsonArray List(JsonObject parent, string key)
	{
		if (!(parent[key] is JsonArray found)) parent[key] = found = new JsonArray();
		return found;
	}
}
