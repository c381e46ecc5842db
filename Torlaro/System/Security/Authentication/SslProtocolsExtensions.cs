/*
 * Re-exposes the SslProtocols values Tls12 and Tls11 as constants.
 */
namespace System.Security.Authentication
{
	public static class SslProtocolsExtensions
	{
		public const SslProtocols Tls12 = SslProtocols.Tls12;
		public const SslProtocols Tls11 = SslProtocols.Tls11;
	}
}
