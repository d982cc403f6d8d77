/*
 * Checks the frames built from JSON rows and which replies DataReceived accepts, driving the
 * shared PatCommunication instance directly without opening a port. Each test sets snd and
 * next_message itself, because the instance and the rows list outlive a single test.
 */
using Newtonsoft.Json;
using NorneMex.Communication;
using NorneMex.Formating;
using NorneMex.Formating.Packet;
using NorneMex.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace NorneMex.Tests
{
    public class PatCommunicationTests
    {
        /// <summary>
        /// Both rows use address "01:0A", which the tests expect to become address bytes 00 00 01
        /// 0A; only the second row is writable.
        /// </summary>
        private static List<Rows> rows = JsonConvert.DeserializeObject<List<Rows>>(
            "[{\"label\":\"speed\",\"address\":\"01:0A\",\"type\":\"INT16\",\"send\":true}," +
            "{\"label\":\"gain\",\"address\":\"01:0A\",\"type\":\"FLOAT\",\"writable\":true,\"send\":true}]");

        // A frame for address 00 00 01 <address>, with its checksum.
        private static byte[] frame(Packet.PacketType type, byte address, DataType dataType, byte status, byte[] value)
        {
            byte[] data = new byte[28];
            data[0] = (byte)type;
            data[3] = 0x01;
            data[4] = address;
            data[5] = (byte)dataType;
            data[6] = status;
            value.CopyTo(data, 7);
            // Byte 27 is still zero here, so the sum of all 28 bytes equals the sum of bytes 0-26
            // that Message uses.
            data[27] = (byte)data.Sum(b => b);
            return data;
        }

        [Fact]
        public void ReadGivesTheRowsValue()
        {
            PatCommunication pat = PatCommunication.Instance;
            pat.snd = new Message(Packet.PacketType.Read, rows[0].addrInt, rows[0].type, null);
            pat.next_message = Packet.PacketType.Read;

            // A read request leaves its value bytes zero.
            Assert.Equal(frame(Packet.PacketType.Read, 0x0A, DataType.INT16, 0, new byte[8]), pat.snd.GetBytes());
            // BitConverter writes in machine order, which matches the little-endian value field on
            // little-endian hosts.
            Assert.True(pat.DataReceived(frame(Packet.PacketType.Read, 0x0A, DataType.INT16, 0, BitConverter.GetBytes(-1234L))));
            Assert.Equal("-1234", pat.rcv.GetValue());
        }

        [Fact]
        public void WriteSendsTheRowsValue()
        {
            PatCommunication pat = PatCommunication.Instance;
            // This changes the static row list that all tests share.
            rows[1].writeTb = "-2";
            pat.snd = new Message(Packet.PacketType.Write, rows[1].addrInt, rows[1].type, rows[1].writeTb);
            pat.next_message = Packet.PacketType.Write;

            Assert.Equal(frame(Packet.PacketType.Write, 0x0A, DataType.FLOAT, 0, BitConverter.GetBytes(-2.0)), pat.snd.GetBytes());
            Assert.True(pat.DataReceived(frame(Packet.PacketType.Write, 0x0A, DataType.FLOAT, 0, BitConverter.GetBytes(0.5))));
            // The expected text comes from 0.5.ToString() because GetValue formats with the
            // current culture.
            Assert.Equal(0.5.ToString(), pat.rcv.GetValue());
        }

        /// <summary>
        /// Each case changes one thing from an accepted read reply, and the last case uses the
        /// value 2, which is neither Read nor Write.
        /// </summary>
        [Theory]
        [InlineData(Packet.PacketType.Read, 0x0B, DataType.INT16, 0, 0, Packet.PacketType.Read)] // another address
        [InlineData(Packet.PacketType.Read, 0x0A, DataType.INT32, 0, 0, Packet.PacketType.Read)] // another data type
        [InlineData(Packet.PacketType.Read, 0x0A, DataType.INT16, 0, 1, Packet.PacketType.Read)] // broken checksum
        [InlineData(Packet.PacketType.Read, 0x0A, DataType.INT16, 1, 0, Packet.PacketType.Read)] // non-zero status
        [InlineData(Packet.PacketType.Write, 0x0A, DataType.INT16, 0, 0, Packet.PacketType.Read)] // reply of the other type
        [InlineData(Packet.PacketType.Read, 0x0A, DataType.INT16, 0, 0, (Packet.PacketType)2)] // neither Read nor Write
        public void DataReceivedRefusesWrongReplies(Packet.PacketType type, byte address, DataType dataType, byte status, byte checksumError, Packet.PacketType next_message)
        {
            PatCommunication pat = PatCommunication.Instance;
            pat.snd = new Message(Packet.PacketType.Read, rows[0].addrInt, rows[0].type, null);
            pat.next_message = next_message;
            byte[] reply = frame(type, address, dataType, status, new byte[8]);
            // A checksumError of 1 makes byte 27 one off, and byte arithmetic wraps at 256.
            reply[27] += checksumError;

            Assert.False(pat.DataReceived(reply));
        }
    }
}
