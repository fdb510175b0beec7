using System.IO;

namespace Obtanix.IO
{
    public static class FileHelper
    {
        /// <summary>
        /// Deletes the file when it exists.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Deletes the folder when it exists; with recursive, its content too.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, recursive);
        }
    }
}
