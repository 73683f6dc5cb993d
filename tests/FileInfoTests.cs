/*
 * Tests a console program that answers commands read on standard input, through a helper that
 * starts a built program and waits for its output lines. Run launches the program's dll under
 * dotnet in the Tokyo time zone and queues each output line as it arrives. A test then waits up to
 * ten seconds for a line matching a pattern, and builds expected values from stat inodes and epoch
 * milliseconds. The one test checks the answers for a file, a folder and a missing path, then
 * checks that quit ends the program.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests {
    // One built program, started as its users start it, with its stdin open and its lines read with a time limit,
    // in a time zone other than UTC.
    class Run {
        public Process process;
        /// <summary>
        /// Every line taken so far, matched or not, so a failure can show them and a test can
        /// search them after the run.
        /// </summary>
        public List<string> seen = new List<string>();
        /// <summary>
        /// Filled by the output-reading thread and drained by expect on the test's thread.
        /// </summary>
        private BlockingCollection<string> lines = new BlockingCollection<string>();

        public Run(string program, params string[] args) {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            // A zone away from UTC makes any time written in local time differ from the UTC-based
            // expected values.
            info.Environment["TZ"] = "Asia/Tokyo";
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
            foreach (string arg in args) {
                info.ArgumentList.Add(arg);
            }
            process = Process.Start(info);
            // Null Data marks the end of output and is not queued.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public string expect(string pattern) {
            string line;
            // Each wait gives up after ten seconds without a new line; lines that do not match are
            // dropped, so a later expect never sees them.
            while (lines.TryTake(out line, 10000)) {
                seen.Add(line);
                if (Regex.IsMatch(line, pattern)) {
                    return line;
                }
            }
            throw new Exception("no line matches " + pattern + " in:\n" + String.Join("\n", seen));
        }

        public static string inode(string path) {
            // Needs the stat command; its output is the inode number alone.
            Process stat = Process.Start(new ProcessStartInfo("stat", "-c %i \"" + path + "\"") { RedirectStandardOutput = true });
            return stat.StandardOutput.ReadToEnd().Trim();
        }

        public static long ms(DateTime time) {
            return (long)(time - DateTime.UnixEpoch).TotalMilliseconds;
        }
    }

    public class FileInfoTests {
        [Fact]
        public void InfoAnswersFileFolderAndMissingPathThenQuits() {
            // The folder name holds a space and an ampersand to check how each is escaped in the
            // answers.
            string folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a b&c");
            string file = Path.Combine(folder, "f.txt");
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "hello");
            // Each slash becomes %5C, and the space and ampersand are escaped: "/tmp/x/a b&c"
            // becomes "%5Ctmp%5Cx%5Ca%20b%26c".
            string escaped = folder.Replace("/", "%5C").Replace(" ", "%20").Replace("&", "%26");
            Run run = new Run("FileInfo");

            // showdirs must print nothing, since the next line read is taken as the answer to
            // info.
            run.process.StandardInput.WriteLine("showdirs " + folder);
            run.process.StandardInput.WriteLine("info " + file.Replace(" ", "%20"));
            Assert.Equal(String.Format("<file inode=\"{0}\" created=\"{1}\" modified=\"{2}\" size=\"5\">{3}%5Cf.txt</file>",
                Run.inode(file), Run.ms(File.GetCreationTimeUtc(file)), Run.ms(File.GetLastWriteTimeUtc(file)), escaped), run.expect(""));

            run.process.StandardInput.WriteLine("info " + folder.Replace(" ", "%20"));
            // Folder times are only checked to be digits.
            Assert.Matches("^<folder inode=\"" + Run.inode(folder) + "\" created=\"\\d+\" modified=\"\\d+\" size=\"0\">" + escaped + "</folder>$", run.expect(""));

            // The missing path is still echoed back, escaped, inside notfound.
            run.process.StandardInput.WriteLine("info " + folder.Replace(" ", "%20") + "/missing");
            Assert.Equal("<notfound>" + escaped + "%5Cmissing</notfound>", run.expect(""));

            run.process.StandardInput.WriteLine("quit");
            Assert.True(run.process.WaitForExit(10000));
        }
    }
}
