/*
 * Exercises the fallover dialogs without user input. Private controls are fetched by reflection,
 * buttons are clicked with PerformClick, and keys are sent by calling the protected OnKeyDown.
 * Each test then checks visibility, DialogResult, the values the form exposes, or the error text
 * an ErrorProvider holds for the faulty field.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using fallover;
using MK500IODevices;
using Xunit;

// Windows Forms under Mono keeps to one thread at a time here.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MK500.Tests
{
    public class FormTests
    {
        static T Field<T>(object owner, string name)
        {
            // GetField returns null for an unknown name, so a renamed field shows up here as a
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static void Press(Control control, Keys key)
        {
            // Raises the control's KeyDown handlers directly, with no message loop or focus
            // needed.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        static StaticRoute_Form Route(string network, string mask, string gateway)
        {
            StaticRoute_Form form = new StaticRoute_Form();
            // The form is shown so that Visible reflects whether OK or Escape closed it.
            form.Show();
            form.init(network, mask, gateway);
            return form;
        }

        [Fact]
        public void WaitingDialogFillsAndClosesItself()
        {
            using (Waiting_Form form = new Waiting_Form())
            using (Timer guard = new Timer { Interval = 250 })
            {
                ProgressBar bar = Field<ProgressBar>(form, "waitingProgressBar");
                Stopwatch watch = Stopwatch.StartNew();
                int filled = 0;
                // This Windows Forms timer ticks on the UI thread inside ShowDialog's loop. It
                // records the bar's highest value and closes the form after 20 s, so a dialog that
                // never closes itself cannot hang the run.
                guard.Tick += (s, e) =>
                {
                    filled = Math.Max(filled, bar.Value);
                    if (watch.Elapsed.TotalSeconds > 20)
                        form.Close();
                };
                guard.Start();
                form.start();
                // ShowDialog blocks until the form closes, so the elapsed time measures how long
                // it stayed open.
                form.ShowDialog();

                Assert.InRange(watch.Elapsed.TotalSeconds, 9, 12);
                Assert.InRange(filled, 90, 100);
            }
        }

        [Fact]
        public void IpDialogStaysOnBadAddressAndClosesOnGood()
        {
            using (IPAddress_Form form = new IPAddress_Form())
            {
                form.Show();
                MaskedTextBox box = Field<MaskedTextBox>(form, "ipTextBox");
                // The third octet, 300, is out of range.
                box.Text = "169.254.300.1";
                Field<Button>(form, "OkButton").PerformClick();
                Assert.True(form.Visible);
                Assert.NotEqual("", Field<ErrorProvider>(form, "ipErrorProvider").GetError(box));

                box.Text = "169.254.10.11";
                // Pressing Enter in the box confirms, just like OK.
                Press(box, Keys.Enter);
                Assert.False(form.Visible);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("169.254.10.11", form.IP.ToString());
            }
        }

        [Fact]
        public void RouteDialogReturnsRouteOnOkAndCancelsOnEsc()
        {
            using (StaticRoute_Form form = Route("192.168.7.0", "24", "169.254.10.1"))
            {
                Field<Button>(form, "OkButton").PerformClick();
                Assert.False(form.Visible);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("192.168.7.0/24 via 169.254.10.1", form.networkIP + "/" + form.mask + " via " + form.gatewayIP);
            }
            using (StaticRoute_Form form = Route("192.168.7.0", "24", "169.254.10.1"))
            {
                // Escape cancels from any field, here the mask box.
                Press(Field<MaskedTextBox>(form, "maskTextBox"), Keys.Escape);
                Assert.False(form.Visible);
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        [Theory]
        [InlineData("0.1.2.0", "24", "169.254.10.1", "networkErrorProvider", "networkIPTextBox")]
        [InlineData("192.168.7.0", "24", "224.0.0.1", "gatewayErrorProvider", "gatewayIPTextBox")]
        [InlineData("192.168.7.0", "33", "169.254.10.1", "maskErrorProvider", "maskTextBox")]
        [InlineData("192.168.7.1", "24", "169.254.10.1", "networkErrorProvider", "networkIPTextBox")]
        public void RouteDialogMarksFaultAndStaysOpen(string network, string mask, string gateway, string provider, string field)
        {
            using (StaticRoute_Form form = Route(network, mask, gateway))
            {
                Field<Button>(form, "OkButton").PerformClick();
                Assert.True(form.Visible);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                // Each row breaks one value: a network with first octet 0, a multicast gateway, a
                // mask over 32, or a network with host bits set under /24. The matching provider
                // must hold error text for that field.
                Assert.NotEqual("", Field<ErrorProvider>(form, provider).GetError(Field<Control>(form, field)));
            }
        }
    }
}
