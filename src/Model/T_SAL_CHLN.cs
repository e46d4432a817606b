/*
 * Header row of one sales challan, with the same shape as T_SAL_BILL apart from a few members. It
 * has CHLN_REF_NO and SALE_ORDR_NO in place of SALE_REF_NO and SALE_CHLN_NO, and it adds
 * IS_ACTIVE. It lacks VOU_TYPE, and it declares the five tax totals before TOT_ADD and TOT_LESS.
 * Its unmarked report fields are BOOK_NAME and SUPPLIER_NAME, while every other member carries
 * IsSave, with ID as the Key.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_CHLN
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public byte BASE_BY { get; set; }
    [IsSave] public byte PAY_TYPE { get; set; }
    [IsSave] public DateTime TRANS_DATE { get; set; }
    [IsSave] public string TRANS_CHR { get; set; }
    [IsSave] public int TRANS_NO { get; set; }
    [IsSave] public string CHLN_REF_NO { get; set; }
    /// <summary>
    /// SALE_ORDR_NO is a non-nullable string, whereas T_SAL_BILL declares its SALE_CHLN_NO as
    /// nullable.
    /// </summary>
    [IsSave] public string SALE_ORDR_NO { get; set; }
    [IsSave] public short BOOK_ID { get; set; }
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
    [IsSave] public decimal TOT_TAX1 { get; set; }
    [IsSave] public decimal TOT_TAX2 { get; set; }
    [IsSave] public decimal TOT_TAX3 { get; set; }
    [IsSave] public decimal TOT_TAX4 { get; set; }
    [IsSave] public decimal TOT_TAX5 { get; set; }
    [IsSave] public decimal TOT_ADD { get; set; }
    [IsSave] public decimal TOT_LESS { get; set; }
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
    [IsSave] public DateTime TRANS_LR_DATE { get; set; }
    [IsSave] public string DRIVER_NAME { get; set; }
    [IsSave] public string VEHICLE_NO { get; set; }
    [IsSave] public string E_BILL_NO { get; set; }
    [IsSave] public DateTime E_BILL_DATE { get; set; }
    [IsSave] public DateTime ENTRY_DATE { get; set; }
    [IsSave] public short USER_ID { get; set; }
    [IsSave] public string PC_NAME { get; set; }
    /// <summary>
    /// IS_ACTIVE and IS_OPEN are separate flags. Both default to false on a new instance.
    /// </summary>
    [IsSave] public bool IS_ACTIVE { get; set; }
    [IsSave] public bool IS_OPEN { get; set; }
    [IsSave] public short BRANCH_ID { get; set; }

    // Dto Props (reports)
    public string BOOK_NAME { get; set; }
    /// <summary>
    /// SUPPLIER_NAME is the only party name field here, while the saved party reference on this
    /// header is CUSTOMER_ID.
    /// </summary>
    public string SUPPLIER_NAME { get; set; }
}
