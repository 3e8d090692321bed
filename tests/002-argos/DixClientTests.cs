/*
 * Checks the DIX service client against a Python stub script. The test picks a free loopback port,
 * starts the stub on it, and waits until it accepts connections. It then asks for CSV with header,
 * locations and the best distribution, and compares the returned lines. The stub process is killed
 * in finally, whether or not the assertions pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using GardeVia.Tagging.Argos.Service;
using Xunit;

namespace Tests.Argos
{
    public class DixClientTests
    {
        [Fact]
        public void GetCsvAnswersTheRequestedColumnsFromTheStandIn()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped right away so the
            // stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var stub = Process.Start(new ProcessStartInfo("python3", $"\"{StubPath()}\" {port}") { UseShellExecute = false });
            try
            {
                // Unlike the fixture, this loop just falls through after 100 failed attempts, and
                // the getCsv call then fails instead.
                for (int i = 0; i < 100; i++)
                {
                    try { using (new TcpClient("127.0.0.1", port)) break; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
                var client = new DixServicePortTypeClient(new BasicHttpBinding(), new EndpointAddress($"http://127.0.0.1:{port}/"));
                var request = new csvRequestType
                {
                    showHeader = true, showHeaderSpecified = true,
                    displayLocation = true, displayLocationSpecified = true,
                    argDistrib = argDistribType.best, argDistribSpecified = true
                };
                // Trim drops the trailing newline, so Split yields no empty last element.
                var lines = client.getCsv(new getCsvRequest(request)).csvResponse.Trim().Split('\n');

                Assert.Equal("platformId,platform,program,locDate,locClass,latitude,longitude,altitude", lines[0]);
                Assert.Equal("123456,ABC1234,9999,2016-05-01T12:00:00Z,2,44.6211,-63.5710,0", lines[1]);
                Assert.Equal(4, lines.Length); // the strongest message of each of the three passes
            }
            finally
            {
                stub.Kill();
                stub.WaitForExit();
            }
        }

        /// <summary>
        /// Resolves the stub script relative to this file's compile-time path, two folders up, then
        /// stubs/argos.
        /// </summary>
        static string StubPath([CallerFilePath] string file = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "stubs", "argos", "dix_stub.py"));
    }
}
