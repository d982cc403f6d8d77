/*
 * Received reply frame whose byte 0 must match Write for IsOk.
 */
using PacketType = NorneMex.Packet.PacketType;

namespace NorneMex.Formating
{
    public class WriteResponseMsg : Message
    {
        public WriteResponseMsg(byte[] received_data) : base(received_data, PacketType.Write)
        {
        }
    }
}
