using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Tickets.DTOs;

namespace Tickets.Business.Facades;

/// <summary>
/// Uploads scanned receipts to the tickets backend at the HttpClient's base address.
/// </summary>
public class ReceiptFacade(HttpClient client)
{
    /// <summary>
    /// Sends the QR text, the photo and eKasa's receipt; true when the backend accepts them, false on a failing
    /// status or no connection.
    /// </summary>
    public async Task<bool> SendAsync(ReceiptDto receipt, ReceiptQRDto model)
    {
        try
        {
            var response = await client.PostAsJsonAsync("receipts", new { model.QRCode, model.Image, receipt.Receipt });
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException ex)
        {
            Console.WriteLine($"Error sending receipt: {ex.Message}");
            return false;
        }
    }
}
