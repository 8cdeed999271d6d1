// Stand-in for the QR code asset's encoder component (QRCodeEncodeController): Encode draws the QR code
// through QRCoder into a Texture2D and raises onQREncodeFinished with it.
using QRCoder;
using UnityEngine;

public class QRCodeEncodeController : MonoBehaviour
{
    public delegate void QREncodeFinished(Texture2D tex);

    public event QREncodeFinished onQREncodeFinished;

    public void Encode(string valueStr)
    {
        byte[] png;
        using (QRCodeGenerator generator = new QRCodeGenerator())
        using (QRCodeData data = generator.CreateQrCode(valueStr ?? "", QRCodeGenerator.ECCLevel.M))
        using (PngByteQRCode code = new PngByteQRCode(data))
        {
            png = code.GetGraphic(10);
        }
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(png);
        tex.name = "QRCode";
        onQREncodeFinished?.Invoke(tex);
    }
}
