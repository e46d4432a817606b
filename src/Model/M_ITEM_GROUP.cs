/*
 * Holds an item group record with an int Key ID and a P_ITEM_GROUP_ID of the same type. Besides
 * ID, only USE_AS_NAME and P_ITEM_GROUP lack IsSave, and HSN_CODE is an int here but a string on
 * M_ITEM.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_ITEM_GROUP
{
    [Key]
    public int ID { get; set; }
    [IsSave()]
    public string? GROUP_CODE { get; set; }
    [IsSave()]
    public string? ITEM_GROUP { get; set; }

    [IsSave()]
    public int P_ITEM_GROUP_ID { get; set; }
    [IsSave()]
    public int HSN_CODE { get; set; }
    [IsSave()]
    public byte USE_AS { get; set; }
    [IsSave()]
    public bool IS_ACTIVE { get; set; } = true;

    public string? USE_AS_NAME { get; set; }
    public string? P_ITEM_GROUP { get; set; }
}
