/*
 * Renders a debit note register report. Filters for books, customers, item groups, items, a date
 * range and a Summary/Details view feed one SQL query, and its rows fill a grid grouped by book.
 * On the first render, OnAfterRenderAsync sets the titles, default dates, grid height, combo
 * sources and the full column list. It then calls RptViewChanged while loading is still true, so
 * only column visibility and grouping are applied and no query runs yet. After that, LoadData runs
 * from the report's load callback or from a view change. It rebuilds the WHERE text from the
 * shared selection lists and rptView, then zeroes repeated bill totals and sets the average-rate
 * footer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;
using static valbemexBlazor.Controls.AllExtension;

namespace zenlaFen.Pages.Reports
{
    /// <summary>
    /// The page is reached at this address and takes no parameters, so all of its state lives in
    /// the fields below and is filled by the first-render setup.
    /// </summary>
    [Route("/debitnoteregister")]
    public class RptDebitNote : ComponentBase, IDisposable
    {
        #region "Dependency & Variable Declaration"
        /// <summary>
        /// Used to read stored values through Common.GetValue and to call the getBrowserDimension
        /// script that sizes the grid.
        /// </summary>
        [Inject] private IJSRuntime js { get; set; } = null!;
        /// <summary>
        /// Supplies the captions, the report title parts and the localized Summary/Details labels.
        /// </summary>
        [Inject] private IStringLocalizer<Resource> localizer { get; set; } = null!;
        /// <summary>
        /// Source of the item and item-group combo lists.
        /// </summary>
        [Inject] IInventory_Services _dbInvtLst { get; set; } = null!;
        /// <summary>
        /// Source of the book list and of the customer list, which also receives member accounts.
        /// </summary>
        [Inject] IAccount_Services _dbAccLst { get; set; } = null!;
        [Inject] ICommon_Service _dbCmn { get; set; } = null!;
        /// <summary>
        /// Runs the register query in LoadData into R_SAL_REG rows, whose property names mirror the
        /// query's column names and aliases.
        /// </summary>
        [Inject] ISqlDB _db { get; set; } = null!;
        //----------------------

        string? reportTitle { get; set; } = "";
        /// <summary>
        /// True while setup or a query is running. It is passed to the report as Loading, and
        /// RptViewChanged checks it so that LoadData is skipped during the first-render setup.
        /// </summary>
        bool loading;
        /// <summary>
        /// Browser size minus fixed margins of 350 px in height and 20 px in width, taken on the
        /// first render. Until then the value is 0, so the grid height is "0px" on the initial
        /// render.
        /// </summary>
        int screenHeight, screenWidth;
        /// <summary>
        /// Selected view: 1 is Summary and 2 is Details, matching the 1-based position in
        /// reportViewAs. It is also interpolated into the SQL join condition, so it must hold one
        /// of these two numbers.
        /// </summary>
        byte rptView = 1;

        /// <summary>
        /// Shared widths for some of the columns defined in the first-render setup.
        /// </summary>
        const string wSHORT = "60px", wMIDDLE = "80px", wLONG = "200px", wCUSTOMER = "250px", wITEM = "230px";
        /// <summary>
        /// Grid column definitions. The list is empty until the first render fills it, so both
        /// RptViewChanged and the footer code in LoadData test Count before calling GetColumn.
        /// </summary>
        List<DGColumn> detColumns = [];

        /// <summary>
        /// Date range bound to the date picker; the defaults come from the stored S_DATE and E_DATE
        /// values. LoadData adds a date condition only when fromDate's year is after 2000, so a
        /// default DateTime fetches all dates.
        /// </summary>
        DateTime fromDate, toDate;
        /// <summary>
        /// Rows shown in the grid; LoadData clears this list and then assigns the query result to
        /// it.
        /// </summary>
        List<R_SAL_REG> detailRows = [];
        /// <summary>
        /// Combo sources for the book and customer filters, filled once on first render.
        /// </summary>
        List<valbemexAccount.Model.AccList> bookList = [], accList = [];
        List<M_ITEM> itemList = [];
        List<M_ITEM_GROUP> itemGrpList = [];
        /// <summary>
        /// Selected item and item-group IDs from the multi-select combos. LoadData turns a
        /// non-empty list into an IN condition on the detail lines.
        /// </summary>
        List<int> aItemIds = [], aItemGrpIds = [];
        /// <summary>
        /// Selected book and customer IDs. LoadData turns a non-empty list into an IN condition on
        /// the bill header.
        /// </summary>
        List<short> aBookIds = [], aAccIds = [];
        /// <summary>
        /// Grid grouping map. RptViewChanged resets it to a single BOOK entry, which matches the
        /// query's first sort key, so the groups come out in book-name order.
        /// </summary>
        Dictionary<string, string> aGroup = [];
        /// <summary>
        /// English defaults that are replaced with localized labels on first render. The list is
        /// indexed with rptView - 1 to build the title; for example, rptView 2 picks the second
        /// label, Details.
        /// </summary>
        List<string>? reportViewAs = ["Summary", "Details"];
        /// <summary>
        /// Company name, a | separator, then the report title and date range. Rebuilt at the start
        /// of every LoadData.
        /// </summary>
        private string? pageTitle { get; set; }
        #endregion

        #region " Layout "
        /// <summary>
        /// Builds the markup in code: a ValbemexReport whose FilterArea fragment lays the filters
        /// out in one table row of three cells and whose ReportArea fragment holds the grid.
        /// Sequence numbers are fixed literals that Blazor's diffing compares between renders, so a
        /// new parameter needs its own unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexReport>(0);
            builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            builder.AddComponentParameter(2, "PageTitle", pageTitle);
            builder.AddComponentParameter(3, "Loading", loading);
            // The report's load action calls LoadData directly; apart from a view change, this is
            // the only path that runs the query.
            builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
            builder.AddComponentParameter(5, "FilterArea", (RenderFragment)(filter =>
            {
                filter.OpenElement(6, "table");
                filter.OpenElement(7, "tr");

                filter.OpenElement(8, "td");
                filter.OpenComponent<ValbemexCombo<short, AccList>>(9);
                // The selection lists are passed as instances, and LoadData reads those same
                // lists, so what the combo holds in them becomes the book and customer filters.
                filter.AddComponentParameter(10, "Values", aBookIds);
                filter.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
                filter.AddComponentParameter(12, "DataSource", bookList);
                filter.AddComponentParameter(13, "FieldValue", "ID");
                filter.AddComponentParameter(14, "FieldText", "ACC_NAME");
                filter.AddComponentParameter(15, "Caption", (string)localizer["Book"]);
                filter.AddComponentParameter(16, "Style", "width:90px|width:380px");
                filter.AddComponentParameter(17, "Multiselection", true);
                filter.CloseComponent();
                filter.OpenComponent<ValbemexCombo<short, AccList>>(18);
                filter.AddComponentParameter(19, "Values", aAccIds);
                filter.AddComponentParameter(20, "Name", "cmbACC_IDs");
                filter.AddComponentParameter(21, "DataSource", accList);
                filter.AddComponentParameter(22, "FieldValue", "ID");
                filter.AddComponentParameter(23, "FieldText", "ACC_NAME");
                filter.AddComponentParameter(24, "Caption", (string)localizer["Customer"]);
                filter.AddComponentParameter(25, "Style", "width:90px|width:380px");
                filter.AddComponentParameter(26, "Multiselection", true);
                filter.CloseComponent();
                filter.CloseElement();

                filter.OpenElement(27, "td");
                filter.OpenComponent<ValbemexDate_From_To>(28);
                filter.AddComponentParameter(29, "Type", inputType.DateTime);
                filter.AddComponentParameter(30, "Name", "txtInftDate");
                filter.AddComponentParameter(31, "Caption", (string)localizer["Date"]);
                filter.AddComponentParameter(32, "ToCaption", (string)localizer["To"]);
                filter.AddComponentParameter(33, "Style", "width:70px|width:120px|width:40px|width:120px");
                filter.AddComponentParameter(34, "Value", fromDate);
                // Changing a date only updates the field. Data is not reloaded until the next load
                // action or view change.
                filter.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { fromDate = value; }));
                filter.AddComponentParameter(36, "ToValue", toDate);
                filter.AddComponentParameter(37, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { toDate = value; }));
                filter.CloseComponent();
                filter.OpenComponent<ValbemexRadioB>(38);
                filter.AddComponentParameter(39, "Name", "rptView");
                filter.AddComponentParameter(40, "Caption", (string)localizer["View"]);
                filter.AddComponentParameter(41, "Values", reportViewAs);
                // ItemChanged runs RptViewChanged, which reloads the data and swaps the column
                // set, while ValueChanged below keeps rptView in step with the selection.
                filter.AddComponentParameter(42, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
                filter.AddComponentParameter(43, "Style", "width:70px|width:280px");
                filter.AddComponentParameter(44, "Value", rptView);
                filter.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => { rptView = value; }));
                filter.CloseComponent();
                filter.CloseElement();

                filter.OpenElement(46, "td");
                filter.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(47);
                filter.AddComponentParameter(48, "Values", aItemGrpIds);
                filter.AddComponentParameter(49, "Name", "cmbITEM_GRP_IDs");
                filter.AddComponentParameter(50, "DataSource", itemGrpList);
                filter.AddComponentParameter(51, "FieldValue", "ID");
                filter.AddComponentParameter(52, "FieldText", "ITEM_GROUP");
                filter.AddComponentParameter(53, "Caption", (string)localizer["Item Category"]);
                filter.AddComponentParameter(54, "Style", "width:100px|width:260px");
                filter.AddComponentParameter(55, "Multiselection", true);
                filter.CloseComponent();
                filter.OpenComponent<ValbemexCombo<int, M_ITEM>>(56);
                filter.AddComponentParameter(57, "Values", aItemIds);
                filter.AddComponentParameter(58, "Name", "cmbITEM_IDs");
                filter.AddComponentParameter(59, "DataSource", itemList);
                filter.AddComponentParameter(60, "FieldValue", "ID");
                filter.AddComponentParameter(61, "FieldText", "ITEM_NAME");
                filter.AddComponentParameter(62, "Caption", (string)localizer["Item"]);
                filter.AddComponentParameter(63, "Style", "width:60px|width:300px");
                filter.AddComponentParameter(64, "Multiselection", true);
                filter.CloseComponent();
                filter.CloseElement();

                filter.CloseElement();
                filter.CloseElement();
            }));
            builder.AddComponentParameter(65, "ReportArea", (RenderFragment)(report =>
            {
                // The grid receives the same column, grouping and row instances that
                // OnAfterRenderAsync, RptViewChanged and LoadData change before calling
                // StateHasChanged.
                report.OpenComponent<DataGridComponent<R_SAL_REG>>(66);
                report.AddComponentParameter(67, "Name", "rptGrid");
                report.AddComponentParameter(68, "DataItems", detailRows);
                report.AddComponentParameter(69, "Columns", detColumns);
                // Uses the height worked out on first render; for example, a browser height of 900
                // gives 550px.
                report.AddComponentParameter(70, "Height", $"{screenHeight}px");
                report.AddComponentParameter(71, "GroupColumns", aGroup);
                report.AddComponentParameter(72, "Searching", false);
                report.AddComponentParameter(73, "FooterVisible", true);
                report.AddComponentParameter(74, "GVStatus", default(GridViewStatus));
                report.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion

        /// <summary>
        /// Runs the one-time setup on the first render only; later renders do nothing here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            #region " Initial Load "
            if (firstRender)
            {
                // The title gets its view suffix when RptViewChanged runs at the end of this
                // block.
                reportTitle = $"{localizer["Debit Note"]} {localizer["Register"]}";
                reportViewAs = [localizer["Summary"], localizer["Details"]];

                fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
                toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();
                // Keeps the default range from running past today when the stored end date lies in
                // the future.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;

                // Set before the awaited lookups so that the RptViewChanged call at the end of
                // setup skips LoadData. No query runs until the user loads the report or switches
                // the view.
                loading = true;
                // dimension[0] is used as the height and dimension[1] as the width, so the script
                // must return them in that order.
                int[] dimension = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = dimension[0] - 350;
                screenWidth = dimension[1] - 20;

                #region " Fill Combo & Autofill TextBox "
                bookList = await _dbAccLst.GetAccList(AccTypes.Books, "", false);

                // Customers and member accounts share one list, so the Customer combo can filter
                // SL.CUSTOMER_ID by either kind of account.
                accList = await _dbAccLst.GetAccList(AccTypes.Customer, "", true);
                List<AccList> aList = await _dbAccLst.GetAccList(AccTypes.MemberAc, "", true);
                accList.AddRange(aList); // add member 

                itemList = await _dbInvtLst.GetItemList(0, true, "");
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);

                #endregion

                #region " Grid Data "
                // The columns of both views are defined once here, and RptViewChanged only flips
                // their Visible flag. A column added for one view must also be added to the
                // matching group there, or it is never switched. Column names refer to R_SAL_REG
                // properties.
                detColumns.AddRange(
                [
                    new DGColumn
                    {
                        // Header columns carry SuppressOn = "BILL_ID", the same bill key that
                        // LoadData compares between neighbouring rows.
                        Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = inputType.DateTime,
                        Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter, SuppressOn = "BILL_ID"
                    },
                    new DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", CellAlignment = CellAlignment.MiddleCenter, SuppressOn = "BILL_ID" },
                    new DGColumn
                    {
                        Name = "TRANS_NO", Width = wMIDDLE, Caption = $"{localizer["Bill"]} {localizer["No."]}",
                        InputType = inputType.LinkLabel, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.MiddleCenter, SuppressOn = "BILL_ID",
                        FooterText = "COUNT"
                    },
                    new DGColumn { Name = "CUSTOMER", Width = wCUSTOMER, Caption = localizer["Customer"], SuppressOn = "BILL_ID" },

                    new DGColumn { Name = "ITEM_CODE", Width = wSHORT, Caption = localizer["Code"], InputType = inputType.Numeric, Format = "N0" },
                    new DGColumn { Name = "ITEM_NAME", Width = wITEM, Caption = localizer["Item Name"] },
                    new DGColumn
                    {
                        Name = "QTY1", Width = "80px", Caption = localizer["Piece"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "QTY2", Width = "100px", Caption = $"{localizer["Weight"]}/{localizer["Meter"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N3", FooterText = "SUM"
                    },
                    new DGColumn { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric, Format = "N2" },
                    new DGColumn
                    {
                        Name = "AMOUNT", Width = "110px", Caption = $"{localizer["Amount"]}.", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "LESS_AMT", Width = "90px", Caption = localizer["Less"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TAX1_AMT", Width = "90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TAX2_AMT", Width = "90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "NET_AMOUNT", Width = "110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn { Name = "ITEM_BATCH_NO", Width = "150px", Caption = $"{localizer["Item"]} {localizer["Batch"]} {localizer["No."]}" },
                    new DGColumn { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = $"{localizer["Item"]} {localizer["Serial"]} {localizer["No."]}" },
                    new DGColumn
                    {
                        Name = "MFG_DATE", Width = "100px", Caption = localizer["Mfg.Date"], InputType = inputType.DateTime,
                        Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter
                    },
                    new DGColumn
                    {
                        Name = "EXP_DATE", Width = "100px", Caption = localizer["Exp.Date"], InputType = inputType.DateTime,
                        Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter
                    },

                    new DGColumn
                    {
                        Name = "TOT_QTY1", Width = "80px", Caption = $"{localizer["Total"]} {localizer["Piece"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TOT_QTY2", Width = "100px", Caption = $"{localizer["Total"]} {localizer["Weight"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N3", FooterText = "SUM"
                    },
                    new DGColumn { Name = "AVG_RATE", Width = "100px", Caption = localizer["Avg.Rate"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric, Format = "N2" },
                    new DGColumn
                    {
                        Name = "TOT_AMT", Width = "120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TOT_LESS", Width = "100px", Caption = $"{localizer["Total"]} {localizer["Less"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TOT_TAX1", Width = "100px", Caption = $"{localizer["Total"]} {localizer["SGST"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TOT_TAX2", Width = "100px", Caption = $"{localizer["Total"]} {localizer["CGST"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "ROUND_AMT", Width = "90px", Caption = localizer["Round"], CellAlignment = CellAlignment.MiddleRight, InputType = inputType.Numeric,
                        Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "TOT_NET_AMT", Width = "120px", Caption = $"{localizer["Net"]} {localizer["Amount"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn
                    {
                        Name = "RCVD_AMOUNT", Width = "120px", Caption = $"{localizer["Received"]} {localizer["Amount"]}", CellAlignment = CellAlignment.MiddleRight,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn { Name = "SALE_REF_NO", Width = "120px", Caption = localizer["Ref. No."], SuppressOn = "BILL_ID" },
                    new DGColumn { Name = "REMARKS", Width = wLONG, Caption = localizer["Remarks"] },

                    new DGColumn { Name = "TRANSPORT", Width = wLONG, Caption = localizer["Transport"] },
                    new DGColumn { Name = "TRANS_LR_NO", Width = wLONG, Caption = $"{localizer["LR"]} {localizer["No."]}" },
                    new DGColumn
                    {
                        Name = "TRANS_LR_DATE", Width = wLONG, Caption = $"{localizer["LR"]} {localizer["Date"]}",
                        InputType = inputType.DateTime, Format = "dd-MM-yyyy"
                    },
                    new DGColumn { Name = "DRIVER_NAME", Width = wLONG, Caption = localizer["Driver"] },
                    new DGColumn { Name = "VEHICLE_NO", Width = "150px", Caption = localizer["Vehicle"] },
                    new DGColumn { Name = "E_BILL_NO", Width = "150px", Caption = $"e-{localizer["Bill"]}{localizer["No."]}" },
                    new DGColumn
                    {
                        Name = "E_BILL_DATE", Width = "120px", Caption = $"e-{localizer["Bill"]}{localizer["Date"]}", InputType = inputType.DateTime,
                        Format = "dd-MM-yyyy"
                    },
                    new DGColumn { Name = "BOOK", Width = "250px", Caption = localizer["Book"] }
                ]);
                #endregion

                // Applies the initial Summary visibility, the title suffix and the BOOK grouping.
                // loading is still true here, so LoadData is not called.
                RptViewChanged();

                // Clears the flag and rerenders so the filled combos, the title and the columns
                // appear.
                loading = false;
                StateHasChanged();
            }
            #endregion
        }
        /// <summary>
        /// Switches the grid between Summary (rptView 1) and Details (rptView 2). It starts a
        /// reload unless setup is running, appends the view label to the title, shows one column
        /// set and hides the other, then regroups by BOOK. It returns at once until setup has built
        /// the columns, because the GetColumn calls need them.
        /// </summary>
        private void RptViewChanged()
        {
            if (detColumns.Count < 1) return;
            // LoadData is async void and not awaited. It runs synchronously up to its first
            // pending await, and the rest of this method continues while the query is still
            // pending.
            if (!loading) LoadData();

            // Details shows the per-line item, quantity, rate, tax, batch and date columns.
            // Summary shows the totals from TOT_QTY1 to TOT_TAX2 plus the transport, e-bill and
            // remarks columns. Date, number, customer, reference, TOT_NET_AMT, RCVD_AMOUNT,
            // ROUND_AMT and BOOK are never switched.
            bool bShowDetails = (rptView == 2);
            reportTitle = $"{localizer["Debit Note"]} {localizer["Register"]}";
            // For example, rptView 1 appends " ( Summary ) " using the localized label.
            reportTitle = reportTitle + " ( " + reportViewAs?[rptView - 1] + " ) ";

            detColumns.GetColumn("ITEM_CODE").Visible = bShowDetails;
            detColumns.GetColumn("ITEM_NAME").Visible = bShowDetails;
            detColumns.GetColumn("QTY1").Visible = bShowDetails;
            detColumns.GetColumn("QTY2").Visible = bShowDetails;
            detColumns.GetColumn("RATE").Visible = bShowDetails;
            detColumns.GetColumn("AMOUNT").Visible = bShowDetails;
            detColumns.GetColumn("LESS_AMT").Visible = bShowDetails;
            detColumns.GetColumn("TAX1_AMT").Visible = bShowDetails;
            detColumns.GetColumn("TAX2_AMT").Visible = bShowDetails;
            detColumns.GetColumn("NET_AMOUNT").Visible = bShowDetails;
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = bShowDetails;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = bShowDetails;
            detColumns.GetColumn("MFG_DATE").Visible = bShowDetails;
            detColumns.GetColumn("EXP_DATE").Visible = bShowDetails;

            detColumns.GetColumn("TOT_QTY1").Visible = !bShowDetails;
            detColumns.GetColumn("TOT_QTY2").Visible = !bShowDetails;
            detColumns.GetColumn("AVG_RATE").Visible = !bShowDetails;
            detColumns.GetColumn("TOT_AMT").Visible = !bShowDetails;
            detColumns.GetColumn("TOT_LESS").Visible = !bShowDetails;
            detColumns.GetColumn("TOT_TAX1").Visible = !bShowDetails;
            detColumns.GetColumn("TOT_TAX2").Visible = !bShowDetails;
            detColumns.GetColumn("TRANSPORT").Visible = !bShowDetails;
            detColumns.GetColumn("TRANS_LR_NO").Visible = !bShowDetails;
            detColumns.GetColumn("TRANS_LR_DATE").Visible = !bShowDetails;
            detColumns.GetColumn("DRIVER_NAME").Visible = !bShowDetails;
            detColumns.GetColumn("VEHICLE_NO").Visible = !bShowDetails;
            detColumns.GetColumn("E_BILL_NO").Visible = !bShowDetails;
            detColumns.GetColumn("E_BILL_DATE").Visible = !bShowDetails;
            detColumns.GetColumn("REMARKS").Visible = !bShowDetails;

            // Cleared before adding because Dictionary.Add throws on a key that is already
            // present, and this method runs on every view change.
            aGroup.Clear();
            aGroup.Add("BOOK", "BOOK");
        }
        /// <summary>
        /// Fetches the register for the current filters and view. It shows the loading state with a
        /// new page title, builds the WHERE text, runs the query, clears repeated bill totals, sets
        /// the average footer and then rerenders. As an async void method, its exceptions are not
        /// returned to any caller.
        /// </summary>
        private async void LoadData()
        {
            loading = true;
            // Rows are cleared first so that the grid shows no old data while the new query runs.
            detailRows.Clear();

            // The range part is written in dd-MM-yyyy form after the report title, inside " - ( …
            // )".
            pageTitle = (await Common.GetValue("CMP_NAME", js, "")) + "|";
            pageTitle += $"{reportTitle}" + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
            StateHasChanged();
            #region " Fill Data "
            // Each condition starts with AND so that it can follow the fixed SL.IS_OPEN = 0 in the
            // query. The voucher type is always restricted to DRNT.
            string? Wh = $" AND SL.VOU_TYPE = 'DRNT'";
            // The IDs are numeric and joined with commas; for example, books 3 and 5 give " AND
            // SL.BOOK_ID IN (3,5)". An empty selection adds no condition, so all books are
            // included.
            if (aBookIds.Count > 0) Wh += " AND SL.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
            if (aAccIds.Count > 0) Wh += " AND SL.CUSTOMER_ID IN (" + string.Join(',', aAccIds) + ")";

            // The item and item-group conditions refer to SLD columns. In the Summary view the
            // detail join never matches, so they are tested against the bill's lines in a subquery.
            string? detWh = "";
            if (aItemIds.Count > 0) detWh += " AND SLD.ITEM_ID IN (" + string.Join(',', aItemIds) + ")";
            if (aItemGrpIds.Count > 0) detWh += " AND SLD.ITEM_GRP_ID IN (" + string.Join(',', aItemGrpIds) + ")";
            // Example: item 12 in Summary adds " AND EXISTS (SELECT 1 FROM @YEAR.T_SAL_BILL_DET
            // SLD WHERE SLD.SAL_BILL_ID = SL.ID AND SLD.ITEM_ID IN (12))", so a bill is listed
            // once if any of its lines matches. In Details the condition filters the joined lines
            // themselves, leaving only the matching lines.
            if (detWh != "") Wh += rptView == 2 ? detWh : $" AND EXISTS (SELECT 1 FROM @YEAR.T_SAL_BILL_DET SLD WHERE SLD.SAL_BILL_ID = SL.ID{detWh})";

            // BETWEEN includes both ends, so bills on fromDate and on toDate are both listed.
            if (fromDate.Year > 2000)
                Wh += $" AND SL.TRANS_DATE BETWEEN {fromDate.toSql("D", true)} AND {toDate.toSql("D", true)}";

            // Raw interpolated string: C# fills in {rptView} and {Wh}, while @YEAR stays literal
            // text. The detail join's "AND {rptView} = 2" lets it match only in Details, so in
            // Summary the line fields are null and NET_AMOUNT falls back to the bill's
            // TOT_NET_AMT. CUSTOMER is the member code and a dash before the delivery account name
            // when a delivery account exists, and the customer name otherwise. ROUND_AMT joins
            // AL_TYPE (default +) to AL_AMT of the SR_NO 1 row; for example, '-' and 0.50 give
            // -0.50.
            string? qry = $"""
                SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.SALE_REF_NO, BK.ACC_NAME AS BOOK, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + MA.ACC_NAME, CS.ACC_NAME) AS CUSTOMER, 
                       CAR.AREA_NAME CUSTOMER_AREA, ISNULL(MA.MOBILE_1,MA.MOBILE_2) AS CUSTOMER_MOBILE, SL.DUE_DAYS, 
                       SL.REMARKS, SL.TOT_QTY1, SL.TOT_QTY2, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, SL.TOT_NET_AMT, SL.RCVD_AMOUNT, 
                       ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, 
                       SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, ISNULL(SLD.NET_AMOUNT,SL.TOT_NET_AMT) NET_AMOUNT, RO.ROUND_AMT, 
                       SLD.ITEM_BATCH_NO, SLD.ITEM_SERIAL_NO, SLD.MFG_DATE, SLD.EXP_DATE, SLD.SAL_ORDR_NO, SLD.SAL_CHLN_NO, SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO, 
                       SL.E_BILL_NO, SL.E_BILL_DATE, SL.ID AS BILL_ID, 'debitnote?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK 
                  FROM @YEAR.T_SAL_BILL SL 
                  LEFT JOIN @YEAR.T_SAL_BILL_DET SLD ON SL.ID = SLD.SAL_BILL_ID AND {rptView} = 2 
                  LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID 
                  LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID 
                  LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID 
                  LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID 
                  LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] 
                  LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID 
                  LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID 
                  LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID 
                  LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID 
                  OUTER APPLY (
                    SELECT TOP 1 CAST(RTRIM(ISNULL(AL_TYPE,'+')) + RTRIM(AL_AMT) AS decimal(7,2)) ROUND_AMT 
                    FROM @YEAR.T_SAL_BILL_DET_AL XAL WHERE XAL.SAL_BILL_ID = SL.ID AND XAL.SR_NO = 1 ) RO 
                 WHERE SL.IS_OPEN = 0 {Wh}
                 ORDER BY BK.ACC_NAME, SL.TRANS_DATE, SL.TRANS_NO
                """;
            detailRows = await _db.GetDataAsync<R_SAL_REG>(qry);

            // A document's totals repeat on each of its lines in Details: they are kept on its first line
            // only, so the footers count each document once.
            for (int i = 1; i < detailRows.Count; i++)
            {
                var row = detailRows[i];
                // Example: bill 42 with three lines and a TOT_NET_AMT of 1180 keeps 1180 on its
                // first line and 0 on the other two, so the SUM footer shows 1180 rather than
                // 3540. Only neighbours are compared, so this relies on the ORDER BY keeping a
                // bill's lines next to each other.
                if (row.BILL_ID == detailRows[i - 1].BILL_ID)
                    row.TOT_AMT = row.TOT_ADD = row.TOT_LESS = row.TOT_TAX1 = row.TOT_TAX2 = row.TOT_TAX3 = row.TOT_TAX4 = row.TOT_TAX5
                        = row.TOT_NET_AMT = row.RCVD_AMOUNT = row.ROUND_AMT = decimal.Zero;
            }
            #endregion

            #region " Average "
            // The RATE footer is reset on every load so that a Details average does not remain
            // after switching to Summary, where RATE is hidden.
            if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
            if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
            {
                // The weight/meter total is preferred as the divisor, with the piece total used
                // otherwise; for example, a net of 1000 over a QTY2 of 40 gives 25.00. When both
                // totals are 0, no footer is set, which avoids a division by zero.
                if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                    detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
                else if (detailRows.Sum(x => x.QTY1).toDecimal() != 0)
                    detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY1).toDecimal()).ToString("N2");
            }
            // Summary divides the bill totals in the same way. AVG_RATE is not a query column, so
            // its value on each row stays 0 and only this footer shows the average.
            if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 1)
            {
                if (detailRows.Sum(x => x.TOT_QTY2).toDecimal() != 0)
                    detColumns.GetColumn("AVG_RATE").FooterText = (detailRows.Sum(x => x.TOT_NET_AMT).toDecimal() / detailRows.Sum(x => x.TOT_QTY2).toDecimal()).ToString("N2");
                else if (detailRows.Sum(x => x.TOT_QTY1).toDecimal() != 0)
                    detColumns.GetColumn("AVG_RATE").FooterText = (detailRows.Sum(x => x.TOT_NET_AMT).toDecimal() / detailRows.Sum(x => x.TOT_QTY1).toDecimal()).ToString("N2");
            }
            #endregion

            // Ends the loading state and rerenders with the new rows, title and footers.
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// One row of the register query, either a bill line in Details or a bill header in
        /// Summary. Property names mirror the query's column names and aliases; AVG_RATE has no
        /// matching column.
        /// </summary>
        class R_SAL_REG
        {
            /// <summary>
            /// Bill header ID, shared by every line of one bill in Details and compared between
            /// neighbouring rows in LoadData.
            /// </summary>
            public int BILL_ID { get; set; }
            public string? TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }
            public string? SALE_REF_NO { get; set; }
            public string? BOOK { get; set; }
            public string? CUSTOMER { get; set; }
            public string? CUSTOMER_AREA { get; set; }
            public string? CUSTOMER_MOBILE { get; set; }
            public short DUE_DAYS { get; set; }
            public string? REMARKS { get; set; }
            public decimal TOT_QTY1 { get; set; }
            public decimal TOT_QTY2 { get; set; }
            public decimal AVG_RATE { get; set; }
            /// <summary>
            /// TOT_AMT through RCVD_AMOUNT are bill totals that LoadData zeroes on a bill's
            /// repeated lines. TOT_QTY1 and TOT_QTY2 above are left on every line.
            /// </summary>
            public decimal TOT_AMT { get; set; }
            public decimal TOT_ADD { get; set; }
            public decimal TOT_LESS { get; set; }
            public decimal TOT_TAX1 { get; set; }
            public decimal TOT_TAX2 { get; set; }
            public decimal TOT_TAX3 { get; set; }
            public decimal TOT_TAX4 { get; set; }
            public decimal TOT_TAX5 { get; set; }
            public decimal TOT_NET_AMT { get; set; }
            public decimal RCVD_AMOUNT { get; set; }
            public string? TRANSPORT { get; set; }
            public string? TRANS_LR_NO { get; set; }
            public DateTime TRANS_LR_DATE { get; set; }
            public string? DRIVER_NAME { get; set; }
            public string? VEHICLE_NO { get; set; }
            public string? E_BILL_NO { get; set; }
            public DateTime E_BILL_DATE { get; set; }

            /// <summary>
            /// The fields from here on, except ROUND_AMT and REF_NO_LINK, come from the detail join
            /// and its lookups, which only match in Details.
            /// </summary>
            public string? ITEM_GROUP { get; set; }
            public string? ITEM_CODE { get; set; }
            public string? ITEM_NAME { get; set; }
            public decimal QTY1 { get; set; }
            public decimal QTY2 { get; set; }
            public decimal QTY3 { get; set; }
            public decimal RATE { get; set; }
            public string? RATE_ON { get; set; }
            public decimal AMOUNT { get; set; }
            public string? ITEM_BATCH_NO { get; set; }
            public string? ITEM_SERIAL_NO { get; set; }
            public DateTime MFG_DATE { get; set; }
            public DateTime EXP_DATE { get; set; }
            public decimal ADD_AMT { get; set; }
            public decimal LESS_AMT { get; set; }
            public decimal TAX1_AMT { get; set; }
            public decimal TAX2_AMT { get; set; }
            public decimal TAX3_AMT { get; set; }
            public decimal TAX4_AMT { get; set; }
            public decimal TAX5_AMT { get; set; }
            /// <summary>
            /// Signed amount from the OUTER APPLY; it is zeroed on a bill's repeated lines, like
            /// the bill totals.
            /// </summary>
            public decimal ROUND_AMT { get; set; }
            /// <summary>
            /// Line net amount in Details; in Summary the query fills it with the bill's
            /// TOT_NET_AMT.
            /// </summary>
            public decimal NET_AMOUNT { get; set; }
            public string? SAL_ORDR_NO { get; set; }
            public string? SAL_CHLN_NO { get; set; }
            /// <summary>
            /// Link target built by the query; for example, bill ID 42 gives
            /// "debitnote?entryid=42", which the TRANS_NO column shows as a link.
            /// </summary>
            public string? REF_NO_LINK { get; set; }
        }
        /// <summary>
        /// Clears the lists and selections held by the page.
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

            // reportViewAs is declared nullable, hence the conditional call.
            reportViewAs?.Clear();

            GC.SuppressFinalize(this);
        }
    }
}
