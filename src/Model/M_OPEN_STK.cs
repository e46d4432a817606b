/*
 * Declares three batch-level stock shapes: an entry per department and item with OPEN_ quantities,
 * a detail row with BAL_ quantities and an ITEM2_ID, and VItemBatch. VItemBatch repeats only the
 * item, batch, serial, date and company fields the other two share. The first two have a Key ID
 * and IsSave on every other property; VItemBatch has neither mark.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;
public class M_ITEM_OPEN_STOCK
{
    [Key]
    public int ID { get; set; }
    [IsSave()]
    public short DEPT_ID { get; set; }
    [IsSave()]
    public int ITEM_ID { get; set; }
    /// <summary>
    /// OPEN_QTY1 is a short while OPEN_QTY2 and OPEN_QTY3 are decimal. M_ITEM_STK_DET keeps all
    /// three BAL_ quantities as decimal.
    /// </summary>
    [IsSave()]
    public short OPEN_QTY1 { get; set; }
    [IsSave()]
    public decimal OPEN_QTY2 { get; set; }
    [IsSave()]
    public decimal OPEN_QTY3 { get; set; }
    [IsSave()]
    public decimal RATE { get; set; }
    [IsSave()]
    public short RATE_ON { get; set; }
    [IsSave()]
    public decimal AMOUNT { get; set; }
    [IsSave()]
    public string ITEM_BATCH_NO { get; set; }
    [IsSave()]
    public string ITEM_SERIAL_NO { get; set; }
    /// <summary>
    /// The date fields are not nullable, so an unset date holds DateTime.MinValue rather than null.
    /// </summary>
    [IsSave()]
    public DateTime MFG_DATE { get; set; }
    [IsSave()]
    public DateTime EXP_DATE { get; set; }
    [IsSave()]
    public short ITEM_COMP_ID { get; set; }
}

public class M_ITEM_STK_DET
{
    [Key]
    public int ID { get; set; }
    [IsSave()]
    public short DEPT_ID { get; set; }
    [IsSave()]
    public int ITEM_ID { get; set; }
    [IsSave()]
    public int ITEM2_ID { get; set; }
    [IsSave()]
    public short UNIT_ID { get; set; }
    [IsSave()]
    public decimal RATE { get; set; }
    [IsSave()]
    public short RATE_ON { get; set; }
    [IsSave()]
    public decimal AMOUNT { get; set; }
    [IsSave()]
    public decimal BAL_QTY1 { get; set; }
    [IsSave()]
    public decimal BAL_QTY2 { get; set; }
    [IsSave()]
    public decimal BAL_QTY3 { get; set; }
    [IsSave()]
    public string ITEM_BATCH_NO { get; set; }
    [IsSave()]
    public string ITEM_SERIAL_NO { get; set; }
    [IsSave()]
    public DateTime MFG_DATE { get; set; }
    [IsSave()]
    public DateTime EXP_DATE { get; set; }
    [IsSave()]
    public short ITEM_COMP_ID { get; set; }
}
public class VItemBatch
{
    public int ITEM_ID { get; set; }
    public string? ITEM_BATCH_NO { get; set; }
    public string? ITEM_SERIAL_NO { get; set; }
    public DateTime MFG_DATE { get; set; }
    public DateTime EXP_DATE { get; set; }
    public short ITEM_COMP_ID { get; set; }
}
