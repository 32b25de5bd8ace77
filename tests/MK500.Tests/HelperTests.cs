/*
 * Checks the Functions address and mask rules, address-to-number conversion, concurrent logging
 * through LogWriter, and that Mediator passes the same event args to each subscriber.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using fallover;
using MK500IODevices;
using Xunit;

namespace MK500.Tests
{
    public class HelperTests
    {
        [Theory]
        [InlineData("192.168.1.10", true)]
        [InlineData("223.255.255.254", true)]
        [InlineData("0.1.2.3", false)]
        [InlineData("127.0.0.1", false)]
        [InlineData("224.0.0.1", false)]
        [InlineData("not an ip", false)]
        public void AddressRules(string ip, bool acceptable)
        {
            uint value;
            // Accepts unicast addresses up to 223.255.255.254. Rejects a zero first octet,
            // loopback, multicast, and text that is not an address.
            Assert.Equal(acceptable, new Functions().isIpAcceptible(ip, out value));
        }

        [Theory]
        [InlineData("255.255.255.0", true)]
        [InlineData("255.255.255.255", true)]
        [InlineData("255.0.255.0", false)]
        [InlineData("0.0.0.0", false)]
        public void MaskRules(string mask, bool acceptable)
        {
            uint value;
            // Masks must be contiguous ones: all ones passes, no ones fails.
            Assert.Equal(acceptable, new Functions().isIpMaskAcceptible(mask, out value));
        }

        [Fact]
        public void AddressToNumber()
        {
            Functions functions = new Functions();
            // 192·2^24 + 168·2^16 + 1·256 + 10 = 3232235786. The mask gives 2^32 − 256 =
            // 4294967040, and unparsable input gives 0.
            Assert.Equal(3232235786u, functions.convertIptoULong("192.168.1.10"));
            Assert.Equal("4294967040", functions.convetIptoULongAsString("255.255.255.0"));
            Assert.Equal(0u, functions.convertIptoULong("x"));
        }

        [Fact]
        public void LogLineLandsBesideAssembly()
        {
            // A fresh marker keeps lines from earlier runs from matching.
            string marker = Guid.NewGuid().ToString();
            LogWriter logger = LogWriter.SingletonPoint;
            // The listener threads log at the same time; each line must land.
            Parallel.For(0, 50, i => logger.LogWrite(LogWriter.logLevel.Debug, marker + " " + i));

            string file = Path.Combine(Path.GetDirectoryName(typeof(LogWriter).Assembly.Location),
                                       DateTime.Now.ToString("yyyy_MM_dd") + "_log.txt");
            string text = File.ReadAllText(file);
            for (int i = 0; i < 50; i++)
                Assert.Matches(@"(?m)\|  \d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}  \|: " + marker + " " + i + "\r?$", text);
        }

        [Fact]
        public void MediatorRelaysTheSameArgs()
        {
            Mediator mediator = new Mediator();
            FailoverDataEventArgs data = new FailoverDataEventArgs { IP = "169.254.10.3" };
            int raised = 0;
            // Each handler sets its own bit, so 7 means all three fired. This shows which handlers
            // fired, not how often.
            mediator.onSendDataToACP += (s, e) => { Assert.Same(data, e); raised |= 1; };
            mediator.onAckDataFromACP += (s, e) => { Assert.Same(data, e); raised |= 2; };
            mediator.onSendDataToCPU += (s, e) => { Assert.Same(data, e); raised |= 4; };

            mediator.sendDataToACP(data);
            mediator.ackDataFromACP(data);
            mediator.sendDataToCPU(data);
            Assert.Equal(7, raised);
        }
    }
}
