// Stand-in for the SIMBAD astronomical database's script service (sim-script), which these
// machines cannot reach. A small HTTP server on 127.0.0.1 that answers
// GET /simbad/sim-script?script=... from the object table objects.txt beside it, in SIMBAD's
// script-output layout. It also accepts the absolute-URL requests that a client sends through
// an HTTP proxy, so a client keeping SIMBAD's address reaches it by naming it as its proxy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SimbadService
{
    /// <summary>
    /// Answers SIMBAD-style scripts over HTTP from a tab-separated object table that the
    /// constructor loads once: the first column holds '|'-separated aliases, then the main
    /// identifier, RA and Dec in degrees. Start opens a loopback listener whose accept loop hands
    /// each connection to the thread pool. Serve reads only the request line and pulls the script
    /// parameter from any GET target containing /simbad/sim-script. Answer looks the query id name
    /// up after upper-casing and collapsing spaces.
    /// </summary>
    public class SimbadServer
    {
        private class SimbadObject
        {
            public string MainId;
            public double RaDegs;
            public double DecDegs;
        }

        private readonly Dictionary<string, SimbadObject> _objects = new Dictionary<string, SimbadObject>();
        private TcpListener _listener;

        public SimbadServer(string objectTablePath)
        {
            foreach (var line in File.ReadAllLines(objectTablePath))
            {
                var fields = line.Split('\t');
                if (line.StartsWith("#") || fields.Length < 4)
                {
                    continue;
                }
                var entry = new SimbadObject
                {
                    MainId = fields[1],
                    RaDegs = double.Parse(fields[2], CultureInfo.InvariantCulture),
                    DecDegs = double.Parse(fields[3], CultureInfo.InvariantCulture)
                };
                foreach (var name in fields[0].Split('|').Concat(new[] { fields[1] }))
                {
                    _objects[Normalize(name)] = entry;
                }
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free one, which Port then gives.
        /// </summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            var thread = new Thread(AcceptLoop) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? "";
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    // Headers are not needed.
                }

                string status = "200 OK";
                string body;
                var parts = requestLine.Split(' ');
                string target = parts.Length > 1 ? parts[1] : "";
                int pathStart = target.IndexOf("/simbad/sim-script", StringComparison.Ordinal);
                if (parts[0] != "GET" || pathStart < 0)
                {
                    status = "404 Not Found";
                    body = "Not found" + "\n";
                }
                else
                {
                    body = Answer(QueryValue(target, "script"));
                }
                Console.WriteLine("{0} -> {1}", requestLine, status);

                var bytes = Encoding.ASCII.GetBytes(body);
                var head = "HTTP/1.0 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                var headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static string QueryValue(string target, string key)
        {
            int queryStart = target.IndexOf('?');
            if (queryStart < 0)
            {
                return "";
            }
            foreach (var pair in target.Substring(queryStart + 1).Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && pair.Substring(0, equals) == key)
                {
                    return Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                }
            }
            return "";
        }

        /// <summary>
        /// Runs a script of a format line asking for %IDLIST(1) and %COO(d;A D) and a
        /// "query id NAME" line.
        /// </summary>
        public string Answer(string script)
        {
            var output = new StringBuilder();
            output.Append("C.D.S.  -  SIMBAD4 stand-in  -  " + DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + "\n\n");
            output.Append("simbatch stand-in\n\n");
            output.Append("::script::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::\n\n");
            output.Append(script.TrimEnd('\n') + "\n\n");

            var lines = script.Split('\n').Select(l => l.Trim()).ToList();
            var format = lines.FirstOrDefault(l => l.StartsWith("format object", StringComparison.Ordinal));
            var query = lines.FirstOrDefault(l => l.StartsWith("query id ", StringComparison.Ordinal));
            SimbadObject found = null;
            string error = null;
            // Unlike SIMBAD, which runs general format strings and several query kinds, this stub
            // answers only a format line holding both %IDLIST(1) and %COO(d;A D), plus the first
            // query id line. Any other script gets an error section.
            if (format == null || !format.Contains("%IDLIST(1)") || !format.Contains("%COO(d;A D)"))
            {
                error = "[1] this stand-in answers only the format %IDLIST(1) and %COO(d;A D)";
            }
            else if (query == null)
            {
                error = "[2] no query id line";
            }
            else if (!_objects.TryGetValue(Normalize(query.Substring("query id ".Length)), out found))
            {
                error = "[2] Identifier not found in the database : " + query.Substring("query id ".Length).Trim();
            }

            if (error != null)
            {
                output.Append("::error:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::\n\n");
                output.Append(error + "\n");
            }
            else
            {
                output.Append("::data::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::\n\n");
                output.Append(found.MainId + "\n");
                output.Append(string.Format(CultureInfo.InvariantCulture, "{0:0.00000000} {1:+0.00000000;-0.00000000}\n", found.RaDegs, found.DecDegs));
            }
            return output.ToString();
        }

        private static string Normalize(string name)
        {
            return string.Join(" ", name.Trim().ToUpperInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
