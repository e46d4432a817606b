/*
 * Declares one order line. It holds its own Key ID, the int PUR_ORDR_ID of its order, item and
 * group IDs, three quantities, rate, amount, add, less and five tax figures, NET_AMOUNT and an
 * IS_ACTIVE flag. Compared with the challan and bill lines it has no ITEM2_ID, batch, serial or
 * date fields.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_PUR_ORDR_DET
{
    [Key] [IsSaveAttribute] public int ID { get; set; }

    [IsSaveAttribute] public int PUR_ORDR_ID { get; set; }

    /// <summary>
    /// PUR_ORDR_DET_ID is a separate int beside ID, and nothing here keeps the two equal.
    /// </summary>
    [IsSaveAttribute] public int PUR_ORDR_DET_ID { get; set; }
    [IsSaveAttribute] public short SR_NO { get; set; }

    [IsSaveAttribute] public int ITEM_GRP_ID { get; set; }

    [IsSaveAttribute] public int ITEM_ID { get; set; }

    [IsSaveAttribute] public decimal QTY1 { get; set; }

    [IsSaveAttribute] public decimal QTY2 { get; set; }

    [IsSaveAttribute] public decimal QTY3 { get; set; }

    [IsSaveAttribute] public decimal RATE { get; set; }

    [IsSaveAttribute] public short RATE_ON { get; set; }

    [IsSaveAttribute] public decimal AMOUNT { get; set; }

    /// <summary>
    /// Percentages and amounts for add, less and each tax are stored independently, and the class
    /// derives neither from the other.
    /// </summary>
    [IsSaveAttribute] public decimal ADD_PER { get; set; }

    [IsSaveAttribute] public decimal ADD_AMT { get; set; }

    [IsSaveAttribute] public decimal LESS_PER { get; set; }
    [IsSaveAttribute] public decimal LESS_AMT { get; set; }

    [IsSaveAttribute] public decimal TAX1_PER { get; set; }

    [IsSaveAttribute] public decimal TAX1_AMT { get; set; }

    [IsSaveAttribute] public decimal TAX2_PER { get; set; }

    [IsSaveAttribute] public decimal TAX2_AMT { get; set; }

    [IsSaveAttribute] public decimal TAX3_PER { get; set; }

    [IsSaveAttribute] public decimal TAX3_AMT { get; set; }

    [IsSaveAttribute] public decimal TAX4_PER { get; set; }

    [IsSaveAttribute] public decimal TAX4_AMT { get; set; }

    [IsSaveAttribute] public decimal TAX5_PER { get; set; }

    [IsSaveAttribute] public decimal TAX5_AMT { get; set; }

    [IsSaveAttribute] public decimal NET_AMOUNT { get; set; }

    [IsSaveAttribute] public bool IS_ACTIVE { get; set; }
}
