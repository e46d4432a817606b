/*
 * Shows a Blazor sales rate register: one grid row per sales bill line, with quantity, rate and
 * amount, filtered by book, customer, item and date range. On the first render it sets the title,
 * reads the S_DATE start date through the JS runtime, sizes the grid from the browser dimensions,
 * loads the three filter lists and defines the grid columns. The report host's load button calls
 * LoadData. LoadData turns the selected ids and dates into an SQL WHERE clause, fills the grid,
 * groups it by book name and puts the weighted average rate in the RATE footer. The filter
 * controls, the grid and LoadData all work through the component's own list and date fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using valbemexCommon.Resources;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexAccount.Model;
using zenlaFen.Model;
using valbemexCommon.Model;
using System.Data;

namespace zenlaFen.Pages.Reports
{
    /// <summary>
    /// The page is served at /salespricereg and builds its markup in code rather than from a Razor
    /// template.
    /// </summary>
    [Route("/salespricereg")]
    public class RptSalesPriceReg : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime? js { get; set; }

        [Inject]
        private IStringLocalizer<Resource>? localizer { get; set; }

        [Inject]
        private IInventory_Services? _dbInvtLst { get; set; }

        [Inject]
        private IAccount_Services? _dbAccLst { get; set; }

        [Inject]
        private ICommon_Service? _dbCmn { get; set; }

        [Inject]
        private ISqlDB? _db { get; set; }

        /// <summary>
        /// Passed to the report host as Loading. It is true while first-render setup runs and while
        /// each query runs.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Stays empty until the first render builds it from three localized words.
        /// </summary>
        string? reportTitle { get; set; } = "";
        /// <summary>
        /// Set by LoadData to the company name, a pipe, the report title and the date range.
        /// </summary>
        private string? pageTitle { get; set; }

        /// <summary>
        /// Both are zero until the first render measures the browser, so the grid first gets "0px"
        /// sizes.
        /// </summary>
        int screenHeight = 0, screenWidth = 0;
        private List<DGColumn> detColumns = new();
        /// <summary>
        /// LoadData replaces this with each query result rather than filling it in place.
        /// </summary>
        private List<R_SAL_RATE_REG>? detailRows = new();

        List<AccList> bookList = new List<AccList>();
        List<AccList> accList = new List<AccList>();
        List<M_ITEM> itemList = new List<M_ITEM>();

        /// <summary>
        /// These lists are handed to the multi-select combos as Values and read by LoadData. An
        /// empty list means no filter on that column.
        /// </summary>
        List<short> aBookIds = new List<short>();
        List<short> aAccIds = new List<short>();
        List<int> aItemIds = new List<int>();

        /// <summary>
        /// Tells the grid which column to group by. LoadData resets it to BOOK_NAME on each load.
        /// </summary>
        Dictionary<string, string> aGroup = new Dictionary<string, string>();

        /// <summary>
        /// Both default to now. The first render replaces fromDate with the stored S_DATE.
        /// </summary>
        DateTime fromDate = System.DateTime.Now;
        DateTime toDate = System.DateTime.Now;

        /// <summary>
        /// Blazor diffs renders by these sequence numbers, so each number must stay constant and
        /// unique for its position.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexReport>(0);
            builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            builder.AddComponentParameter(2, "PageTitle", pageTitle);
            builder.AddComponentParameter(3, "Loading", loading);
            // The host's load button runs LoadData, which is the only path that queries rows.
            builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, (Action)LoadData));
            // The filter row has one cell holding the book and customer combos, an empty spacer
            // cell, and a cell with the date range and item combo.
            builder.AddAttribute(5, "FilterArea", (RenderFragment)(filter =>
            {
                filter.OpenElement(6, "table");
                filter.OpenElement(7, "tr");
                filter.OpenElement(8, "td");

                filter.OpenComponent<ValbemexCombo<short, AccList>>(9);
                filter.AddComponentParameter(10, "Values", aBookIds);
                filter.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
                filter.AddComponentParameter(12, "DataSource", bookList);
                filter.AddComponentParameter(13, "FieldValue", "ID");
                filter.AddComponentParameter(14, "FieldText", "ACC_NAME");
                filter.AddComponentParameter(15, "Caption", (string)localizer!["Book"]);
                filter.AddComponentParameter(16, "Style", "width:110px|width:400px");
                filter.AddComponentParameter(17, "Multiselection", true);
                filter.CloseComponent();

                filter.AddMarkupContent(18, "\r\n                    ");

                filter.OpenComponent<ValbemexCombo<short, AccList>>(19);
                filter.AddComponentParameter(20, "Values", aAccIds);
                filter.AddComponentParameter(21, "Name", "cmbACC_IDs");
                filter.AddComponentParameter(22, "DataSource", accList);
                filter.AddComponentParameter(23, "FieldValue", "ID");
                filter.AddComponentParameter(24, "FieldText", "ACC_NAME");
                filter.AddComponentParameter(25, "Caption", (string)localizer!["Customer"]);
                filter.AddComponentParameter(26, "Style", "width:110px|width:400px");
                filter.AddComponentParameter(27, "Multiselection", true);
                filter.CloseComponent();

                filter.CloseElement();
                filter.AddMarkupContent(28, "\r\n                <td></td>\r\n                ");
                filter.OpenElement(29, "td");

                filter.OpenComponent<ValbemexDate_From_To>(30);
                filter.AddComponentParameter(31, "Type", inputType.Date);
                filter.AddComponentParameter(32, "Name", "txtInftDate");
                filter.AddComponentParameter(33, "Caption", (string)localizer!["Date"]);
                filter.AddComponentParameter(34, "ToCaption", (string)localizer!["To"]);
                filter.AddComponentParameter(35, "Style", "width:80px|width:120px|width:40px|width:120px");
                filter.AddComponentParameter(36, "Value", fromDate);
                // These callbacks write the picked dates straight into fromDate and toDate, which
                // LoadData reads on the next load.
                filter.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
                filter.AddComponentParameter(38, "ToValue", toDate);
                filter.AddComponentParameter(39, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
                filter.CloseComponent();

                filter.AddMarkupContent(40, "\r\n                    ");

                filter.OpenComponent<ValbemexCombo<int, M_ITEM>>(41);
                filter.AddComponentParameter(42, "Values", aItemIds);
                filter.AddComponentParameter(43, "Name", "cmbITEM_IDs");
                filter.AddComponentParameter(44, "DataSource", itemList);
                filter.AddComponentParameter(45, "FieldValue", "ID");
                filter.AddComponentParameter(46, "FieldText", "ITEM_NAME");
                filter.AddComponentParameter(47, "Caption", (string)localizer!["Item"]);
                filter.AddComponentParameter(48, "Style", "width:80px|width:300px");
                filter.AddComponentParameter(49, "Multiselection", true);
                filter.CloseComponent();

                filter.CloseElement();
                filter.CloseElement();
                filter.CloseElement();
            }));
            // The grid gets the same detColumns and aGroup instances that LoadData later changes,
            // plus sizes computed on first render.
            builder.AddAttribute(50, "ReportArea", (RenderFragment)(report =>
            {
                report.OpenComponent<DataGridComponent<R_SAL_RATE_REG>>(51);
                report.AddComponentParameter(52, "Name", "rptGrid");
                report.AddComponentParameter(53, "DataItems", detailRows);
                report.AddComponentParameter(54, "Columns", detColumns);
                report.AddComponentParameter(55, "Height", screenHeight.ToString() + "px");
                report.AddComponentParameter(56, "Width", screenWidth.ToString() + "px");
                report.AddComponentParameter(57, "GroupColumns", aGroup);
                report.AddComponentParameter(58, "Searching", false);
                report.AddComponentParameter(59, "FooterVisible", true);
                report.AddComponentParameter(60, "GVStatus", default(GridViewStatus));
                report.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// JS interop is only available after rendering, so all setup runs here and only once, on
        /// the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                reportTitle = localizer["Sales"] + " " + localizer["Rate"] + " " + localizer["Register"];

                // If the stored value converts to a date in year 2000 or earlier, LoadData leaves
                // out the date filter.
                string sDate = await Common.GetValue("S_DATE", js, "");
                fromDate = sDate.toDateTime();
                toDate = System.DateTime.Now;
                loading = true;

                // res[0] is used as the height and res[1] as the width. For example, 1080 by 1920
                // gives a grid 730px high and 1900px wide.
                Int32[] res = await js.InvokeAsync<Int32[]>("getBrowserDimension");
                screenHeight = res[0] - 350;
                screenWidth = res[1] - 20;

                // The book combo lists accounts of type Borrower, and the customer combo lists
                // accounts of type Customer.
                bookList = await _dbAccLst!.GetAccList(AccTypes.Borrower, "", false);

                accList = await _dbAccLst!.GetAccList(AccTypes.Customer, "", false);

                itemList = await _dbInvtLst!.GetItemList(0, true, "");

                // Rewrites each customer's display name in place. Code "101", name "ABC" and area
                // "East" become "101-ABC  (East)". With an empty code or area, the dash or the
                // bracket part is dropped.
                foreach (var row in accList)
                {
                    row.ACC_NAME = row.ACC_CODE + (row.ACC_CODE.isEmpty() ? "" : "-") + row.ACC_NAME + (row.AREA_NAME.isEmpty() ? "" : "  (" + row.AREA_NAME + ")");
                }

                // Column Name values match the row class properties. TRANS_NO shows as a link
                // whose target is the query's REF_NO_LINK, and QTY2 and AMOUNT get SUM footers.
                // The RATE footer is set by LoadData.
                detColumns.AddRange(
                    new List<DGColumn>{
                        { new DGColumn{ Name = "TRANS_CHR", Width = "50px", Caption = ".|" + localizer["Bill"], CellAlignment = CellAlignment.MiddleCenter } },
                        { new DGColumn{ Name = "TRANS_NO", Width = "80px", Caption = localizer["No."] + "|" + localizer["Bill"], InputType = inputType.Href, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.MiddleCenter } },
                        { new DGColumn{ Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter } },
                        { new DGColumn{ Name = "ACC_CODE", Width = "100px", Caption = localizer["A/c."]+ " " + localizer["No."], CellAlignment = CellAlignment.MiddleCenter } },
                        { new DGColumn{ Name = "ACC_NAME", Width = "250px", Caption = localizer["A/c."]+ " " + localizer["Name"]} },
                        { new DGColumn{ Name = "AREA_NAME", Width = "130px", Caption = localizer["Area"] } },
                        { new DGColumn{ Name = "QTY2", Width = "125px", Caption = localizer["Weight"]+ "/" + localizer["Meter"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric, Format="N2" ,FooterText="SUM"} },
                        { new DGColumn{ Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric, Format="N2" } },
                        { new DGColumn{ Name = "RATE_ON", Width = "90px", Caption = localizer["Rate On"], CellAlignment = CellAlignment.MiddleCenter } },
                        { new DGColumn{ Name = "AMOUNT", Width = "125px", Caption = localizer["Amount"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric, Format="N2",FooterText="SUM" } },
                    }
                );

                // Changes made in OnAfterRenderAsync do not trigger a re-render on their own, so
                // the grid and filters are refreshed explicitly.
                loading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Reloads only after the first render has defined the columns. Before that it does
        /// nothing.
        /// </summary>
        private void RptViewChanged()
        {
            if (detColumns.Count < 1)
                return;

            LoadData();
        }

        /// <summary>
        /// Empties the grid and re-renders with the loading flag before the query starts, so old
        /// rows are not shown while waiting. It is async void because the host calls it as a plain
        /// Action.
        /// </summary>
        private async void LoadData()
        {
            loading = true;
            detailRows.Clear();
            StateHasChanged();

            // Yields, for example, "<company>|Sales Rate Register (dd-MM-yyyy - dd-MM-yyyy)" with
            // the chosen from and to dates.
            pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
            pageTitle += reportTitle + $" ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";

            // Only sales bills are listed: the table also holds purchase returns, debit notes and
            // opening bills.
            string sWhere = " AND SL.VOU_TYPE = 'SLBL' AND SL.IS_OPEN = 0";

            // Ids are joined with commas, so books [3, 7] add " AND SL.BOOK_ID IN (3,7)". The ids
            // are numeric, so the list holds only digits and commas.
            if (aBookIds.Count > 0)
                sWhere += " AND SL.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";

            if (aAccIds.Count > 0)
                sWhere += " AND SL.CUSTOMER_ID IN (" + string.Join(',', aAccIds) + ")";

            // This filter is on the detail table, so it narrows the listed lines to the chosen
            // items, not just the bills.
            if (aItemIds.Count > 0)
                sWhere += " AND SLD.ITEM_ID IN (" + string.Join(',', aItemIds) + ")";

            // Both ends go through toSql with the same arguments. toDate is used only when
            // fromDate passes the year check.
            if (fromDate.Year > 2000)
                sWhere += " AND SL.TRANS_DATE BETWEEN " + fromDate.toSql("D", true) + " AND " + toDate.toSql("D", true);

            // Joins each bill to its detail lines, item, customer, book account, area and rate
            // unit. The ORDER BY starts with the book name so the rows come back in the same order
            // as the BOOK_NAME grouping.
            string sql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, BK.ACC_NAME AS BOOK_NAME, "
                        + " IT.ITEM_NAME, A.ACC_CODE, A.ACC_NAME, AR.AREA_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, SLD.NET_AMOUNT, "
                        + " 'sales?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK "
                        + " FROM @YEAR.T_SAL_BILL SL "
                        + " LEFT JOIN @YEAR.T_SAL_BILL_DET SLD ON SL.ID = SLD.SAL_BILL_ID "
                        + " LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID "
                        + " LEFT JOIN @YEAR.M_ACCOUNT A ON SL.CUSTOMER_ID = A.ID "
                        + " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID "
                        + " LEFT JOIN @YEAR.M_AREA AR ON A.AREA_ID = AR.ID "
                        + " LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID "
                        + " WHERE 1=1 " + sWhere
                        + " ORDER BY BK.ACC_NAME, SL.TRANS_DATE, SL.TRANS_NO";
            // The column aliases in the SELECT are chosen to match R_SAL_RATE_REG property names,
            // such as RATE_ON and REF_NO_LINK.
            detailRows = await _db!.GetDataAsync<R_SAL_RATE_REG>(sql, null, CommandType.Text);

            // Cleared first because Add throws on a duplicate key, and this runs on every load.
            aGroup.Clear();
            aGroup.Add("BOOK_NAME", "BOOK_NAME");

            //Footer
            if (detColumns.Count > 0)
                detColumns.GetColumn("RATE").FooterText = null;

            // The RATE footer is the weighted average, total AMOUNT divided by total QTY2. Amounts
            // 500 and 300 over QTY2 10 and 6 give 800 / 16 = 50.00. When QTY2 totals zero, the
            // footer stays empty after the reset above.
            if (detColumns.Count > 0 && detailRows!.Count > 0)
            {
                if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                    detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
            }

            // LoadData runs outside the render cycle, so a manual StateHasChanged is needed to
            // show the new rows and footer.
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Clears every list and dictionary the page holds when Blazor disposes the component.
        /// </summary>
        void IDisposable.Dispose()
        {
            detColumns.Clear();
            detailRows.Clear();
            bookList.Clear();
            accList.Clear();
            itemList.Clear();
            aItemIds.Clear();
            aBookIds.Clear();
            aAccIds.Clear();
            aGroup.Clear();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Receives one query row per sales bill line. The property names follow the SELECT aliases
        /// so the rows can be mapped by name.
        /// </summary>
        private class R_SAL_RATE_REG
        {
            public int BILL_ID { get; set; }
            public string TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }

            public string BOOK_NAME { get; set; }
            public int ACC_CODE { get; set; }
            public string ACC_NAME { get; set; }
            public string AREA_NAME { get; set; }
            public decimal QTY1 { get; set; }
            public decimal QTY2 { get; set; }
            public decimal QTY3 { get; set; }
            public decimal RATE { get; set; }
            public string RATE_ON { get; set; }
            public decimal AMOUNT { get; set; }
            public decimal NET_AMOUNT { get; set; }

            public string REF_NO_LINK { get; set; }

        }
    }
}
