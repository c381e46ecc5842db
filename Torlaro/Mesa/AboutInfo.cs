/*
 * Plain data holder for version, build date, location, server, instance, login name, read-only
 * flag, connection type and SSL seal.
 */
using System;

namespace Mesa
{
	public class AboutInfo
	{
		public String Version { get; set; }
		public DateTime BuildDate { get; set; }
		public String Location { get; set; }
		public String Server { get; set; }
		public String Instance { get; set; }
		public String LoginName { get; set; }
		public Boolean ReadOnly { get; set; }
		public String ConnectionType { get; set; }
		public String SSLSeal { get; set; }
	}
}
