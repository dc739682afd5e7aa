/*
 * Runs GnuPG decryption through a new GnuPGWrapper on each call, either on piped text or on a
 * file. It returns the wrapper's ErrorString in a GpgOutput, together with either the decrypted
 * text or the output file path.
 */
namespace ExGPG
{
    public static class Encryption
    {
        public static GpgOutput DecryptText(string input)
        {
            GnuPGWrapper gnupgwrapper = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnupgwrapper.command = Commands.Decrypt;

            // The ciphertext is passed as the command's input, and the decrypted text comes back
            // as the return value.
            string output = gnupgwrapper.ExecuteCommand(input);

            return new GpgOutput(gnupgwrapper.ErrorString, output, null);
        }

        public static GpgOutput DecryptFile(string inputFile, string outputFile)
        {
            GnuPGWrapper gnupgwrapper = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnupgwrapper.command = Commands.Decrypt;
            gnupgwrapper.inputFile = inputFile;
            gnupgwrapper.outputFile = outputFile;

            // Execute decyption
            gnupgwrapper.ExecuteCommand(string.Empty);

            // With an output file the result is written there, so the text slot is null and the
            // path is passed on instead.
            return new GpgOutput(gnupgwrapper.ErrorString, null, outputFile);
        }

        public static GpgOutput DecryptFile(string inputFile)
        {
            GnuPGWrapper gnupgwrapper = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnupgwrapper.command = Commands.Decrypt;
            gnupgwrapper.inputFile = inputFile;

            // Execute decyption
            string output = gnupgwrapper.ExecuteCommand(string.Empty);

            return new GpgOutput(gnupgwrapper.ErrorString, output, null);
        }
    }
}
