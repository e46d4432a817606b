/*
 * One line of a sales order, tied to its header by SAL_ORDR_ID. It holds item group and item,
 * three quantities, rate and rate-on code, amount, and add, less and five tax percent-and-amount
 * pairs ending in NET_AMOUNT. Every member carries IsSave, with ID as the Key.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_ORDR_DET
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int SAL_ORDR_ID { get; set; }
    [IsSave] public short SR_NO { get; set; }
    [IsSave] public int ITEM_GRP_ID { get; set; }
    /// <summary>
    /// Unlike the challan and bill lines, this class has no ITEM2_ID, batch or serial number,
    /// MFG_DATE, EXP_DATE or ITEM_COMP_ID members.
    /// </summary>
    [IsSave] public int ITEM_ID { get; set; }
    [IsSave] public decimal QTY1 { get; set; }
    [IsSave] public decimal QTY2 { get; set; }
    [IsSave] public decimal QTY3 { get; set; }
    [IsSave] public decimal RATE { get; set; }
    [IsSave] public short RATE_ON { get; set; }
    [IsSave] public decimal AMOUNT { get; set; }
    [IsSave] public decimal ADD_PER { get; set; }
    [IsSave] public decimal ADD_AMT { get; set; }
    [IsSave] public decimal LESS_PER { get; set; }
    [IsSave] public decimal LESS_AMT { get; set; }
    [IsSave] public decimal TAX1_PER { get; set; }
    [IsSave] public decimal TAX1_AMT { get; set; }
    [IsSave] public decimal TAX2_PER { get; set; }
    [IsSave] public decimal TAX2_AMT { get; set; }
    [IsSave] public decimal TAX3_PER { get; set; }
    [IsSave] public decimal TAX3_AMT { get; set; }
    [IsSave] public decimal TAX4_PER { get; set; }
    [IsSave] public decimal TAX4_AMT { get; set; }
    [IsSave] public decimal TAX5_PER { get; set; }
    [IsSave] public decimal TAX5_AMT { get; set; }
    [IsSave] public decimal NET_AMOUNT { get; set; }
}
