/*
 * Declares one add-or-less row for a challan, keyed by ID and linked by the int PUR_CHLN_ID. It
 * has the same members as T_PUR_BILL_DET_AL.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model
{
    public class T_PUR_CHLN_DET_AL
    {
        [Key] [IsSaveAttribute] public int ID { get; set; }

        [IsSaveAttribute] public int PUR_CHLN_ID { get; set; }

        [IsSaveAttribute] public short SR_NO { get; set; }

        [IsSaveAttribute] public char AL_TYPE { get; set; }

        [IsSaveAttribute] public string AL_CAPTION { get; set; }

        [IsSaveAttribute] public string AL_BASE_FIELD { get; set; }

        [IsSaveAttribute] public decimal AL_PER { get; set; }

        [IsSaveAttribute] public decimal AL_AMT { get; set; }

        [IsSaveAttribute] public short AL_ACC_ID { get; set; }

        /// <summary>
        /// CHNG_CAP, CHNG_PM, CHNG_PER and CHNG_AMT carry no IsSaveAttribute, unlike the fields
        /// above them.
        /// </summary>
        public bool CHNG_CAP { get; set; }
        public bool CHNG_PM { get; set; }
        public bool CHNG_PER { get; set; }
        public bool CHNG_AMT { get; set; }
    }
}
