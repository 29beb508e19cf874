using System.IO;
using UnityEngine;

namespace Core.Resource
{
    /// <summary>
    /// The read-only folder (what ships with the app) and the write folder (what is downloaded).
    /// Paths given to it are relative to those folders.
    /// </summary>
    public class FileUtil
    {
        private static string readOnlyDirectory = string.Empty;
        private static string writeDirectory = string.Empty;

        public static void SetReadOnlyDirectory(string dir)
        {
            readOnlyDirectory = dir;
        }

        public static void SetWriteDirectory(string dir)
        {
            writeDirectory = dir;
        }

        public static string GetReadOnlyPath(string path)
        {
            return readOnlyDirectory + path;
        }

        public static string GetWritePath(string path)
        {
            return writeDirectory + path;
        }

        public static void deleteDirs(string path)
        {
            string dir = GetWritePath(path);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        public static bool Save(char[] data, string path)
        {
            return Save(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data)), path);
        }

        /// <summary>Writes the rest of the stream to the write folder, making its folders.</summary>
        public static bool Save(Stream stream, string path)
        {
            string fullPath = GetWritePath(path);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                using (FileStream file = File.Create(fullPath))
                    stream.CopyTo(file);
                return true;
            }
            catch (IOException e)
            {
                XDebug.LogError("save failed: " + fullPath + " " + e.Message);
                return false;
            }
        }

        /// <summary>A URL for WWW: the write folder's copy when there is one, else the read-only one.</summary>
        public static string GetWWWFixPath(string path)
        {
            string written = GetWritePath(path);
            return "file://" + (File.Exists(written) ? written : GetReadOnlyPath(path));
        }
    }

    public class FileHandleSample
    {
        public static readonly FileHandleSample Instance = new FileHandleSample();

        public void readFileStringAboutReadOnly(string path, System.Action<string> callback)
        {
            callback(File.ReadAllText(FileUtil.GetReadOnlyPath(path)));
        }

        public void readFileStringAboutWrite(string path, System.Action<string> callback)
        {
            callback(File.ReadAllText(FileUtil.GetWritePath(path)));
        }
    }

    public static class Utils
    {
        /// <summary>Lower-case hex MD5 of the stream from its position to its end.</summary>
        public static string Md5(Stream stream)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                return System.Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
        }

        public static string Md5(string text)
        {
            return Md5(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));
        }
    }
}
