using System;
using System.IO;
using System.Net;

namespace TalviRen.Catalogs {
	/// <summary>
	/// Looks up identifiers via Simbad's object search query
	/// </summary>
	public class SimbadLookup {

		/// <summary>
		/// Queries the Simbad via HTTP
		/// </summary>
		public static SimbadLookupStatus QuerySync(string objectName) {

			//http://simbad.u-strasbg.fr/helpAstroQL.html

			string simbadScript = String.Format("format object \"%IDLIST(1)\\n%COO(d;A D)\"\nquery id {0}\n", objectName);

			// The status object is filled in by the parser, and its Error stays null when
			// coordinates and identifier were read.
			SimbadLookupStatus status = new SimbadLookupStatus();

			// The script holds quotes, spaces, newlines and perhaps '+', so it is escaped as query
			// data before going into the query string.
			string url = "http://simbad.u-strasbg.fr/simbad/sim-script?script=" + Uri.EscapeDataString(simbadScript);

			status.RequestedUrl = url;

			using (var client = new WebClient()) {
				var req = WebRequest.Create(url);
				// Timeout is in milliseconds, so a slow service gives up after three seconds and
				// GetResponse throws rather than returning.
				req.Timeout = 3000;

				using (WebResponse response = req.GetResponse()) {
					string reply = new StreamReader(response.GetResponseStream()).ReadToEnd();
					status.RawResponse = reply;

					ParseSimbadResponse(reply, status);

					return status;
				}
			}
		}

		/// <summary>
		/// Parses the response</summary>
		private static void ParseSimbadResponse(string simbadResponse, SimbadLookupStatus status) {

			// The "::data::::" indicates the result data, before ::data:::: it's metadata.
			// The response can have multiple ::data:::: sections returned, because the query
			// might find multiple objects.  For now we just return the first ::data::::
			// section found.

			StringReader r = new StringReader(simbadResponse);
			for (; ; ) {
				string line = r.ReadLine();
				if (line == null) {
					status.Error = "No ::data:: found";
					break;
				}

				// Only the first data section is read; later matches for an ambiguous name are
				// ignored.
				if (line.StartsWith("::data::::")) {
					var blankLine = r.ReadLine();
					var identifierLine = r.ReadLine();
					var coordElements = r.ReadLine();

					if (blankLine == null || identifierLine == null || coordElements == null) {
						status.Error = "Not enough lines following ::data::";
						break;
					}

					// The format asks for RA and Dec in decimal degrees separated by one space, so
					// anything other than exactly two fields is rejected.
					var coordFields = coordElements.Split(' ');
					if (coordFields.Length != 2) {
						status.Error = "Not enough coordinate fields";
						break;
					}

					try {
						status.RaDegs2000 = StringUtil.ParseDoubleStrict(coordFields[0]);
						status.DecDegs2000 = StringUtil.ParseDoubleStrict(coordFields[1]);
						status.Identifier = identifierLine.Trim();
					} catch (Exception exc) {
						status.Error = exc.Message;
					}
					break;
				}
			}
			return;
		}

	}

	public class SimbadLookupStatus {
		public string Error { get; set; }
		public string RequestedUrl { get; set; }
		public string RawResponse { get; set; }
		public string Identifier { get; set; }
		public double RaDegs2000 { get; set; }
		public double DecDegs2000 { get; set; }
	}
}
