using System;
using System.Globalization;
using System.Net;
using PacketDotNet;
using PcapDotNet.Packets.Ip;

namespace PcapDotNet.Packets.Ip
{
    /// <summary>The IP protocol number; src/ casts the numbers it sends.</summary>
    public enum IpV4Protocol : byte
    {
    }
}

namespace PcapDotNet.Packets.IpV4
{
    public struct IpV4Address
    {
        private uint value;

        public IpV4Address(uint value)
        {
            this.value = value;
        }

        /// <summary>Throws unless the text is four dotted numbers of 0 to 255.</summary>
        public IpV4Address(string address)
        {
            string[] parts = address.Split('.');
            if (parts.Length != 4)
                throw new ArgumentException("IPv4 address must be four dotted numbers", "address");
            value = 0;
            foreach (string part in parts)
                value = value << 8 | byte.Parse(part, NumberStyles.None, CultureInfo.InvariantCulture);
        }

        internal IpV4Address(IPAddress address)
            : this(address.GetAddressBytes().ReadIpV4Address(0, Endianity.Big).value)
        {
        }

        public uint ToValue()
        {
            return value;
        }

        internal IPAddress ToIPAddress()
        {
            return IPAddress.Parse(ToString());
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", value >> 24, value >> 16 & 0xFF, value >> 8 & 0xFF, value & 0xFF);
        }
    }

    public class IpV4Datagram
    {
        private IPv4Packet packet;

        internal IpV4Datagram(IPv4Packet packet)
        {
            this.packet = packet;
        }

        public IpV4Address Source { get { return new IpV4Address(packet.SourceAddress); } }

        public IpV4Protocol Protocol { get { return (IpV4Protocol)packet.Protocol; } }

        public Datagram Payload { get { return new Datagram(packet.PayloadData ?? packet.PayloadPacket.Bytes); } }

        public UdpDatagram Udp { get { return new UdpDatagram((UdpPacket)packet.PayloadPacket); } }
    }

    public class UdpDatagram
    {
        private UdpPacket packet;

        internal UdpDatagram(UdpPacket packet)
        {
            this.packet = packet;
        }

        public Datagram Payload { get { return new Datagram(packet.PayloadData); } }
    }

    public struct IpV4Fragmentation
    {
        /// <summary>Not fragmented: flags and offset zero, the only kind the builder writes.</summary>
        public static IpV4Fragmentation None { get { return new IpV4Fragmentation(); } }
    }

    public class IpV4Options
    {
        /// <summary>No options: the builder writes the plain 20-byte header.</summary>
        public static IpV4Options None { get { return new IpV4Options(); } }
    }

    public class IpV4Layer : Layer
    {
        public IpV4Address Source { get; set; }
        public IpV4Address CurrentDestination { get; set; }
        public IpV4Fragmentation Fragmentation { get; set; }
        /// <summary>Null is filled with the computed header checksum.</summary>
        public ushort? HeaderChecksum { get; set; }
        public ushort Identification { get; set; }
        public IpV4Options Options { get; set; }
        public IpV4Protocol? Protocol { get; set; }
        public byte Ttl { get; set; }
        public byte TypeOfService { get; set; }

        internal override byte[] Wrap(byte[] payload, Layer next)
        {
            IPv4Packet packet = new IPv4Packet(Source.ToIPAddress(), CurrentDestination.ToIPAddress());
            // A null Protocol becomes 0 in this stub, whereas Pcap.Net fills a null protocol from
            // the next layer.
            packet.Protocol = (ProtocolType)Protocol.GetValueOrDefault();
            packet.TimeToLive = Ttl;
            packet.TypeOfService = TypeOfService;
            packet.Id = Identification;
            packet.PayloadData = payload;
            packet.UpdateCalculatedValues();
            packet.Checksum = HeaderChecksum ?? packet.CalculateIPChecksum();
            return packet.Bytes;
        }
    }
}
