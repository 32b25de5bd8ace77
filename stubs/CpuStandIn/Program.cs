// Stand-in for an MK500 CPU, a device that is not rebuilt here: it sends LLDP, answers the plain
// and the encrypted greeting and answers every other command with the command and "ok", over ACP
// (raw IP protocol 255) and UDP port 6670, as src/ expects of the device.
// Arguments are key=value: iface, name, product, serial, vendor, revision, failover, powerlink,
// partition, resource, lldp (0 sends none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BlowFishCS;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Ip;
using PcapDotNet.Packets.IpV4;
using StaticNames;

namespace CpuStandIn
{
    /// <summary>
    /// Takes the MAC, first IPv4 address and first gateway of the named interface. It builds a
    /// Blowfish key from the vendor and revision numbers as 0x-prefixed eight-digit hex around the
    /// product code and serial, uses the MAC plus two zero bytes as the IV, and fills 25 id fields.
    /// One pcap handle sends under a lock. A second handle, filtered to protocol-255 frames of 290
    /// bytes (14 Ethernet + 20 IP + 256 payload), and a UDP socket on 6670 each pass requests to
    /// Answer on a background thread, while the main thread sends LLDP every second. Answer replies
    /// to the plain greeting unencrypted and decrypts everything else, joining numbered parts when
    /// partition is 1.
    /// </summary>
    class Program
    {
        const int payloadSize = 256;
        const string greeting = GlobalCommands.CMD_ACP_HANDSHAKE;

        static Dictionary<string, string> args;
        static MacAddress mac;
        static IpV4Address ip;
        static BlowFish crypter;
        static List<string> idFields;
        static PacketCommunicator sender;
        static StringBuilder parts = new StringBuilder();

        static void Main(string[] argv)
        {
            args = argv.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a[1]);
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == args["iface"]);
            byte[] macBytes = nic.GetPhysicalAddress().GetAddressBytes();
            mac = new MacAddress(BitConverter.ToString(macBytes).Replace('-', ':'));
            IPInterfaceProperties properties = nic.GetIPProperties();
            ip = new IpV4Address(properties.UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString());
            string gateway = properties.GatewayAddresses.Select(g => g.Address.ToString()).FirstOrDefault() ?? "0.0.0.0";

            uint vendor = uint.Parse(args["vendor"]);
            uint revision = uint.Parse(args["revision"]);
            string vendorHex = String.Format("0x{0:X8}", vendor);
            string revisionHex = String.Format("0x{0:X8}", revision);
            crypter = new BlowFish(Encoding.ASCII.GetBytes(vendorHex + args["product"] + revisionHex + args["serial"]));
            crypter.IV = macBytes.Concat(new byte[2]).ToArray();

            // Fields 0..24 of the id answer, at the indexes CPU50x_LLDPDevice reads.
            idFields = Enumerable.Repeat("0", 25).ToList();
            idFields[1] = args["name"];
            idFields[4] = vendor.ToString();
            idFields[5] = args["product"];
            idFields[6] = revision.ToString();
            idFields[7] = args["serial"];
            idFields[8] = args["failover"];
            idFields[9] = ip.ToString();
            idFields[10] = "255.255.0.0";
            idFields[11] = gateway;
            idFields[12] = macBytes.Aggregate(0UL, (sum, b) => sum << 8 | b).ToString();
            idFields[16] = "0.0.0.0";
            idFields[17] = "0.0.0.0";
            idFields[18] = "0.0.0.0";
            idFields[23] = args["resource"];
            idFields[24] = args["powerlink"];

            LivePacketDevice device = LivePacketDevice.AllLocalMachine.First(d => d.Name == args["iface"]);
            sender = device.Open(65536, PacketDeviceOpenAttributes.None, 50);
            PacketCommunicator acp = device.Open(65536, PacketDeviceOpenAttributes.None, 50);
            using (BerkeleyPacketFilter filter = acp.CreateFilter("ip proto 0xff and len == 290 and dst host " + ip))
                acp.SetFilter(filter);
            new Thread(() => acp.ReceivePackets(0, OnAcp)) { IsBackground = true }.Start();
            new Thread(ServeUdp) { IsBackground = true }.Start();
            Console.WriteLine("ready: {0} {1} {2}", args["name"], mac, ip);

            Packet lldp = new PacketBuilder(
                new EthernetLayer { Source = mac, Destination = new MacAddress("01:80:C2:00:00:0E"), EtherType = EthernetType.Lldp },
                new PayloadLayer { Data = new Datagram(Lldp(macBytes, vendorHex, revisionHex)) }).Build(DateTime.Now);
            while (true)
            {
                if (args["lldp"] != "0")
                    Send(lldp);
                Thread.Sleep(1000);
            }
        }

        static byte[] Tlv(int type, params byte[] value)
        {
            return new[] { (byte)(type << 1 | value.Length >> 8), (byte)value.Length }.Concat(value).ToArray();
        }

        static byte[] Lldp(byte[] macBytes, string vendorHex, string revisionHex)
        {
            string description = "VendorID=" + vendorHex + ";ProductCode=" + args["product"] +
                                 ";RevisionNumber=" + revisionHex + ";SerialNumber=" + args["serial"] + ";";
            return Tlv(1, new byte[] { 4 }.Concat(macBytes).ToArray())
                .Concat(Tlv(2, new byte[] { 3 }.Concat(macBytes).ToArray()))
                .Concat(Tlv(3, 0, 120))
                .Concat(Tlv(4, Encoding.ASCII.GetBytes(args["iface"])))
                .Concat(Tlv(5, Encoding.ASCII.GetBytes(args["name"])))
                .Concat(Tlv(6, Encoding.ASCII.GetBytes(description)))
                .Concat(Tlv(8, new byte[] { 5, 1 }.Concat(IPAddress.Parse(ip.ToString()).GetAddressBytes()).ToArray()))
                .Concat(Tlv(0)).ToArray();
        }

        static void Send(Packet packet)
        {
            lock (sender)
                sender.SendPacket(packet);
        }

        static void OnAcp(Packet packet)
        {
            byte[] answer = Answer(packet.Ethernet.IpV4.Payload.ToMemoryStream().ToArray());
            if (answer != null)
                Send(new PacketBuilder(
                    new EthernetLayer { Source = mac, Destination = packet.Ethernet.Source },
                    new IpV4Layer { Source = ip, CurrentDestination = packet.Ethernet.IpV4.Source, Protocol = (IpV4Protocol)255, Ttl = 255 },
                    new PayloadLayer { Data = new Datagram(answer) }).Build(DateTime.Now));
        }

        static void ServeUdp()
        {
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 6670));
            while (true)
            {
                IPEndPoint from = null;
                byte[] request = udp.Receive(ref from);
                byte[] answer = request.Length == payloadSize ? Answer(request) : null;
                if (answer != null)
                    udp.Send(answer, answer.Length, from);
            }
        }

        /// <summary>The 256-byte answer to a 256-byte request, or null while "i:n:" parts are missing.</summary>
        static byte[] Answer(byte[] request)
        {
            string text = Encoding.ASCII.GetString(request).Replace("\0", string.Empty);
            if (text == greeting)
            {
                string sign = Convert.ToBase64String(crypter.Encrypt_CBC(Encoding.ASCII.GetBytes(greeting)));
                Console.WriteLine("<<< plain greeting");
                return Padded(Encoding.ASCII.GetBytes(greeting + ";" + string.Join(";", idFields) + ";" + sign + ";" + args["partition"]));
            }

            text = Encoding.ASCII.GetString(crypter.Decrypt_CBC(request)).Replace("\0", string.Empty);
            Console.WriteLine("<<< " + text);
            Match part = Regex.Match(text, @"^(\d+):(\d+):(.*)$", RegexOptions.Singleline);
            if (args["partition"] == "1" && part.Success)
            {
                if (part.Groups[1].Value == "1")
                    parts.Clear();
                parts.Append(part.Groups[3].Value);
                if (parts.Length < int.Parse(part.Groups[2].Value))
                    return null;
                text = parts.ToString();
            }
            string answer = text == greeting
                ? greeting + ";" + string.Join(";", idFields)
                : text.Split(';')[0] + ";" + GlobalCommands.OK;
            Console.WriteLine(">>> " + answer);
            return crypter.Encrypt_CBC(Padded(Encoding.ASCII.GetBytes(answer)));
        }

        static byte[] Padded(byte[] text)
        {
            byte[] padded = new byte[payloadSize];
            Buffer.BlockCopy(text, 0, padded, 0, Math.Min(text.Length, payloadSize));
            return padded;
        }
    }
}
