// Stand-in for Facepunch.Steamworks: the Steam Cloud's copies of the game's files, in a folder beside the game's data folder.
using System;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        /// <summary>The data folder's path with "-cloud" added.</summary>
        private static string Folder => Path.TrimEndingDirectorySeparator(UnityEngine.Application.persistentDataPath) + "-cloud";

        public static bool FileWrite(string filename, byte[] data)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, filename), data);
            return true;
        }

        public static byte[] FileRead(string filename)
        {
            return FileExists(filename) ? File.ReadAllBytes(Path.Combine(Folder, filename)) : null;
        }

        public static bool FileExists(string filename)
        {
            return File.Exists(Path.Combine(Folder, filename));
        }

        public static DateTime FileTime(string filename)
        {
            return File.GetLastWriteTime(Path.Combine(Folder, filename));
        }

        public static bool FileDelete(string filename)
        {
            if (!FileExists(filename))
            {
                return false;
            }
            File.Delete(Path.Combine(Folder, filename));
            return true;
        }
    }
}
