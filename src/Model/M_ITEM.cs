/*
 * Describes a stock item: its names, its group, company and unit references, rates, quantity
 * limits and five tax slots. ID is both Key and IsSave. Every other property except the three
 * trailing name strings carries IsSave.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_ITEM
{
    [Key, IsSave()]
    public int ID { get; set; }
    [IsSave()]
    public int ITEM_CODE { get; set; }
    [IsSave()]
    public string? ITEM_NAME { get; set; }
    [IsSave()]
    public string? IMAGE_PATH { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null, unlike ITEM_NAME and the other nullable text
    /// fields.
    /// </summary>
    [IsSave()]
    public string ENG_NAME { get; set; } = "";
    /// <summary>
    /// GROUP_ID, ITEM_COMP_ID and UNIT_ID have the same types as the Key IDs of M_ITEM_GROUP (int),
    /// M_ITEM_COMPANY (short) and M_UOM (short).
    /// </summary>
    [IsSave()]
    public int GROUP_ID { get; set; }
    [IsSave()]
    public short ITEM_COMP_ID { get; set; }
    [IsSave()]
    public short UNIT_ID { get; set; }
    /// <summary>
    /// A byte, the same type as M_UOM.U_TYPE_ID.
    /// </summary>
    [IsSave()]
    public byte U_TYPE_ID { get; set; }

    [IsSave()]
    public byte SUPPLY_TYPE { get; set; }
    [IsSave()]
    public string? HSN_CODE { get; set; }
    [IsSave()]
    public decimal MRP_RATE { get; set; }
    [IsSave()]
    public decimal GST_BUY_RATE { get; set; }
    [IsSave()]
    public decimal GST_SALE_RATE { get; set; }
    [IsSave()]
    public decimal BUY_RATE { get; set; }
    [IsSave()]
    public decimal SALE_RATE { get; set; }
    [IsSave()]
    public decimal ADD_PER { get; set; }
    [IsSave()]
    public decimal LESS_PER { get; set; }
    [IsSave()]
    public decimal AUTO_QTY2 { get; set; }
    [IsSave()]
    public decimal MIN_QTY { get; set; }
    [IsSave()]
    public decimal MAX_QTY { get; set; }
    /// <summary>
    /// TAX_ID is a short, like the Key of M_TAX. The TAXn_ID and TAXn_PER pairs below have the same
    /// names and types as M_TAX's five slots.
    /// </summary>
    [IsSave()]
    public short TAX_ID { get; set; }
    [IsSave()]
    public short TAX1_ID { get; set; }
    [IsSave()]
    public decimal TAX1_PER { get; set; }
    [IsSave()]
    public short TAX2_ID { get; set; }
    [IsSave()]
    public decimal TAX2_PER { get; set; }
    [IsSave()]
    public short TAX3_ID { get; set; }
    [IsSave()]
    public decimal TAX3_PER { get; set; }
    [IsSave()]
    public short TAX4_ID { get; set; }
    [IsSave()]
    public decimal TAX4_PER { get; set; }
    [IsSave()]
    public short TAX5_ID { get; set; }
    [IsSave()]
    public decimal TAX5_PER { get; set; }
    /// <summary>
    /// New items start active.
    /// </summary>
    [IsSave()]
    public bool IS_ACTIVE { get; set; } = true;

    public string? ITEM_GROUP { get; set; }
    public string? ITEM_COMPANY { get; set; }
    public string? ITEM_UNIT { get; set; }
}
