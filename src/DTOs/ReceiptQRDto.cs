namespace Tickets.DTOs;

/// <summary>
/// What the user scanned and photographed: the receipt's QR text and the photo as base64.
/// </summary>
public class ReceiptQRDto
{
    public string QRCode { get; set; }

    public string Image { get; set; }

    public bool IsEmpty => string.IsNullOrEmpty(QRCode);
}
