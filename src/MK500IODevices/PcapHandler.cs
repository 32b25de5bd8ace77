/*
 * Finds controller CPUs on one local Ethernet adapter through Pcap.NET and exchanges fixed
 * 256-byte Blowfish-encrypted messages with them, over either raw IPv4 frames with protocol 255 or
 * UDP port 6670. The caller constructs the handler, picks an adapter with initPacketDevice, and
 * then starts the LLDP, ACP and UDP listeners, each of which loops on its own task. Devices seen
 * through LLDP, or through a plain "ISaGRAF Workbench ACP" greeting, are added to a shared table
 * and sent that same text encrypted. Encrypted replies from known senders are decrypted and raised
 * as one of two events that carry the device's table key.
 */
using System.Net.Sockets;
using System.Net;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Ip;
using PcapDotNet.Packets.IpV4;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System;

namespace MK500IODevices
{
    public class PcapHandler
    {
        #region Public_fields
        /// <summary>
        /// Both events start with an empty delegate, so raising them needs no null check. Both are
        /// raised from a capture task, not from the UI thread.
        /// </summary>
        public event EventHandler<string> onNewActiveCPU501Detected = delegate {};
        public event EventHandler<string> onCPU501AnswerReceived = delegate { };
        /// <summary>
        /// Every plain or encrypted payload is exactly this many bytes. Shorter messages are
        /// zero-padded, and longer ones are split into parts or dropped.
        /// </summary>
        public const int payloadSize = 256;
        #endregion

        #region Private_fields
        private Control parent;
        private LogWriter logger;
        private IList<LivePacketDevice> allDevices;
        // Filled and read by the LLDP, ACP and UDP listener threads and the caller; every use
        // locks it.
        private Dictionary<string, CPU50x_LLDPDevice> lldpDevices;

        private PacketDevice packetDevice;

        private PacketCommunicator lldpCommunicator;
        private PacketCommunicator acpCommunicator;
        private PacketCommunicator udpCommunicator;
        /// <summary>
        /// Each flag is true from the moment a start call schedules its capture loop until the
        /// matching stop calls Break. It prevents a second loop from starting on the same
        /// communicator.
        /// </summary>
        private bool lldpCommunicatorStarts;
        private bool acpCommunicatorStarts;
        private bool udpCommunicatorStarts;

        // Setting up PCAP communicators
        private string lldpFilter = "ether proto 0x88cc";       // ROC LLDP packet filter
        /// <summary>
        /// The length 290 is a 14-byte Ethernet header plus a 20-byte IPv4 header without options
        /// plus the 256-byte payload. The {0} placeholder is filled with the local MAC when the
        /// listener starts.
        /// </summary>
        private string acpPacketFilter = "ip proto 0xff and len == 290 and ether dst {0}";        //ISaGRAF headers havency protocol type (0xff). Destination MAC sets manually
        private string udpPacketFilter = "udp and udp port 6670 and ether dst {0}";
        private int readTimeout_ms = 50;

        /// <summary>
        /// Both values are set by initPacketDevice. They are the source addresses of outgoing ACP
        /// frames, and localMAC also fills the ACP and UDP capture filters, so initPacketDevice
        /// must run before any listener starts or any message is sent.
        /// </summary>
        private IpV4Address localIP;
        private MacAddress localMAC;
        #endregion

        #region Public_methods
        public PcapHandler(Control _parent, ComboBox combo = null)
        {
            parent = _parent;
            logger = LogWriter.SingletonPoint;
            lldpDevices = new Dictionary<string, CPU50x_LLDPDevice>();

            #region Packet_communicator
            lldpCommunicator = null;
            acpCommunicator = null;
            udpCommunicator = null;

            // The order of devices here fixes the index that each combo item carries as Value and
            // that initPacketDevice takes as deviceIndex.
            allDevices = LivePacketDevice.AllLocalMachine;

            List<object> devicesIpList = initDevicesIpList();
            // Items are anonymous objects with Text and Value properties, matching the
            // DisplayMember and ValueMember names set below.
            if (combo != null)
            {
                if (devicesIpList.Count > 0)
                {
                    combo.DisplayMember = "Text";
                    combo.ValueMember = "Value";
                    for (int i = 0; i < devicesIpList.Count; i++)
                        combo.Items.Add(devicesIpList[i]);
                }
            }
            #endregion
        }

        /// <summary>
        /// Ends any running capture loops when the object is finalized.
        /// </summary>
        ~PcapHandler()
        {
            stopLLDPListener();
            stopACPListener();
            stopUDPListener();
        }
        #endregion

        #region Local_network
        private List<object> initDevicesIpList()
        {
            List<object> result = new List<object>();
            // index counts adapters, not addresses. An adapter with two IPv4 addresses yields two
            // items with the same Value, and an adapter with none still advances the index.
            int index = 0;
            foreach (LivePacketDevice device in allDevices)
            {
                foreach (DeviceAddress address in device.Addresses)
                {
                    if (address.Address.Family == SocketAddressFamily.Internet)
                    {
                        IpV4SocketAddress ip = (IpV4SocketAddress)address.Address;
                        result.Add(new { Text = ip.Address.ToString(), Value = index });
                        logger.LogWrite(LogWriter.logLevel.Debug, "Init Device Ip: " + ip.Address.ToString() + ", " + index.ToString() + ";");
                    }
                }
                index++;
            }
            return result;
        }
        #endregion

        #region Packet_communicator
        public bool initPacketDevice(int deviceIndex, string selectedIPAddress)
        {
            packetDevice = allDevices[deviceIndex];
            localIP = new IpV4Address(selectedIPAddress);
            /*PCAP.NET doesn't provide a way to get the MAC*/
            string id = packetDevice.Name.Replace(@"rpcap://\Device\NPF_", "");
            // The adapter's MAC comes from the .NET network interface whose Id equals the pcap
            // device name with its rpcap prefix removed. First throws if no interface matches.
            NetworkInterface networkInterface =  NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.Id == id).First();
            string macAddress = networkInterface.GetPhysicalAddress().ToString();
            // Inserts a colon after every two hex digits and then drops the trailing colon, so
            // "001122AABBCC" becomes "00:11:22:AA:BB:CC".
            string formattedMacAddress = Regex.Replace(macAddress, ".{2}", "$0:").Substring(0, 17);
            localMAC = new MacAddress(formattedMacAddress);

            // Opens three separate promiscuous handles on the same adapter, each with a 65536-byte
            // snapshot, so each listener can keep its own filter and receive loop. At the first
            // non-Ethernet link type the method returns false without opening the remaining
            // handles.
            lldpCommunicator = packetDevice.Open(65536, PacketDeviceOpenAttributes.Promiscuous, readTimeout_ms);
            if (lldpCommunicator.DataLink.Kind != DataLinkKind.Ethernet)
                return false;

            acpCommunicator = packetDevice.Open(65536, PacketDeviceOpenAttributes.Promiscuous, readTimeout_ms);
            if (acpCommunicator.DataLink.Kind != DataLinkKind.Ethernet)
                return false;

            udpCommunicator = packetDevice.Open(65536, PacketDeviceOpenAttributes.Promiscuous, readTimeout_ms);
            if (udpCommunicator.DataLink.Kind != DataLinkKind.Ethernet)
                return false;

            return true;
        }
        #endregion

        #region LLDP_logic

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public CPU50x_LLDPDevice getCPU(string key)
        {
            try
            {
                lock (lldpDevices)
                    return lldpDevices[key];
            }
            catch(KeyNotFoundException)
            {
                return null;
            }          
        }
        public void startLLDPListener()
        {
            // A call made while the loop is already running also takes the else branch and only
            // writes the log line.
            if (lldpCommunicator != null && lldpCommunicatorStarts == false)
            {
                // Clearing the table lets every device be discovered and greeted again after a
                // restart.
                lock (lldpDevices)
                    lldpDevices.Clear();
                // Set before the task starts, so a second call cannot start a second loop and a
                // stop right after this call ends the loop.
                lldpCommunicatorStarts = true;
                Task.Factory.StartNew(() => startLLDPListenerSync());
            }
            else
                logger.LogWrite(LogWriter.logLevel.Debug, "+++ startLLDPListener() error: lldpCommunicator is null +++");
        }
        /// <summary>
        /// Runs on a pool task. It compiles and applies the LLDP filter, then blocks in
        /// ReceivePackets, handing each frame to LLDPPacketHandler; stopLLDPListener ends the loop
        /// with Break.
        /// </summary>
        private void startLLDPListenerSync()
        {
            // Compile the filter
            using (BerkeleyPacketFilter filter = lldpCommunicator.CreateFilter(lldpFilter))
            {
                // Set the filter
                lldpCommunicator.SetFilter(filter);
            }
            logger.LogWrite(LogWriter.logLevel.Debug, "+++ startLLDPListener() +++");

            // Retrieve the packets
            lldpCommunicator.ReceivePackets(0, LLDPPacketHandler);
        }

        public void stopLLDPListener()
        {
            if (lldpCommunicator != null)
            {
                if (lldpCommunicatorStarts == true)
                {
                    // Break is called from the stopping thread and makes the blocked
                    // ReceivePackets on the task return.
                    lldpCommunicator.Break();
                    lldpCommunicatorStarts = false;
                    logger.LogWrite(LogWriter.logLevel.Debug, "+++ stopLLDPListener() +++");
                }
            }
        }

        private void LLDPPacketHandler(Packet packet)
        {
            // Only frames that yield a device with IsValid set are kept.
            CPU50x_LLDPDevice lldpDevice = new CPU50x_LLDPDevice(packet, false, false);

            if (lldpDevice.IsValid)
            {
                try
                {
                    // Dictionary.Add throws ArgumentException for a key that is already present,
                    // which skips the greeting below. A device is therefore greeted once until the
                    // table is cleared.
                    lock (lldpDevices)
                        lldpDevices.Add(lldpDevice.tableKey, lldpDevice);
                    // The greeting is the marker text sent encrypted. A reply that leaves
                    // responseCode equal to this text raises onNewActiveCPU501Detected in
                    // PayloadHandler.
                    sendEncryptedMessage(lldpDevice, ISAGRAF_WRKB_ACP);
                }
                catch (ArgumentException)
                { }
            }
        }

        #endregion

        #region ACP_logic

        public void startACPListener()
        {
            if (acpCommunicator != null && acpCommunicatorStarts == false)
            {
                acpCommunicatorStarts = true;
                Task.Factory.StartNew(() => startACPListenerSync());
            }
            else
                logger.LogWrite(LogWriter.logLevel.Debug, "+++ startACPListener() error: acpCommunicator is null +++");
        }
        /// <summary>
        /// localMAC must already be set by initPacketDevice, because it fills the destination in
        /// this filter.
        /// </summary>
        private void startACPListenerSync()
        {
            // Compile the filter
            using (BerkeleyPacketFilter filter = acpCommunicator.CreateFilter(string.Format(acpPacketFilter, localMAC)))
            {
                // Set the filter
                acpCommunicator.SetFilter(filter);
            }
            logger.LogWrite(LogWriter.logLevel.Debug, "+++ startACPListener() +++");
            // Retrieve the packets
            acpCommunicator.ReceivePackets(0, ACPPacketHandler);
        }
        public void stopACPListener()
        {
            if (acpCommunicator != null)
            {
                if (acpCommunicatorStarts == true)
                {
                    acpCommunicator.Break();
                    acpCommunicatorStarts = false;
                    logger.LogWrite(LogWriter.logLevel.Debug, "+++ stopACPListener() +++");
                }
            }
        }

        private Packet BuildACPPacket(CPU50x_LLDPDevice dest, byte[] data)
        {
            return BuildACPPacket(dest.MAC, dest.ipv4, data);
        }

        private Packet BuildACPPacket(MacAddress destMAC, IpV4Address destIP, byte[] data)
        {
            // EtherType None leaves the type to be taken from the IPv4 layer that follows when the
            // packet is built.
            EthernetLayer ethernetLayer =
                new EthernetLayer
                {
                    Source = localMAC,
                    Destination = destMAC,
                    EtherType = EthernetType.None,
                };

            // Protocol 255 matches the ip proto 0xff in the ACP capture filter. With no options
            // the IPv4 header is 20 bytes, so a 256-byte payload gives the 290-byte frames that
            // the filter expects of replies.
            IpV4Layer ipV4Layer =
                new IpV4Layer
                {
                    Source = localIP,
                    CurrentDestination = destIP,
                    Fragmentation = IpV4Fragmentation.None,
                    HeaderChecksum = null, // Will be filled automatically.
                    Identification = 0,
                    Options = IpV4Options.None,
                    Protocol = (IpV4Protocol)255,
                    Ttl = 255,
                    TypeOfService = 0,
                };

            PayloadLayer payLoadLayer =
                new PayloadLayer
                {
                    Data = new Datagram(data),
                };

            PacketBuilder builder = new PacketBuilder(ethernetLayer, ipV4Layer, payLoadLayer);

            return builder.Build(DateTime.Now);
        }

        private void ACPPacketHandler(Packet packet)
        {
            // The capture filter passes only IPv4 frames of protocol 255, so the IPv4 layer is
            // read directly.
            EthernetDatagram ethernet = packet.Ethernet;//SourceMac
            IpV4Datagram ip = packet.Ethernet.IpV4;//SourceIP
            Datagram payload = ip.Payload;
            logger.LogWrite(LogWriter.logLevel.Debug, "<<< length:" + packet.Length + " sender MAC: " + ethernet.Source.ToString() + 
                " Sender IP: " + ip.Source.ToString() + " Protocol: " + ip.Protocol);
            // Only a 256-byte payload reaches PayloadHandler, with udp false, which is handed on
            // to any device it creates from this packet.
            if (payload.Length == payloadSize)
            {
                PayloadHandler(payload.ToMemoryStream().ToArray(),
                                            ethernet.Source,
                                            ip.Source,
                                            false);
            }
            else
                logger.LogWrite(LogWriter.logLevel.Debug, "+++ Encrypted input packet length != " + payloadSize.ToString());
        }
        #endregion

        #region UDP_logic
        public void startUDPListener()
        {
            if (udpCommunicator != null && udpCommunicatorStarts == false)
            {
                udpCommunicatorStarts = true;
                Task.Factory.StartNew(() => startUDPListenerSync());
            }
            else
                logger.LogWrite(LogWriter.logLevel.Debug, "+++ startUDPListener() error: udpCommunicator is null +++");
        }
        private void startUDPListenerSync()
        {
            // Compile the filter
            using (BerkeleyPacketFilter filter = udpCommunicator.CreateFilter(string.Format(udpPacketFilter, localMAC)))
            {
                // Set the filter
                udpCommunicator.SetFilter(filter);
            }
            logger.LogWrite(LogWriter.logLevel.Debug, "+++ startUDPListener() +++");

            // Retrieve the packets
            udpCommunicator.ReceivePackets(0, UDPPacketHandler);
        }
        public void stopUDPListener()
        {
            if (udpCommunicator != null)
            {
                if (udpCommunicatorStarts == true)
                {
                    udpCommunicator.Break();
                    udpCommunicatorStarts = false;
                    logger.LogWrite(LogWriter.logLevel.Debug, "+++ stopUDPListener() +++");
                }
            }
        }

        private void sendUDPMessage(string dest_ip, byte[] data)
        {
            using (Socket skt = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                IPEndPoint end = new IPEndPoint(IPAddress.Parse(dest_ip), 6670);
                // A new socket per send, closed after it; sends go to port 6670, the same port the
                // UDP capture filter watches.
                skt.SendTo(data, end);
            }
        }

		private void UDPPacketHandler(Packet packet)
		{
			EthernetDatagram ethernet = packet.Ethernet;//SourceMac
            IpV4Datagram ip = packet.Ethernet.IpV4;//SourceIP
            // Here the 256 bytes are the UDP payload, so the IP and UDP headers are not counted.
            Datagram payload = ip.Udp.Payload;
			logger.LogWrite(LogWriter.logLevel.Debug, "<<< length:" + packet.Length 
				+ " sender MAC: " + ethernet.Source.ToString() 
				+ " Sender IP: " + ip.Source.ToString() 
				+ " Protocol: " + ip.Protocol
				+ " Payload length: " + payload.Length);
			// Same length rule as for ACP; udp true is handed on to any device PayloadHandler
			// creates from this packet.
			if (payload.Length == payloadSize)
            {
				PayloadHandler(payload.ToMemoryStream().ToArray(), 
											ethernet.Source, 
											ip.Source,
											true);
            }
            else
                logger.LogWrite(LogWriter.logLevel.Debug, "+++ Encrypted input packet length != " + payloadSize.ToString());
        }
        #endregion
        #region Specific_logic
        private const string ISAGRAF_WRKB_ACP = "ISaGRAF Workbench ACP";
        /// <summary>
        /// Sends the 21-byte marker text unencrypted, zero-filled to 256 bytes. A reply that starts
        /// with the same marker is the plain greeting that PayloadHandler turns into a table entry.
        /// </summary>
        public void sendBroadcastMessage(MacAddress dest_mac, string dest_ip, bool udp)
        {
            byte[] data = new byte[payloadSize];
            Array.Clear(data, 0, payloadSize);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(ISAGRAF_WRKB_ACP), 0, data, 0, ISAGRAF_WRKB_ACP.Length);            

            if (udp)
            {
                // Build the UDP datagram
                sendUDPMessage(dest_ip, data);
            }
            else
            {
                // Build the ACP packet
                Packet ACPPacket = BuildACPPacket(dest_mac, new IpV4Address(dest_ip), data);

                // Send down the packet
                acpCommunicator.SendPacket(ACPPacket);
            }
        }

        /// <summary>
        /// Chooses by the device's PartitionSupport: the message is either split into numbered
        /// parts or sent whole, in which case it must fit in 256 characters.
        /// </summary>
        public void sendEncryptedMessage(CPU50x_LLDPDevice dest, string message)
        {
            if (dest.PartitionSupport)
                SendPartitionMessage(dest, message);
            else
                SendMessage(dest, message);
        }

        /// <summary>
        /// Splits the message into parts headed "index:totalLength:", each body filling the rest of
        /// the 256 characters. For example, 600 characters give heads "1:600:", "2:600:" and
        /// "3:600:" with bodies of 250, 250 and 100. An empty message sends nothing.
        /// </summary>
        private void SendPartitionMessage(CPU50x_LLDPDevice dest, string message)
        {
            int messLength = message.Length;
            int currentMessage = 1;
            int messCount = 0;

            while (messCount < messLength)
            {
                string head = String.Format("{0}:{1}:", currentMessage, messLength);      
                //Но пакет не может быть больше 256 символов (его размер можно настроить в обе стороны)                       
                int bodyLength = payloadSize - head.Length;
                if (bodyLength > (messLength - messCount))
                {
                    //Если это последнее сообщения и его размер меньше (256 - длина заголовка)
                    bodyLength = (messLength - messCount);
                }
                string splitMes = head + message.Substring(messCount, bodyLength);
                SendMessage(dest, splitMes);

                messCount += bodyLength;
                currentMessage++;
            }
        }

        private void SendMessage(CPU50x_LLDPDevice dest, string message)
        {
            // Longer messages are dropped without being sent or logged. Shorter ones are
            // zero-padded to 256 bytes before encryption.
            if (message.Length > payloadSize) return;

            byte[] plainData = new byte[payloadSize];
            Array.Clear(plainData, 0, payloadSize);
            // Copies message.Length bytes, which equals the ASCII byte count because ASCII encodes
            // each character as one byte.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(message), 0, plainData, 0, message.Length);

            // Encrypts with the destination's own Blowfish crypter in CBC mode. A result that is
            // not exactly 256 bytes is dropped; the listeners here likewise ignore any other size.
            byte[] data = dest.blowfishCrypter.Encrypt_CBC(plainData);
            if (data.Length != payloadSize)
                return;

            logger.LogWrite(LogWriter.logLevel.Debug, ">>> mac:" + dest.MAC.ToString() + ", cmd=" + message);
            // The request is recorded before sending, so it is already in place when the reply
            // arrives on a capture thread.
            dest.setLastRequest(message);

            if (dest.useUdp)
            {
                // Build the UDP datagram
                sendUDPMessage(dest.ipv4.ToString(), data);
            }
            else
            {
                // Build the ACP packet
                Packet ACPPacket = BuildACPPacket(dest, data);
                // Send down the packet
                acpCommunicator.SendPacket(ACPPacket);
            }
        }
		private void PayloadHandler(byte[] data, MacAddress sourceMAC, IpV4Address sourceIP, bool udp)
        {
            // NUL padding is removed before the marker test. For an encrypted packet this string
            // serves only that test, and the raw bytes are decrypted below.
            string decryptedMessage = Encoding.ASCII.GetString(data).Replace("\0", string.Empty);
            if (decryptedMessage.StartsWith(ISAGRAF_WRKB_ACP))
            {
                logger.LogWrite(LogWriter.logLevel.Debug, "<<< plain message from mac=" + sourceMAC.ToString() + ", message=" + decryptedMessage);
                // A plain greeting creates a new device whose transport follows the udp flag. An
                // existing entry with the same key stays in place, because Add throws and the
                // greeting is skipped.
                CPU50x_LLDPDevice dev = new CPU50x_LLDPDevice(sourceMAC, sourceIP, decryptedMessage, udp, false);
                if (dev.IsValid)
                { 
                    try
                    {
                        lock (lldpDevices)
                            lldpDevices.Add(dev.tableKey, dev);
                        sendEncryptedMessage(dev, ISAGRAF_WRKB_ACP);
                    }
                    catch (ArgumentException)
                    { }
                }
            }
            else
            {
				// The key is the sender's MAC text followed by its IP text, so a reply matches
				// only an entry whose tableKey is built the same way. Replies from unknown senders
				// are dropped.
				string keyToSearch = sourceMAC.ToString()+sourceIP.ToString();
				CPU50x_LLDPDevice dev;
				bool known;
				// Only the lookup holds the lock. Decryption and event raising run outside it, on
				// the capture thread.
				lock (lldpDevices)
					known = lldpDevices.TryGetValue(keyToSearch, out dev);
				if (known)
                {
                    byte[] decryptedData = dev.blowfishCrypter.Decrypt_CBC(data);
                    string decryptedAnswer = Encoding.ASCII.GetString(decryptedData).Replace("\0", string.Empty);

                    logger.LogWrite(LogWriter.logLevel.Debug, "<<< mac=" + dev.MAC.ToString() + ", answer=" + decryptedAnswer);
                    // responseCode is read after this call, which records the decrypted answer on
                    // the device.
                    dev.setLastResponse(decryptedAnswer);

                    // A reply matching the marker raises the discovery event and anything else
                    // raises the answer event. Both pass only the table key, which getCPU turns
                    // back into the device.
                    if (dev.responseCode == ISAGRAF_WRKB_ACP)
                        onNewActiveCPU501Detected(this, dev.tableKey);
                    else
                        onCPU501AnswerReceived(this, dev.tableKey);
                }
            }
        }
        #endregion
    }
}
