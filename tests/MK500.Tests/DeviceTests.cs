/*
 * Checks CPU50x_LLDPDevice against frames and answers made by the Frames helper. The tests cover
 * which LLDP frames and plain answers give a valid device, how the table key is formed, the row
 * createTableItem builds, and the port aliases and capabilities each product code reports. Devices
 * are constructed directly, so no adapter or PcapHandler takes part.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MK500IODevices;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using Xunit;

namespace MK500.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void ValidLldpFrameGivesDeviceAndKey()
        {
            CPU50x_LLDPDevice cpu = new CPU50x_LLDPDevice(Frames.Lldp(CPU50x_LLDPDevice.CPU503), false);

            Assert.True(cpu.IsValid);
            Assert.Equal(Frames.Mac + Frames.Ip, cpu.tableKey);
            Assert.Equal(120, cpu.TTL);
            // The expected key joins the vendor and revision numbers, as 0x-prefixed eight-digit
            // hex, with the product code and serial, in the same order CpuStandIn uses to build
            // its Blowfish key.
            Assert.Equal("0x00000ABC1005031200x0000010277", cpu.getBfshKey());
            // A device known only from LLDP is expected to give no table row.
            Assert.Null(cpu.createTableItem());
        }

        [Theory]
        [InlineData(CPU50x_LLDPDevice.CPU502, "eth2", Frames.Mac)]
        [InlineData(CPU50x_LLDPDevice.MK544, "eth0", Frames.Mac)]
        [InlineData(CPU50x_LLDPDevice.CPU502, "eth1", "02:00:00:00:05:04")]
        public void LldpFrameIsDropped(string product, string port, string portMac)
        {
            // The three rows each vary one input given to Frames.Lldp: the port name, the product
            // code, or the port's MAC.
            Assert.False(new CPU50x_LLDPDevice(Frames.Lldp(product, port, portMac), false).IsValid);
        }

        [Fact]
        public void SignedPlainAnswerIsAcceptedAndBadSignRefused()
        {
            string product = CPU50x_LLDPDevice.CPU501;
            MacAddress sender = new MacAddress("02:00:00:00:09:09");
            CPU50x_LLDPDevice cpu = new CPU50x_LLDPDevice(sender, new IpV4Address(Frames.Ip),
                                                          Frames.PlainAnswer(product, Frames.Sign(product)), true);
            Assert.True(cpu.IsValid);
            Assert.True(cpu.PartitionSupport);
            Assert.Equal(new MacAddress(Frames.Mac), cpu.MAC);
            // The key is built from the sending MAC, not from the MAC read out of the answer,
            // which the MAC property holds.
            Assert.Equal(sender + Frames.Ip, cpu.tableKey);

            // A sign computed over different text must make the device invalid.
            string badSign = Frames.Sign(product, "ISaGRAF Workbench ACX");
            Assert.False(new CPU50x_LLDPDevice(sender, new IpV4Address(Frames.Ip), Frames.PlainAnswer(product, badSign), true).IsValid);
        }

        [Fact]
        public void TableItemOfIdAnswer()
        {
            ListViewItem item = Frames.Answered(CPU50x_LLDPDevice.CPU502, true).createTableItem();

            // The expected cells follow MainForm's column order, with the first cell empty.
            Assert.Equal(new[] { "", "CPU502", "169.254.10.3|169.254.10.1", "10.0.0.3|10.0.0.1", "77", "Resource1", "Да", "Да" },
                         item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            // Only the second argument of Frames.Answered differs between this gray row and the
            // row checked below it.
            Assert.Equal(Color.Gray, item.BackColor);
            Assert.Equal(Frames.Mac + Frames.Ip, item.Name);
            Assert.NotEqual(Color.Gray, Frames.Answered(CPU50x_LLDPDevice.CPU502, false).createTableItem().BackColor);
        }

        [Fact]
        public void Cpu503PortsAndModules()
        {
            CPU50x_LLDPDevice cpu = Frames.Answered(CPU50x_LLDPDevice.CPU503, false);
            cpu.setExtsProductCode(2, CPU50x_LLDPDevice.MK544);
            cpu.setExtsProductCode(3, CPU50x_LLDPDevice.MK546);

            Assert.Equal("SFP", cpu.getEthAlias("eth_1"));
            Assert.Equal("L1-ETH2", cpu.getEthAlias("eth_10"));
            Assert.Equal("R1-PORT1", cpu.getEthAlias("eth_13"));
            Assert.Equal("R1-2", cpu.getEthAlias("eth_14"));
            // A port name with no alias comes back unchanged.
            Assert.Equal("eth_5", cpu.getEthAlias("eth_5"));
            Assert.True(cpu.isEthAcceptsPowerlink("eth_13"));
            Assert.False(cpu.isEthAcceptsPowerlink("eth_9"));
            // After clearing, a port that took Powerlink no longer does.
            cpu.clearCPU503PowerlinkEthNames();
            Assert.False(cpu.isEthAcceptsPowerlink("eth_13"));
            Assert.True(cpu.isDeviceSupportsOpcUa());
        }

        [Fact]
        public void PortsAndCapabilitiesByProduct()
        {
            CPU50x_LLDPDevice cpu502 = Frames.Answered(CPU50x_LLDPDevice.CPU502, false);
            Assert.Equal("ETH2", cpu502.getEthAlias("eth_3"));
            Assert.Equal("eth_9", cpu502.getEthAlias("eth_9"));
            Assert.True(cpu502.isEthAcceptsPowerlink("eth_3"));
            Assert.False(cpu502.isEthAcceptsPowerlink("eth_2"));
            Assert.True(cpu502.isDeviceSupportsPowerlink());
            Assert.True(cpu502.isDeviceHasIsagraf());
            Assert.True(cpu502.isStaticRoutesEnabled());
            Assert.False(cpu502.isDeviceSupportsOpcUa());
            Assert.True(cpu502.getIsFailoverSupports());
            Assert.Equal("CPU502", cpu502.getCPUTypeName());
            Assert.Equal("77", cpu502.getSerialNumber());

            CPU50x_LLDPDevice cpu501 = Frames.Answered(CPU50x_LLDPDevice.CPU501, false);
            Assert.False(cpu501.isDeviceSupportsPowerlink());
            Assert.False(cpu501.isEthAcceptsPowerlink("eth_1"));

            CPU50x_LLDPDevice lldpOnly = new CPU50x_LLDPDevice(Frames.Lldp(CPU50x_LLDPDevice.CPU545), false);
            Assert.False(lldpOnly.isStaticRoutesEnabled());
            // Without an id answer, the type name and the serial are empty strings.
            Assert.Equal("", lldpOnly.getCPUTypeName());
            Assert.Equal("", lldpOnly.getSerialNumber());
        }
    }
}
