/*
 * Provides a small dialog that takes an IPv4 address, accepting only digits, dots and backspace as
 * typed. Once the text parses, the address is returned in IP with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using PcapDotNet.Packets.IpV4;

namespace fallover
{
    /// <summary>
    /// Display item for list controls. ToString returns Text, which is what a combo box shows when
    /// no DisplayMember is set.
    /// </summary>
    public class ComboboxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public override string ToString()
        {
            return Text;
        }
    }


    public partial class IPAddress_Form : Form
    {
        public IpV4Address IP { get; set; }

        public IPAddress_Form()
        {
            InitializeComponent();
        }
        
        private void CheckIPAndCloseForm()
        {
            try
            {
                // The IpV4Address constructor throws on text it cannot parse. The catch keeps the
                // form open and shows the error icon instead.
                IP = new IpV4Address(ipTextBox.Text);
                ipErrorProvider.Clear();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch
            {
                ipErrorProvider.SetError(ipTextBox, "Недопустимый IP-адрес");
            }
        }


        private void IPAddress_Form_Load(object sender, EventArgs e)
        {
            ipErrorProvider.SetIconAlignment(ipTextBox, ErrorIconAlignment.MiddleLeft);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            CheckIPAndCloseForm();
        }
        private void ipTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys.Enter and Keys.Return are the same value, so this is a single test.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                CheckIPAndCloseForm();
            }    
            // Clipboard keys are forwarded by hand; the cast assumes the sender is the
            // MaskedTextBox. The box's own paste is suppressed so the text goes in once.
            if ((e.KeyData == (Keys.Control | Keys.V)) ||
            (e.KeyData == (Keys.Shift | Keys.Insert)))
            {
                ((MaskedTextBox)sender).Paste();
                e.SuppressKeyPress = true;
            }
            if ((e.KeyData == (Keys.Control | Keys.C)) ||
                (e.KeyData == (Keys.Control | Keys.Insert)))
            {
                ((MaskedTextBox)sender).Copy();
            }
            if(e.KeyData == (Keys.Control | Keys.X))
            {
                ((MaskedTextBox)sender).Cut();
            }
        }

        private void ipTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The character class excludes digits, backspace and dot, so any other typed character
            // is marked handled and never inserted. Pasted text does not pass through this check.
            Regex rx = new Regex(@"[^0-9\b\.]");
            if (rx.IsMatch(e.KeyChar.ToString()))
            {
                e.Handled = true;
            }
        }
    }
}
