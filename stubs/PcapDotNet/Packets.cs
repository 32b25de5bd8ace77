/*
 * Holds the byte windows, packets and layered builder that the other stubs share. PacketBuilder
 * wraps from the innermost layer outward and hands each Wrap the bytes built so far and the layer
 * below it, which is how EthernetLayer sees that an IpV4Layer follows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.Packets
{
    public enum Endianity
    {
        Small,
        Big
    }

    /// <summary>A read-only window on a byte array.</summary>
    public class DataSegment
    {
        private byte[] buffer;
        private int offset;

        public int Length { get; private set; }

        internal DataSegment(byte[] buffer, int offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > buffer.Length)
                throw new ArgumentOutOfRangeException("length");
            this.buffer = buffer;
            this.offset = offset;
            Length = length;
        }

        public byte this[int index]
        {
            get
            {
                if (index < 0 || index >= Length)
                    throw new ArgumentOutOfRangeException("index");
                return buffer[offset + index];
            }
        }

        public DataSegment Subsegment(int offset, int length)
        {
            if (offset < 0 || offset + length > Length)
                throw new ArgumentOutOfRangeException("length");
            return new DataSegment(buffer, this.offset + offset, length);
        }

        public string ToHexadecimalString()
        {
            return BitConverter.ToString(buffer, offset, Length).Replace("-", "").ToLowerInvariant();
        }

        public string Decode(Encoding encoding)
        {
            return encoding.GetString(buffer, offset, Length);
        }

        public MemoryStream ToMemoryStream()
        {
            return new MemoryStream(buffer, offset, Length, false);
        }
    }

    public class Datagram : DataSegment
    {
        public Datagram(byte[] buffer)
            : base(buffer, 0, buffer.Length)
        {
        }

        internal Datagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
        }
    }

    public class Packet
    {
        internal byte[] Buffer { get; private set; }

        public int Length { get { return Buffer.Length; } }

        public EthernetDatagram Ethernet { get; private set; }

        internal Packet(byte[] buffer)
        {
            Buffer = buffer;
            Ethernet = new EthernetDatagram(buffer);
        }
    }

    public static class ByteArrayExtensions
    {
        public static IpV4Address ReadIpV4Address(this byte[] buffer, int offset, Endianity endianity)
        {
            byte[] bytes = Ordered(buffer.Skip(offset).Take(4).ToArray(), endianity);
            return new IpV4Address((uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]));
        }

        public static void Write(this byte[] buffer, int offset, MacAddress value, Endianity endianity)
        {
            Ordered(value.ToPhysicalAddress().GetAddressBytes(), endianity).CopyTo(buffer, offset);
        }

        private static byte[] Ordered(byte[] bigEndian, Endianity endianity)
        {
            if (endianity == Endianity.Small)
                Array.Reverse(bigEndian);
            return bigEndian;
        }
    }

    /// <summary>One layer of a frame that PacketBuilder puts together, outermost first.</summary>
    public abstract class Layer
    {
        internal abstract byte[] Wrap(byte[] payload, Layer next);
    }

    public class PayloadLayer : Layer
    {
        public Datagram Data { get; set; }

        internal override byte[] Wrap(byte[] payload, Layer next)
        {
            return Data.ToMemoryStream().ToArray().Concat(payload).ToArray();
        }
    }

    public class PacketBuilder
    {
        private Layer[] layers;

        public PacketBuilder(params Layer[] layers)
        {
            this.layers = layers;
        }

        /// <summary>
        /// The timestamp is ignored and the Packet stores none, whereas a Pcap.Net packet carries
        /// its timestamp.
        /// </summary>
        public Packet Build(DateTime timestamp)
        {
            byte[] bytes = new byte[0];
            for (int i = layers.Length - 1; i >= 0; i--)
                bytes = layers[i].Wrap(bytes, i + 1 < layers.Length ? layers[i + 1] : null);
            return new Packet(bytes);
        }
    }
}
