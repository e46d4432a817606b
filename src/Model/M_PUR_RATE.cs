/*
 * Holds one record with a key ID, an entry number and date, two book ids, a FROM_DATE to TO_DATE
 * span and two decimal rates, all marked IsSave.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class M_PUR_RATE
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int ENTRY_NO { get; set; }
    [IsSave] public DateTime ENTRY_DATE { get; set; }
    [IsSave] public short PUR_BOOK_ID { get; set; }
    [IsSave] public short SAL_BOOK_ID { get; set; }
    /// <summary>
    /// The class does not require FROM_DATE to be on or before TO_DATE, and it does not derive
    /// APPLY_RATE from AVG_RATE; both rates are set independently.
    /// </summary>
    [IsSave] public DateTime FROM_DATE { get; set; }
    [IsSave] public DateTime TO_DATE { get; set; }
    [IsSave] public decimal AVG_RATE { get; set; }
    [IsSave] public decimal APPLY_RATE { get; set; }
    [IsSave] public short USER_ID { get; set; }
    [IsSave] public string PC_NAME { get; set; }
}
