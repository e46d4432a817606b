/*
 * One line of a sales challan, tied to its header by SAL_CHLN_ID. It links to a sales order line
 * through SAL_ORDR_DET_ID, SAL_ORDR_ID and SAL_ORDR_NO. It has the same item, quantity, rate,
 * amount, add, less and tax members as T_SAL_BILL_DET, without the challan references but with an
 * IS_ACTIVE flag. Every member carries IsSave, with ID as the Key.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_CHLN_DET
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int SAL_CHLN_ID { get; set; }
    /// <summary>
    /// The order link is held as a detail id, a header id and a number side by side. The class has
    /// no check that all three refer to the same order.
    /// </summary>
    [IsSave] public int SAL_ORDR_DET_ID { get; set; }
    [IsSave] public int SAL_ORDR_ID { get; set; }
    [IsSave] public string SAL_ORDR_NO { get; set; }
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
    /// <summary>
    /// IS_ACTIVE defaults to false, so a newly created line is inactive until it is set.
    /// </summary>
    [IsSave] public bool IS_ACTIVE { get; set; }
}
