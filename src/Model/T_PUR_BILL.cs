/*
 * Declares a flat header record for a bill. It holds an int Key ID, numbering and date fields,
 * party and account references, quantity, tax, add, less and net totals, transport and e-bill
 * details, and audit fields. Every member is a plain auto-property with no logic, so no total is
 * computed or checked here. Each one keeps whatever value is assigned. All properties except
 * BOOK_NAME and SUPPLIER_NAME carry IsSaveAttribute.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_PUR_BILL
{
    [Key] [IsSaveAttribute] public int ID { get; set; }

    /// <summary>
    /// BASE_BY and PAY_TYPE are byte, so each can hold only 0 to 255.
    /// </summary>
    [IsSaveAttribute] public byte BASE_BY { get; set; }

    [IsSaveAttribute] public byte PAY_TYPE { get; set; }

    [IsSaveAttribute] public DateTime TRANS_DATE { get; set; }

    [IsSaveAttribute] public string TRANS_CHR { get; set; }

    [IsSaveAttribute] public int TRANS_NO { get; set; }

    [IsSaveAttribute] public string PUR_REF_NO { get; set; }

    [IsSaveAttribute] public string PUR_CHLN_NO { get; set; }

    [IsSaveAttribute] public short BOOK_ID { get; set; }

    /// <summary>
    /// The party, delivery, department and agent references are short, which caps them at 32767,
    /// while ID and TRANS_NO are int.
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
    /// The five tax totals pair up by number with TAX1_ACC_ID to TAX5_ACC_ID below. TOT_ADD and
    /// TOT_LESS pair with ADD_ACC_ID and LESS_ACC_ID.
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
    /// TRANS_LR_DATE and E_BILL_DATE are non-nullable DateTime, so an unset date reads as
    /// DateTime.MinValue rather than null.
    /// </summary>
    [IsSaveAttribute] public DateTime TRANS_LR_DATE { get; set; }

    [IsSaveAttribute] public string DRIVER_NAME { get; set; }

    [IsSaveAttribute] public string VEHICLE_NO { get; set; }

    [IsSaveAttribute] public string E_BILL_NO { get; set; }

    [IsSaveAttribute] public DateTime E_BILL_DATE { get; set; }

    [IsSaveAttribute] public string VOU_TYPE { get; set; }

    [IsSaveAttribute] public DateTime ENTRY_DATE { get; set; }

    [IsSaveAttribute] public short BRANCH_ID { get; set; }

    [IsSaveAttribute] public short USER_ID { get; set; }

    [IsSaveAttribute] public string PC_NAME { get; set; }

    [IsSaveAttribute] public bool IS_OPEN { get; set; }

    /// <summary>
    /// BOOK_NAME and SUPPLIER_NAME are the only properties without IsSaveAttribute. With no
    /// initializer they stay null until assigned.
    /// </summary>
    public string BOOK_NAME { get; set; }
    public string SUPPLIER_NAME { get; set; }
}
