using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Tickets.DTOs;

namespace Tickets.Api.Clients;

/// <summary>
/// Looks receipts up in eKasa, the Financial Administration's register, at the HttpClient's base address.
/// </summary>
public class EkasaClient(HttpClient client)
{
    /// <summary>
    /// Finds the receipt that a QR code names. No receipt, a failing status or no connection gives an empty ReceiptDto.
    /// </summary>
    public async Task<ReceiptDto> FindReceiptAsync(string receiptId)
    {
        try
        {
            var response = await client.PostAsJsonAsync("receipt/find", new { receiptId });
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<ReceiptDto>() ?? new();
            }
        }
        catch (HttpRequestException ex)
        {
            Console.WriteLine($"Error finding receipt: {ex.Message}");
        }

        return new();
    }
}
