/*
 * Holds an item company record under a short Key ID. IS_ACTIVE starts true, so new records are
 * active.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_ITEM_COMPANY
{
    [Key]
    public short ID { get; set; }
    [IsSave()]
    public short COMP_CODE { get; set; }
    [IsSave()]
    public string? COMP_NAME { get; set; }
    [IsSave()]
    public string? ADDRESS { get; set; }
    [IsSave()]
    public bool IS_ACTIVE { get; set; } = true;
}
