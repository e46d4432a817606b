/*
 * Declares one line of a challan, tied to its header through the int PUR_CHLN_ID and to an order
 * line through PUR_ORDR_DET_ID and PUR_ORDR_ID. Its fields match T_PUR_BILL_DET without the
 * challan references and with an added IS_ACTIVE flag. Nothing is derived; every figure is stored
 * as assigned.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model
{
    public class T_PUR_CHLN_DET
    {
        [Key] [IsSaveAttribute] public int ID { get; set; }

        [IsSaveAttribute] public int PUR_CHLN_ID { get; set; }

        [IsSaveAttribute] public int PUR_ORDR_DET_ID { get; set; }

        [IsSaveAttribute] public int PUR_ORDR_ID { get; set; }

        [IsSaveAttribute] public string PUR_ORDR_NO { get; set; }

        [IsSaveAttribute] public short SR_NO { get; set; }

        [IsSaveAttribute] public int ITEM_GRP_ID { get; set; }

        [IsSaveAttribute] public int ITEM_ID { get; set; }

        [IsSaveAttribute] public int ITEM2_ID { get; set; }

        /// <summary>
        /// QTY1 to QTY3 and RATE are decimal. RATE_ON is a short, and nothing here applies it to
        /// AMOUNT, which is stored as given.
        /// </summary>
        [IsSaveAttribute] public decimal QTY1 { get; set; }

        [IsSaveAttribute] public decimal QTY2 { get; set; }

        [IsSaveAttribute] public decimal QTY3 { get; set; }

        [IsSaveAttribute] public decimal RATE { get; set; }

        [IsSaveAttribute] public short RATE_ON { get; set; }

        [IsSaveAttribute] public decimal AMOUNT { get; set; }

        [IsSaveAttribute] public string ITEM_BATCH_NO { get; set; }

        [IsSaveAttribute] public string ITEM_SERIAL_NO { get; set; }

        /// <summary>
        /// MFG_DATE and EXP_DATE are non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        [IsSaveAttribute] public DateTime MFG_DATE { get; set; }

        [IsSaveAttribute] public DateTime EXP_DATE { get; set; }

        [IsSaveAttribute] public short ITEM_COMP_ID { get; set; }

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

        /// <summary>
        /// IS_ACTIVE is marked with IsSaveAttribute like the other fields. As a bool it is false on
        /// a newly constructed instance.
        /// </summary>
        [IsSaveAttribute] public bool IS_ACTIVE { get; set; }
    }
}
