/*
 * Defines four attachment file names as string constants and gathers them into one shared array.
 */
namespace ExGPG
{
    public static class Constants
    {
        public const string FilenameEncryptedAsc = "encrypted.asc";
        public const string FileNamePgpAsc = "PGP.asc";
        public const string AttachementBin = "ATT00002.bin";
        public const string MessageAsc = "msg.asc";


        /// <summary>
        /// Lists the four names above in declaration order, so code can test a file name against
        /// the whole set.
        /// </summary>
        public readonly static string[] GpgMimeFilenames = new string[] { 
            FilenameEncryptedAsc,
            FileNamePgpAsc,
            AttachementBin,
            MessageAsc
        };
    }
}
