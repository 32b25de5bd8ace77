// Replacement for PcapDotNet, which no registry serves: only the types and members that src/ calls,
// handing on to SharpPcap (capture and send) and PacketDotNet (reading and building frames).
using System;
using System.Globalization;

namespace PcapDotNet.Base
{
    /// <summary>A 48-bit unsigned number, as a MAC address is.</summary>
    public struct UInt48
    {
        internal ulong value;

        public static UInt48 Parse(string text)
        {
            ulong parsed = ulong.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
            if (parsed > 0xFFFFFFFFFFFF)
                throw new OverflowException("Value was too large for a UInt48.");
            return new UInt48 { value = parsed };
        }
    }
}
