/*
 * Internal contract: getData returns a byte array and hasData a bool.
 */
namespace VellaLix.Utils.http
{
    internal interface Request
    {
        byte[] getData();
        bool hasData();
    }
}
