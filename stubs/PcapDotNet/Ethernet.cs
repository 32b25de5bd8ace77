/*
 * Reads and builds Ethernet frames through PacketDotNet. MacAddress keeps the six bytes in the low
 * 48 bits of a ulong, first byte highest, so "01:00:00:00:00:02" holds 0x010000000002.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using PacketDotNet;
using PacketDotNet.Utils;
using PcapDotNet.Base;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.Packets.Ethernet
{
    public enum EthernetType : ushort
    {
        None = 0,
        IpV4 = 0x0800,
        Lldp = 0x88CC
    }

    public struct MacAddress
    {
        private ulong value;

        public MacAddress(UInt48 value)
        {
            this.value = value.value;
        }

        /// <summary>Six hexadecimal pairs joined by colons, as ToString writes them.</summary>
        public MacAddress(string address)
        {
            string[] pairs = address.Split(':');
            if (pairs.Length != 6)
                throw new ArgumentException("MAC address must be six pairs joined by ':'", "address");
            value = 0;
            foreach (string pair in pairs)
                value = value << 8 | byte.Parse(pair, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
        }

        internal MacAddress(PhysicalAddress address)
        {
            value = address.GetAddressBytes().Aggregate(0UL, (sum, b) => sum << 8 | b);
        }

        internal PhysicalAddress ToPhysicalAddress()
        {
            return new PhysicalAddress(BitConverter.GetBytes(value).Take(6).Reverse().ToArray());
        }

        public override string ToString()
        {
            return BitConverter.ToString(ToPhysicalAddress().GetAddressBytes()).Replace('-', ':');
        }

        public override bool Equals(object obj)
        {
            return obj is MacAddress && ((MacAddress)obj).value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static bool operator ==(MacAddress a, MacAddress b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(MacAddress a, MacAddress b)
        {
            return a.value != b.value;
        }
    }

    public class EthernetDatagram
    {
        private byte[] buffer;
        private EthernetPacket frame;

        internal EthernetDatagram(byte[] buffer)
        {
            this.buffer = buffer;
            frame = new EthernetPacket(new ByteArraySegment(buffer));
        }

        public MacAddress Source { get { return new MacAddress(frame.SourceHardwareAddress); } }

        public MacAddress Destination { get { return new MacAddress(frame.DestinationHardwareAddress); } }

        public EthernetType EtherType { get { return (EthernetType)frame.Type; } }

        /// <summary>The bytes after the Ethernet header, as they came.</summary>
        public Datagram Payload
        {
            get { return new Datagram(buffer, frame.HeaderData.Length, buffer.Length - frame.HeaderData.Length); }
        }

        public IpV4Datagram IpV4 { get { return new IpV4Datagram((IPv4Packet)frame.PayloadPacket); } }
    }

    public class EthernetLayer : Layer
    {
        public MacAddress Source { get; set; }
        public MacAddress Destination { get; set; }
        /// <summary>None takes the type of the next layer.</summary>
        public EthernetType EtherType { get; set; }

        internal override byte[] Wrap(byte[] payload, Layer next)
        {
            EthernetType type = EtherType == EthernetType.None && next is IpV4Layer ? EthernetType.IpV4 : EtherType;
            EthernetPacket frame = new EthernetPacket(Source.ToPhysicalAddress(), Destination.ToPhysicalAddress(),
                                                      (PacketDotNet.EthernetType)type);
            frame.PayloadData = payload;
            return frame.Bytes;
        }
    }
}
