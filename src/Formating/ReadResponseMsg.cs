/*
 * Received reply frame whose byte 0 must match Read for IsOk.
 */
using PacketType = NorneMex.Packet.PacketType;

namespace NorneMex.Formating
{
    public class ReadResponseMsg : Message
    {
        public ReadResponseMsg(byte[] received_data) : base(received_data, PacketType.Read)
        {
        }
    }
}
