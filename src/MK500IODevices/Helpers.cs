/*
 * Checks and converts dotted IPv4 text into a 32-bit value for address and subnet-mask tests. It
 * also provides a lazily created logger that appends timestamped lines to a per-day text file
 * beside the executing assembly. The logger reopens that file on each write, and any exception it
 * meets is printed to the console and then swallowed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Windows.Forms;

namespace MK500IODevices
{
    public class Functions
    {
        public Functions()
        { }
        public bool isIpAcceptible(string ip_text, out uint ip_value)
        {
            IPAddress ip = null;
            if (IPAddress.TryParse(ip_text, out ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                ip_value = convertIptoULong(ip_text);
                byte[] bytes = ip.GetAddressBytes();
                if (bytes[0] != 0 && bytes[0] != 127 && bytes[0] < 224)
                    return true;
                else
                    return false;
            }
            else
            {
                ip_value = 0;
                return false;
            }
        }
        public bool isIpMaskAcceptible(string mask_text, out uint mask_value)
        {
            mask_value = convertIptoULong(mask_text);
            if (mask_value == 0)
                return false;

            uint s = ~mask_value;
            return ((s & (s+1)) == 0);
        }
        public uint convertIptoULong(string iptext)
        {
            IPAddress ip = null;
            if (IPAddress.TryParse(iptext, out ip))
            {
                byte[] bytes = ip.GetAddressBytes();
                return (uint)((bytes[0] << 24) + (bytes[1] << 16) + (bytes[2] << 8) + bytes[3]);
            }          
            else
                return 0;
        }
        public string convetIptoULongAsString(string iptext)
        {
            return Convert.ToString(convertIptoULong(iptext));
        }
    }

    public class LogWriter
    {
        private StreamWriter w;
        /// <summary>
        /// None and Statistic share value 0. A message is written when the configured level is at
        /// or above the message's level, and the singleton is built at Debug, so every level
        /// passes.
        /// </summary>
        public enum logLevel { None = 0, Statistic = 0, Testing = 1, Debug = 2 }
        private logLevel _logLevel;

        private static LogWriter singletonPoint;
        public static LogWriter SingletonPoint
        {
            get
            {
                if (singletonPoint == null)
                    singletonPoint = new LogWriter(LogWriter.logLevel.Debug);
                return singletonPoint;
            }
        }

        string m_exePath = string.Empty;
        private LogWriter(logLevel level)
        {
            try
            {
                _logLevel = level;
                m_exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Opening the day's file and writing a separator line with the time marks where
                // this process's entries begin.
                using(w = File.AppendText(m_exePath + "\\" + DateTime.Now.ToString("yyyy_MM_dd") + "_log.txt"))
                {
                    w.Write("\r\n================================================================================\n");
                    w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(), DateTime.Now.ToLongDateString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public void LogWrite(LogWriter.logLevel lev, string logMessage)
        {
            try
            {
                if (_logLevel >= lev)
                {
                    // The file is reopened per call and named by the current day, so entries after
                    // midnight go to a new file; the listener threads write one at a time.
                    lock (this)
                        using(w = File.AppendText(m_exePath + "\\" + DateTime.Now.ToString("yyyy_MM_dd") + "_log.txt"))
                        {
                            Log(logMessage, w);
                        }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        
        public void Log(string logMessage, TextWriter txtWriter)
        {
            try
            {
                // Each line gets a millisecond timestamp taken at write time, not at the time
                // LogWrite was called.
                txtWriter.WriteLine("{0}", "|  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  |: " + logMessage);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
