/*
 * Holds two tax tables. M_TAX_SETUP rows are tied to a menu name and book ID, and each carries AL_
 * caption, type, base field, percentage, amount and account values, an index, a SHOW_IN string and
 * four CHNG_ flags. M_TAX is a named tax with five ID and percentage slots and an APL_FROM to
 * APL_TO date span.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_TAX_SETUP
{
    [Key]
    public short ID { get; set; }
    [IsSave()]
    public string? MENU_NAME { get; set; }
    /// <summary>
    /// A short, the same type as T_PUR_ORDR.BOOK_ID and the bookID argument of the print methods.
    /// </summary>
    [IsSave()]
    public short BOOK_ID { get; set; }
    [IsSave()]
    public string? DB_FIELD_NAME { get; set; }
    [IsSave()]
    public string? AL_BASE_FIELD { get; set; }
    [IsSave()]
    public string? AL_CAPTION { get; set; }
    [IsSave()]
    public string? AL_TYPE { get; set; }
    [IsSave()]
    public decimal AL_PER { get; set; }
    [IsSave()]
    public decimal AL_AMT { get; set; }
    [IsSave()]
    public short AL_ACC_ID { get; set; }
    [IsSave()]
    public short INDEX_NO { get; set; }
    [IsSave()]
    public string? SHOW_IN { get; set; }
    /// <summary>
    /// The four CHNG_ flags default to false.
    /// </summary>
    [IsSave()]
    public bool CHNG_CAP { get; set; }
    [IsSave()]
    public bool CHNG_PM { get; set; }
    [IsSave()]
    public bool CHNG_PER { get; set; }
    [IsSave()]
    public bool CHNG_AMT { get; set; }
}

public class M_TAX
{
    [Key]
    public short ID { get; set; }
    [IsSave()]
    public string? NAME { get; set; }
    /// <summary>
    /// The five TAXn_ID and TAXn_PER pairs have the same names and types as the tax slots on
    /// M_ITEM.
    /// </summary>
    [IsSave()]
    public short TAX1_ID { get; set; }
    [IsSave()]
    public decimal TAX1_PER { get; set; }
    [IsSave()]
    public short TAX2_ID { get; set; }
    [IsSave()]
    public decimal TAX2_PER { get; set; }
    [IsSave()]
    public short TAX3_ID { get; set; }
    [IsSave()]
    public decimal TAX3_PER { get; set; }
    [IsSave()]
    public short TAX4_ID { get; set; }
    [IsSave()]
    public decimal TAX4_PER { get; set; }
    [IsSave()]
    public short TAX5_ID { get; set; }
    [IsSave()]
    public decimal TAX5_PER { get; set; }
    /// <summary>
    /// APL_FROM and APL_TO are non-nullable, so an open end cannot be stored as null.
    /// </summary>
    [IsSave()]
    public DateTime APL_FROM { get; set; }
    [IsSave()]
    public DateTime APL_TO { get; set; }
}
