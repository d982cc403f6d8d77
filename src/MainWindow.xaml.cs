/*
 * Lets the user open a port from the scanned list, load a JSON table of rows and read or write the
 * selected rows through the shared PatCommunication instance. Each Read or Write click runs
 * through the whole table one row at a time, sending one request and taking one reply per row.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NorneMex.Communication;
using NorneMex.Formating;
using NorneMex.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace NorneMex
{
    public partial class MainWindow : Window
    {
        private PatCommunication pat = PatCommunication.Instance;
        private List<Rows> rows = new List<Rows>();

        public MainWindow()
        {
            InitializeComponent();
            // The port list is scanned only here, when the window is created.
            ports.ItemsSource = PatCommunication.scanPorts();
        }

        private void portButton_Click(object sender, RoutedEventArgs e)
        {
            if (pat.IsPortOpen())
            {
                pat.closePort();
            }
            else if (ports.SelectedItem != null)
            {
                pat.openPort((String)ports.SelectedItem);
            }
            // The label is set from the port state after the attempt rather than simply toggled,
            // so a failed open still shows Open.
            portButton.Content = pat.IsPortOpen() ? "Close" : "Open";
        }

        private void load_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "JSON|*.json";
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // The whole list is replaced, and on a read or parse error the old rows and
                    // grid stay as they were.
                    rows = JsonConvert.DeserializeObject<List<Rows>>(File.ReadAllText(dialog.FileName));
                    grid.ItemsSource = rows;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void read_Click(object sender, RoutedEventArgs e)
        {
            exchange(Packet.PacketType.Read);
        }

        private void write_Click(object sender, RoutedEventArgs e)
        {
            exchange(Packet.PacketType.Write);
        }

        private void exchange(Packet.PacketType type)
        {
            foreach (Rows row in rows)
            {
                // Reads go to every row marked send, while writes go only to rows that are also
                // writable.
                if (row.send && (type == Packet.PacketType.Read || row.writable))
                {
                    try
                    {
                        // The tests expect DataReceived to judge the reply against snd and
                        // next_message, refusing another address, data type or packet type, so
                        // both are set before sending.
                        pat.snd = new Message(type, row.addrInt, row.type, (type == Packet.PacketType.Write) ? row.writeTb : null);
                        pat.next_message = type;
                        byte[] reply = pat.sndWithRcv(pat.snd.GetBytes());
                        if (reply != null && pat.DataReceived(reply))
                        {
                            // Replies to both reads and writes put their value in readTb.
                            row.readTb = pat.rcv.GetValue();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one row is shown, and the loop then goes on to the next row.
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }
    }
}
