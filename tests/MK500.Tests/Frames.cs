/*
 * Builds the bytes a CPU would send, so tests can feed PcapHandler and CPU50x_LLDPDevice directly:
 * an LLDP frame, the 25-field id answer, and its Blowfish signature. Sign takes its key from the
 * same vendor, product, revision and serial values that Lldp writes into the system description,
 * and its IV from the MAC. As a result, an answer built by PlainAnswer verifies against that
 * frame's identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BlowFishCS;
using MK500IODevices;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;

namespace MK500.Tests
{
    /// <summary>LLDP frames and plain id answers built as bytes, as a CPU sends them.</summary>
    static class Frames
    {
        public const string Mac = "02:00:00:00:05:03";
        public const string Ip = "169.254.10.3";
        public const string Greeting = "ISaGRAF Workbench ACP";

        static byte[] Tlv(int type, params byte[] value)
        {
            // This is the LLDP TLV header: a 7-bit type and a 9-bit length spread over two bytes.
            // For example, type 4 with "eth0" gives 0x08 0x04.
            return new[] { (byte)(type << 1 | value.Length >> 8), (byte)value.Length }.Concat(value).ToArray();
        }

        static byte[] MacBytes(string mac)
        {
            // Turns six hex pairs into six bytes.
            return mac.Split(':').Select(p => Convert.ToByte(p, 16)).ToArray();
        }

        public static Packet Lldp(string product, string port = "eth0", string portMac = Mac)
        {
            // The TLVs follow LLDP order: chassis and port id as MACs, time to live, port, system
            // name, the description carrying the identity Sign uses, a management address equal to
            // Ip, and the zero-length end TLV.
            byte[] payload = Tlv(1, new byte[] { 4 }.Concat(MacBytes(Mac)).ToArray())
                .Concat(Tlv(2, new byte[] { 3 }.Concat(MacBytes(portMac)).ToArray()))
                .Concat(Tlv(3, 0, 120))
                .Concat(Tlv(4, Encoding.ASCII.GetBytes(port)))
                .Concat(Tlv(5, Encoding.ASCII.GetBytes("cpu")))
                .Concat(Tlv(6, Encoding.ASCII.GetBytes("VendorID=0x00000ABC;ProductCode=" + product + ";RevisionNumber=0x00000102;SerialNumber=77;")))
                .Concat(Tlv(8, 5, 1, 169, 254, 10, 3))
                .Concat(Tlv(0)).ToArray();
            // The frame is addressed to the LLDP multicast MAC with the LLDP EtherType.
            return new PacketBuilder(
                new EthernetLayer { Source = new MacAddress(Mac), Destination = new MacAddress("01:80:C2:00:00:0E"), EtherType = EthernetType.Lldp },
                new PayloadLayer { Data = new Datagram(payload) }).Build(DateTime.Now);
        }

        /// <summary>Fields 0..24 of an id answer; 9/11 and 16/18 are the ports' ip and gateway.</summary>
        public static List<string> IdFields(string product, string powerlink = "1")
        {
            List<string> fields = Enumerable.Repeat("0", 25).ToList();
            // The product must have at least six characters, because its characters 3 to 5 are
            // appended to "CPU".
            fields[1] = "CPU" + product.Substring(3, 3);
            // 2748 and 258 are the decimal forms of the vendor id 0xABC and revision 0x102 from
            // the LLDP description, and 77 is its serial.
            fields[4] = "2748";
            fields[5] = product;
            fields[6] = "258";
            fields[7] = "77";
            fields[8] = "1";
            fields[9] = Ip;
            fields[11] = "169.254.10.1";
            fields[12] = "2199023256835";    // 02:00:00:00:05:03
            fields[16] = "10.0.0.3";
            fields[18] = "10.0.0.1";
            fields[23] = "Resource1";
            fields[24] = powerlink;
            return fields;
        }

        /// <summary>The greeting encrypted with the key and IV the CPU's identity gives.</summary>
        public static string Sign(string product, string text = Greeting)
        {
            // The key is the description's vendor, product, revision and serial strings joined
            // together.
            BlowFish crypter = new BlowFish(Encoding.ASCII.GetBytes("0x00000ABC" + product + "0x0000010277"));
            // Six MAC bytes plus two zeros make the eight-byte IV that Blowfish CBC needs.
            crypter.IV = MacBytes(Mac).Concat(new byte[2]).ToArray();
            return Convert.ToBase64String(crypter.Encrypt_CBC(Encoding.ASCII.GetBytes(text)));
        }

        public static string PlainAnswer(string product, string sign, string partition = "1")
        {
            // Joins the greeting, the 25 fields, the signature and the partition with semicolons.
            return Greeting + ";" + string.Join(";", IdFields(product)) + ";" + sign + ";" + partition;
        }

        public static CPU50x_LLDPDevice Answered(string product, bool udp)
        {
            CPU50x_LLDPDevice cpu = new CPU50x_LLDPDevice(new MacAddress(Mac), new PcapDotNet.Packets.IpV4.IpV4Address(Ip),
                                                          PlainAnswer(product, Sign(product)), udp);
            // The last request is the greeting, and the last response is the answer without its
            // signature and partition.
            cpu.setLastRequest(Greeting);
            cpu.setLastResponse(Greeting + ";" + string.Join(";", IdFields(product)));
            return cpu;
        }
    }
}
