/*
 * Header row of one sales bill. It holds book, customer, delivery, department, agent and transport
 * references; totals for three quantities, amount, add, less, five taxes and net; and an account
 * id paired with each tax, add and less total. Every member except BOOK_NAME and CUSTOMER_NAME
 * carries IsSave, with ID as the Key. Those two name fields carry no attribute.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_BILL
{
    [Key, IsSave] public int ID { get; set; }
    /// <summary>
    /// BASE_BY and PAY_TYPE are bytes, so any code stored in them must fit 0 to 255.
    /// </summary>
    [IsSave] public byte BASE_BY { get; set; }
    [IsSave] public byte PAY_TYPE { get; set; }
    [IsSave] public DateTime TRANS_DATE { get; set; }
    [IsSave] public string TRANS_CHR { get; set; }
    [IsSave] public int TRANS_NO { get; set; }
    [IsSave] public string SALE_REF_NO { get; set; }
    /// <summary>
    /// SALE_CHLN_NO is the only string here declared nullable. The other strings are non-nullable
    /// in type but still start out null until something sets them.
    /// </summary>
    [IsSave] public string? SALE_CHLN_NO { get; set; }
    [IsSave] public short BOOK_ID { get; set; }
    /// <summary>
    /// Party and lookup ids are short, so they hold at most 32767. Bill lines point back to this
    /// header through an int SAL_BILL_ID.
    /// </summary>
    [IsSave] public short CUSTOMER_ID { get; set; }
    [IsSave] public short DELIVERY_ID { get; set; }
    [IsSave] public short DEPARTMENT_ID { get; set; }
    [IsSave] public short AGENT_ID { get; set; }
    [IsSave] public short DUE_DAYS { get; set; }
    [IsSave] public string REMARKS { get; set; }
    [IsSave] public decimal TOT_QTY1 { get; set; }
    [IsSave] public decimal TOT_QTY2 { get; set; }
    [IsSave] public decimal TOT_QTY3 { get; set; }
    [IsSave] public decimal AVG_RATE { get; set; }
    [IsSave] public decimal TOT_AMT { get; set; }
    [IsSave] public decimal TOT_ADD { get; set; }
    [IsSave] public decimal TOT_LESS { get; set; }
    [IsSave] public decimal TOT_TAX1 { get; set; }
    [IsSave] public decimal TOT_TAX2 { get; set; }
    [IsSave] public decimal TOT_TAX3 { get; set; }
    [IsSave] public decimal TOT_TAX4 { get; set; }
    [IsSave] public decimal TOT_TAX5 { get; set; }
    [IsSave] public decimal TOT_NET_AMT { get; set; }
    [IsSave] public short TAX1_ACC_ID { get; set; }
    [IsSave] public short TAX2_ACC_ID { get; set; }
    [IsSave] public short TAX3_ACC_ID { get; set; }
    [IsSave] public short TAX4_ACC_ID { get; set; }
    [IsSave] public short TAX5_ACC_ID { get; set; }
    [IsSave] public short ADD_ACC_ID { get; set; }
    [IsSave] public short LESS_ACC_ID { get; set; }
    [IsSave] public short TRANSPORT_ID { get; set; }
    [IsSave] public string TRANS_LR_NO { get; set; }
    /// <summary>
    /// DateTime members that are never set hold DateTime.MinValue, not null, so "no date" cannot be
    /// told apart from that value.
    /// </summary>
    [IsSave] public DateTime TRANS_LR_DATE { get; set; }
    [IsSave] public string DRIVER_NAME { get; set; }
    [IsSave] public string VEHICLE_NO { get; set; }
    [IsSave] public string E_BILL_NO { get; set; }
    [IsSave] public DateTime E_BILL_DATE { get; set; }
    [IsSave] public string VOU_TYPE { get; set; }
    [IsSave] public DateTime ENTRY_DATE { get; set; }
    [IsSave] public short USER_ID { get; set; }
    [IsSave] public string PC_NAME { get; set; }
    [IsSave] public bool IS_OPEN { get; set; }
    [IsSave] public short BRANCH_ID { get; set; }

    /// <summary>
    /// These name fields sit beside the saved ids BOOK_ID and CUSTOMER_ID without an IsSave mark of
    /// their own.
    /// </summary>
    public string BOOK_NAME { get; set; }
    public string CUSTOMER_NAME { get; set; }
}
