/*
 * Starts a Python http.server process that serves the repository's stubs/update-server folder on
 * loopback port 8765, and kills it again on Dispose. The constructor blocks until a TCP connect to
 * that port succeeds, so tests holding the fixture can send requests at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Core
{
    /// <summary>Runs the stand-in update server (stubs/update-server) on the port of the tests' App.config.</summary>
    public sealed class UpdateServerFixture : IDisposable
    {
        public const int Port = 8765;
        /// <summary>
        /// Resolved from this source file's path, two folders up, so it does not depend on the test
        /// run's working directory.
        /// </summary>
        public static readonly string Root = RepoPath("stubs", "update-server");
        readonly Process server;

        public UpdateServerFixture()
        {
            server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {Port} --bind 127.0.0.1 --directory \"{Root}\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Up to 100 connect attempts 100 ms apart, about ten seconds, before the constructor
            // throws.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("update stand-in did not start");
        }

        /// <summary>A path below the repository's root, found from this source file's place.</summary>
        public static string RepoPath(params string[] parts) => Path.GetFullPath(Path.Combine(new[] { SourceFolder(), "..", ".." }.Concat(parts).ToArray()));
        /// <summary>
        /// CallerFilePath fills in the path of this source file, so the result is the folder it was
        /// built from.
        /// </summary>
        static string SourceFolder([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        public void Dispose()
        {
            server.Kill();
            // Waiting for exit makes sure the port is released before another fixture starts a
            // server on it.
            server.WaitForExit();
        }
    }
}
