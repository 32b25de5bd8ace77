/*
 * Shows a progress dialog that fills in steps of 5 on a 500 ms timer once start is called. It
 * closes itself on the twentieth tick, about ten seconds after start.
 */
using System;
using System.Windows.Forms;

namespace MK500IODevices
{
    public partial class Waiting_Form : Form
    {
        /*Variables:*/
        public int counter;
        public int barProgress;
 
        /*Public_methods:*/
        public void start()
        {
            timer1.Enabled = true;
        }

        /*Constructor:*/
        public Waiting_Form()
        {
            InitializeComponent();
            counter = 0;
            barProgress = 0;            
            timer1.Interval = 500;           
            timer1.Tick += new System.EventHandler(timer1_Tick);
        }
 
        /*Private_methods:*/
        private void timer1_Tick(object sender, EventArgs e)
        {            
            // Tick 20 raises the bar to 100. In the same tick the block below closes the form and
            // resets the counters, so start can run again.
            if (counter < 20)
            {
                counter++;
                barProgress += 5;
                waitingProgressBar.Value = barProgress;               
            }
            if (counter == 20)
            {
                barProgress += 5;
                Close();
                timer1.Enabled = false;
                waitingProgressBar.Value = 0;
                barProgress = 0;
                counter = 0;
            }
        }
    }
}
