// Replaces the Google Drive plugin (GoogleDrive, GoogleDrive.File, GetResult) with a small working one that keeps
// the files of the app data folder in a local folder: GoogleDrive.LocalFolder ("GoogleDrive" under
// Application.persistentDataPath). Google's sign-in succeeds as the local user.
// Each call is a coroutine whose last yielded value is its result (or an Exception), read by GetResult.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GoogleDrive
{
	public class File
	{
		public string ID;
		public string Title;
	}

	public static string LocalFolder
	{
		get { return Path.Combine(Application.persistentDataPath, "GoogleDrive"); }
	}

	public string ClientID { get; set; }
	public string ClientSecret { get; set; }
	public bool IsAuthorized { get; private set; }
	public string UserAccount { get; private set; }

	public File AppData { get { return new File { ID = "appDataFolder", Title = "appDataFolder" }; } }

	public IEnumerator Authorize()
	{
		IsAuthorized = true;
		UserAccount = Environment.UserName;
		yield break;
	}

	public IEnumerator Unauthorize()
	{
		IsAuthorized = false;
		UserAccount = null;
		yield break;
	}

	public IEnumerator ListFiles(File parentFolder)
	{
		string folder = Path.Combine(LocalFolder, parentFolder.ID);
		List<File> files = new List<File>();
		if (Directory.Exists(folder))
			foreach (string path in Directory.GetFiles(folder))
				files.Add(new File { ID = parentFolder.ID + "/" + Path.GetFileName(path), Title = Path.GetFileName(path) });
		yield return files;
	}

	public IEnumerator UploadFile(string title, string mimeType, File parentFolder, byte[] data)
	{
		Directory.CreateDirectory(Path.Combine(LocalFolder, parentFolder.ID));
		System.IO.File.WriteAllBytes(Path.Combine(LocalFolder, parentFolder.ID, title), data);
		yield return new File { ID = parentFolder.ID + "/" + title, Title = title };
	}

	public IEnumerator DownloadFile(File file)
	{
		yield return System.IO.File.ReadAllBytes(Path.Combine(LocalFolder, file.ID));
	}

	public IEnumerator DeleteFile(File file)
	{
		System.IO.File.Delete(Path.Combine(LocalFolder, file.ID));
		yield break;
	}

	public static T GetResult<T>(IEnumerator async)
	{
		return async.Current is T ? (T)async.Current : default(T);
	}
}
