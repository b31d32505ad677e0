using System.IO;
using UnityEngine;


public class FileUtlis
{
	public static string GetStoragePath()
	{
		string persistentDataPath = Application.persistentDataPath;
		return persistentDataPath;
	}

	public static bool UnZipBytes(byte[] bytes, string fileName)
	{
		string storagePath = FileUtlis.GetStoragePath();
		string text = storagePath + "/" + fileName + ".zip";
		File.WriteAllBytes(text, bytes);
		return lzip.decompress_File(text, storagePath + "/", new int[1], null) == 1;
	}
}
