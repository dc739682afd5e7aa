/*
 * Builds one gpg2 command line from the public fields and runs it as a child process with no
 * window and all three standard streams redirected. Callers set command, recipients, the file
 * fields and outputFile, then call ExecuteCommand. That method feeds its argument to standard
 * input, returns standard output, and leaves standard error in ErrorString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ExGPG
{
    /// <summary>
    /// Runs gpg2.exe from the GnuPG folder for one command. What gpg reports goes into ErrorString,
    /// which the callers judge with GpgConst.GetResult.
    /// </summary>
    public class GnuPGWrapper
    {
        public Commands command;
        public List<string> recipients = new List<string>();
        public string inputFile;
        public string inputFile2;
        public string outputFile;
        public string ErrorString;

        private string _homeDirectory;
        private string _binDirectory;

        public GnuPGWrapper(string homeDirectory, string binDirectory)
        {
            _homeDirectory = homeDirectory;
            _binDirectory = binDirectory;
        }

        public string ExecuteCommand(string input)
        {
            ProcessStartInfo si = new ProcessStartInfo(Path.Combine(_binDirectory, "gpg2.exe"), BuildArguments());
            si.CreateNoWindow = true;
            si.UseShellExecute = false;
            si.StandardErrorEncoding = Encoding.GetEncoding(850);
            si.StandardOutputEncoding = Encoding.GetEncoding(850);
            si.RedirectStandardError = true;
            si.RedirectStandardInput = true;
            si.RedirectStandardOutput = true;

            Process p;
            try
            {
                p = Process.Start(si);
            }
            catch (Exception ex)
            {
                throw new GnuPGException("GnuPG cannot be started from " + si.FileName + ": " + ex.Message);
            }

            // Both reads start before any input is written, so a full output pipe cannot block gpg
            // while it is still consuming standard input.
            var output = p.StandardOutput.ReadToEndAsync();
            var error = p.StandardError.ReadToEndAsync();
            try
            {
                // Input is sent as raw bytes in Encoding.Default, and null is sent as no input.
                // Closing the stream signals end of input to gpg.
                byte[] data = Encoding.Default.GetBytes(input ?? string.Empty);
                p.StandardInput.BaseStream.Write(data, 0, data.Length);
                p.StandardInput.Close();
            }
            catch (IOException)
            {
                // gpg stopped reading its input; what it wrote to its error stream says why.
            }

            // Waits for exit first; Result on the two read tasks then yields everything gpg wrote.
            p.WaitForExit();
            ErrorString = error.Result;
            return output.Result;
        }

        private string BuildArguments()
        {
            // Every call runs without prompts, overwrites existing output files and makes no
            // terminal use.
            StringBuilder arguments = new StringBuilder("--batch --yes --no-tty");
            if (!string.IsNullOrEmpty(_homeDirectory))
            {
                arguments.Append(" --homedir " + QuotePath(_homeDirectory));
            }
            if (!string.IsNullOrEmpty(outputFile))
            {
                arguments.Append(" --output " + QuotePath(outputFile));
            }

            switch (command)
            {
                case Commands.Sign:
                    // Without an input file, the text on standard input is clear-signed; with one,
                    // gpg writes a normal signed file.
                    arguments.Append(string.IsNullOrEmpty(inputFile) ? " --clearsign" : " --sign");
                    break;
                case Commands.Encrypt:
                case Commands.SignAndEncrypt:
                    arguments.Append(command == Commands.SignAndEncrypt ? " --armor --sign --encrypt" : " --armor --encrypt");
                    foreach (string recipient in recipients)
                    {
                        // For recipients x and y this adds --recipient "x" --recipient "y", each
                        // placed after the sign and encrypt options.
                        arguments.Append(" --recipient \"" + recipient + "\"");
                    }
                    break;
                case Commands.Decrypt:
                    arguments.Append(" --decrypt");
                    break;
                case Commands.Verify:
                    arguments.Append(" --verify");
                    break;
            }

            if (!string.IsNullOrEmpty(inputFile))
            {
                // The files come last, after the command; inputFile2 follows inputFile, as gpg
                // --verify expects for a detached signature followed by its data.
                arguments.Append(" " + QuotePath(inputFile));
            }
            if (!string.IsNullOrEmpty(inputFile2))
            {
                arguments.Append(" " + QuotePath(inputFile2));
            }
            return arguments.ToString();
        }

        private static string QuotePath(string path)
        {
            // On Windows the separator already is a backslash, so there the path is only wrapped
            // in quotes.
            return "\"" + path.Replace('\\', Path.DirectorySeparatorChar) + "\"";
        }
    }
}
