/*
 * Packet types: Read is 0 and Write is 1, sent as frame byte 0.
 */
namespace NorneMex
{
    public class Packet
    {
        public enum PacketType
        {
            Read,
            Write
        }
    }
}
