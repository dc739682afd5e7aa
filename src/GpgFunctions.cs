/*
 * Runs gpg2.exe from a configurable folder as a child process and parses its secret-key listing
 * into id/name pairs. The static constructor seeds GpgPath from the settings, and each call
 * resolves the executable from its current value. ExecuteGpg starts the process, feeds stdin,
 * reads both output streams and turns a nonzero exit code into an exception. ListPrivateKeys
 * passes -K through it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace ExGPG {
    public class GpgKey {
        public string Id { get; private set; }
        public string Name { get; private set; }

        public GpgKey(string id, string name) {
            Id = id;
            Name = name;
        }
    }

    public static class GpgFunctions {
        public static bool IsGpgConfigured {
            get {
                return File.Exists(GpgFilename);
            }
        }

        /// <summary>
        /// A sec line sets the id, the first uid line after it sets the name, and a blank line
        /// yields the key and resets both. Only a blank line yields a key.
        /// </summary>
        public static IEnumerable<GpgKey> ListPrivateKeys() {
            string output = ExecuteGpg("-K", string.Empty);
            string[] lines = output.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            string id = null;
            string name = null;

            foreach (string line in lines) {

                if (Regex.IsMatch(line, "^sec .+$")) {
                    // E.g. 'sec   2048R/ABCD1234 more' gives ABCD1234. If this pattern fails,
                    // Groups[1].Value is empty, so id becomes an empty string rather than null.
                    Match m = Regex.Match(line, "^sec +[0-9a-zA-Z]+/([0-9A-F]+) .+$");
                    id = m.Groups[1].Value;
                }
                else if (Regex.IsMatch(line, "^uid .+$") && name == null) {
                    Match m = Regex.Match(line, "^uid +(.+)$");
                    name = m.Groups[1].Value;
                }
                else if ((line.Trim().Length == 0) && (id != null)) {
                    yield return new GpgKey(id, name);
                    id = null;
                    name = null;
                }
            }
        }

        private static string ExecuteGpg(string arguments, string input) {
            ProcessStartInfo si = new ProcessStartInfo(GpgFilename, arguments);

            if (si.EnvironmentVariables.ContainsKey("Lang")) {
                si.EnvironmentVariables["Lang"] = "en";
            }
            else {
                si.EnvironmentVariables.Add("Lang", "en");
            }

            si.CreateNoWindow = true;
            si.UseShellExecute = false;
            si.StandardErrorEncoding = Encoding.GetEncoding(850);
            si.StandardOutputEncoding = Encoding.GetEncoding(850);
            si.RedirectStandardError = true;
            si.RedirectStandardInput = true;
            si.RedirectStandardOutput = true;

            Process p = Process.Start(si);
            p.StandardInput.Write(input);
            p.StandardInput.Flush();
            p.StandardInput.Close();

            // Stderr drains asynchronously while stdout is read, so neither pipe can fill and
            // block the child.
            var errorReader = p.StandardError.ReadToEndAsync();
            string output = p.StandardOutput.ReadToEnd();
            string error = errorReader.Result;

            p.WaitForExit();
            int exitCode = p.ExitCode;
            p.Dispose();

            // The stderr text becomes the exception message. Output is returned only on exit code
            // 0.
            if (exitCode != 0) {
                throw new InvalidOperationException(error);
            }

            return output;
        }

        public static string GpgPath { get; set; }

        private static string GpgFilename {
            get { return Path.Combine(GpgPath, "gpg2.exe"); }
        }

        static GpgFunctions() {
            GpgPath = Context.Instance.Settings.GpgPath;
        }
    }
}
