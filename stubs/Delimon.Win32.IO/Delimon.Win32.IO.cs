// Stand-in for the Delimon.Win32.IO long-path library (Windows only, served by no registry):
// just the members FileInfo calls, done with System.IO on this machine's file system.
using System;
using System.IO;

namespace Delimon.Win32.IO {
    [Flags]
    public enum FileAttributes {
        Directory = 16
    }

    public static class File {
        public static FileAttributes GetAttributes(string path) {
            return (FileAttributes)System.IO.File.GetAttributes(FileInfo.localPath(path));
        }
    }

    public class FileInfo {
        private FileSystemInfo info;

        public FileInfo(string path) {
            path = localPath(path);
            info = Directory.Exists(path) ? new DirectoryInfo(path) : new System.IO.FileInfo(path);
        }

        internal static string localPath(string path) {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public bool Exists { get { return info.Exists; } }

        public DateTime CreationTime { get { return info.CreationTime; } }

        public DateTime LastWriteTime { get { return info.LastWriteTime; } }

        public long Length { get { return info is System.IO.FileInfo ? ((System.IO.FileInfo)info).Length : 0; } }
    }
}
