/*
 * Runs a line-driven loop on standard input: each "info <path>" line gets one XML-like element on
 * standard output. For an existing path, the element is a file or folder element carrying an inode
 * id, creation and modification times in Unix milliseconds, and a size. For a missing path, it is
 * a notfound element. Paths arrive URI-escaped and are echoed back escaped, with "&" also written
 * as %26. "quit" ends the loop, and an unhandled exception is reported as fatal elements.
 */
using System;
using System.Text;

namespace FileInfo {
    class Program {

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
        static void Main(string[] args) {
            string format;
            string formatFile = "<file inode=\"{1}\" created=\"{2}\" modified=\"{3}\" size=\"{4}\">{0}</file>";
            string formatFolder = "<folder inode=\"{1}\" created=\"{2}\" modified=\"{3}\" size=\"{4}\">{0}</folder>";
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Registered before the loop so an exception thrown while handling any command is
            // written to standard output as fatal elements.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            Console.OutputEncoding = System.Text.Encoding.UTF8;

            bool uriEscaped = true;

            string line;
            string mode;
            do {
                line = Console.ReadLine();

                string[] lineSplit;

                // Only the second token becomes the path, so a path keeps its spaces only when
                // they arrive escaped, such as %20.
                lineSplit = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (lineSplit.Length > 1) {
                    mode = lineSplit[0];
                } else if (line.ToLower() == "quit") {
                    mode = line;
                } else {
                    mode = "";
                }

                switch (mode) {
                case "showdirs":
                    break;
                case "info":
                    string path;
                    if (!uriEscaped) {
                        path = lineSplit[1];
                    } else {
                        path = Uri.UnescapeDataString(lineSplit[1]);
                    }
                    // Forward slashes in the unescaped path become backslashes before the path is
                    // passed to the Delimon calls.
                    path = path.Replace('/', '\\');
                    Delimon.Win32.IO.FileInfo fileInfo = getFileInfo(path);
                    if (!fileInfo.Exists) {
                        Console.WriteLine("<notfound>" + (uriEscaped ? Uri.EscapeUriString(path).Replace("&", "%26") : path) + "</notfound>");
                        break;
                    }
                    format = isDir(path) ? formatFolder : formatFile;
                    string id = getFileID(path);

                    // Times are converted to UTC before taking milliseconds since the epoch. For
                    // example, 00:00:01 UTC on 1 January 1970 gives "1000".
                    TimeSpan span = fileInfo.CreationTime.ToUniversalTime() - DateTime.UnixEpoch;
                    string created = Convert.ToString((long)span.TotalMilliseconds);

                    span = fileInfo.LastWriteTime.ToUniversalTime() - DateTime.UnixEpoch;
                    string modified = Convert.ToString((long)span.TotalMilliseconds);

                    string size = Convert.ToString(fileInfo.Length);

                    string result;
                    result = String.Format(format, (uriEscaped ? Uri.EscapeUriString(path).Replace("&", "%26") : path), id, created, modified, size);

                    Console.WriteLine(result);
                    break;
                }
            } while (mode.ToLower() != "quit");
        }

        private static string getFileID(string path) {
            return DirectoryHelper.getFolderId(path);
        }

        private static Delimon.Win32.IO.FileInfo getFileInfo(string path) {
            return new Delimon.Win32.IO.FileInfo(path);
        }

        static bool isDir(string path) {
            bool ExitedUnexpectedly;
            bool result = false;
            // Repeats the attribute read until it completes without throwing, then reports whether
            // the Directory flag is set.
            do {
                ExitedUnexpectedly = false;
                try {
                    Delimon.Win32.IO.FileAttributes optAttrib = Delimon.Win32.IO.File.GetAttributes(path);
                    result = optAttrib.HasFlag(Delimon.Win32.IO.FileAttributes.Directory);
                } catch {
                    ExitedUnexpectedly = true;
                }
            } while (ExitedUnexpectedly);
            return result;
        }

        static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e) {
            // The message is escaped the same way as echoed paths, so it stays inside the element
            // text.
            Console.WriteLine("<fatal type=\"exception\">{0}</fatal>", Uri.EscapeUriString((e.ExceptionObject as Exception).Message).Replace("&", "%26"));
            Console.WriteLine("<fatal type=\"stacktrace\">{0}</fatal>", Uri.EscapeUriString((e.ExceptionObject as Exception).StackTrace));
        }
    }
}
