/*
 * Flat row for one challan detail line, combined with its challan's number and date and with the
 * item name and rate-on name. Unlike the table classes, it carries no Key or IsSave attributes.
 * The item, quantity, rate, add, less and tax members share their names and types with
 * T_SAL_BILL_DET.
 */
namespace zenlaFen.Model;

public class T_CHLN_DET_VIEW
{
    /// <summary>
    /// ID, CHALLAN_ID and CHALLAN_NO match SAL_CHLN_DET_ID, SAL_CHLN_ID and SAL_CHLN_NO on
    /// T_SAL_BILL_DET by type, though the names differ.
    /// </summary>
    public int ID { get; set; }
    public int CHALLAN_ID { get; set; }
    public string CHALLAN_NO { get; set; }
    public DateTime CHALLAN_DATE { get; set; }
    public string ITEM_NAME { get; set; }
    public int ITEM_GRP_ID { get; set; }
    public int ITEM_ID { get; set; }
    public int ITEM2_ID { get; set; }
    public decimal QTY1 { get; set; }
    public decimal QTY2 { get; set; }
    public decimal QTY3 { get; set; }
    public decimal RATE { get; set; }
    /// <summary>
    /// RATE_ON_NAME is the text shown beside the numeric RATE_ON code. Both are plain settable
    /// properties, and nothing keeps them in step.
    /// </summary>
    public string RATE_ON_NAME { get; set; }
    public short RATE_ON { get; set; }
    public decimal AMOUNT { get; set; }
    public string ITEM_BATCH_NO { get; set; }
    public string ITEM_SERIAL_NO { get; set; }
    public DateTime MFG_DATE { get; set; }
    public DateTime EXP_DATE { get; set; }
    public short ITEM_COMP_ID { get; set; }
    public decimal ADD_PER { get; set; }
    public decimal ADD_AMT { get; set; }
    public decimal LESS_PER { get; set; }
    public decimal LESS_AMT { get; set; }
    public decimal TAX1_PER { get; set; }
    public decimal TAX1_AMT { get; set; }
    public decimal TAX2_PER { get; set; }
    public decimal TAX2_AMT { get; set; }
    public decimal TAX3_PER { get; set; }
    public decimal TAX3_AMT { get; set; }
    public decimal TAX4_PER { get; set; }
    public decimal TAX4_AMT { get; set; }
    public decimal TAX5_PER { get; set; }
    public decimal TAX5_AMT { get; set; }
    public decimal NET_AMOUNT { get; set; }
}
