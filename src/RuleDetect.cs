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

    /// <summary>
    /// Results range from failure through signature checks to success, with user cancellation kept
    /// apart from Error.
    /// </summary>
    public enum GpgResult
    {
        Error,
        /// <summary>
        /// The signature could not be checked at all, which differs from BadSignature, where it was
        /// checked and failed.
        /// </summary>
        CannotCheckSignature,
        BadSignature,
        GoodSignature,
        /// <summary>
        /// The signature checked out, but the key or signature has expired.
        /// </summary>
        GoodSignatureExpired,
        Success,
        Canceled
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
