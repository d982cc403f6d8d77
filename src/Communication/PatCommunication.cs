/*
 * Keeps one lazily created shared object that owns a serial port at 115200 baud and runs
 * request/response exchanges over it. sndWithRcv writes a request, then polls until more than 27
 * bytes are buffered or the tick limit runs out, and returns those bytes. DataReceived parses the
 * bytes as a read or write response, chosen by next_message, and checks them against snd. Callers
 * must set snd and next_message before calling DataReceived. Failures show a message box and
 * return false or null.
 */
using NLog;
using NorneMex;
using NorneMex.Formating;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;

namespace NorneMex.Communication
{
    public sealed class PatCommunication
    {
        /// <summary>
        /// Counts polling ticks in sndWithRcv rather than measured time; each tick sleeps 1 ms, so
        /// the wait lasts at least about 2 seconds.
        /// </summary>
        private int timeout = 2000;
        private int baudRate = 115200;
        public SerialPort pat_port;

        public Message snd;
        public Message rcv;
        /// <summary>
        /// Any value other than Read or Write makes DataReceived return false without parsing.
        /// </summary>
        public Packet.PacketType next_message;

        private static PatCommunication instance;
        private PatCommunication()
        {
        }

        public static PatCommunication Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PatCommunication();
                }
                return instance;
            }
        }

        public bool IsPortOpen()
        {
            return (pat_port != null && pat_port.IsOpen);
        }


        public bool openPort(String port)
        {
            if (IsPortOpen())
            {
                // Any port already open is closed before a new SerialPort replaces the field.
                closePort();
            }
            pat_port = new SerialPort(port);
            pat_port.BaudRate = baudRate;
            try
            {
                pat_port.Open();
                if (pat_port.IsOpen)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public bool closePort()
        {
            try
            {
                pat_port.Close();
                if (pat_port.IsOpen == false)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public static String[] scanPorts()
        {
            return SerialPort.GetPortNames();
        }

        public byte[] sndWithRcv(byte[] snd_message)
        {
            if (IsPortOpen())
            {
                pat_port.Write(snd_message, 0, snd_message.Length);

                // wait for answer with 1 ms sleep and max timeout
                Thread.Sleep(5);

                int bytesToRead = pat_port.BytesToRead;
                int tick = 0;

                // For example, with 10 bytes buffered the loop keeps polling; it stops once 28 or
                // more bytes are present or after 2000 ticks.
                while ((!found(bytesToRead)) && tick < timeout)
                {
                    Thread.Sleep(1);
                    tick++;
                    bytesToRead = pat_port.BytesToRead;
                }

                if (found(bytesToRead))
                {
                    // Reads exactly the count seen at the last check; bytes that arrive later stay
                    // in the port buffer for the next call.
                    byte[] data = new byte[bytesToRead];
                    pat_port.Read(data, 0, bytesToRead);
                    return data;
                }
                else
                {
                    MessageBox.Show("Timeout");
                    return null;
                }


            }
            // A closed port also yields null, but without a message box.
            return null;
        }

        private bool found(int val)
        {
            // A response counts as arrived only when at least 28 bytes are buffered.
            return val > 27;
        }

        public bool DataReceived(byte[] received_data)
        {
            bool answer = false;

            //Create a Packet from the Response
            if (next_message == Packet.PacketType.Read)
            {
                rcv = new ReadResponseMsg(received_data);
            }
            else if (next_message == Packet.PacketType.Write)
            {
                rcv = new WriteResponseMsg(received_data);
            }
            else
            {
                return answer;
            }

            // The result is true only when the response reports OK and its address bytes and data
            // type both match the sent message.
            if (rcv.IsOk())
            {
                bool sameAddress = snd.GetAddress().SequenceEqual(rcv.GetAddress());
                bool sameDataType = (snd.GetDataType() == rcv.GetDataType());

                if (sameAddress & sameDataType)
                {
                    answer = true;
                }
            }
            else
            {
                answer = false;
            }

            return answer;
        }


    }
}
