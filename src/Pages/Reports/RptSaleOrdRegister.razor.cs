/*
 * Shows a sales order register for a date range. After the first render it reads the stored start
 * and end dates, loads the account and item lists and builds one grid column set, then calls
 * RptViewChanged. RptViewChanged reruns LoadData and shows the item columns only in detail view.
 * LoadData builds one SQL query from the book, customer, item, item group and date filters,
 * fetches R_SAL_REG rows, zeroes repeated order totals and sets the average rate footer. The
 * filter lists and rptView are shared state that LoadData reads on each call, so changes to them
 * apply on the next load.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Reports;

public partial class RptSaleOrdRegister : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private IStringLocalizer<Resource> localizer { get; set; }
    [Inject] private IInventory_Services _dbInvtLst { get; set; }
    [Inject] private IAccount_Services _dbAccLst { get; set; }
    [Inject] private ICommon_Service _dbCmn { get; set; }
    [Inject] private ISqlDB _db { get; set; }
    /// <summary>
    /// Filled with the localized title on first render and used inside pageTitle on each load.
    /// </summary>
    string reportTitle { get; set; } = "";
    /// <summary>
    /// Rebuilt by every LoadData as the company name, a "|" separator, the report title and the
    /// date range in dd-MM-yyyy form.
    /// </summary>
    string pageTitle { get; set; }
    bool loading;
    /// <summary>
    /// Both sizes come from the browser once, less fixed margins, on the first render.
    /// </summary>
    int screenHeight;
    int screenWidth;
    /// <summary>
    /// Stays empty until the first render adds the columns; RptViewChanged and LoadData test its
    /// count to tell whether that setup has run.
    /// </summary>
    List<DGColumn> detColumns = [];
    /// <summary>
    /// Replaced as a whole by each query result and cleared at the start of every load.
    /// </summary>
    List<R_SAL_REG> detailRows = [];

    List<AccList> bookList = [];
    List<AccList> accList = [];
    List<M_ITEM> itemList = [];
    List<M_ITEM_GROUP> itemGrpList = [];
    /// <summary>
    /// Selected filter ids; an empty list adds no condition, so no selection means all items,
    /// groups, books or customers.
    /// </summary>
    List<int> aItemIds = [];
    List<int> aItemGrpIds = [];
    List<short> aBookIds = [];
    List<short> aAccIds = [];
    Dictionary<string, string> aGroup = [];
    /// <summary>
    /// The value 2 selects the detail view in both RptViewChanged and LoadData; any other value,
    /// including the starting 1, gives the summary.
    /// </summary>
    byte rptView = 1;
    /// <summary>
    /// The English defaults are replaced by localized text on the first render.
    /// </summary>
    List<string> reportViewAs = ["Summary", "Details"];
    DateTime fromDate;
    DateTime toDate;

    /// <summary>
    /// One result row; the property names match the aliases in LoadData's SELECT. The header and
    /// TOT_* fields come from the order, and the item fields come from the detail join, which gives
    /// no line rows in summary view.
    /// </summary>
    private class R_SAL_REG
    {
        public int BILL_ID { get; set; }
        public string TRANS_CHR { get; set; }
        public int TRANS_NO { get; set; }
        public DateTime TRANS_DATE { get; set; }
        public string ORDER_REF_NO { get; set; }
        public string BOOK { get; set; }
        public string CUSTOMER { get; set; }
        public short DUE_DAYS { get; set; }
        public string REMARKS { get; set; }
        public decimal TOT_AMT { get; set; }
        public decimal TOT_ADD { get; set; }
        public decimal TOT_LESS { get; set; }
        public decimal TOT_TAX1 { get; set; }
        public decimal TOT_TAX2 { get; set; }
        public decimal TOT_TAX3 { get; set; }
        public decimal TOT_TAX4 { get; set; }
        public decimal TOT_TAX5 { get; set; }
        public decimal TOT_NET_AMT { get; set; }
        public string ITEM_GROUP { get; set; }
        public string ITEM_NAME { get; set; }
        public decimal QTY1 { get; set; }
        public decimal QTY2 { get; set; }
        public decimal QTY3 { get; set; }
        public decimal RATE { get; set; }
        public string RATE_ON { get; set; }
        public decimal AMOUNT { get; set; }
        public decimal ADD_AMT { get; set; }
        public decimal LESS_AMT { get; set; }
        public decimal TAX1_AMT { get; set; }
        public decimal TAX2_AMT { get; set; }
        public decimal TAX3_AMT { get; set; }
        public decimal TAX4_AMT { get; set; }
        public decimal TAX5_AMT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        public bool IS_ACTIVE { get; set; }
        /// <summary>
        /// Built in SQL from the order ID, so order 42 gives "salesorder?entryid=42". The TRANS_NO
        /// column uses it as its hyperlink value.
        /// </summary>
        public string REF_NO_LINK { get; set; }
    }

    /// <summary>
    /// The setup runs only once, after the first render, because it needs JS interop calls, which
    /// are only usable after rendering.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Sales"] + " " + localizer["Order"] + " " + localizer["Register"];
            this.reportViewAs = [localizer["Summary"], localizer["Details"]];
            // The stored start and end dates arrive as strings and go through toDateTime. A
            // fromDate with a year of 2000 or earlier later turns off the date filter.
            string svalue = await Common.GetValue("S_DATE", js, "");
            fromDate = svalue.toDateTime();
            svalue = await Common.GetValue("E_DATE", js, "");
            toDate = svalue.toDateTime();
            // An end date in the future is pulled back to today, so a stored year end that has not
            // come yet stops at the current date.
            if (toDate > DateTime.Now.Date)
                toDate = DateTime.Now.Date;
            loading = true;

            // Index 0 is read as height and index 1 as width. For a 900 by 1600 browser, the grid
            // gets 550 by 1580.
            int[] dimensions = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = dimensions[0] - 350;
            screenWidth = dimensions[1] - 20;

            bookList = await _dbAccLst.GetAccList(AccTypes.ChequeInHand, "", false);
            // The customer list is built from two lookups: Customers accounts first, then the Both
            // accounts appended after them.
            accList = await _dbAccLst.GetAccList(AccTypes.Customers, "", true);
            List<AccList> accList2 = await _dbAccLst.GetAccList(AccTypes.Both, "", true);
            accList.AddRange(accList2);
            itemList = await _dbInvtLst.GetItemList(0, true, "");
            itemGrpList = await _dbInvtLst.GetItemGroupList(true);

            // The order header columns carry SuppressOn = "BILL_ID" and the item line columns do
            // not. The money and quantity columns have a "SUM" footer, which is why LoadData
            // zeroes the repeated totals.
            detColumns.AddRange(
            [
                new(){ Name = "TRANS_DATE", Width="100px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Middle, SuppressOn = "BILL_ID"},
            new(){ Name = "TRANS_CHR", Width ="50px", Caption = "." + "|" + localizer["Order"], CellAlignment = CellAlignment.Middle, SuppressOn = "BILL_ID"},
            new(){ Name = "TRANS_NO", Width="80px", Caption = localizer["No."] + "|" + localizer["Order"], InputType = inputType.Hyperlink, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Middle, SuppressOn = "BILL_ID"},
            new(){ Name = "ORDER_REF_NO", Width="120px", Caption = localizer["Ref. No."], SuppressOn = "BILL_ID"},
            new(){ Name = "CUSTOMER", Width="250px", Caption = localizer["Customer"], SuppressOn = "BILL_ID"},
            new(){ Name = "ITEM_GROUP", Width="120px", Caption = localizer["Item Category"]},
            new(){ Name = "ITEM_NAME", Width="200px", Caption = localizer["Item Name"]},
            new(){ Name = "QTY1", Width="100px", Caption = localizer["Piece"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N0", FooterText = "SUM" },
            new(){ Name = "QTY2", Width="100px", Caption = localizer["Weight"] + "/" + localizer["Meter"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N3", FooterText = "SUM" },
            new(){ Name = "RATE", Width="110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2" },
            new(){ Name = "RATE_ON", Width="110px", Caption = localizer["Rate On"], CellAlignment = CellAlignment.Middle },
            new(){ Name = "AMOUNT", Width="110px", Caption = localizer["Amount"] + ".", CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "ADD_AMT", Width="90px", Caption = localizer["Add"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "LESS_AMT", Width="90px", Caption = localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "TAX1_AMT", Width="90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "TAX2_AMT", Width="90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "TAX3_AMT", Width="90px", Caption = localizer["IGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "TAX4_AMT", Width="90px", Caption = localizer["Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "TAX5_AMT", Width="90px", Caption = localizer["A.Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "NET_AMOUNT", Width="110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM"},
            new(){ Name = "IS_ACTIVE", Width="60px", Caption = localizer["Active"], InputType = inputType.Check},
            new(){ Name = "DUE_DAYS", Width="70px", Caption = localizer["Due Days"], CellAlignment = CellAlignment.Middle, SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_AMT", Width="120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N0", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_ADD", Width="90px", Caption = localizer["Total"] + " " + localizer["Add"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_LESS", Width="90px", Caption = localizer["Total"] + " " + localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_TAX1", Width="90px", Caption = localizer["Total"] + " " + localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_TAX2", Width="90px", Caption = localizer["Total"] + " " + localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_TAX3", Width="90px", Caption = localizer["Total"] + " " + localizer["IGST"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_TAX4", Width="90px", Caption = localizer["Total"] + " " + localizer["Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_TAX5", Width="90px", Caption = localizer["Total"] + " " + localizer["A.Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "TOT_NET_AMT", Width="120px", Caption = localizer["Total"] + "." + localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.Decimal, Format = "N0", FooterText = "SUM", SuppressOn = "BILL_ID"},
            new(){ Name = "BOOK", Width="250px", Caption = localizer["Book"], CellAlignment = CellAlignment.Middle, SuppressOn = "BILL_ID"},
            new(){ Name = "REMARKS", Width="200px", Caption = localizer["Remarks"], SuppressOn = "BILL_ID"},
            ]);

            // This must follow the column setup, because RptViewChanged returns at once while
            // detColumns is empty.
            RptViewChanged();

            // LoadData is async void and is not awaited here, so it may still be running; it
            // clears loading itself when its rows arrive.
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Reloads the data and then toggles the item line columns, from ITEM_GROUP through IS_ACTIVE,
    /// to match rptView. The order header columns always stay visible.
    /// </summary>
    void RptViewChanged()
    {
        // This guard makes a call before the first render setup do nothing, with no query and no
        // missing column lookups.
        if (detColumns.Count < 1) return;
        LoadData();
        // True only for the detail view; in summary, the line columns are hidden because the query
        // returns no line values for them.
        bool visble = rptView == 2;
        detColumns.GetColumn("ITEM_GROUP").Visible = visble;
        detColumns.GetColumn("ITEM_NAME").Visible = visble;
        detColumns.GetColumn("QTY1").Visible = visble;
        detColumns.GetColumn("QTY2").Visible = visble;
        detColumns.GetColumn("RATE").Visible = visble;
        detColumns.GetColumn("RATE_ON").Visible = visble;
        detColumns.GetColumn("AMOUNT").Visible = visble;
        detColumns.GetColumn("ADD_AMT").Visible = visble;
        detColumns.GetColumn("LESS_AMT").Visible = visble;
        detColumns.GetColumn("TAX1_AMT").Visible = visble;
        detColumns.GetColumn("TAX2_AMT").Visible = visble;
        detColumns.GetColumn("TAX3_AMT").Visible = visble;
        detColumns.GetColumn("TAX4_AMT").Visible = visble;
        detColumns.GetColumn("TAX5_AMT").Visible = visble;
        detColumns.GetColumn("NET_AMOUNT").Visible = visble;
        detColumns.GetColumn("IS_ACTIVE").Visible = visble;
    }
    /// <summary>
    /// Builds and runs the register query, then post-processes the rows. It awaits twice, once for
    /// the company name and once for the data. Callers that do not await it get control back at the
    /// first await.
    /// </summary>
    async void LoadData()
    {
        loading = true;
        detailRows.Clear();
        // The company name is read before the query, and the following StateHasChanged shows the
        // new title and an empty grid while loading is set.
        pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
        pageTitle += reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
        StateHasChanged();
        string qrym = "";
        // The ids are numbers joined with commas. Books 3 and 7 give " AND SL.BOOK_ID IN (3,7)",
        // and the same pattern applies to customers.
        if (aBookIds.Count > 0) qrym += " AND SL.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
        if (aAccIds.Count > 0) qrym += " AND SL.CUSTOMER_ID IN (" + string.Join(',', aAccIds) + ")";
        // In Summary the lines are not joined, so the item filters test the order's lines.
        string detIn = rptView == 2 ? " AND {0} IN ({1})" : " AND SL.ID IN (SELECT SLD.SAL_ORDR_ID FROM @YEAR.T_SAL_ORDR_DET SLD JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID WHERE {0} IN ({1}))";
        // In detail view, item 5 adds " AND SLD.ITEM_ID IN (5)", which filters the joined lines.
        // In summary it wraps the same test in the subquery, so orders with any matching line are
        // kept.
        if (aItemIds.Count > 0) qrym += string.Format(detIn, "SLD.ITEM_ID", string.Join(',', aItemIds));
        if (aItemGrpIds.Count > 0) qrym += string.Format(detIn, "IT.GROUP_ID", string.Join(',', aItemGrpIds));
        // BETWEEN includes both ends, so orders dated on fromDate and on toDate are both listed.
        if (fromDate.Year > 2000) qrym += " AND SL.TRANS_DATE BETWEEN " + fromDate.toSql("D") + " AND " + toDate.toSql("D");
        // The detail join holds the interpolated test "{rptView} = 2". In summary this becomes "1
        // = 2", which matches no line and leaves one row per order with empty item fields; in
        // detail each order repeats once per line. The ORDER BY keeps each order's rows together,
        // and the totals loop below relies on that.
        string qry = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.ORDER_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS CUSTOMER, SL.DUE_DAYS, " +
                " SL.REMARKS, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, SL.TOT_NET_AMT, " +
                " ITG.ITEM_GROUP, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, " +
                " SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, SLD.NET_AMOUNT, " +
                " SLD.IS_ACTIVE, SL.ID AS BILL_ID, 'salesorder?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK " +
                " FROM @YEAR.T_SAL_ORDR SL " + $" LEFT JOIN @YEAR.T_SAL_ORDR_DET SLD ON SL.ID = SLD.SAL_ORDR_ID AND {rptView} = 2 " +
                " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
                " LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID " +
                " WHERE 1=1 " + qrym +
                " ORDER BY SL.TRANS_DATE, SL.TRANS_NO, SL.ID";

        // The whole SQL text, with the @YEAR prefixes still in it, goes to GetDataAsync. The
        // result replaces detailRows.
        detailRows = await _db.GetDataAsync<R_SAL_REG>(qry);
        // The header totals (TOT_*) repeat on every detail row of the same order. Only the first
        // row of each BILL_ID keeps them, so the footer SUMs count each order once. For example,
        // an order with three items and a TOT_NET_AMT of 500 would otherwise add 1500 to the
        // footer. This works only while all rows of one order come back next to each other, which
        // the ORDER BY on TRANS_DATE, TRANS_NO and ID gives. chcKey starts at 0, so the
        // first row is always kept unless its BILL_ID is 0.
        int chcKey = 0;
        for (int i = 0; i < detailRows.Count; i++)
            if (chcKey != detailRows[i].BILL_ID)
                chcKey = detailRows[i].BILL_ID;
            else
            {
                detailRows[i].TOT_AMT = 0;
                detailRows[i].TOT_ADD = 0;
                detailRows[i].TOT_LESS = 0;
                detailRows[i].TOT_TAX1 = 0;
                detailRows[i].TOT_TAX2 = 0;
                detailRows[i].TOT_TAX3 = 0;
                detailRows[i].TOT_TAX4 = 0;
                detailRows[i].TOT_TAX5 = 0;
                detailRows[i].TOT_NET_AMT = 0;
            }
        aGroup.Clear();
        // The average rate goes in the RATE footer and is shown only in detail view. It divides
        // the shown lines' net amounts by the summed QTY2, so an item filter leaves out the other
        // lines of an order. For example, a net of 1000 over a QTY2 of 40 shows 25.00. When QTY2
        // sums to zero, the division is skipped and the footer stays empty.
        if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
        if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
        {
            // Both sums run over the rows after the totals loop. That loop touches only TOT_*
            // fields, so the line QTY2 and NET_AMOUNT values are unchanged here.
            decimal qty2 = detailRows.Sum(x => x.QTY2).toDecimal();
            decimal netAmount = detailRows.Sum(x => x.NET_AMOUNT).toDecimal();
            if (qty2 != 0) detColumns.GetColumn("RATE").FooterText = (netAmount / qty2).ToString("N2");
        }
        // The loading flag is cleared and the page redrawn only after the rows, the zeroed totals
        // and the footer are all in place.
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Empties every list and the dictionary the page holds, including the columns and rows shown
    /// in the grid, then suppresses finalization for this instance.
    /// </summary>
    void IDisposable.Dispose()
    {
        detColumns.Clear();
        detailRows.Clear();
        bookList.Clear();
        accList.Clear();
        itemList.Clear();
        itemGrpList.Clear();
        aItemIds.Clear();
        aItemGrpIds.Clear();
        aBookIds.Clear();
        aAccIds.Clear();
        aGroup.Clear();
        reportViewAs.Clear();
        GC.SuppressFinalize(this);
    }
}
