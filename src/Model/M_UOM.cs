/*
 * Holds a unit of measure with a short Key ID, a P_UNIT_ID of the same type with a decimal
 * P_UNIT_QTY, and a byte UQC_ID typed like M_GST_UQC.ID. The three trailing name strings lack
 * IsSave.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_UOM
{
    [Key]
    public short ID { get; set; }
    [IsSave()]
    public string? U_CODE { get; set; }
    [IsSave()]
    public string? U_NAME { get; set; }
    [IsSave()]
    public byte U_TYPE_ID { get; set; }
    [IsSave()]
    public short P_UNIT_ID { get; set; }
    [IsSave()]
    public decimal P_UNIT_QTY { get; set; }
    [IsSave()]
    public byte UQC_ID { get; set; }
    [IsSave()]
    public byte NO_OF_DECIMAL { get; set; }
    [IsSave()]
    public bool IS_ACTIVE { get; set; } = true;

    public string? P_UNIT_NAME { get; set; }
    public string? U_TYPE_NAME { get; set; }
    public string? CODE_NAME { get; set; }
}
