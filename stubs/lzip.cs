// Stand-in for the lzip plug-in's zip call; hands on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public class lzip
{
    // 1 when the zip (or FileBuffer, when given) was unpacked into outPath, else -1.
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] FileBuffer)
    {
        try
        {
            using ZipArchive zip = FileBuffer != null ? new ZipArchive(new MemoryStream(FileBuffer)) : ZipFile.OpenRead(zipArchive);
            zip.ExtractToDirectory(outPath, true);
            progress[0] = zip.Entries.Count;
            return 1;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return -1;
        }
    }
}
