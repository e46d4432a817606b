/*
 * Declares one add-or-less row linked to a bill through the int PUR_BILL_ID. It holds a
 * one-character AL_TYPE, a caption, a base field name, a percentage, an amount and an account ID.
 */
using System.ComponentModel.DataAnnotations;
using valbemexBlazor;

namespace zenlaFen.Model
{
    public class T_PUR_BILL_DET_AL
    {
        [Key] [IsSaveAttribute] public int ID { get; set; }

        [IsSaveAttribute] public int PUR_BILL_ID { get; set; }

        [IsSaveAttribute] public short SR_NO { get; set; }
        
        [IsSaveAttribute] public char AL_TYPE { get; set; }

        [IsSaveAttribute] public string AL_CAPTION { get; set; }

        [IsSaveAttribute] public string AL_BASE_FIELD { get; set; }

        [IsSaveAttribute] public decimal AL_PER { get; set; }

        [IsSaveAttribute] public decimal AL_AMT { get; set; }

        [IsSaveAttribute] public short AL_ACC_ID { get; set; }
        
        /// <summary>
        /// The four CHNG_ flags are the only properties here without IsSaveAttribute. As bools they
        /// default to false.
        /// </summary>
        public bool CHNG_CAP { get; set; }
        public bool CHNG_PM { get; set; }
        public bool CHNG_PER { get; set; }
        public bool CHNG_AMT { get; set; }
    }
}
