using System.Collections.Generic;

namespace Tickets.DTOs;

/// <summary>
/// eKasa's answer to a receipt lookup; empty when it holds no receipt.
/// </summary>
public class ReceiptDto
{
    public EkasaReceiptDto Receipt { get; set; }

    public bool IsEmpty => Receipt is null;
}

public class EkasaReceiptDto
{
    public decimal TotalPrice { get; set; }

    public List<ReceiptItemDto> Items { get; set; } = new();

    /// <summary>
    /// As eKasa writes it: "dd.MM.yyyy HH:mm:ss".
    /// </summary>
    public string IssueDate { get; set; }

    public UnitDto Unit { get; set; } = new();

    public OrganizationDto Organization { get; set; } = new();
}

public class ReceiptItemDto
{
    public string Name { get; set; }

    public decimal Quantity { get; set; }
}

public class UnitDto
{
    public string Municipality { get; set; }
}

public class OrganizationDto
{
    public string Name { get; set; }
}
