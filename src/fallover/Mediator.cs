/*
 * Relays failover address data between parts of the program. Each send or ack method raises its
 * matching event with the given arguments, unchanged.
 */
using System;

namespace fallover
{
    /// <summary>
    /// Plain carrier of the IP addresses and flags passed through the Mediator's events.
    /// </summary>
    public class FailoverDataEventArgs : EventArgs
    {
        public String IP { get; set; }
        public String primaryIP { get; set; }
        public String primaryDataIP { get; set; }
        public String secondaryIP { get; set; }
        public String secondaryDataIP { get; set; }
        public bool PrimaryCheck { get; set; }
        public bool failoverSupport { get; set; }
    }

    public class Mediator
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising one with no subscribers does
        /// nothing instead of throwing.
        /// </summary>
        public event EventHandler<FailoverDataEventArgs> onSendDataToACP = delegate { };
        public event EventHandler<FailoverDataEventArgs> onAckDataFromACP = delegate { };
        public event EventHandler<FailoverDataEventArgs> onSendDataToCPU = delegate { };

        public void sendDataToACP(FailoverDataEventArgs e)
        {
            onSendDataToACP(this, e);
        }
        public void ackDataFromACP(FailoverDataEventArgs e)
        {
            onAckDataFromACP(this, e);
        }
        public void sendDataToCPU(FailoverDataEventArgs e)
        {
            onSendDataToCPU(this, e);
        }
    }
}
