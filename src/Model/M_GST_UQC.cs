/*
 * Holds one UQC record keyed by a byte ID. CODE_NAME is the only text field without the IsSave
 * mark the others carry.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_GST_UQC
{
    [Key]
    public byte ID { get; set; }
    public string? CODE_NAME { get; set; }
    [IsSave()]
    public string? QUANTITY_NAME { get; set; }
    [IsSave()]
    public string? QUANTITY_TYPE { get; set; }
    [IsSave()]
    public string? UQC_CODE { get; set; }
}
