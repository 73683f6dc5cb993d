/*
 * Tests the folder monitor program by making changes in temporary folders and waiting for the
 * event lines it prints. Each watched run first waits for the version line and a short pause, and
 * ends by sending q or by closing input, then waiting for exit. The tests cover filters given as
 * arguments, subfolder and folder events, the names-only default, a burst of short-lived files,
 * and the error shown when no path is given.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class FolderMonitorTests
    {
        private static Run watch(params string[] args)
        {
            Run run = new Run("FolderMonitor", args);
            run.expect("^<version>");
            // The pause leaves the program time to begin watching before the first change is made.
            Thread.Sleep(500);
            return run;
        }

        private static void quit(Run run)
        {
            // Only the character q is sent, with no line end, and it is flushed so the program
            // gets it at once.
            run.process.StandardInput.Write("q");
            run.process.StandardInput.Flush();
            Assert.True(run.process.WaitForExit(10000));
        }

        [Fact]
        public void ReportsFilteredChangesInSubfoldersAndFolders()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string sub = Path.Combine(folder, "sub");
            string file = Path.Combine(sub, "a.txt");
            // With the filter "*.txt;sub", the other.log file written below must raise no event.
            Run run = watch(folder, "true", "true", "*.txt;sub", "false");

            Directory.CreateDirectory(sub);
            // A new folder reports size "0", an empty oldpath and its inode as id.
            run.expect("^<event action=\"created\" type=\"folder\" id=\"" + Run.inode(sub) + "\" name=\"sub\" path=\"" + sub + "\" oldpath=\"\" created=\"\\d+\" modified=\"\\d+\" size=\"0\"/>$");
            File.WriteAllText(file, "hello");
            run.expect("^<event action=\"created\" type=\"file\" id=\"" + Run.inode(file) + "\" name=\"sub/a.txt\" path=\"" + file + "\"");
            // Writing the file also raises a changed event, whose modified time must equal the
            // file's UTC write time in milliseconds.
            run.expect("^<event action=\"changed\" type=\"file\" .* modified=\"" + Run.ms(File.GetLastWriteTimeUtc(file)) + "\" size=\"5\"/>$");

            // other.log matches neither pattern; after quit, every seen line is checked for it.
            File.WriteAllText(Path.Combine(folder, "other.log"), "x");
            File.Move(file, Path.Combine(sub, "b c&d.txt"));
            // The name and path have their space and ampersand escaped, while the old path has
            // nothing to escape.
            run.expect("^<event action=\"renamed\" type=\"file\" .* name=\"sub/b%20c%26d.txt\" path=\"" + sub + "/b%20c%26d.txt\" oldpath=\"" + file + "\"");
            File.Delete(Path.Combine(sub, "b c&d.txt"));
            // After a delete the entry no longer exists, so type, id, times and size are empty.
            run.expect("^<event action=\"deleted\" type=\"\" id=\"\" name=\"sub/b%20c%26d.txt\" path=\"" + sub + "/b%20c%26d.txt\" oldpath=\"\" created=\"\" modified=\"\" size=\"\"/>$");

            quit(run);
            Assert.DoesNotContain(run.seen, line => line.Contains("other.log"));
        }

        [Fact]
        public void ByDefaultReportsNoContentChangeNorFolder()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Only the folder is passed, so the default options apply.
            Run run = watch(folder);

            File.WriteAllText(Path.Combine(folder, "a.txt"), "hello");
            run.expect("action=\"created\" type=\"file\"");
            // Appending changes content but no name, and the new folder is not a file name, so
            // neither may raise an event.
            File.AppendAllText(Path.Combine(folder, "a.txt"), "more");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "b.txt"), "x");
            // Waiting for the later b.txt event makes it likely that any event from the steps
            // above has been read before the check.
            run.expect("action=\"created\" .* name=\"b.txt\"");

            quit(run);
            Assert.DoesNotContain(run.seen, line => line.Contains("action=\"changed\"") || line.Contains("type=\"folder\""));
        }

        [Fact]
        public void GoesOnAfterShortLivedFilesAndEndsWhenInputCloses()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Run run = watch(folder);

            // Two thousand files created and deleted at once mostly vanish before their events are
            // handled, which must not stop the watcher; last.txt shows it still reports.
            for (int i = 0; i < 2000; i++)
            {
                File.WriteAllText(Path.Combine(folder, "temp.txt"), "x");
                File.Delete(Path.Combine(folder, "temp.txt"));
            }
            File.WriteAllText(Path.Combine(folder, "last.txt"), "x");
            run.expect("action=\"created\" .* name=\"last.txt\"");

            // Closing standard input must end the program, just as q does.
            run.process.StandardInput.Close();
            Assert.True(run.process.WaitForExit(10000));
        }

        [Fact]
        public void NoArgumentPrintsError()
        {
            Run run = new Run("FolderMonitor");
            run.expect("^<version>");
            // With no path argument, the line after the version is the error.
            Assert.Equal("<error>No path provided.</error>", run.expect(""));
            quit(run);
        }
    }
}
