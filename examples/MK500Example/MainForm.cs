// Example caller of the library: one window that joins PcapHandler, the device table and the dialogs,
// doing the part the configuration program's main window does and no more.
using System;
using System.Drawing;
using System.Windows.Forms;
using fallover;
using MK500IODevices;
using PcapDotNet.Packets.Ethernet;

namespace MK500Example
{
    /// <summary>
    /// Lists MK500 CPUs heard on the adapter chosen in the combo, and lets the user find one by IP,
    /// send it a text command or open the static route dialog. Changing the adapter stops
    /// PcapHandler's three listeners, empties the table and starts them again on the new adapter.
    /// Closing the form stops them. Both PcapHandler events change controls through BeginInvoke, so
    /// the change runs on the UI thread whichever thread raised the event. A row's Name is the
    /// device's table key, and SelectedCPU hands that key back to getCPU.
    /// </summary>
    public class MainForm : Form
    {
        private ComboBox adapterCombo = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private ListView cpuList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
        private CheckBox udpCheck = new CheckBox { Text = "UDP", Checked = true, AutoSize = true };
        private TextBox commandBox = new TextBox { Width = 260 };
        private Button findButton = new Button { Text = "Найти по IP", AutoSize = true };
        private Button sendButton = new Button { Text = "Отправить", AutoSize = true };
        private Button routeButton = new Button { Text = "Маршрут", AutoSize = true, Enabled = false };
        private TextBox logBox = new TextBox { Dock = DockStyle.Bottom, Height = 140, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private PcapHandler pcap;

        public MainForm()
        {
            Text = "MK500";
            ClientSize = new Size(960, 480);
            // The empty first column is 20 px wide and each "IP|gateway" column is 170 px, picked
            // by the '|' in its header; every other column is 110 px, so "Failover" gets 110.
            foreach (string column in new[] { "", "Имя", "eth0 IP|шлюз", "eth1 IP|шлюз", "Серийный номер", "Ресурс", "Failover", "Powerlink" })
                cpuList.Columns.Add(column, column == "" ? 20 : column.Contains("|") ? 170 : 110);
            FlowLayoutPanel tools = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            tools.Controls.AddRange(new Control[] { findButton, udpCheck, commandBox, sendButton, routeButton });
            Controls.AddRange(new Control[] { cpuList, logBox, tools, adapterCombo });

            pcap = new PcapHandler(this, adapterCombo);
            pcap.onNewActiveCPU501Detected += (s, key) => BeginInvoke((Action)(() => cpuList.Items.Add(pcap.getCPU(key).createTableItem())));
            pcap.onCPU501AnswerReceived += (s, key) =>
            {
                // The device is looked up on the event's thread, but its response code and
                // arguments are read only when the UI thread later runs the delegate.
                CPU50x_LLDPDevice cpu = pcap.getCPU(key);
                BeginInvoke((Action)(() => Log(cpu.getCPUTypeName() + ": " + cpu.responseCode + " | " + string.Join(";", cpu.responseArgs))));
            };

            adapterCombo.SelectedIndexChanged += (s, e) => Listen();
            // The button is enabled only when exactly one CPU is selected and that CPU reports
            // static routes; SelectedCPU returns null when nothing is selected.
            cpuList.SelectedIndexChanged += (s, e) => routeButton.Enabled = SelectedCPU() != null && SelectedCPU().isStaticRoutesEnabled();
            findButton.Click += (s, e) => FindByIP();
            // With nothing selected the click does nothing; otherwise the text in the command box
            // goes to the selected CPU through sendEncryptedMessage.
            sendButton.Click += (s, e) => { if (SelectedCPU() != null) pcap.sendEncryptedMessage(SelectedCPU(), commandBox.Text); };
            routeButton.Click += (s, e) => EditRoute();
            FormClosed += (s, e) => StopListening();
        }

        private void Listen()
        {
            // The selected item is read first, and the combo's items must expose an int Value
            // property, which is read by reflection. The old listeners are stopped and the
            // previous adapter's rows are cleared before the new device opens.
            object adapter = adapterCombo.SelectedItem;
            StopListening();
            cpuList.Items.Clear();
            if (pcap.initPacketDevice((int)adapter.GetType().GetProperty("Value").GetValue(adapter), adapterCombo.GetItemText(adapter)))
            {
                // The listeners start, and the log line appears, only when initPacketDevice
                // succeeds.
                pcap.startACPListener();
                pcap.startUDPListener();
                pcap.startLLDPListener();
                Log("Слушаю " + adapterCombo.GetItemText(adapter));
            }
        }

        private void StopListening()
        {
            pcap.stopLLDPListener();
            pcap.stopACPListener();
            pcap.stopUDPListener();
        }

        private CPU50x_LLDPDevice SelectedCPU()
        {
            // The result is null unless exactly one row is selected.
            return cpuList.SelectedItems.Count == 1 ? pcap.getCPU(cpuList.SelectedItems[0].Name) : null;
        }

        private void FindByIP()
        {
            using (IPAddress_Form ipForm = new IPAddress_Form())
            {
                if (ipForm.ShowDialog(this) != DialogResult.OK)
                    return;
                // The typed IP is sent to the all-ones broadcast MAC, and the state of the UDP box
                // is passed as the last argument.
                pcap.sendBroadcastMessage(new MacAddress("FF:FF:FF:FF:FF:FF"), ipForm.IP.ToString(), udpCheck.Checked);
            }
            using (Waiting_Form waiting = new Waiting_Form())
            {
                // The waiting dialog is modal and opens after the broadcast; answers that arrive
                // meanwhile still reach the table through the event handlers.
                waiting.start();
                waiting.ShowDialog(this);
            }
        }

        private void EditRoute()
        {
            using (StaticRoute_Form routeForm = new StaticRoute_Form())
            {
                // The chosen route is only written to the log; nothing is sent to the device.
                if (routeForm.ShowDialog(this) == DialogResult.OK)
                    Log("Маршрут: " + routeForm.networkIP + "/" + routeForm.mask + " через " + routeForm.gatewayIP);
            }
        }

        private void Log(string text)
        {
            logBox.AppendText(text + Environment.NewLine);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
