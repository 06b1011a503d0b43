/*
 * Three states of a login QR code. Unscan has the value 0, so it is the enum's default.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public enum LoginQrcodeState
    {
        Unscan,
        Scanned,
        Expired
    }
}
