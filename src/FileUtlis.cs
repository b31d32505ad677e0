/*
 * Writes the bytes as <fileName>.zip in the persistent data folder and extracts them there with
 * lzip; it returns true only when decompress_File returns 1.
 */
using System.IO;
using UnityEngine;


public class FileUtlis
{
	public static string GetStoragePath()
	{
		return Application.persistentDataPath;
	}

	public static bool UnZipBytes(byte[] bytes, string fileName)
	{
		string storagePath = FileUtlis.GetStoragePath();
		string zipPath = storagePath + "/" + fileName + ".zip";
		File.WriteAllBytes(zipPath, bytes);
		return lzip.decompress_File(zipPath, storagePath + "/", new int[1], null) == 1;
	}
}
