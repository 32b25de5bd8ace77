/*
 * Maps the Pcap.Net capture API onto SharpPcap. Each Open makes its own LibPcapLiveDevice, filters
 * travel as expression text that is checked and then set on the device, and ReceivePackets polls
 * GetNextPacket until it reaches the count, meets an error or sees Break.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using LinkLayers = PacketDotNet.LinkLayers;
using PcapDotNet.Packets;
using PcapDotNet.Packets.IpV4;
using SharpPcap;
using SharpPcap.LibPcap;

namespace PcapDotNet.Core
{
    public delegate void HandlePacket(Packet packet);

    public enum SocketAddressFamily
    {
        Unspecified,
        Internet
    }

    public enum DataLinkKind
    {
        Other,
        Ethernet
    }

    [Flags]
    public enum PacketDeviceOpenAttributes
    {
        None = 0,
        Promiscuous = 1
    }

    public class SocketAddress
    {
        public SocketAddressFamily Family { get; protected set; }
    }

    public class IpV4SocketAddress : SocketAddress
    {
        public IpV4Address Address { get; private set; }

        internal IpV4SocketAddress(IpV4Address address)
        {
            Family = SocketAddressFamily.Internet;
            Address = address;
        }
    }

    public class DeviceAddress
    {
        public SocketAddress Address { get; private set; }

        internal DeviceAddress(Sockaddr address)
        {
            if (address != null && address.ipAddress != null && address.ipAddress.AddressFamily == AddressFamily.InterNetwork)
                Address = new IpV4SocketAddress(new IpV4Address(address.ipAddress));
            else
                Address = new SocketAddress();
        }
    }

    public abstract class PacketDevice
    {
        public abstract string Name { get; }

        public abstract PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout);
    }

    /// <summary>A capture device of this machine; its Name is the interface name.</summary>
    public class LivePacketDevice : PacketDevice
    {
        private PcapInterface pcapInterface;

        private LivePacketDevice(PcapInterface pcapInterface)
        {
            this.pcapInterface = pcapInterface;
        }

        public static IList<LivePacketDevice> AllLocalMachine
        {
            get { return PcapInterface.GetAllPcapInterfaces().Select(i => new LivePacketDevice(i)).ToList(); }
        }

        public override string Name { get { return pcapInterface.Name; } }

        public ReadOnlyCollection<DeviceAddress> Addresses
        {
            get { return pcapInterface.Addresses.Select(a => new DeviceAddress(a.Addr)).ToList().AsReadOnly(); }
        }

        /// <summary>Each call opens a capture handle of its own.</summary>
        public override PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout)
        {
            LibPcapLiveDevice device = new LibPcapLiveDevice(pcapInterface);
            device.Open(new DeviceConfiguration
            {
                Snaplen = snapshotLength,
                ReadTimeout = readTimeout,
                Mode = (attributes & PacketDeviceOpenAttributes.Promiscuous) != 0 ? DeviceModes.Promiscuous : DeviceModes.None,
            });
            return new PacketCommunicator(device);
        }
    }

    public struct DataLink
    {
        public DataLinkKind Kind { get; internal set; }
    }

    public class BerkeleyPacketFilter : IDisposable
    {
        internal string Expression { get; private set; }

        internal BerkeleyPacketFilter(string expression)
        {
            string error;
            if (!PcapDevice.CheckFilter(expression, out error))
                throw new ArgumentException(error, "expression");
            Expression = expression;
        }

        /// <summary>
        /// This Dispose frees nothing, because the stub's filter keeps only its text; in Pcap.Net
        /// the filter holds a compiled program, which Dispose releases.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PacketCommunicator
    {
        private LibPcapLiveDevice device;
        private volatile bool breakRequested;

        internal PacketCommunicator(LibPcapLiveDevice device)
        {
            this.device = device;
        }

        public DataLink DataLink
        {
            get { return new DataLink { Kind = device.LinkType == LinkLayers.Ethernet ? DataLinkKind.Ethernet : DataLinkKind.Other }; }
        }

        public BerkeleyPacketFilter CreateFilter(string expression)
        {
            return new BerkeleyPacketFilter(expression);
        }

        public void SetFilter(BerkeleyPacketFilter filter)
        {
            device.Filter = filter.Expression;
        }

        /// <summary>
        /// Hands each packet to the callback until count packets came (0: no limit) or Break() is
        /// called; Break() ends it at once, before the loop starts or while it waits for a packet.
        /// </summary>
        public void ReceivePackets(int count, HandlePacket callback)
        {
            // This stub's ReceivePackets returns nothing, while Pcap.Net's returns a result that
            // tells whether it ended on the count, a break or a timeout.
            int received = 0;
            GetPacketStatus status = GetPacketStatus.ReadTimeout;
            while (!breakRequested && (count <= 0 || received < count) && status != GetPacketStatus.Error)
            {
                PacketCapture capture;
                status = device.GetNextPacket(out capture);
                if (status == GetPacketStatus.PacketRead && !breakRequested)
                {
                    received++;
                    callback(new Packet(capture.Data.ToArray()));
                }
            }
            breakRequested = false;
        }

        [DllImport("wpcap")]
        private static extern void pcap_breakloop(PcapHandle handle);

        /// <summary>libpcap wakes a read blocked in pcap_next_ex, which no read timeout does on Linux.</summary>
        public void Break()
        {
            breakRequested = true;
            pcap_breakloop(device.Handle);
        }

        public void SendPacket(Packet packet)
        {
            device.SendPacket(packet.Buffer);
        }
    }
}
