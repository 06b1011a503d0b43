/*
 * Pairs a QR code string with the signature data issued with it.
 */
namespace TorlaVex.ServerCommunicate.JsonModel
{
    public class WxOfficialQrcodeData
    {
        public WxOfficialSignJsonModel SignData { get; set; }

        public string Qrcode { get; set; }
    }
}
