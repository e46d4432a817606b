/*
 * One adjustment row of a sales bill, keyed by ID and tied to the header by SAL_BILL_ID. It holds
 * a char type, caption, percent, base field name, amount and account id. The four CHNG_ flags
 * carry no IsSave, unlike the rest.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_BILL_DET_AL
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int SAL_BILL_ID { get; set; }
    [IsSave] public short SR_NO { get; set; }
    [IsSave] public char AL_TYPE { get; set; }
    [IsSave] public string AL_CAPTION { get; set; }
    [IsSave] public decimal AL_PER { get; set; }
    [IsSave] public string AL_BASE_FIELD { get; set; }
    [IsSave] public decimal AL_AMT { get; set; }
    [IsSave] public short AL_ACC_ID { get; set; }
    public bool CHNG_CAP { get; set; }
    public bool CHNG_PM { get; set; }
    public bool CHNG_PER { get; set; }
    public bool CHNG_AMT { get; set; }
}
