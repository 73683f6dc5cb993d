/*
 * Console entry point that reads up to five positional arguments (a path, a recursive flag, a
 * directory flag, a filter string and a no-watch flag), builds the watcher, turns on its events
 * and then blocks on standard input. Output lines are XML-like tags on stdout, and unhandled
 * exceptions are reported the same way through a domain-wide handler.
 */
using System;
using System.Security.Permissions;

namespace FolderMonitor
{
    class Program
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
        static public void Main(string[] args)
        {

            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Set before the first write so every later line goes out as UTF-8.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Console.WriteLine("<version>3.0.20.160921</version>");
            // Require 1 argument minimum
            if (args.Length < 1)
            {
                Console.WriteLine("<error>No path provided.</error>");
                while (Console.Read() is not ('q' or -1)) ;
                return;
            }

            bool recursive = false; 
            // Equals is ordinal and case-sensitive, so "True" or "1" leave the flag false.
            if (args.Length >= 2 && args[1].Equals("true"))
            {
                recursive = true;
            }

            bool bDir = false; // False
            if (args.Length >= 3 && args[2].Equals("true"))
            {
                bDir = true;
            }

            string filters = null;
            if (args.Length >= 4)
            {
                filters = args[3];
            }

            // Defaults to true; only an exact "false" as the fifth argument clears it, so omitting
            // the argument keeps it true.
            bool doNotWatch = true;
            if (args.Length >= 5 && args[4].Equals("false"))
            {
                doNotWatch = false;
            }

            // Create it
            OpusDirectoryWatcher watcher = new OpusDirectoryWatcher(args[0], recursive, bDir, filters, doNotWatch);
            // Enabled only after the constructor has received all options.
            watcher.EnableRaisingEvents = true;
            
            while (Console.Read() is not ('q' or -1)) ;
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // EscapeUriString leaves '&' as is, so it is replaced afterwards; for example "a & b"
            // becomes "a%20%26%20b".
            Console.WriteLine("<fatal type=\"exception\">{0}</fatal>", Uri.EscapeUriString((e.ExceptionObject as Exception).Message).Replace("&", "%26"));
            Console.WriteLine("<fatal type=\"stacktrace\">{0}</fatal>", Uri.EscapeUriString((e.ExceptionObject as Exception).StackTrace));
        }
    }
}
