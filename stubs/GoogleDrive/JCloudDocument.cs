// Replaces the iCloud document part of JCloud (JCloudDocument, JCloudDocumentOperation) with a small working one
// that keeps the documents in a local folder: JCloudDocument.LocalFolder ("iCloud" under
// Application.persistentDataPath). Each operation is finished when returned.
using System.IO;
using UnityEngine;

public class JCloudDocumentOperation
{
	public bool finished;
	public bool success;
	public object result;
}

public static class JCloudDocument
{
	public static string LocalFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "iCloud"); }
	}

	public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes)
	{
		Directory.CreateDirectory(LocalFolder);
		File.WriteAllBytes(Path.Combine(LocalFolder, path), bytes);
		return new JCloudDocumentOperation { finished = true, success = true };
	}

	public static JCloudDocumentOperation FileReadAllBytes(string path)
	{
		string file = Path.Combine(LocalFolder, path);
		if (!File.Exists(file))
			return new JCloudDocumentOperation { finished = true };
		return new JCloudDocumentOperation { finished = true, success = true, result = File.ReadAllBytes(file) };
	}
}
