using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace VcLicenseServerData
{
    /// <summary>
    /// An exclusive lock on a lock file, held until disposed. Other processes are kept out by a
    /// byte-range lock on the file (fcntl under Mono, LockFile under Windows); other holders in
    /// this process by a list of held paths, since under Mono a second handle on the file, once
    /// closed, would drop the process's byte-range lock.
    /// </summary>
    internal sealed class FileLock : IDisposable
    {
        private static readonly HashSet<string> HeldPaths = new HashSet<string>();

        private readonly string _path;
        private readonly FileStream _stream;

        private FileLock(string path, FileStream stream)
        {
            _path = path;
            _stream = stream;
        }

        /// <summary>Null when another holder, here or in another process, has the lock.</summary>
        public static FileLock TryAcquire(string path)
        {
            path = Path.GetFullPath(path);
            lock (HeldPaths)
            {
                if (!HeldPaths.Add(path))
                {
                    return null;
                }
            }
            FileStream stream = null;
            bool isAcquired = false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                stream.Lock(0, 1);
                isAcquired = true;
                return new FileLock(path, stream);
            }
            catch (IOException)
            {
                return null;
            }
            finally
            {
                if (!isAcquired)
                {
                    stream?.Dispose();
                    Release(path);
                }
            }
        }

        /// <summary>Waits for the lock, throwing a TimeoutException after the given time.</summary>
        public static FileLock Acquire(string path, TimeSpan timeout)
        {
            var waited = Stopwatch.StartNew();
            while (true)
            {
                var fileLock = TryAcquire(path);
                if (fileLock != null)
                {
                    return fileLock;
                }
                if (waited.Elapsed > timeout)
                {
                    throw new TimeoutException($"The lock file {path} stayed locked for {timeout.TotalSeconds} s.");
                }
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            _stream.Dispose();
            Release(_path);
        }

        private static void Release(string path)
        {
            lock (HeldPaths)
            {
                HeldPaths.Remove(path);
            }
        }
    }
}
