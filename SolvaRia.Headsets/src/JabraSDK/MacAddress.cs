/*
 * Wraps a six-byte address, compares instances by their bytes and formats them as uppercase hex
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JabraSDK
{
	/// https://jabraenterprise.github.io/Jabra-Devices-SDK/_windows_s_d_k/class_jabra_1_1_mac_address.html
	public class MacAddress : IEquatable<MacAddress>
	{
		public byte[] Address { get; }

		internal MacAddress(byte[] address)
		{
			// A null array throws NullReferenceException here; the array is kept by reference, so
			// later changes by its owner alter this address and its hash.
			if (address.Length != 6)
			{
				throw new ArgumentException("Address does not consist of 6 bytes");
			}

			Address = address;
		}

		public string ToString(string delimiter)
		{
			// BitConverter yields uppercase pairs joined by dashes, e.g. bytes 00 1A 2B 3C 4D 5E
			// with ":" give 00:1A:2B:3C:4D:5E.
			return BitConverter.ToString(Address).Replace("-", delimiter);
		}

		public override string ToString()
		{
			return ToString(":");
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MacAddress);
		}

		public bool Equals(MacAddress other)
		{
			return other != null &&
				   Address.SequenceEqual(other.Address);
		}

		public override int GetHashCode()
		{
			// The hash is computed from the array contents, matching Equals.
			unchecked
			{
				int hash = -1984154133;
				foreach (byte b in Address)
				{
					hash = hash * 31 + b;
				}
				return hash;
			}
		}
	}
}
