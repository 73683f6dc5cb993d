/*
 * Gives a path's inode number as text, after turning backslashes into the local separator.
 */
using System;
using Mono.Unix;

namespace FileInfo {
    class DirectoryHelper {
        public static string getFolderId(string path) {
            UnixFileSystemInfo entry = UnixFileSystemInfo.GetFileSystemEntry(path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
            return Convert.ToString(entry.Inode);
        }
    }
}
