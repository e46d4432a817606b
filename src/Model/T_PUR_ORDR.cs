/*
 * Holds one purchase order header. It carries the number and date, book, supplier, delivery and
 * agent IDs, quantity, amount and tax totals, account IDs paired with those totals, and entry user
 * and PC details. ID is both Key and IsSave, as in M_ITEM. BOOK_NAME and SUPPLIER_NAME are the
 * only properties without IsSave.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;


public class T_PUR_ORDR
{
    [Key, IsSave()]
    public int ID { get; set; }
    [IsSave()]
    public DateTime TRANS_DATE { get; set; }
    [IsSave()]
    public string? TRANS_CHR { get; set; }
    [IsSave()]
    public int TRANS_NO { get; set; }

    [IsSave()]
    public string? ORDER_REF_NO { get; set; }
    [IsSave()]
    public short BOOK_ID { get; set; }
    [IsSave()]
    public short SUPPLIER_ID { get; set; }
    [IsSave()]
    public short DELIVERY_ID { get; set; }
    [IsSave()]
    public short AGENT_ID { get; set; }
    [IsSave()]
    public short DUE_DAYS { get; set; }
    [IsSave()]
    public string? REMARKS { get; set; }
    /// <summary>
    /// The three TOT_QTY totals are all decimal, even though M_ITEM_OPEN_STOCK stores its first
    /// quantity as a short.
    /// </summary>
    [IsSave()]
    public decimal TOT_QTY1 { get; set; }
    [IsSave()]
    public decimal TOT_QTY2 { get; set; }
    [IsSave()]
    public decimal TOT_QTY3 { get; set; }
    [IsSave()]
    public decimal AVG_RATE { get; set; }
    [IsSave()]
    public decimal TOT_AMT { get; set; }
    /// <summary>
    /// TOT_TAX1 to TOT_TAX5 match the five tax slots of M_TAX and M_ITEM in number.
    /// </summary>
    [IsSave()]
    public decimal TOT_TAX1 { get; set; }
    [IsSave()]
    public decimal TOT_TAX2 { get; set; }
    [IsSave()]
    public decimal TOT_TAX3 { get; set; }
    [IsSave()]
    public decimal TOT_TAX4 { get; set; }
    [IsSave()]
    public decimal TOT_TAX5 { get; set; }
    [IsSave()]
    public decimal TOT_ADD { get; set; }
    [IsSave()]
    public decimal TOT_LESS { get; set; }
    [IsSave()]
    public decimal TOT_NET_AMT { get; set; }

    /// <summary>
    /// Each total from TOT_TAX1 to TOT_TAX5, plus TOT_ADD and TOT_LESS, has its own short account
    /// ID in this block.
    /// </summary>
    [IsSave()]
    public short TAX1_ACC_ID { get; set; }
    [IsSave()]
    public short TAX2_ACC_ID { get; set; }
    [IsSave()]
    public short TAX3_ACC_ID { get; set; }
    [IsSave()]
    public short TAX4_ACC_ID { get; set; }
    [IsSave()]
    public short TAX5_ACC_ID { get; set; }
    [IsSave()]
    public short ADD_ACC_ID { get; set; }
    [IsSave()]
    public short LESS_ACC_ID { get; set; }
    [IsSave()]
    public DateTime ENTRY_DATE { get; set; }
    [IsSave()]
    public short USER_ID { get; set; }
    [IsSave()]
    public string? PC_NAME { get; set; }
    /// <summary>
    /// Defaults to false, so a new order is not open until it is set.
    /// </summary>
    [IsSave()]
    public bool IS_OPEN { get; set; }
    [IsSave()]
    public short BRANCH_ID { get; set; }


    public string? BOOK_NAME { get; set; }
    public string? SUPPLIER_NAME { get; set; }
}
