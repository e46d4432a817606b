/*
 * Holds private state for the SaleMst component as plain fields: boolean flags, numeric counters
 * and IDs, and dates, which start at their type defaults except four flags set to false
 * explicitly.
 */
using System;
using Microsoft.AspNetCore.Components;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using System.Data.Common;

namespace zenlaFen.Pages.Transactions
{
    public partial class SaleMst : ComponentBase, IDisposable
    {
        /// <summary>
        /// The explicit false matches the default a bool field gets anyway.
        /// </summary>
        private bool lNotUseDept = false;
        private bool lNotUseTransport = false;
        private bool lNotUseExpire = false;
        private bool lWithMember = false;
        private bool print;
        private bool showOrderList;
        private bool showChallanList;
        private bool fromChlnOrdr;
        private bool equalState;
        private short printBookID;
        private int listTop;
        private int nPrintFrom;
        private int nPrintTo;
        private int nCmpStateId;
        /// <summary>
        /// Uninitialised DateTime fields hold DateTime.MinValue until assigned.
        /// </summary>
        private DateTime dueDate;
        private int searchFromNo;
        private int searchToNo;
        private DateTime searchFromDate;
        private DateTime searchToDate;
        private DateTime fyFromDate;
        private short srchBookID;
    }
}
