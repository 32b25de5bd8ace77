/*
 * Dialog for editing a static route: network address, prefix length (1..32) and gateway. `init`
 * fills the properties and boxes from strings. OK runs `CheckIPAndCloseForm`, which checks the
 * fields in order, marks the first bad one and clears the other markers. Only when all pass does
 * it set DialogResult to OK and close, so callers should read `networkIP`, `gatewayIP` and `mask`
 * only after OK. Escape calls `CancelButton_Click`, and the key handlers limit the address boxes
 * to digits, dots and backspace.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PcapDotNet.Packets.IpV4;

namespace fallover
{
    public partial class StaticRoute_Form : Form
    {
        /// <summary>
        /// Provides `isIpAcceptible`, which turns box text into a 32-bit address.
        /// </summary>
        MK500IODevices.Functions functions;
        public IpV4Address networkIP
        {
            get;
            set;
        }

        public IpV4Address gatewayIP
        {
            get;
            set;
        }

        public uint mask
        {
            get;
            set;
        }
    

        public StaticRoute_Form()
        {
            InitializeComponent();
            functions = new MK500IODevices.Functions();
        }


        /// <summary>
        /// Заполняем параметры маршрута.
        /// </summary>
        /// <param name="network">IP-адрес сети</param>
        /// <param name="mask">Сетевая маска</param>
        /// <param name="gateway">IP-адрес шлюза</param>
        public void init(String network,String mask,String gateway)
        {
            // Any exception is swallowed: assignments made before it keep their values, and later
            // assignments and all text box updates are skipped.
            try
            {
                networkIP = new IpV4Address(network);
                gatewayIP = new IpV4Address(gateway);
                this.mask = Convert.ToUInt32(mask);
                networkIPTextBox.Text = networkIP.ToString();
                gatewayIPTextBox.Text = gatewayIP.ToString();
                maskTextBox.Text = this.mask.ToString();
            }
            catch
            {
                ;
            }

        }//end of method init;

        private void CheckIPAndCloseForm()
        {
            // Reused as the out value for both the network and gateway checks.
            UInt32 ip;
            //Проверяем IP-адрес сети
            if (functions.isIpAcceptible(networkIPTextBox.Text, out ip))
            {
                networkIP = new IpV4Address(ip);
            }
            else
            {
                networkErrorProvider.SetError(networkIPTextBox, "Недопустимый IP-адрес");
                gatewayErrorProvider.Clear();
                maskErrorProvider.Clear();
                return;
            }

            //Проверяем IP-адрес шлюза
            if (functions.isIpAcceptible(gatewayIPTextBox.Text, out ip))
            {
                gatewayIP = new IpV4Address(ip);
            }
            else
            {
                gatewayErrorProvider.SetError(gatewayIPTextBox, "Недопустимый IP-адрес");
                networkErrorProvider.Clear();
                maskErrorProvider.Clear();
                return;
            }

            //Проверяем маску
            try
            {
                mask = Convert.ToUInt32(maskTextBox.Text);
                // Keeping the mask in 1..32 keeps the shift below at 31 or less. C# uses only the
                // low five bits of a 32-bit shift count, so `1u << 32` would give 1.
                if (mask < 1 || mask > 32)
                    throw new Exception("Недопустимая маска");
            }
            catch
            {
                maskErrorProvider.SetError(maskTextBox,"Недопустимая маска");
                networkErrorProvider.Clear();
                gatewayErrorProvider.Clear();
                return;
            }

            uint m = ~((1u << (32 - (int)mask)) - 1);
            uint n = networkIP.ToValue() | m;
            int cnt = 0;
            // Counts set bits by testing the top bit and shifting left, 32 times.
            for (int i = 0; i < 32; i++)
            {
                if ((n & 0x80000000) != 0)
                    cnt++;
                n <<= 1;
            }
            // More ones than the prefix length means host bits are set in the network address.
            // Both fields are marked because either may be wrong. With mask 32 this check never
            // fails.
            if (cnt > mask)
            {
                maskErrorProvider.SetError(maskTextBox, "Недопустимая маска");
                networkErrorProvider.SetError(networkIPTextBox, "Недопустимый IP-адрес");
                gatewayErrorProvider.Clear();
                return;
            }

            networkErrorProvider.Clear();
            gatewayErrorProvider.Clear();
            maskErrorProvider.Clear();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        private void OkButton_Click(object sender, EventArgs e)
        {
            CheckIPAndCloseForm();
        }

        /// <summary>
        /// No button is wired to this; only the Escape handlers call it.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Puts each error icon to the left of its box.
        /// </summary>
        private void StaticRoute_Form_Load(object sender, EventArgs e)
        {
            networkErrorProvider.SetIconAlignment(networkIPTextBox, ErrorIconAlignment.MiddleLeft);
            gatewayErrorProvider.SetIconAlignment(gatewayIPTextBox, ErrorIconAlignment.MiddleLeft);
            maskErrorProvider.SetIconAlignment(maskTextBox, ErrorIconAlignment.MiddleLeft);
        }

        //Обработка нажатий клавиш
        private void ipTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Clipboard shortcuts run explicitly on the box that raised the event. The `as` cast
            // needs the handler to be attached only to MaskedTextBox controls, as the designer
            // does.
            if ((e.KeyData == (Keys.Control | Keys.V) || e.KeyData == (Keys.Shift | Keys.Insert))) //Обработка вставки из буфера
                (sender as MaskedTextBox).Paste();
            if ((e.KeyData == (Keys.Control | Keys.C) || e.KeyData == (Keys.Control | Keys.Insert)))//Обработка копирования в буфер
                (sender as MaskedTextBox).Copy();
            if (e.KeyData == (Keys.Control | Keys.X))//Обработка вырезания в буфер
                (sender as MaskedTextBox).Cut();
            // Uses KeyCode, so Escape cancels even with modifier keys held.
            if (e.KeyCode == Keys.Escape) //Обработка нажатия клавиши Esc
                CancelButton_Click(sender, e);
        }

        //Обработка ввода прочих цифровых клавиш
        private void ipTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Matches any character other than a digit, backspace or dot. Marking such keys
            // handled keeps them out of the box.
            Regex reg = new Regex(@"[^0-9\b\.]");
            if (reg.IsMatch(e.KeyChar.ToString()))
                e.Handled = true;
        }

        private void StaticRoute_Form_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) //Обработка нажатия клавиши Esc
                CancelButton_Click(sender, e);
        }
    }
}
