/*
 * Drives PcapHandler over real capture devices and checks adapter listing, CPU discovery by LLDP
 * and by address broadcast, encrypted command round trips, concurrent answer handling and listener
 * shutdown. Handler events go into blocking collections, so the test thread can wait for them with
 * timeouts. Take turns a timeout into null, so a test can assert that nothing arrived. Listen
 * picks the adapter whose combo text is the pc address and starts the ACP, UDP and optionally LLDP
 * listeners through KeepingScheduler. That scheduler records every task, so shutdown can be
 * checked. xUnit builds a fresh instance per test, and Dispose stops all listeners afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MK500IODevices;
using PcapDotNet.Core;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using Xunit;

namespace MK500.Tests
{
    /// <summary>PcapHandler against the stand-in CPUs of stubs/cpu-network.sh: adapters, discovery, commands, stop.</summary>
    public class DiscoveryTests : IDisposable
    {
        const string pcIp = "169.254.10.1";
        /// <summary>
        /// Device keys are the MAC text followed directly by the IP with no separator, and getCPU
        /// looks devices up by this form.
        /// </summary>
        const string cpu503 = "02:00:00:00:05:03169.254.10.3";
        const string cpu502 = "02:00:00:00:05:02169.254.10.2";
        const string cpu501Ip = "169.254.10.11";
        const string cpu501 = "02:00:00:00:05:01" + cpu501Ip;

        /// <summary>
        /// The PcapHandler constructor fills this with one item per local address. Each item
        /// exposes Text and Value, which Property reads by name.
        /// </summary>
        ComboBox combo = new ComboBox();
        PcapHandler handler;
        /// <summary>
        /// Blocking collections, so the test thread can wait for events raised on listener threads.
        /// </summary>
        BlockingCollection<string> found = new BlockingCollection<string>();
        BlockingCollection<string> answers = new BlockingCollection<string>();
        KeepingScheduler listeners = new KeepingScheduler();

        /// <summary>Runs tasks on the thread pool and keeps them, so a test can wait for the receive loops.</summary>
        class KeepingScheduler : TaskScheduler
        {
            public ConcurrentQueue<Task> Tasks = new ConcurrentQueue<Task>();

            protected override void QueueTask(Task task)
            {
                // Tasks are enqueued before they run and never dequeued, so Tasks also holds
                // finished ones.
                Tasks.Enqueue(task);
                ThreadPool.QueueUserWorkItem(t => TryExecuteTask((Task)t), task);
            }

            /// <summary>
            /// Refusing inline runs keeps every task on a pool thread with this scheduler as
            /// TaskScheduler.Current, even when the caller waits on it.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return false; }

            protected override IEnumerable<Task> GetScheduledTasks() { return Tasks; }
        }

        public DiscoveryTests()
        {
            handler = new PcapHandler(new Form(), combo);
            handler.onNewActiveCPU501Detected += (s, key) => found.Add(key);
            handler.onCPU501AnswerReceived += (s, key) => answers.Add(key);
        }

        public void Dispose()
        {
            // This runs after every test: after tests that never started listeners, and after
            // NothingArrivesAfterStop has already stopped them.
            handler.stopLLDPListener();
            handler.stopACPListener();
            handler.stopUDPListener();
        }

        static object Property(object item, string name)
        {
            // The combo items' type is not named here, so their properties are read by name. A
            // missing property throws.
            return item.GetType().GetProperty(name).GetValue(item);
        }

        /// <summary>The listener's own task runs on listeners, as StartNew takes the current scheduler.</summary>
        void Start(Action start)
        {
            // Wait returns when the start method returns, not when the receive loop it spawned
            // ends.
            Task.Factory.StartNew(start, CancellationToken.None, TaskCreationOptions.None, listeners).Wait();
        }

        void Listen(bool lldp)
        {
            // First throws if no adapter carries the pc address. Value is the device index passed
            // to initPacketDevice.
            object item = combo.Items.Cast<object>().First(i => (string)Property(i, "Text") == pcIp);
            Assert.True(handler.initPacketDevice((int)Property(item, "Value"), pcIp));
            Start(handler.startACPListener);
            Start(handler.startUDPListener);
            Thread.Sleep(300);    // ACP listens before the first LLDP frame's handshake is answered
            if (lldp)
                Start(handler.startLLDPListener);
        }

        string[] Take(BlockingCollection<string> events, int count, int ms = 10000)
        {
            string key;
            // Each slot waits up to ms for one event and holds null on timeout. So Take(found, 2)
            // can block for twice ms, and a trailing null asserts that nothing more came.
            return Enumerable.Range(0, count).Select(i => events.TryTake(out key, ms) ? key : null).ToArray();
        }

        [Fact]
        public void AdapterComboHoldsEachAddressWithDeviceIndex()
        {
            var items = combo.Items.Cast<object>().Select(i => Property(i, "Text") + "@" + Property(i, "Value")).ToList();
            // Value is the device's position in LivePacketDevice.AllLocalMachine. A device name
            // that is not present gives -1.
            int bridge = LivePacketDevice.AllLocalMachine.Select(d => d.Name).ToList().IndexOf("mk500br");

            Assert.Contains(pcIp + "@" + bridge, items);
            Assert.Contains("127.0.0.1@" + LivePacketDevice.AllLocalMachine.Select(d => d.Name).ToList().IndexOf("lo"), items);
        }

        [Fact]
        public void LldpFindsBothCpusThatSendIt()
        {
            Listen(true);

            // The results are sorted because the two CPUs' frames arrive in no fixed order.
            Assert.Equal(new[] { cpu502, cpu503 }, Take(found, 2).OrderBy(k => k));
            Assert.Equal("CPU503", handler.getCPU(cpu503).getCPUTypeName());
            Assert.Equal("Res502", handler.getCPU(cpu502).idData[CPU50x_LLDPDevice.idDataResourseNameIndex]);
            Assert.True(handler.getCPU(cpu503).isDeviceSupportsPowerlink());
            // A CPU that sends no LLDP frame is not in the table.
            Assert.Null(handler.getCPU(cpu501));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FindsCpuByAddressAndCommandsIt(bool udp)
        {
            // With LLDP off, the broadcast is the only way this CPU can be found.
            Listen(false);
            handler.sendBroadcastMessage(new MacAddress("FF:FF:FF:FF:FF:FF"), cpu501Ip, udp);

            Assert.Equal(new[] { cpu501 }, Take(found, 1));
            CPU50x_LLDPDevice cpu = handler.getCPU(cpu501);
            // useUdp follows the transport that the discovery used.
            Assert.Equal(udp, cpu.useUdp);
            Assert.Equal("5013", cpu.getSerialNumber());

            string command = "set specials;" + new string('x', 300);
            handler.sendEncryptedMessage(cpu, command);
            // The second slot must time out: one command gives exactly one answer event, keyed by
            // the device's MAC plus IP.
            Assert.Equal(new[] { cpu501, null }, Take(answers, 2, 2000));
            // The answer's first field repeats the command name without its arguments.
            Assert.Equal("set specials", cpu.responseCode);
            Assert.Equal(new[] { "ok" }, cpu.responseArgs);
        }

        [Fact]
        public void CpusAnsweringOnSeveralListenersAtOnceAreAllKept()
        {
            // This is the private receive handler, invoked directly as a listener thread would
            // call it, with the payload, source MAC, IP and a flag.
            MethodInfo payloadHandler = typeof(PcapHandler).GetMethod("PayloadHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            byte[] answer = new byte[PcapHandler.payloadSize];
            Encoding.ASCII.GetBytes(Frames.PlainAnswer(CPU50x_LLDPDevice.CPU503, Frames.Sign(CPU50x_LLDPDevice.CPU503))).CopyTo(answer, 0);
            // Distinct MACs are built from the index's two bytes. For example, i = 2999 gives 0B
            // and B7, so 02:00:00:0B:B7:03.
            string[] macs = Enumerable.Range(0, 3000).Select(i => string.Format("02:00:00:{0:X2}:{1:X2}:03", i >> 8, i & 255)).ToArray();
            // This handler has no listeners, so only these calls fill its table.
            PcapHandler fresh = new PcapHandler(new Form());
            // The barrier releases all three tasks at the same moment, so their inserts overlap as
            // much as possible.
            Barrier together = new Barrier(3);
            // Each task stands for a listener thread handing CPUs' plain answers on; many CPUs make
            // the threads meet inside the table.
            Task.WaitAll(Enumerable.Range(0, 3).Select(listener => Task.Run(() =>
            {
                together.SignalAndWait();
                // Strided indices give each task a disjoint third of the MACs.
                for (int i = listener; i < macs.Length; i += 3)
                    payloadHandler.Invoke(fresh, new object[] { answer, new MacAddress(macs[i]), new IpV4Address(pcIp), true });
            })).ToArray());
            // Any insert lost to a race leaves a key without a device.
            Assert.All(macs, mac => Assert.NotNull(fresh.getCPU(mac + pcIp)));
        }

        [Fact]
        public void NothingArrivesAfterStop()
        {
            Listen(true);
            // The test waits for both LLDP CPUs before commanding one of them.
            Take(found, 2);
            CPU50x_LLDPDevice cpu = handler.getCPU(cpu503);
            handler.sendEncryptedMessage(cpu, "get ntp");
            Assert.Equal(new[] { cpu503 }, Take(answers, 1));
            Assert.Equal("get ntp", cpu.responseCode);
            for (int i = 0; i < 20; i++)    // a collection breaks SharpPcap's wait, so the loops sit in pcap_next_ex
            {
                GC.Collect();
                Thread.Sleep(50);
            }

            handler.stopLLDPListener();
            handler.stopACPListener();
            handler.stopUDPListener();
            // Tasks holds every task ever queued, so this fails if any receive loop has not
            // returned within three seconds of the stops.
            Assert.True(Task.WaitAll(listeners.Tasks.ToArray(), 3000), "a receive loop still waits for a packet");
            handler.sendEncryptedMessage(cpu, "get exts");
            handler.sendBroadcastMessage(new MacAddress("FF:FF:FF:FF:FF:FF"), cpu501Ip, true);
            // The answer slot already waits two seconds, by which time any discovery would have
            // arrived, so one millisecond is enough for found.
            Assert.Equal(new string[] { null, null }, Take(answers, 1, 2000).Concat(Take(found, 1, 1)));
            // An answer handled after the stop would have overwritten responseCode.
            Assert.Equal("get ntp", cpu.responseCode);
        }
    }
}
