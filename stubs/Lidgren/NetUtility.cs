// Stands in for the Lidgren.Network library, written from the game's calls: NetUtility, helpers for ids, hex strings and addresses.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Lidgren.Network
{
	public static class NetUtility
	{
		/// <summary>
		/// The bytes of data (BitConverter order) as hex; HexStringToByteArray and BitConverter.ToInt64 turn it back.
		/// </summary>
		public static string ToHexString(long data)
		{
			return ToHexString(BitConverter.GetBytes(data));
		}

		public static string ToHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("X2"));
			}
			return sb.ToString();
		}

		public static byte[] HexStringToByteArray(string hexString)
		{
			if (hexString == null || (hexString.Length & 1) != 0)
			{
				throw new ArgumentException("a hex string of an even length is needed", "hexString");
			}
			byte[] result = new byte[hexString.Length / 2];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (byte)((_HexValue(hexString[i * 2]) << 4) | _HexValue(hexString[i * 2 + 1]));
			}
			return result;
		}

		/// <summary>
		/// The IPv4 address of a host name or dotted address; null when it cannot be resolved.
		/// </summary>
		public static IPAddress Resolve(string host)
		{
			if (string.IsNullOrEmpty(host))
			{
				return null;
			}
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
			{
				return address;
			}
			try
			{
				foreach (IPAddress candidate in Dns.GetHostAddresses(host))
				{
					if (candidate.AddressFamily == AddressFamily.InterNetwork)
					{
						return candidate;
					}
				}
			}
			catch (SocketException)
			{
			}
			return null;
		}

		public static IPEndPoint Resolve(string host, int port)
		{
			IPAddress address = Resolve(host);
			return address == null ? null : new IPEndPoint(address, port);
		}

		/// <summary>
		/// A byte count as "512 bytes", "1.50 kb", "2.25 mb".
		/// </summary>
		public static string ToHumanReadable(long bytes)
		{
			if (bytes < 4000)
			{
				return bytes + " bytes";
			}
			if (bytes < 1000 * 1000)
			{
				return (bytes / 1024.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " kb";
			}
			return (bytes / (1024.0 * 1024.0)).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " mb";
		}

		static int _HexValue(char c)
		{
			if (c >= '0' && c <= '9')
			{
				return c - '0';
			}
			if (c >= 'a' && c <= 'f')
			{
				return c - 'a' + 10;
			}
			if (c >= 'A' && c <= 'F')
			{
				return c - 'A' + 10;
			}
			throw new FormatException("'" + c + "' is not a hex digit");
		}
	}
}
