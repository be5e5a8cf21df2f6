/*
 * Checks, reads, writes and deletes files under the app's private files directory. Each path is
 * built from FilesDir, a folder name and a file name.
 */
using System.IO;

namespace Zenvodor.Common.Common
{
    public class StorageEngine
    {
        private static string GetFilePath(string folder, string fileName)
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, folder, fileName);
        }

        public static bool FileExists(string folder, string fileName)
        {
            return File.Exists(GetFilePath(folder, fileName));
        }

        public static byte[] ReadFile(string folder, string fileName)
        {
            return File.ReadAllBytes(GetFilePath(folder, fileName));
        }

        public static void WriteFile(string folder, string fileName, byte[] data)
        {
            string path = GetFilePath(folder, fileName);
            // Creates the folder and any missing parents before writing, so a first write into a
            // new folder works; an existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        public static void DeleteFile(string folder, string fileName)
        {
            string path = GetFilePath(folder, fileName);
            // Deleting a missing file does nothing, whereas ReadFile throws when the file does not
            // exist, so check FileExists before reading.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
