/*
 * Holds the field state of the Blazor page at /sales, with flags, print and search ranges, and
 * dates set when each instance is created.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace ZenlaFen.Pages.Transactions;

[Route("/sales")]
public partial class SaleMst : ComponentBase, IDisposable
{
    private int listTop = 0;
    private bool print = false;
    private bool showOrderList = false;
    private bool showChallanList = false;
    private bool fromChlnOrdr = false;
    private bool equalState = true;
    private short printBookID = 0;
    private int nPrintFrom = 0;
    private int nPrintTo = 0;
    private int nCmpStateId = 0;
    /// <summary>
    /// Taken from DateTime.Today, so it defaults to midnight of the following day.
    /// </summary>
    private DateTime dueDate = DateTime.Today.AddDays(1);
    private int searchFromNo = 0;
    private int searchToNo = 0;
    /// <summary>
    /// DateTime.Now keeps the time of day, unlike dueDate.
    /// </summary>
    private DateTime searchFromDate = DateTime.Now;
    private DateTime searchToDate = DateTime.Now;
    private DateTime fyFromDate = DateTime.Now;
    private short srchBookID = 0;
}
