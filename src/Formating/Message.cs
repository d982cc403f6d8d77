/*
 * Builds and reads the 28-byte frames exchanged with the device. The public constructor encodes an
 * outgoing request and seals it with a checksum. The protected constructor wraps received bytes
 * for the response subclasses, and the packet type each subclass passes is what IsOk compares with
 * byte 0. Values travel as text on both sides and are parsed or formatted according to the data
 * type.
 */
using NorneMex.Formating.Packet;
using System;
using System.Buffers.Binary;
using System.Linq;
using PacketType = NorneMex.Packet.PacketType;

namespace NorneMex.Formating
{
    /// <summary>
    /// One frame of 28 bytes, the same both ways: packet type, address (big-endian), data type,
    /// status (0 = ok), value (little-endian), zeros, and the low byte of the sum of bytes 0-26.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Zero-filled, so byte 6 (status) and bytes 15-26 stay zero in every request.
        /// </summary>
        private byte[] data = new byte[28];
        private PacketType packetType;

        public Message(PacketType packetType, int address, DataType dataType, String value)
        {
            this.packetType = packetType;
            data[0] = (byte)packetType;
            BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(1), address);
            data[5] = (byte)dataType;
            if (value != null)
            {
                if (dataType == DataType.FLOAT)
                {
                    BinaryPrimitives.WriteDoubleLittleEndian(data.AsSpan(7), Double.Parse(value));
                }
                else
                {
                    // Every type other than FLOAT, from UINT8 to INT32, fills all 8 value bytes as
                    // an Int64, and a bad string throws to the caller.
                    BinaryPrimitives.WriteInt64LittleEndian(data.AsSpan(7), Int64.Parse(value));
                }
            }
            // This must run last because it covers bytes 0-26; for example, a Read of 01:0A as
            // INT16 sums 0+1+10+4 = 15.
            data[27] = checksum();
        }

        protected Message(byte[] received_data, PacketType packetType)
        {
            data = received_data;
            this.packetType = packetType;
        }

        private byte checksum()
        {
            // The cast keeps only the low byte, so a sum of 0x10B gives 0x0B.
            return (byte)data.Take(27).Sum(b => b);
        }

        public byte[] GetBytes()
        {
            return data;
        }

        public byte[] GetAddress()
        {
            // The range makes a new 4-byte array that holds the address in big-endian order.
            return data[1..5];
        }

        public DataType GetDataType()
        {
            return (DataType)data[5];
        }

        public String GetValue()
        {
            if (GetDataType() == DataType.FLOAT)
            {
                return BinaryPrimitives.ReadDoubleLittleEndian(data.AsSpan(7)).ToString();
            }
            return BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(7)).ToString();
        }

        public bool IsOk()
        {
            // The length test comes first, so a short reply fails instead of being indexed past
            // its end.
            return (data.Length > 27 && data[27] == checksum() && data[6] == 0 && data[0] == (byte)packetType);
        }
    }
}
