/*
 * Holds one table row (label, address, type, default, limits, flags) for data binding. The
 * lowercase properties send, readTb and writeTb wrap their capitalised twins and raise
 * PropertyChanged when set, while setting the capitalised ones directly notifies nobody. The
 * address setter also keeps a parsed integer copy in addrInt.
 */
using NorneMex.Formating.Packet;
using System;
using System.ComponentModel;

namespace NorneMex.Json
{
    public class Rows : INotifyPropertyChanged
    {
        public string label { get; set; }
        public string Address { get; set; }
        public DataType type { get; set; }
        public string @default { get; set; }
        public string min { get; set; }
        public string max { get; set; }
        public bool writable { get; set; }
        public bool Send { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising when no handler is subscribed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Bindings should use this name, because only this setter notifies listeners.
        /// </summary>
        public bool send
        {
            get
            {
                return Send;
            }
            set
            {
                Send = value;
                OnPropertyChanged("send");
            }
        }

        public string ReadTb { get; set; }
        public string readTb
        {
            get
            {
                return ReadTb;
            }
            set
            {
                ReadTb = value;
                OnPropertyChanged("readTb");
            }
        }

        public string WriteTb { get; set; }
        public string writeTb
        {
            get
            {
                return WriteTb;
            }
            set
            {
                WriteTb = value;
                OnPropertyChanged("writeTb");
            }
        }

        public int addrInt;
        public string address
        {
            get
            {
                return Address;
            }
            set
            {
                Address = value;
                // Colons are stripped and the rest is parsed as hex, so "01:2A" becomes 0x12A,
                // which is 298. A null value, non-hex text or more than eight digits throws.
                // Setting Address directly leaves addrInt unchanged.
                addrInt = Convert.ToInt32(value.Replace(":", ""), 16);
            }
        }        
    }
}
