// Stand-in for the two servers that can't be had here: eKasa's receipt lookup (POST receipt/find), answering from
// the JSON file of receipts named by the setting ReceiptsFile, and the tickets backend (POST receipts), storing each
// upload as a JSON file in the folder named by the setting UploadsFolder.
using System.Text.Json.Nodes;

StubServers.Build(args).Run();

public static class StubServers
{
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var receipts = JsonNode.Parse(File.ReadAllText(app.Configuration["ReceiptsFile"] ?? Path.Combine(AppContext.BaseDirectory, "data", "receipts.json"))).AsArray();
        var uploads = Directory.CreateDirectory(app.Configuration["UploadsFolder"] ?? "uploads").FullName;

        app.MapPost("/receipt/find", (JsonObject request) =>
        {
            var receipt = receipts.FirstOrDefault(r => (string)r["receiptId"] == (string)request["receiptId"]);
            return Results.Json(new { returnValue = receipt is null ? -1 : 0, receipt });
        });
        app.MapPost("/receipts", async (JsonObject upload) =>
        {
            if (string.IsNullOrEmpty((string)upload["qrCode"]) || upload["receipt"] is null)
            {
                return Results.BadRequest();
            }

            var id = Guid.NewGuid();
            await File.WriteAllTextAsync(Path.Combine(uploads, $"{id}.json"), upload.ToJsonString());
            return Results.Created($"/receipts/{id}", null);
        });
        return app;
    }
}
