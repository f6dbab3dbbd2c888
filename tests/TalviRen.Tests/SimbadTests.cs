/*
 * Runs a local SimbadServer that answers from objects.txt and routes SimbadLookup's HTTP requests
 * to it by replacing the process-wide default web proxy. It checks a galaxy, a star found by
 * another identifier and an unknown name. Because the proxy setting is global, finally restores it
 * and stops the server even when an assertion fails.
 */
using System;
using System.IO;
using System.Net;
using SimbadService;
using TalviRen.Catalogs;
using Xunit;

namespace TalviRen.Tests
{
    public class SimbadTests
    {
        [Fact]
        public void QueriesResolveThroughTheStandInService()
        {
            var table = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "objects.txt");
            var server = new SimbadServer(table);
            // Port 0 lets the operating system pick a free port, read back through server.Port.
            server.Start(0);
            var savedProxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", server.Port);
            try
            {
                var m31 = SimbadLookup.QuerySync("M 31");
                Assert.Null(m31.Error);
                Assert.Equal("M  31", m31.Identifier);
                Assert.Equal(10.684708, m31.RaDegs2000, 6);
                Assert.Equal(41.268750, m31.DecDegs2000, 6);
                Assert.Contains("::data::", m31.RawResponse);
                // The request still names the public SIMBAD host; only the proxy sends it to the
                // local server.
                Assert.StartsWith("http://simbad.u-strasbg.fr/simbad/sim-script?script=", m31.RequestedUrl);

                var barnard = SimbadLookup.QuerySync("BD+04 3561a");
                Assert.Null(barnard.Error);
                Assert.Equal("NAME Barnard's star", barnard.Identifier);
                Assert.Equal(4.693389, barnard.DecDegs2000, 6);

                var unknown = SimbadLookup.QuerySync("No Such Object");
                Assert.Equal("No ::data:: found", unknown.Error);
                Assert.Null(unknown.Identifier);
                Assert.Contains("Identifier not found in the database : No Such Object", unknown.RawResponse);
            }
            finally
            {
                WebRequest.DefaultWebProxy = savedProxy;
                server.Stop();
            }
        }
    }
}
