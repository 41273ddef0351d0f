/*
 * Defines the enums and delegates a zip library uses to describe entry sources, compression,
 * encryption, timestamps, Zip64 handling and error responses. Several enums give two names to one
 * value, so a switch over them can list only one of each pair.
 */
using System;
using System.IO;

namespace SolteRex.Zip
{
    internal enum ZipBlockState
    {
        NeedMore = 0,
        BlockDone = 1,
        FinishStarted = 2,
        FinishDone = 3
    }

    /// <summary>
    /// Takes an entry name and returns the Stream for it, and ZipCloseDelegate takes a name
    /// together with a Stream.
    /// </summary>
    public delegate Stream ZipOpenDelegate(string entryName);

    public delegate void ZipCloseDelegate(string entryName, Stream stream);

    public enum ZipErrorAction
    {
        Throw,
        Skip,
        Retry,
        InvokeErrorEvent
    }

    internal enum ZipCryptoMode
    {
        Encrypt,
        Decrypt
    }

    internal enum ZipDeflateFlavor
    {
        Store = 0,
        Fast = 1,
        Slow = 2,
    }

    /// <summary>
    /// Default and Never share 0, so an unset Zip64Option field reads as Never.
    /// </summary>
    public enum Zip64Option
    {
        Default = 0,
        Never = 0,
        AsNecessary = 1,
        Always = 2
    }

    internal enum ZipAddOrUpdateAction
    {
        AddOnly = 0,
        AddOrUpdate = 1
    }

    /// <summary>
    /// Each member is a distinct bit, so kinds combine: DOS | Unix is 5, and None (0) means no kind
    /// is set.
    /// </summary>
    [Flags]
    public enum ZipEntryTimestamp
    {
        None = 0,
        DOS = 1,
        Windows = 2,
        Unix = 4,
        InfoZip1 = 8
    }

    public enum ZipOption
    {
        Default = 0,
        Never = 0,
        AsNecessary = 1,
        Always = 2
    }

    public enum ZipEntrySource
    {
        None = 0,
        FileSystem = 1,
        Stream = 2,
        ZipFile = 3,
        WriteDelegate = 4,
        JitStream = 5,
        ZipOutputStream = 6
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("CSharp.Analyzers", "CA1027",
        Justification = "No flags available.")]
    public enum ZipCompressionMethod
    {
        /// <summary>
        /// The numbers match the zip format's compression-method codes, where 0 is stored and 8 is
        /// deflated.
        /// </summary>
        None = 0,
        Deflate = 8
    }

    public enum ZipFlushType
    {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }

    public enum ZipCompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2
    }

    /// <summary>
    /// Some levels have two names: Default equals Level6, BestSpeed equals Level1, and None equals
    /// Level0.
    /// </summary>
    public enum ZipCompressionLevel
    {
        Level0 = 0,
        None = 0,
        BestSpeed = 1,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Default = 6,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        BestCompression = 9,
        Level9 = 9
    }

    public enum ZipCompressionMode
    {
        Compress = 0,
        Decompress = 1
    }

    public enum ZipEncryptionAlgorithm
    {
        None = 0,
        PkzipWeak = 1,
        WinZipAes128 = 2,
        WinZipAes256 = 3,
        Unsupported = 4
    }

    public enum ZipExtractExistingFileAction
    {
        Throw = 0,

        OverwriteSilently,

        DoNotOverwrite,

        InvokeExtractProgressEvent
    }
}
