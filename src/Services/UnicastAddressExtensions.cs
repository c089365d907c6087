using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace SyvoNex.Services
{
    /// <summary>
    /// Prefix length of an interface address. Mono does not implement
    /// UnicastIPAddressInformation.PrefixLength on Linux (it throws NotImplementedException);
    /// there the length is counted from the IPv4 mask instead.
    /// </summary>
    internal static class UnicastAddressExtensions
    {
        public static int GetPrefixLength(this UnicastIPAddressInformation address)
        {
            try
            {
                return address.PrefixLength;
            }
            catch (NotImplementedException)
            {
                byte[] mask = address.IPv4Mask?.GetAddressBytes() ?? new byte[0];
                return mask.Sum(b => Convert.ToString(b, 2).Count(bit => bit == '1'));
            }
        }
    }
}
