/*
 * Declares a challan header with the same shape as T_PUR_BILL: Key ID, numbering, party
 * references, quantity, tax and net totals with matching account IDs, transport and e-bill
 * details, and audit fields. It carries CHLN_REF_NO and PUR_ORD_NO in place of the bill's
 * reference fields, and it has no VOU_TYPE. It holds only auto-properties, so totals are stored as
 * given and never recomputed. BOOK_NAME and SUPPLIER_NAME are unmarked.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_PUR_CHLN
{
    [Key] [IsSaveAttribute] public int ID { get; set; }

    /// <summary>
    /// As bytes, BASE_BY and PAY_TYPE range from 0 to 255.
    /// </summary>
    [IsSaveAttribute] public byte BASE_BY { get; set; }

    [IsSaveAttribute] public byte PAY_TYPE { get; set; }

    [IsSaveAttribute] public DateTime TRANS_DATE { get; set; }

    [IsSaveAttribute] public string TRANS_CHR { get; set; }

    [IsSaveAttribute] public int TRANS_NO { get; set; }

    [IsSaveAttribute] public string CHLN_REF_NO { get; set; }

    [IsSaveAttribute] public string PUR_ORD_NO { get; set; }

    [IsSaveAttribute] public short BOOK_ID { get; set; }

    /// <summary>
    /// The party and agent references are short, so they cannot exceed 32767.
    /// </summary>
    [IsSaveAttribute] public short SUPPLIER_ID { get; set; }

    [IsSaveAttribute] public short DELIVERY_ID { get; set; }

    [IsSaveAttribute] public short DEPARTMENT_ID { get; set; }

    [IsSaveAttribute] public short AGENT_ID { get; set; }

    [IsSaveAttribute] public short DUE_DAYS { get; set; }

    [IsSaveAttribute] public string REMARKS { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY1 { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY2 { get; set; }

    [IsSaveAttribute] public decimal TOT_QTY3 { get; set; }

    [IsSaveAttribute] public decimal AVG_RATE { get; set; }

    [IsSaveAttribute] public decimal TOT_AMT { get; set; }

    /// <summary>
    /// Each TOT_TAXn lines up with TAXn_ACC_ID further down, just as TOT_ADD and TOT_LESS line up
    /// with ADD_ACC_ID and LESS_ACC_ID.
    /// </summary>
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

    [IsSaveAttribute] public short ADD_ACC_ID { get; set; }

    [IsSaveAttribute] public short LESS_ACC_ID { get; set; }

    [IsSaveAttribute] public short TRANSPORT_ID { get; set; }

    [IsSaveAttribute] public string TRANS_LR_NO { get; set; }

    /// <summary>
    /// TRANS_LR_DATE and E_BILL_DATE cannot be null, so an unset value reads as DateTime.MinValue.
    /// </summary>
    [IsSaveAttribute] public DateTime TRANS_LR_DATE { get; set; }

    [IsSaveAttribute] public string DRIVER_NAME { get; set; }

    [IsSaveAttribute] public string VEHICLE_NO { get; set; }

    [IsSaveAttribute] public string E_BILL_NO { get; set; }

    [IsSaveAttribute] public DateTime E_BILL_DATE { get; set; }

    [IsSaveAttribute] public DateTime ENTRY_DATE { get; set; }

    [IsSaveAttribute] public short USER_ID { get; set; }

    [IsSaveAttribute] public string PC_NAME { get; set; }

    [IsSaveAttribute] public bool IS_OPEN { get; set; }

    [IsSaveAttribute] public short BRANCH_ID { get; set; }

    /// <summary>
    /// These two name properties lack IsSaveAttribute and stay null until set.
    /// </summary>
    public string BOOK_NAME { get; set; }
    public string SUPPLIER_NAME { get; set; }
}
