/*
 * Data type codes carried in frame byte 5, numbered from 0.
 */
namespace NorneMex.Formating.Packet
{
    public enum DataType
    {
        UINT8,
        UINT16,
        UINT32,
        INT8,
        INT16,
        INT32,
        FLOAT
    }
}
