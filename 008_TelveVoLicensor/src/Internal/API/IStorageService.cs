namespace TelveVo.Licensor.Internal.API
{
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reads and writes settings files by bare file name. The useSharedScope flag selects the
    /// all-users location or the per-user location, and the directory is chosen here, never by the
    /// caller. AccessSettings opens the stream with the given FileMode and FileAccess and passes it
    /// to processStream together with processArg. Callers should not keep the stream after the
    /// callback returns.
    /// </summary>
    internal interface IStorageService
    {
        /// <summary>
        /// Checks if a file exists.
        /// </summary>
        /// <param name="fileName">File name without path.</param>
        /// <param name="useSharedScope">
        /// Indicates where to store the settings file: true for all users, false for this user.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if file exists; otherwise, <see langword="false"/>.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool DoesFileExist(string fileName, [MarshalAs(UnmanagedType.U1)]bool useSharedScope);

        /// <summary>
        /// Accesses the license settings.
        /// </summary>
        /// <param name="fileName">File name without path.</param>
        /// <param name="useSharedScope">
        /// Indicates where to store the settings file: true for all users, false for this user.
        /// </param>
        /// <param name="mode">File mode.</param>
        /// <param name="access">File access right.</param>
        /// <param name="processStream">
        /// Action to process the settings file stream.
        /// </param>
        /// <param name="processArg">Argument for the <paramref name="processStream"/>.</param>
        void AccessSettings(
            string fileName,
            [MarshalAs(UnmanagedType.U1)]bool useSharedScope,
            FileMode mode,
            FileAccess access,
            ProcessFunc processStream,
            object processArg);

        /// <summary>
        /// Callback that receives the opened settings stream and the caller's argument.
        /// </summary>
        delegate void ProcessFunc(Stream stream, object arg);
    }
}
