/*
 * Wraps one serial port for two kinds of exchange. Send, Receive and SerialQuery handle plain text
 * lines. SendToLaserMarking and ReceiveToLaserMarking handle messages framed by STX and ETX bytes
 * for the laser marker. Connect configures and opens the port, and every other method works on
 * that same instance.
 */
using System;
using System.IO.Ports;
using System.Text;
using TorvoRix;

namespace UWBLaserMarkingKr
{
    class SerialComm
    {
        /// <summary>
        /// One port object is reused across reconnects; only its settings change.
        /// </summary>
        SerialPort serialPort = new SerialPort();

        /// <summary>
        /// An open port is first closed, with a 100 ms pause, then reopened with the new name and
        /// speed, 8 data bits, no parity and no handshake. The timeout, in milliseconds, applies to
        /// both reads and writes. Open failures are logged and return false.
        /// </summary>
        public bool Connect (string commPort, int baudrate, int timeout = 1000)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
                System.Threading.Thread.Sleep(100);
            }            
            
            serialPort.PortName = commPort;
            serialPort.BaudRate = baudrate;
            serialPort.DataBits = 8;
            serialPort.Parity = Parity.None;
            serialPort.Handshake = Handshake.None;            
            serialPort.ReadTimeout = timeout;
            serialPort.WriteTimeout = timeout;

            try
            {
                serialPort.Open();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("COMM OPEN ERROR : " + ex.Message);
                return false;
            }           
            return serialPort.IsOpen;
        }

        public bool IsOpen()
        {
            return serialPort.IsOpen;
        }

        public void Close()
        {
            serialPort.Close();
        }
        

        /// <summary>
        /// Returns false without writing when the port is closed, or when the write throws. The
        /// text is logged only after a successful write.
        /// </summary>
        public bool Send(string cmd)
        {
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.Write(cmd);
                    Logger.Instance.Debug("[SEND] " + cmd);
                }
                catch(Exception ex)
                {
                    Logger.Instance.Debug("[SERIAL SEND ERROR] " + ex.Message);
                    return false;
                }                
            }
            else
            {
                return false;
            }
            return true;
        }

        public string Receive()
        {
            // ReadLine blocks until a newline arrives, or throws TimeoutException after the read
            // timeout.
            return serialPort.ReadLine();
        }

        /// <summary>
        /// Writes cmd, then reads a line every 10 ms until a non-empty one arrives, returning true
        /// with it in recv. A timeout sets recv to timeout!, and any other error sets it to the
        /// exception message; both return false. Empty lines count toward a limit equal to the
        /// ReadTimeout value, for example 1000 at the default.
        /// </summary>
        public bool  SerialQuery(string cmd, ref string recv)
        {
            int cnt = 0;
            serialPort.Write(cmd);
            Logger.Instance.Debug(cmd);
            while (true)
            {
                if (cnt > serialPort.ReadTimeout)
                    break;
                System.Threading.Thread.Sleep(10);
                try
                {
                    recv = serialPort.ReadLine();
                    if (recv != "")
                    {                        
                        return true;
                    }
                }
                catch (TimeoutException)
                {
                    recv = "timeout!";
                    return false;
                }
                catch (Exception ex)
                {
                    recv = ex.Message;
                    return false;
                }
                cnt++;
            }
            Logger.Instance.Debug(" >> " + recv);
            return false;
        }

        public void SendToLaserMarking(string toSend)
        { 
            // Frames the payload as an STX byte, the text in the system default encoding, then an
            // ETX byte, with 1 ms pauses between the three writes.
            byte[] byte_stx = { 0x02 };
            byte[] byte_etx = { 0x03 };
            serialPort.Write(byte_stx, 0, byte_stx.Length);
            System.Threading.Thread.Sleep(1);

            byte[] byte_toSend = Encoding.Default.GetBytes(toSend);
            serialPort.Write(byte_toSend, 0, byte_toSend.Length);
            System.Threading.Thread.Sleep(1);

            serialPort.Write(byte_etx, 0, byte_etx.Length);

            Logger.Instance.Debug(" >> " + toSend);            
        }

        public string ReceiveToLaserMarking()
        {
            int cnt = 0;
            byte[] data = new byte[2048];
            byte etx = 0x03;
            int size = 0;
            int pos = 0;
            string recvStr = "";
            // Polls up to 3000 times with a 1 ms pause, reading the available bytes one at a time
            // into data until an ETX byte appears. It returns an empty string if no ETX arrives,
            // on a timeout, or on any other error.
            for (int i =0;i < 3000;i++)
            {
                try
                {
                    size = serialPort.BytesToRead;
                    if (size > 0)
                    {
                        for (int j = 0; j < size; j++)
                        {

                            serialPort.Read(data, pos, 1);
                            pos++;
                            cnt++;
                            if (etx.CompareTo(data[pos - 1]) == 0)
                            {
                                StringBuilder recvHex = new StringBuilder();
                                for (int dup = 0; dup < cnt; dup++)
                                {
                                    recvHex.Append(string.Format("0X{0:X2} ", data[dup]));
                                }
                                Logger.Instance.Debug(recvHex.ToString());

                                // Drops the first byte and the ETX. For 02 41 42 03, cnt is 4, so
                                // the two bytes 41 42 are copied and decoded as AB.
                                byte[] recvmsg = new byte[cnt - 2];
                                Array.Copy(data, 1, recvmsg, 0, cnt - 2);
                                recvStr = Encoding.Default.GetString(recvmsg);
                                Logger.Instance.Debug("<< " + recvStr);
                                return recvStr;
                            }
                        }
                    }
                }
                catch (TimeoutException)
                {
                    Logger.Instance.Info("timeout!");
                    return "";
                }
                catch (Exception ex)
                {
                    Logger.Instance.Info(ex.Message);
                    break;
                }
                System.Threading.Thread.Sleep(1);

            }                        
            return "";
        }
    }
}
