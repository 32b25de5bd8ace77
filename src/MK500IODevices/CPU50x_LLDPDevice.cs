/*
 * Builds a record of one controller on the network from either a received LLDP frame or a text
 * reply to a discovery request, and keeps that record's identity, capabilities and last exchange
 * with the device. The LLDP constructor walks the frame's TLVs and fills MAC, IP, TTL and the
 * identity fields, then keys a Blowfish cipher from them. The request constructor splits a
 * semicolon list into the same fields and accepts the device only if an encrypted signature
 * decrypts correctly. Replies recorded through setLastRequest and setLastResponse fill idData,
 * which createTableItem and the getters read. Lookup tables built by initCPUParameters map product
 * codes to port aliases and Powerlink-capable ports.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

using BlowFishCS;

namespace MK500IODevices
{
    /// <summary>
    /// One discovered device; IsValid tells callers whether the frame or reply passed every check,
    /// and every other property is only meaningful when it is true.
    /// </summary>
    public class CPU50x_LLDPDevice
    {
        /// <summary>
        /// Payload of the Ethernet frame being parsed; it is only assigned by the LLDP constructor.
        /// </summary>
        private Datagram datagram;
        /// <summary>
        /// Cipher keyed from the device identity by initBfch; it stays null until an End of LLDPDU
        /// TLV is seen or a request reply is long enough to parse.
        /// </summary>
        public BlowFish blowfishCrypter;
        //MAC same for any cpu's network adapters
        //vendor id and product code the same for all devices of the same type
        //also connected ext with product id

        public bool IsValid { get; private set; }

        //product codes
        public const string CPU501 = "100501022";
        public const string CPU502 = "100502142";
        public const string CPU503 = "100503120";
        public const string CPU545 = "100545010";
        public const string MK544 = "100544040";
        public const string MK546 = "100546010";
        public const string CPU542_imx6 = "100542140";

        /// <summary>
        /// Sets of decimal product-code strings, filled by initCPUParameters and compared against
        /// ProductCode as plain strings.
        /// </summary>
        public HashSet<string> ProductCodes_dec { get; private set; }
        public HashSet<string> ProductCodesWithIsagraf_dec { get; private set; }
        public HashSet<string> ProductCodesWithPowerlink_dec { get; private set; }

        //eth names
        public HashSet<string> UplinkInterfaceName { get; private set; }
        /// <summary>
        /// Per product code, maps internal port names such as "eth_2" to the labels shown to the
        /// user.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> EthNames { get; private set; }
        /// <summary>
        /// Per product code, the internal port names that accept Powerlink; the CPU503 set starts
        /// empty and is filled by setExtsProductCode.
        /// </summary>
        public Dictionary<string, HashSet<string>> PowerlinkEthNames { get; private set; }
        /// <summary>
        /// Per extension module product code, maps a channel number from 1 up to its port labels.
        /// </summary>
        public Dictionary<string, Dictionary<int, string>> ExtEthNames { get; private set; }

        //exts prefixes
        public Dictionary<int, string> ExtsPrefixes { get; private set; }

        //exts eth count
        public Dictionary<string, uint> ExtsEths { get; private set; }

        //exts CPU503 presents
        private Dictionary<int, string> ExtsPresents;

        //device params
        public MacAddress          MAC    { get; private set; }
        public IpV4Address         ipv4   { get; private set; }
        public string              tableKey { get; private set; }
        public int                 TTL    { get; private set; }
        public bool                useUdp { get; private set; }
        public string VendorID         { get; private set; }
        public string ProductCode      { get; private set; }
        public string RevisionNumber   { get; private set; }
        public string SerialNumber     { get; private set; }
        public string FailoverSupport  { get; private set; }
        public string PowerlinkSupport { get; private set; }
        public bool   PartitionSupport { get; private set; }
        //id data containts (if was successfully queried)
        public List<string> idData { get; private set; }
        /// <summary>
        /// Minimum number of fields, after the leading field is dropped, for a reply to count as
        /// full identity data.
        /// </summary>
        public const int idDataCount = 24;
        /// <summary>
        /// One more than idDataCount, because the request constructor also needs the signature
        /// field.
        /// </summary>
        public const int idPlainDataCount = idDataCount + 1;
        public const int idDataNameIndex = 1;
        public const int idDataVendorIDIndex = 4;
        public const int idDataProductCodeIndex = 5;
        public const int idDataRevisionNumberIndex = 6;
        public const int idDataSerialIndex = 7;
        public const int idDataFOSupportIndex = 8;
        public const int idDataEth0IPIndex = 9;
        public const int idDataEth0GatewayIndex = 11;
        public const int idDataEth0MACIndex = 12;
        public const int idDataEth1IPIndex = 16;
        public const int idDataEth1GatewayIndex = 18;
        public const int idDataResourseNameIndex = 23;
        public const int idDataPowelinkSupportIndex = 24;
        public const int idDataSignIndex = 24;
        public const int idDataPartitionSupportIndex = 26;

        //tcp communication with device data
        public string    lastRequest { get; private set; }
        public string    lastResponseFull { get; private set; }
        public string    responseCode { get; private set; }
        public List<string>  responseArgs { get; private set; }

        //iterations parts part
        public int IterPart { get; set; }
        public int MessageSize { get; set; }
        public int ArrivedSize { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// A CPU503 takes up to 4 extension slots with up to 4 ports each, so a slot's ports are
        /// numbered slot*4+1 to slot*4+4.
        /// </summary>
        public const int CPU503_maxExts = 4;
        public const int CPU503_maxEthInExt = 4;

        //device LLDP constructor
        public CPU50x_LLDPDevice(Packet packet, bool udp, bool verbose=false)
        {
            // Both lists are created before any early return, so callers can read them even when
            // IsValid is false.
            idData       = new List<string>();
            responseArgs = new List<string>();
            useUdp = udp;
            initCPUParameters();


            //check if LLDP packet
            if (packet.Ethernet.EtherType != EthernetType.Lldp)
            {
                IsValid = false;
                return;
            }

            //parse LLDP datagram
            datagram = packet.Ethernet.Payload;
            MAC = packet.Ethernet.Source;
            if (verbose)
                Console.WriteLine("from " + MAC.ToString() + " to " + packet.Ethernet.Destination.ToString() + ", payload length=" + datagram.Length);

            // iter is the read offset into the payload and lenpayload the bytes still unread; each
            // TLV takes a 2-byte header plus its value.
            int iter = 0;
            int lenpayload = datagram.Length;
            while (lenpayload >= 2)
            {
                DataSegment type_len = datagram.Subsegment(iter, 2);
                // The header packs a 7-bit type and a 9-bit length. For example, bytes 0x02 0x07
                // give type 0x02>>1 = 1 and length (0x07 + 0x02*256) & 511 = 7.
                int type = type_len[0] >> 1;
                int len  = (type_len[1] + type_len[0]*256) & 511;
                iter       += 2;
                lenpayload -= 2;
                // A TLV whose stated length runs past the payload is skipped unparsed; lenpayload
                // then goes negative below and the loop ends.
                if (lenpayload >= len)
                {
                    DataSegment val = datagram.Subsegment(iter, len);
                    string  value = "";
                    switch (type)
                    {
                        // Only an End TLV sets IsValid to true, and the cipher key is built here
                        // from the identity fields read earlier in the frame; a frame with no End
                        // TLV stays invalid.
                        case 0:     //End of LLDPDU
                            value = "End of LLDPDU";
                            initBfch();
                            IsValid = true;
                            break;
                        case 1:     //Chassis Id
                            // The first value byte is the subtype and the rest is the MAC address.
                            if (val[0] == 4)     //if subtype - MAC address
                            {
                                string mac_str = val.Subsegment(1, len - 1).ToHexadecimalString();
                                // Puts a colon after every two hex digits and keeps the first 17
                                // characters, so "001122334455" becomes "00:11:22:33:44:55".
                                mac_str = Regex.Replace(mac_str, ".{2}", "$0:").Substring(0, 17);
                                MacAddress cpu_mac = new MacAddress(mac_str);
                                value = cpu_mac.ToString();
                            }
                            else
                            {
                                value = "Unknown Chassis Id subtype";
                            }
                            break;
                        case 2:     //Port Id
                            if (val[0] == 3)     //if subtype - MAC address
                            {
                                string mac_str = val.Subsegment(1, len - 1).ToHexadecimalString();
                                mac_str = Regex.Replace(mac_str, ".{2}", "$0:").Substring(0, 17);
                                MacAddress cpu_mac = new MacAddress(mac_str);
                                value = cpu_mac.ToString();
                                // The port MAC must equal the frame's source MAC, otherwise the
                                // whole frame is rejected.
                                if (cpu_mac != MAC)
                                {
                                    if (verbose) Console.WriteLine(" -- bad device: inconsistent MAC");
                                    IsValid = false;
                                    return;
                                }
                            }
                            else
                            {
                                value = "Unknown Port Id subtype";
                            }
                            break;
                        case 3:     //TTL
                            if (len >= 2)
                            {
                                // TTL is a big-endian 16-bit value: bytes 0x00 0x78 give 120.
                                int ttl = val[1] + val[0] * 256;
                                value = ttl.ToString();
                                TTL = ttl;
                            }
                            else
                            {
                                value = "Bad TTL value";
                            }
                            break;
                        case 4:     //Port Description
                            value = val.Decode(Encoding.ASCII);
                            // Only frames sent from one of the names in UplinkInterfaceName are
                            // accepted.
                            if (!UplinkInterfaceName.Contains(value))    //if interface is not eth0 or eth1
                            {
                                if (verbose) Console.WriteLine(" -- bad device: interface name not 'eth0' or 'eth1'");
                                IsValid = false;
                                return;
                            }
                            break;
                        case 5:     //System Name
                            value = val.Decode(Encoding.ASCII);
                            break;
                        case 6:     //System Description
                            value = val.Decode(Encoding.ASCII);
                            // Each identity value is read from a "Name=value;" pair in the text; a
                            // missing pair leaves the property unchanged, which is null on a new
                            // object.
                            Match mVID = Regex.Match(value, "VendorID=([xXa-fA-F0-9]+);");
                            if (mVID.Success)
                            {
                                VendorID = mVID.Groups[1].Value;
                            }
                            Match mPC = Regex.Match(value, "ProductCode=([xXa-fA-F0-9]+);");
                            if (mPC.Success)
                            {
                                ProductCode = mPC.Groups[1].Value;
                            }
                            Match mRN = Regex.Match(value, "RevisionNumber=([xXa-fA-F0-9]+);");
                            if (mRN.Success)
                            {
                                RevisionNumber = mRN.Groups[1].Value;
                            }
                            Match mSN = Regex.Match(value, "SerialNumber=([xXa-fA-F0-9]+);");
                            if (mSN.Success)
                            {
                                SerialNumber = mSN.Groups[1].Value;
                            }

                            // A missing or unknown ProductCode rejects the frame; MK544 and MK546
                            // are not in this set, so they are rejected too.
                            if (!ProductCodes_dec.Contains(ProductCode))
                            {
                                if (verbose) Console.WriteLine(" -- bad device product code");
                                IsValid = false;
                                return;
                            }

                            // Support flags can only be known from a later request reply, so they
                            // are marked undefined here.
                            FailoverSupport = "Undefine";
                            PowerlinkSupport = "Undefine";
                            break;
                        case 7:     //System Capabilities
                            value = "System Capabilities don't care for me";
                            break;
                        case 8:     //Management Address
                            // The value must start with an address-string length of 5 and an IPv4
                            // subtype of 1, followed by four address bytes in network order.
                            if (len >= 6 && val[0] == 5 && val[1] == 1)
                            {
                                IpV4Address cpu_ip = val.Subsegment(2, 4).ToMemoryStream().ToArray().ReadIpV4Address(0, Endianity.Big);
                                value = cpu_ip.ToString();
                                ipv4 = cpu_ip;
                            }
                            else
                            {
                                value = "Unknown Management Address";
                            }
                            break;
                        case 127:     //Organization Specific
                            value = "Organization Specific don't care for me";
                            break;
                        default:
                            value = "Unknown field type";
                            break;
                    }

                    if (verbose)
                        Console.WriteLine("    code=" + type + ", len=" + len + ", value=" + value);

                }
                // Advancing happens whether or not the TLV was parsed. After the loop the table
                // key joins MAC and IP; if no Management Address TLV was seen, ipv4 keeps its
                // default value.
                iter += len;
                lenpayload -= len;
            }
            //add table item tableKey 
            tableKey = MAC.ToString() + ipv4.ToString();
        }


        //device udp request constructor
        public CPU50x_LLDPDevice(MacAddress mac, IpV4Address ip, string message, bool udp, bool verbose = false)
        {
            // Builds a device from a discovery reply: message is a semicolon-separated list, and
            // mac and ip come from the reply's sender.
            idData = new List<string>();
            responseArgs = new List<string>();
            useUdp = udp;
            initCPUParameters();

            List<string> dataArray = message.Split(';').ToList();
            // The leading field is dropped, so the indices below count from the field after it.
            dataArray.RemoveAt(0);

            // Fewer than 25 fields leaves the device invalid with every identity property unset.
            if (dataArray.Count >= idPlainDataCount)
            {
                TTL               = 0;
                // Vendor and revision arrive as decimal text and are stored as 0x plus 8 hex
                // digits, matching the LLDP form: "1234" becomes "0x000004D2". Convert.ToUInt32
                // throws on non-numeric text.
                VendorID          = String.Format("0x{0:X8}", Convert.ToUInt32(dataArray[idDataVendorIDIndex]));
                ProductCode       = dataArray[idDataProductCodeIndex];
                RevisionNumber    = String.Format("0x{0:X8}", Convert.ToUInt32(dataArray[idDataRevisionNumberIndex]));
                SerialNumber      = dataArray[idDataSerialIndex];
                ipv4              = ip;
                // Partition support is read only when index 26 exists, and "0" gives false.
                if (dataArray.Count >= idDataCount + 3)
                    PartitionSupport = Convert.ToBoolean(Convert.ToUInt32(dataArray[idDataPartitionSupportIndex]));

                // With UDP the MAC comes from field 12 of the message; otherwise the caller's mac
                // is used. The table key below is always built from the caller's mac.
                if (useUdp)
                    MAC = new MacAddress(PcapDotNet.Base.UInt48.Parse(dataArray[idDataEth0MACIndex]));
                else
                    MAC = mac;

                //add table item tableKey 
                tableKey = mac.ToString() + ipv4.ToString();

                // Must run after MAC and the four identity fields are set, because the key and IV
                // are built from them.
                initBfch();

                byte[] encrypt;
                // The base64 signature is field 25 when the message has more than 25 fields and
                // field 24 when it has exactly 25.
                if (dataArray.Count > idPlainDataCount)
                    encrypt = Convert.FromBase64String(dataArray[idPlainDataCount]);
                else
                    encrypt = Convert.FromBase64String(dataArray[idDataSignIndex]);
                // Zero bytes are removed from the decrypted text before it is compared, so padding
                // does not affect the match.
                byte[] decrypt = blowfishCrypter.Decrypt_CBC(encrypt);
                string sign = Encoding.ASCII.GetString(decrypt).Replace("\0", string.Empty);
                // The device is accepted only if the signature decrypts to this exact text, which
                // needs the right identity fields and MAC.
                IsValid = (sign == "ISaGRAF Workbench ACP");
            }
            else
                IsValid = false;
        }

        ~CPU50x_LLDPDevice()
        {

        }

        /// <summary>
        /// Builds all the lookup tables afresh, so each instance owns its own copies, including the
        /// CPU503 Powerlink set that setExtsProductCode changes.
        /// </summary>
        private void initCPUParameters()
        {
            ProductCodes_dec = new HashSet<string>();
            ProductCodes_dec.Add(CPU501);
            ProductCodes_dec.Add(CPU502);
            ProductCodes_dec.Add(CPU503);
            ProductCodes_dec.Add(CPU545);
            ProductCodes_dec.Add(CPU542_imx6);

            ProductCodesWithIsagraf_dec = new HashSet<string>();
            ProductCodesWithIsagraf_dec.Add(CPU501);
            ProductCodesWithIsagraf_dec.Add(CPU502);
            ProductCodesWithIsagraf_dec.Add(CPU503);

            ProductCodesWithPowerlink_dec = new HashSet<string>();
            ProductCodesWithPowerlink_dec.Add(CPU502);
            ProductCodesWithPowerlink_dec.Add(CPU503);
            ProductCodesWithPowerlink_dec.Add(CPU545);
            ProductCodesWithPowerlink_dec.Add(CPU542_imx6);

            UplinkInterfaceName = new HashSet<string>();
            UplinkInterfaceName.Add("eth0");
            UplinkInterfaceName.Add("eth1");

            // Products not listed here, and ports not listed for a product, fall back to the raw
            // name in getEthAlias.
            EthNames = new Dictionary<string, Dictionary<string, string>>
            {
                { CPU501, new Dictionary<string, string>{ {"eth_1", "ETH1"}, {"eth_2", "ETH2"} } },
                { CPU502, new Dictionary<string, string>{ {"eth_1", "Fiber"}, {"eth_2", "ETH1"}, {"eth_3", "ETH2"}, {"eth_4", "ETH3"}, {"eth_5", "ETH4"} } },
                { CPU503, new Dictionary<string, string>{ {"eth_1", "SFP"},   {"eth_2", "ETH1"}, {"eth_3", "ETH2"} } },
                { CPU545, new Dictionary<string, string>{ {"eth_1", "PORT1"} } },
                { CPU542_imx6, new Dictionary<string, string>{ {"eth_1", "Fiber"}, {"eth_2", "ETH1"}, {"eth_3", "ETH2"}, {"eth_4", "ETH3"}, {"eth_5", "ETH4"} } }
            };

            // A product missing from this table never accepts Powerlink on any port in
            // isEthAcceptsPowerlink.
            PowerlinkEthNames = new Dictionary<string, HashSet<string>>
            {
                { CPU502, new HashSet<string>{"eth_3", "eth_4", "eth_5"} },
                { CPU503, new HashSet<string>(){ } },
                { CPU545, new HashSet<string>{"eth_1"} },
                { CPU542_imx6, new HashSet<string>{"eth_3", "eth_4", "eth_5"} }
            };

            ExtEthNames = new Dictionary<string, Dictionary<int, string>>
            {
                { MK546, new Dictionary<int, string>{ {1, "PORT1"} } },
                { MK544, new Dictionary<int, string>{ {1, "ETH1"}, {2, "ETH2"}, {3, "ETH3"}, {4, "ETH4"} } }
            };

            // Label prefix for each CPU503 extension slot; for example, a port in slot 3 is shown
            // as "R1-" plus its channel label.
            ExtsPrefixes = new Dictionary<int, string>
            {
                { 1, "L2-" },
                { 2, "L1-" },
                { 3, "R1-" },
                { 4, "R2-" }
            };

            ExtsEths = new Dictionary<string, uint>
            {
                { MK544, 4 },
                { MK546, 1 }
            };

            // Product code in each CPU503 slot; "0" means no module has been registered for that
            // slot.
            ExtsPresents = new Dictionary<int, string>
            {
                { 1, "0" },
                { 2, "0" },
                { 3, "0" },
                { 4, "0" },
            };
        }

        /// <summary>
        /// The key is the ASCII bytes of getBfshKey; the 8-byte IV is the 6 MAC bytes in network
        /// order followed by two zero bytes.
        /// </summary>
        private void initBfch()
        {
            blowfishCrypter = new BlowFish(Encoding.ASCII.GetBytes(getBfshKey()));
            byte[] iv = new byte[8];
            iv.Write(0, MAC, Endianity.Big);
            iv[6] = 0;
            iv[7] = 0;
            blowfishCrypter.IV = iv;
        }

        /// <summary>
        /// Concatenates the four identity strings in a fixed order; a null part is joined as empty
        /// text.
        /// </summary>
        public string getBfshKey()
        {
            return 
                VendorID        + 
                ProductCode     + 
                RevisionNumber  + 
                SerialNumber;
        }

        /// <summary>
        /// Clearing the full response here means a later read cannot return a reply to the previous
        /// request.
        /// </summary>
        public void setLastRequest(string request)
        {
            lastRequest = request;
            lastResponseFull = "";
        }

        /// <summary>
        /// Splits a reply into a code and its arguments; a reply with the signature code and at
        /// least 24 arguments also replaces idData and the support flags.
        /// </summary>
        public void setLastResponse(string response)
        {
            // Only an empty lastRequest skips parsing; a request that was never set leaves it
            // null, so parsing still runs.
            if (lastRequest != "")
            {
                lastResponseFull = response;
                responseCode = "";
                responseArgs.Clear();
                // For example, "OK;a;b" gives responseCode "OK" and responseArgs ["a","b"], while
                // "OK" alone gives responseCode "OK" and no arguments.
                List<string> reqResponse = new List<string>(lastResponseFull.Split(';'));
                if (reqResponse.Count > 1)
                {
                    responseCode = reqResponse[0];
                    responseArgs = reqResponse.GetRange(1, reqResponse.Count - 1);
                    if (responseCode == "ISaGRAF Workbench ACP" && responseArgs.Count >= idDataCount)
                    {
                        idData = new List<string>(responseArgs);

                        FailoverSupport  = idData[idDataFOSupportIndex];
                        PowerlinkSupport = "0";
                        // With exactly 24 arguments Powerlink support stays "0"; index 24 is read
                        // only when a 25th argument is present.
                        if (responseArgs.Count > idDataCount)
                            PowerlinkSupport = idData[idDataPowelinkSupportIndex];
                    }
                }
                else
                {
                    responseCode = reqResponse[0];
                }
            }
        }

        /// <summary>
        /// Returns null unless idData holds at least 24 fields; otherwise the columns are name,
        /// eth0 IP|gateway, eth1 IP|gateway, serial, resource name, failover and Powerlink, and the
        /// item's own text is left empty.
        /// </summary>
        public ListViewItem createTableItem()
        {
            ListViewItem item = new ListViewItem();
            if (idData.Count >= idDataCount)
            {
                item.SubItems.Add(idData[idDataNameIndex]);
                // IPAddress.Parse throws FormatException if a field is not an address, so bad
                // reply data makes this method throw.
                string eth0PairIpGw =
                IPAddress.Parse(idData[idDataEth0IPIndex]).ToString() + "|" +
                IPAddress.Parse(idData[idDataEth0GatewayIndex]).ToString();
                item.SubItems.Add(eth0PairIpGw);


                string eth1PairIpGw =
                IPAddress.Parse(idData[idDataEth1IPIndex]).ToString() + "|" +
                IPAddress.Parse(idData[idDataEth1GatewayIndex]).ToString();
                item.SubItems.Add(eth1PairIpGw);
                item.SubItems.Add(idData[idDataSerialIndex]);
                item.SubItems.Add(idData[idDataResourseNameIndex]);
                // The flags are shown as "Да" (yes) only when they are exactly "1"; "0" and
                // "Undefine" both show "Нет" (no).
                if (FailoverSupport == "1")
                    item.SubItems.Add("Да");
                else
                    item.SubItems.Add("Нет");
                if (PowerlinkSupport == "1")
                    item.SubItems.Add("Да");
                else
                    item.SubItems.Add("Нет");
                
                // Devices found through a UDP request get a gray row.
                if (useUdp)     //if was founded with udp request
                    item.BackColor = Color.Gray;

                // The item's name is the table key, so the caller can find this device's row by
                // MAC plus IP.
                item.Name = tableKey;
            }
            else
            {
                item = null;
            }

            return item;
        }
        public string getCPUTypeName()
        {
            try
            {
                // When no full reply has been recorded, idData is too short and an empty string is
                // returned instead.
                return idData[idDataNameIndex];
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }
        public string getSerialNumber()
        {
            try
            {
                return idData[idDataSerialIndex];
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }
        /// <summary>
        /// Only the text "1" counts as support, so "Undefine" and "0" are both false.
        /// </summary>
        public bool getIsFailoverSupports()
        {
            return FailoverSupport == "1";
        }
        private bool getIsPowerlinkSupports()
        {
            return PowerlinkSupport == "1";
        }
        public bool isDeviceHasIsagraf()
        {
            return ProductCodesWithIsagraf_dec.Contains(ProductCode);
        }
        public bool isDeviceSupportsPowerlink()
        {
            // Needs both a Powerlink-capable product and a reply that reported support.
            return ProductCodesWithPowerlink_dec.Contains(ProductCode) && getIsPowerlinkSupports();
        }
        public bool isDeviceCPU503()
        {
            return ProductCode == CPU503;
        }
        public bool isDeviceSupportsOpcUa()
        {
            return isDeviceCPU503();
        }
        /// <summary>
        /// Slots outside 1 to 4 are ignored. Registering an MK546 marks the first port of that slot
        /// as Powerlink-capable.
        /// </summary>
        public void setExtsProductCode(int slot, string productCode)
        {
            if (slot >= 1 && slot <= CPU503_maxExts)
            {
                ExtsPresents[slot] = productCode;
                if (productCode == MK546)
                {
                    // The first port of a slot is numbered slot*4+1, so slot 2 gives "eth_9".
                    int ethnum = slot*CPU503_maxEthInExt + 1;
                    PowerlinkEthNames[CPU503].Add("eth_" + ethnum);
                }
            }
        }
        /// <summary>
        /// Entries added by setExtsProductCode build up until this is called, so it should run
        /// before slots are registered again.
        /// </summary>
        public void clearCPU503PowerlinkEthNames()
        {
            PowerlinkEthNames[CPU503].Clear();
        }

        /// <summary>
        /// Maps an internal port name to its label; any name it cannot map is returned unchanged.
        /// </summary>
        public string getEthAlias(string eth_name)
        {
            if (ProductCode != CPU503)      //other products
            {
                string ethalias;
                // TryGetValue only runs when the product is in EthNames, so an unknown product
                // falls back without an exception.
                if (!EthNames.ContainsKey(ProductCode) || !EthNames[ProductCode].TryGetValue(eth_name, out ethalias))     //if product or key not exist
                {
                    return eth_name;
                }
                return ethalias;
            }
            else        //CPU503
            {
                //try to find in CPU503 list
                string ethalias;

                // The CPU's own ports are looked up first; extension ports are tried only when
                // this fails.
                if (EthNames[ProductCode].TryGetValue(eth_name, out ethalias))      //if key founded in list
                {
                    return ethalias;
                }

                //key 'eth_x' not founded, so try to get from exts
                try
                {
                    // The inverse of the numbering in setExtsProductCode: "eth_9" gives id 9, slot
                    // 8/4 = 2 and channel 8%4+1 = 1, so an MK546 in slot 2 is shown as "L1-PORT1".
                    int id = Convert.ToInt32(eth_name.Replace("eth_", ""));
                    // Ids 1 to 4 give slot 0 and ids above 20 give a slot past 4, so both fall
                    // through and return the raw name.
                    int slot = (id - 1) / CPU503_maxEthInExt;
                    int channel = (id - 1) % CPU503_maxEthInExt + 1;
                    if (slot >= 1 && slot <= CPU503_maxExts)
                    {
                        string findext = ExtsPresents[slot];
                        string prifix = ExtsPrefixes[slot];
                        // A slot still holding "0" has no entry in ExtEthNames; that
                        // KeyNotFoundException, like a FormatException from a non-numeric id, is
                        // caught below and the raw name is returned.
                        if (!ExtEthNames[findext].TryGetValue(channel, out ethalias))   //id `channel` not exist in list
                        {
                            ethalias = channel.ToString();        //set default "1", "2", "3", "4"
                        }
                        return prifix+ethalias;
                    }
                }
                catch
                {
                    return eth_name;
                }
                return eth_name;
            }
        }

        //functions what use products names

        public bool isEthAcceptsPowerlink(string eth_name)
        {
            // The name must match exactly, for example "eth_3", as stored in PowerlinkEthNames.
            return PowerlinkEthNames.ContainsKey(ProductCode) && PowerlinkEthNames[ProductCode].Contains(eth_name);
        }
        public bool isStaticRoutesEnabled()
        {
            return isDeviceHasIsagraf();
        }

    }
}
