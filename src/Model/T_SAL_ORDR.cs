/*
 * Declares a sales order header with a Key ID, numbering, and book, customer, delivery and agent
 * references. It also holds quantity, tax, add, less and net totals, tax and less account IDs, and
 * audit fields. Like the other headers, it only stores values and derives no total. It keeps both
 * IS_ACTIVE and IS_OPEN, whereas the purchase headers keep only IS_OPEN.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_ORDR
{
    [Key] [IsSaveAttribute] public int ID { get; set; }

    [IsSaveAttribute] public DateTime TRANS_DATE { get; set; }

    [IsSaveAttribute] public string TRANS_CHR { get; set; }

    [IsSaveAttribute] public int TRANS_NO { get; set; }

    [IsSaveAttribute] public string ORDER_REF_NO { get; set; }

    [IsSaveAttribute] public short BOOK_ID { get; set; }

    /// <summary>
    /// CUSTOMER_ID is short, like the supplier references on the purchase headers, so it cannot
    /// exceed 32767.
    /// </summary>
    [IsSaveAttribute] public short CUSTOMER_ID { get; set; }

    [IsSaveAttribute] public short DELIVERY_ID { get; set; }

    [IsSaveAttribute] public short AGENT_ID { get; set; }

    [IsSaveAttribute] public short DUE_DAYS { get; set; }

    [IsSaveAttribute] public string REMARKS { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY1 { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY2 { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY3 { get; set; }

    [IsSaveAttribute] public decimal AVG_RATE { get; set; }

    [IsSaveAttribute] public decimal TOT_AMT { get; set; }

    [IsSaveAttribute] public decimal TOT_TAX1 { get; set; }

    [IsSaveAttribute] public decimal TOT_TAX2 { get; set; }

    [IsSaveAttribute] public decimal TOT_TAX3 { get; set; }

    [IsSaveAttribute] public decimal TOT_TAX4 { get; set; }

    [IsSaveAttribute] public decimal TOT_TAX5 { get; set; }

    [IsSaveAttribute] public decimal TOT_ADD { get; set; }

    [IsSaveAttribute] public decimal TOT_LESS { get; set; }

    [IsSaveAttribute] public decimal TOT_NET_AMT { get; set; }

    [IsSaveAttribute] public short TAX1_ACC_ID { get; set; }

    [IsSaveAttribute] public short TAX2_ACC_ID { get; set; }

    [IsSaveAttribute] public short TAX3_ACC_ID { get; set; }

    [IsSaveAttribute] public short TAX4_ACC_ID { get; set; }

    [IsSaveAttribute] public short TAX5_ACC_ID { get; set; }

    [IsSaveAttribute] public short LESS_ACC_ID { get; set; }

    /// <summary>
    /// ENTRY_DATE is non-nullable, so an unset value reads as DateTime.MinValue.
    /// </summary>
    [IsSaveAttribute] public DateTime ENTRY_DATE { get; set; }

    [IsSaveAttribute] public short USER_ID { get; set; }

    [IsSaveAttribute] public string PC_NAME { get; set; }

    [IsSaveAttribute] public bool IS_ACTIVE { get; set; }

    [IsSaveAttribute] public bool IS_OPEN { get; set; }

    [IsSaveAttribute] public short BRANCH_ID { get; set; }

    /// <summary>
    /// BOOK_NAME and SUPPLIER_NAME have no IsSaveAttribute and no initializer, so they are null
    /// until assigned.
    /// </summary>
    public string BOOK_NAME { get; set; }
    public string SUPPLIER_NAME { get; set; }
}
