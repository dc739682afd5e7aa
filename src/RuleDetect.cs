using Microsoft.Win32;

namespace ExGPG
{
    /// <summary>
    /// SignAndEncrypt is its own command, so one operation can do both steps.
    /// </summary>
    public enum Commands
    {
        Sign,
        Encrypt,
        SignAndEncrypt,
        Decrypt,
        Verify
    }

    /// <summary>
    /// Verbose-Level
    /// </summary>
    public enum VerboseLevel
    {
        /// <summary>
        /// kein Verbose
        /// </summary>
        NoVerbose,

        /// <summary>
        /// normaler Verbose-Modus
        /// </summary>
        Verbose,

        /// <summary>
        /// sehr Verbose, alle, mitoghilfe die man zur Verfügung hat.
        /// </summary>
        VeryVerbose
    }

    /// <summary>
    /// Zeilenumbruch
    /// </summary>
    public enum LineEndings
    {
        /// <summary>
        /// CR
        /// </summary>
        CarriageReturn,

        /// <summary>
        /// CRLF
        /// </summary>
        CarriageReturnAndLineFeed,

        /// <summary>
        /// LF
        /// </summary>
        LineFeed
    }

    public enum ContentType
    {
        /// <summary>
        /// Unknown is the default (zero) value of these enums, so an unset field reads as Unknown.
        /// </summary>
        Unknown,
        MultipartMixed,
        MultipartSigned,
        MultipartAlternative,
        TextPlain,
        ApplicationPgpSignature,
        ApplicationOctetStream,
        Image
    }

    public enum ContentEncoding
    {
        Unknown,
        QuotedPrintable,
        Base64,
        Text7Bit
    }

    public enum FileType
    {
        Unknown,
        TextDocument,
        Spreadsheet,
        Pdf,
        Image,
        Email
    }

    /// <summary>
    /// Spezial Filter for attachments
    /// </summary>
    public enum SpeicalFilter
    {
        /// <summary>
        /// Kein Spezial-Filter
        /// </summary>
        None,

        /// <summary>
        /// SciFi-Trash für Texte
        /// </summary>
        SciFiDistorted
    }
}
