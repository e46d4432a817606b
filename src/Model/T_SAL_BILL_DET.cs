/*
 * One line of a sales bill, tied to its header by SAL_BILL_ID. It links back to a sales order line
 * and a challan line, each through a detail id, a header id and a number. It also carries
 * quantities, rate, amount, item tracking data, and per-line add, less and five tax
 * percent-and-amount pairs. Every member carries IsSave, with ID as the Key.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_BILL_DET
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int SAL_BILL_ID { get; set; }
    /// <summary>
    /// The order and challan references are non-nullable ints and strings. A line that never gets
    /// them set therefore holds 0 and null, not an absent value.
    /// </summary>
    [IsSave] public int SAL_ORDR_DET_ID { get; set; }
    [IsSave] public int SAL_ORDR_ID { get; set; }
    [IsSave] public string SAL_ORDR_NO { get; set; }
    [IsSave] public int SAL_CHLN_DET_ID { get; set; }
    [IsSave] public int SAL_CHLN_ID { get; set; }
    [IsSave] public string SAL_CHLN_NO { get; set; }
    /// <summary>
    /// SR_NO is a short, which caps line numbers at 32767.
    /// </summary>
    [IsSave] public short SR_NO { get; set; }
    [IsSave] public int ITEM_GRP_ID { get; set; }
    [IsSave] public int ITEM_ID { get; set; }
    [IsSave] public int ITEM2_ID { get; set; }
    [IsSave] public decimal QTY1 { get; set; }
    [IsSave] public decimal QTY2 { get; set; }
    [IsSave] public decimal QTY3 { get; set; }
    [IsSave] public decimal RATE { get; set; }
    [IsSave] public short RATE_ON { get; set; }
    [IsSave] public decimal AMOUNT { get; set; }

    [IsSave] public string ITEM_BATCH_NO { get; set; }
    [IsSave] public string ITEM_SERIAL_NO { get; set; }
    [IsSave] public DateTime MFG_DATE { get; set; }
    [IsSave] public DateTime EXP_DATE { get; set; }
    [IsSave] public short ITEM_COMP_ID { get; set; }
    [IsSave] public decimal ADD_PER { get; set; }
    [IsSave] public decimal ADD_AMT { get; set; }
    [IsSave] public decimal LESS_PER { get; set; }
    [IsSave] public decimal LESS_AMT { get; set; }
    /// <summary>
    /// Each tax slot keeps its percent and its amount side by side. Nothing in the class recomputes
    /// one from the other or from AMOUNT.
    /// </summary>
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
