/*
 * Declares one line of a bill. It holds its own Key ID and the int PUR_BILL_ID of its header,
 * references to an order line and a challan line, and the item IDs. It also holds three quantities
 * with a rate and amount, batch and date details, and per-line add, less and five tax figures
 * ending in NET_AMOUNT. No member computes anything; each value is stored exactly as assigned.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model
{
    public class T_PUR_BILL_DET
    {
        [Key] [IsSaveAttribute] public int ID { get; set; }

        /// <summary>
        /// PUR_BILL_ID is int, the same type as the ID key of T_PUR_BILL.
        /// </summary>
        [IsSaveAttribute] public int PUR_BILL_ID { get; set; }

        [IsSaveAttribute] public int PUR_ORDR_DET_ID { get; set; }

        [IsSaveAttribute] public int PUR_ORDR_ID { get; set; }

        [IsSaveAttribute] public string PUR_ORDR_NO { get; set; }

        /// <summary>
        /// The line keeps both order and challan references, each as an int ID plus a string
        /// number.
        /// </summary>
        [IsSaveAttribute] public int PUR_CHLN_DET_ID { get; set; }

        [IsSaveAttribute] public int PUR_CHLN_ID { get; set; }
        [IsSaveAttribute] public string PUR_CHLN_NO { get; set; }

        [IsSaveAttribute] public short SR_NO { get; set; }

        [IsSaveAttribute] public int ITEM_GRP_ID { get; set; }

        [IsSaveAttribute] public int ITEM_ID { get; set; }

        [IsSaveAttribute] public int ITEM2_ID { get; set; }

        [IsSaveAttribute] public decimal QTY1 { get; set; }

        [IsSaveAttribute] public decimal QTY2 { get; set; }

        [IsSaveAttribute] public decimal QTY3 { get; set; }

        [IsSaveAttribute] public decimal RATE { get; set; }

        [IsSaveAttribute] public short RATE_ON { get; set; }

        [IsSaveAttribute] public decimal AMOUNT { get; set; }

        [IsSaveAttribute] public string ITEM_BATCH_NO { get; set; }

        [IsSaveAttribute] public string ITEM_SERIAL_NO { get; set; }

        [IsSaveAttribute] public DateTime MFG_DATE { get; set; }

        [IsSaveAttribute] public DateTime EXP_DATE { get; set; }

        [IsSaveAttribute] public short ITEM_COMP_ID { get; set; }

        [IsSaveAttribute] public decimal ADD_PER { get; set; }

        [IsSaveAttribute] public decimal ADD_AMT { get; set; }

        [IsSaveAttribute] public decimal LESS_PER { get; set; }
        [IsSaveAttribute] public decimal LESS_AMT { get; set; }

        /// <summary>
        /// Each TAXn_PER sits beside its TAXn_AMT, and the class never derives one from the other.
        /// A caller that changes a percentage has to set the amount as well.
        /// </summary>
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

        /// <summary>
        /// Unlike T_PUR_CHLN_DET and T_PUR_ORDR_DET, this line type has no IS_ACTIVE field.
        /// </summary>
        [IsSaveAttribute] public decimal NET_AMOUNT { get; set; }
    }
}
