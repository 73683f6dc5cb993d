/*
 * Watches a folder and writes one XML-like line to standard output for each create, change, delete
 * or rename it reports. The constructor chooses which kinds of change raise events and which name
 * patterns count, then routes all four events to one handler. The handler escapes the name and
 * paths, then looks the entry up again to fill in type, inode, times and size before printing. For
 * an entry that is already gone, only the action, name and paths are set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FolderMonitor
{
    class OpusDirectoryWatcher : FileSystemWatcher
    {
        /// <summary>
        /// filters is a semicolon-separated list of name patterns such as "*.txt;sub"; empty pieces
        /// are dropped, and null adds no pattern.
        /// </summary>
        public OpusDirectoryWatcher(string path, bool recursive, bool bDir, string filters, bool doNotWatch) : base(path)
        {
            IncludeSubdirectories = recursive;
            // Only name changes are watched at first, so appending to a file raises nothing; bDir
            // adds folder names, and doNotWatch false adds writes and size.
            NotifyFilter = NotifyFilters.FileName;
            if (bDir)
            {
                NotifyFilter |= NotifyFilters.DirectoryName;
            }
            if (!doNotWatch)
            {
                NotifyFilter |= NotifyFilters.LastWrite | NotifyFilters.Size;
            }
            if (filters != null)
            {
                foreach (string filter in filters.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Filters.Add(filter);
                }
            }
            Created += new FileSystemEventHandler(onEvent);
            Changed += new FileSystemEventHandler(onEvent);
            Deleted += new FileSystemEventHandler(onEvent);
            Renamed += new RenamedEventHandler(onEvent);
        }

        private void onEvent(object sender, FileSystemEventArgs e)
        {
            FileVO file = new FileVO(new Dictionary<string, string>());
            file.action = e.ChangeType.ToString().ToLower();
            // EscapeUriString leaves & as it is, so it is escaped by hand: "b c&d.txt" becomes
            // "b%20c%26d.txt".
            file.name = Uri.EscapeUriString(e.Name).Replace("&", "%26");
            file.path = Uri.EscapeUriString(e.FullPath).Replace("&", "%26");
            if (e is RenamedEventArgs)
            {
                file.oldPath = Uri.EscapeUriString(((RenamedEventArgs)e).OldFullPath).Replace("&", "%26");
            }

            // The entry is tried first as a folder, then as a file; a deleted entry is neither, so
            // type, id, times and size stay unset.
            FileSystemInfo info = new DirectoryInfo(e.FullPath);
            if (!info.Exists)
            {
                info = new System.IO.FileInfo(e.FullPath);
            }
            if (info.Exists)
            {
                file.type = info is DirectoryInfo ? "folder" : "file";
                try
                {
                    file.id = FileInfo.DirectoryHelper.getFolderId(e.FullPath);
                }
                catch (InvalidOperationException)
                {
                    // The entry went away since Exists was read: no id, and the watcher goes on.
                }
                // Times are milliseconds since the Unix epoch in UTC, so the local time zone does
                // not change them.
                file.created = Convert.ToString((long)(info.CreationTimeUtc - DateTime.UnixEpoch).TotalMilliseconds);
                file.modified = Convert.ToString((long)(info.LastWriteTimeUtc - DateTime.UnixEpoch).TotalMilliseconds);
                file.size = info is DirectoryInfo ? "0" : Convert.ToString(((System.IO.FileInfo)info).Length);
            }

            Console.WriteLine(String.Format("<event action=\"{0}\" type=\"{1}\" id=\"{2}\" name=\"{3}\" path=\"{4}\" oldpath=\"{5}\" created=\"{6}\" modified=\"{7}\" size=\"{8}\"/>",
                file.action, file.type, file.id, file.name, file.path, file.oldPath, file.created, file.modified, file.size));
        }
    }
}
