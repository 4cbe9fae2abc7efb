/*
 * Runs the licence server stub on a background thread and calls WebService methods against it.
 * StartServer gets a free loopback port from a TcpListener bound to port 0, releases the port for
 * the stub and waits one second for the stub to start. The static field starts the stub once for
 * the class. WithServer sets LICENSE_API_URL for one call and clears it even if the call throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Licensing;
using Xunit;

namespace Security.Tests
{
    public class WebServiceTests
    {
        private static readonly string Url = StartServer();

        private static string StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/v1/";
            probe.Stop();
            new Thread(() => LicenseServer.Program.Main(new[] { url })) { IsBackground = true }.Start();
            Thread.Sleep(1000);
            return url;
        }

        private static T WithServer<T>(string url, Func<T> call)
        {
            Environment.SetEnvironmentVariable("LICENSE_API_URL", url);
            try
            {
                return call();
            }
            finally
            {
                Environment.SetEnvironmentVariable("LICENSE_API_URL", null);
            }
        }

        [Fact]
        public void PingIsTrueOnlyWhenTheServerAnswers()
        {
            Assert.True(WithServer(Url, WebService.Ping));
            // With nothing listening on port 1, Ping must give false rather than throw.
            Assert.False(WithServer("http://localhost:1/v1/", WebService.Ping));
        }

        [Fact]
        public void EveryLicenceRequestIsRefusedNamingWhatWasSent()
        {
            // The stub refuses each licence call and echoes the form fields, so each assertion
            // checks a parameter name and value that WebService sent.
            Assert.Contains("key=KEY-1", WithServer(Url, () => WebService.Activate("fp", "loc", "dev", "KEY-1", "tag")).Message);
            Assert.Contains("email=paid@example.com", WithServer(Url, () => WebService.PaidActivate("paid@example.com", "loc", "dev", "KEY-2", "tag", true)).Message);
            Assert.Contains("softwareKey=KEY-3", WithServer(Url, () => WebService.SubmitForTrial("fp", "trial@example.com", "KEY-3")).Message);
            Assert.Contains("idActivation=41", WithServer(Url, () => WebService.Deactivate(41, "tag")).Message);
            Assert.Contains("idActivation=42", WithServer(Url, () => WebService.RunScan(42)).Message);
            ResponseSet saved = WithServer(Url, () => WebService.SaveActivation(43, "encoded"));
            Assert.Contains("idActivation=43", saved.Message);
            Assert.False(saved.Success);
        }

        [Fact]
        public void RestSharpLoadsFromTheEmbeddedResource()
        {
            WithServer(Url, WebService.Ping);
            Assembly restSharp = AppDomain.CurrentDomain.GetAssemblies().Single(a => a.GetName().Name == "RestSharp");
            // An assembly loaded from bytes has an empty Location, and no RestSharp.dll sits
            // beside the library, so RestSharp must come from an embedded resource. The Ping call
            // first makes sure that RestSharp is loaded.
            Assert.Equal("", restSharp.Location);
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(Collector).Assembly.Location), "RestSharp.dll")));
        }
    }
}
