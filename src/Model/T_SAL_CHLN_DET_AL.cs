/*
 * One adjustment row of a sales challan, keyed by ID and tied to the header by SAL_CHLN_ID. Its
 * members match T_SAL_BILL_DET_AL, including the four CHNG_ flags that carry no IsSave.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model;

public class T_SAL_CHLN_DET_AL
{
    [Key, IsSave] public int ID { get; set; }
    [IsSave] public int SAL_CHLN_ID { get; set; }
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
