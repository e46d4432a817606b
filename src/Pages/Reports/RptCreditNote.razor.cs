/*
 * Shows a register of credit notes, rows with voucher type CRNT in the purchase bill tables, as a
 * grid in a Summary view (one row per note) or a Details view (one row per note line). On first
 * render the page reads the date range and the browser size, loads the account and item lists,
 * builds the full column set and then calls RptViewChanged. RptViewChanged starts LoadData and
 * sets which columns are visible and how rows are grouped for the current view. LoadData builds
 * the SQL filter from the shared filter lists, dates and rptView, runs the query, zeroes repeated
 * note totals and sets the rate footer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Reports
{
    [Route("/creditnoteregister")]
    public partial class RptCreditNote : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime js { get; set; } = default!;
        [Inject] private IStringLocalizer<Resource> localizer { get; set; } = default!;

        /// <summary>
        /// Set by LoadData to the company name, a pipe, the report title and the date range.
        /// </summary>
        private string pageTitle { get; set; } = default!;

        /// <summary>
        /// Built from localized words on first render. LoadData copies it into pageTitle.
        /// </summary>
        private string reportTitle { get; set; } = "";

        [Inject] private IInventory_Services _dbInvtLst { get; set; } = default!;
        [Inject] private IAccount_Services _dbAccLst { get; set; } = default!;
        [Inject] private ICommon_Service _dbCmn { get; set; } = default!;
        [Inject] private ISqlDB _db { get; set; } = default!;

        private bool loading = false;
        /// <summary>
        /// Grid size in pixels, computed once from the browser dimensions on first render.
        /// </summary>
        private int screenHeight = 0, screenWidth = 0;

        /// <summary>
        /// Empty until first render. RptViewChanged returns early while it is empty, so no data is
        /// loaded before the columns exist.
        /// </summary>
        private List<DGColumn> detColumns = [];
        /// <summary>
        /// Holds one row per note in Summary and one row per note line in Details. LoadData clears
        /// it and replaces it on each load.
        /// </summary>
        private List<R_PUR_REG> detailRows = [];

        /// <summary>
        /// The date filter is applied only when fromDate's year is after 2000. A default DateTime,
        /// which has year 1, therefore loads every date.
        /// </summary>
        private DateTime fromDate, toDate;
        /// <summary>
        /// Cash and bank accounts. aBookIds filters on these.
        /// </summary>
        private List<AccList> bookList = [];
        /// <summary>
        /// Debtor accounts followed by expense accounts. aAccIds filters on these.
        /// </summary>
        private List<AccList> accList = [];
        private List<M_ITEM> itemList = [];
        private List<M_ITEM_GROUP> itemGrpList = [];
        /// <summary>
        /// Filter id lists. An empty list adds no condition to the query. A non-empty one adds an
        /// IN clause built from its numbers.
        /// </summary>
        private List<int> aItemIds = [];
        private List<int> aItemGrpIds = [];
        private List<short> aBookIds = [];
        private List<short> aAccIds = [];
        /// <summary>
        /// 1 is Summary and 2 is Details. The value also goes straight into the detail join
        /// condition of the SQL.
        /// </summary>
        private byte rptView = 1;
        /// <summary>
        /// Grouping keys handed to the grid. RptViewChanged rebuilds it for each view.
        /// </summary>
        private Dictionary<string, string> aGroup = [];
        /// <summary>
        /// Holds English captions until first render replaces them with localized ones, in the same
        /// order. Position 0 matches rptView 1 and position 1 matches rptView 2.
        /// </summary>
        private List<string> reportViewAs = ["Summary", "Details"];

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                reportTitle = localizer["Credit Note"] + " " + localizer["Register"];
                reportViewAs = [localizer["Summary"], localizer["Details"]];

                // Start and end of the date range are read through JS interop and converted with
                // toDateTime.
                fromDate = (await Common.GetValue("S_DATE", js)).toDateTime();
                toDate = (await Common.GetValue("E_DATE", js)).toDateTime();

                // The end date is capped at today. For example, a stored end date later than today
                // becomes today's date.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;
                loading = true;
                // Index 0 is used as the height and index 1 as the width. The fixed offsets leave
                // room outside the grid.
                int[] aWinSize = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = aWinSize[0] - 350;
                screenWidth = aWinSize[1] - 20;

                bookList = await _dbAccLst.GetAccList(AccTypes.CashOrBank, "", false);
                // Called with true, unlike the cash/bank list. Expense accounts are appended after
                // the debtors, so one filter list covers both kinds of party.
                accList = await _dbAccLst.GetAccList(AccTypes.Debtors, "", true);
                List<AccList> aAccList = await _dbAccLst.GetAccList(AccTypes.Expense, "", true);

                accList.AddRange(aAccList);

                itemList = await _dbInvtLst.GetItemList(0, true);
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);

                // Every column for both views is defined once here. RptViewChanged later only
                // toggles Visible. Columns with FooterText "SUM" total their values in the footer.
                // This is why LoadData zeroes the repeated note totals before they reach the grid.
                detColumns.AddRange(new DGColumn[]
                {
                    new () { Name="TRANS_DATE", Caption=$"{localizer["Date"]}", Width="100px", InputType = inputType.Date, Format = "dd-MM-yyyy",
                        CellAlignment = CellAlignment.CENTER, SuppressOn="BILL_ID" },
                    new () { Name="TRANS_CHR", Caption=".", Width="50px", CellAlignment = CellAlignment.CENTER, SuppressOn="BILL_ID" },
                    new () { Name="TRANS_NO", Caption=$"{localizer["Bill"]} {localizer["No."]}", Width="80px", InputType = inputType.Link, ValueMember = "REF_NO_LINK",
                        CellAlignment = CellAlignment.CENTER, SuppressOn="BILL_ID" },
                    new () { Name="SUPPLIER", Caption=$"{localizer["Supplier"]}", Width="250px", SuppressOn="BILL_ID" },
                    new () { Name="SUPPLIER_AREA", Caption=$"{localizer["Area"]}", Width="100px", SuppressOn="BILL_ID" },
                    new () { Name="ITEM_CODE", Caption=$"{localizer["Code"]}", Width="60px", InputType = inputType.Numeric, Format = "N0" },
                    new () { Name="ITEM_NAME", Caption=$"{localizer["Item Name"]}", Width="230px" },
                    new () { Name="QTY1", Caption=$"{localizer["Piece"]}", Width="80px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N0",
                        FooterText="SUM" },
                    new () { Name="QTY2", Caption=$"{localizer["Weight"]}/{localizer["Meter"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N3", FooterText="SUM" },
                    new () { Name="RATE", Caption=$"{localizer["Rate"]}", Width="110px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2" },
                    new () { Name="AMOUNT", Caption=$"{localizer["Amount"]}.", Width="110px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N2", FooterText="SUM" },
                    new () { Name="LESS_AMT", Caption=$"{localizer["Less"]}", Width="90px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2",
                        FooterText="SUM" },
                    new () { Name="TAX1_AMT", Caption=$"{localizer["SGST"]}", Width="90px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2",
                        FooterText="SUM" },
                    new () { Name="TAX2_AMT", Caption=$"{localizer["CGST"]}", Width="90px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2",
                        FooterText="SUM" },
                    new () { Name="NET_AMOUNT", Caption=$"{localizer["Net Amount"]}", Width="110px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N2", FooterText="SUM" },

                    new () { Name="ITEM_BATCH_NO", Caption=$"{localizer["Item"]} {localizer["Batch"]} {localizer["No."]}", Width="150px" },
                    new () { Name="ITEM_SERIAL_NO", Caption=$"{localizer["Item"]} {localizer["Serial"]} {localizer["No."]}", Width="100px" },
                    new () { Name="MFG_DATE", Caption=$"{localizer["Mfg.Date"]}", Width="100px", InputType = inputType.Date, Format = "dd-MM-yyyy",
                        CellAlignment = CellAlignment.CENTER },
                    new () { Name="EXP_DATE", Caption=$"{localizer["Exp.Date"]}", Width="100px", InputType = inputType.Date, Format = "dd-MM-yyyy",
                        CellAlignment = CellAlignment.CENTER },
                    new () { Name="PUR_CHLN_NO", Caption=$"{localizer["Challan"]} {localizer["No."]}", Width="150px" },

                    new () { Name="TOT_QTY1", Caption=$"{localizer["Total"]} {localizer["Piece"]}", Width="80px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N0",
                        FooterText="SUM" },
                    new () { Name="TOT_QTY2", Caption=$"{localizer["Total"]} {localizer["Weight"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N3", FooterText="SUM" },
                    new () { Name="AVG_RATE", Caption=$"{localizer["Avg.Rate"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2" },
                    new () { Name="TOT_AMT", Caption=$"{localizer["Amount"]}", Width="120px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N0",
                        FooterText="SUM" },
                    new () { Name="TOT_LESS", Caption=$"{localizer["Total"]} {localizer["Less"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N2", FooterText="SUM" },
                    new () { Name="TOT_TAX1", Caption=$"{localizer["Total"]} {localizer["SGST"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N2", FooterText="SUM" },
                    new () { Name="TOT_TAX2", Caption=$"{localizer["Total"]} {localizer["CGST"]}", Width="100px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N2", FooterText="SUM" },
                    new () { Name="ROUND_AMT", Caption=$"{localizer["Round"]}", Width="90px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric, Format = "N2",
                        FooterText="SUM" },
                    new () { Name="TOT_NET_AMT", Caption=$"{localizer["Net"]} {localizer["Amount"]}", Width="120px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N0", FooterText="SUM" },
                    new () { Name="PAID_AMOUNT", Caption=$"{localizer["Paid"]}_{localizer["Amount"]}", Width="120px", CellAlignment = CellAlignment.RIGHT, InputType = inputType.Numeric,
                        Format = "N0", FooterText="SUM" },

                    new () { Name="PUR_REF_NO", Caption=$"{localizer["Ref. No."]}", Width="120px", SuppressOn="BILL_ID" },
                    new () { Name="REMARKS", Caption=$"{localizer["Remarks"]}", Width="200px" },
                    new () { Name="TRANSPORT", Caption=$"{localizer["Transport"]}", Width="200px" },
                    new () { Name="TRANS_LR_NO", Caption=$"{localizer["LR"]} {localizer["No."]}", Width="200px" },
                    new () { Name="TRANS_LR_DATE", Caption=$"{localizer["LR"]} {localizer["Date"]}", Width="200px", InputType = inputType.Date, Format = "dd-MM-yyyy" },
                    new () { Name="DRIVER_NAME", Caption=$"{localizer["Driver"]}", Width="200px" },
                    new () { Name="VEHICLE_NO", Caption=$"{localizer["Vehicle"]}", Width="150px" },
                    new () { Name="E_BILL_NO", Caption=$"e-{localizer["Bill"]}{localizer["No."]}", Width="150px" },
                    new () { Name="E_BILL_DATE", Caption=$"e-{localizer["Bill"]}{localizer["Date"]}", Width="120px", InputType = inputType.Date, Format = "dd-MM-yyyy" }
                    });

                // First load. RptViewChanged starts LoadData and applies the Summary column set,
                // because rptView starts at 1.
                RptViewChanged();
                loading = false;
                // Renders after first render has filled the columns and lists.
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// Handles a change of view. It starts a reload, then makes the detail columns visible only
        /// in Details and the note-level columns visible only in Summary. TRANS_CHR and TRANS_NO
        /// are not toggled, so they show in both views.
        /// </summary>
        private void RptViewChanged()
        {
            // Guards against a call before first render has built the columns. GetColumn below
            // looks columns up by name.
            if (detColumns.Count < 1) return;
            // LoadData is async void and is not awaited. It runs up to its first await, then the
            // visibility and grouping code below runs while the query is still pending. LoadData's
            // own StateHasChanged calls re-render the grid when the query finishes.
            LoadData();
            // True only for the Details view (rptView 2).
            bool lDet = rptView == 2;

            // Line-level columns. They are filled only in Details, because the detail join matches
            // nothing in Summary.
            detColumns.GetColumn("ITEM_CODE").Visible = lDet;
            detColumns.GetColumn("ITEM_NAME").Visible = lDet;
            detColumns.GetColumn("QTY1").Visible = lDet;
            detColumns.GetColumn("QTY2").Visible = lDet;
            detColumns.GetColumn("RATE").Visible = lDet;
            detColumns.GetColumn("AMOUNT").Visible = lDet;
            detColumns.GetColumn("LESS_AMT").Visible = lDet;
            detColumns.GetColumn("TAX1_AMT").Visible = lDet;
            detColumns.GetColumn("TAX2_AMT").Visible = lDet;
            detColumns.GetColumn("NET_AMOUNT").Visible = lDet;

            detColumns.GetColumn("ITEM_BATCH_NO").Visible = lDet;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = lDet;
            detColumns.GetColumn("MFG_DATE").Visible = lDet;
            detColumns.GetColumn("EXP_DATE").Visible = lDet;
            detColumns.GetColumn("PUR_CHLN_NO").Visible = lDet;

            // Note-level header columns. In Details these values are carried by the BILL_ID group
            // instead.
            detColumns.GetColumn("TRANS_DATE").Visible = !lDet;
            detColumns.GetColumn("PUR_REF_NO").Visible = !lDet;
            detColumns.GetColumn("SUPPLIER").Visible = !lDet;
            detColumns.GetColumn("SUPPLIER_AREA").Visible = !lDet;

            // Stored note totals. They are hidden in Details, where the line amounts and their
            // sums replace them.
            detColumns.GetColumn("TOT_QTY1").Visible = !lDet;
            detColumns.GetColumn("TOT_QTY2").Visible = !lDet;
            detColumns.GetColumn("AVG_RATE").Visible = !lDet;
            detColumns.GetColumn("TOT_AMT").Visible = !lDet;
            detColumns.GetColumn("TOT_LESS").Visible = !lDet;
            detColumns.GetColumn("TOT_TAX1").Visible = !lDet;
            detColumns.GetColumn("TOT_TAX2").Visible = !lDet;
            detColumns.GetColumn("ROUND_AMT").Visible = !lDet;
            detColumns.GetColumn("TOT_NET_AMT").Visible = !lDet;
            detColumns.GetColumn("PAID_AMOUNT").Visible = !lDet;

            // More :
            detColumns.GetColumn("TRANSPORT").Visible = !lDet;
            detColumns.GetColumn("TRANS_LR_NO").Visible = !lDet;
            detColumns.GetColumn("TRANS_LR_DATE").Visible = !lDet;
            detColumns.GetColumn("DRIVER_NAME").Visible = !lDet;
            detColumns.GetColumn("VEHICLE_NO").Visible = !lDet;
            detColumns.GetColumn("E_BILL_NO").Visible = !lDet;
            detColumns.GetColumn("E_BILL_DATE").Visible = !lDet;
            detColumns.GetColumn("REMARKS").Visible = !lDet;

            // Every view groups by book. Details adds a group on BILL_ID, mapped to the supplier,
            // date and reference columns, so the lines of each note sit under one note heading.
            aGroup.Clear();
            aGroup.Add("BOOK", "BOOK");
            if(rptView == 2) aGroup.Add("BILL_ID", "SUPPLIER,TRANS_DATE,PUR_REF_NO");
        }

        /// <summary>
        /// Builds and runs the register query for the current filters and view. It then makes each
        /// note's totals count once and sets the rate footer. The loading flag is set while the
        /// query is pending.
        /// </summary>
        private async void LoadData()
        {
            loading = true;
            detailRows.Clear();
            // For example, a company called "Acme" with 01-04-2024 to 31-03-2025 gives
            // "Acme|Credit Note Register - (01-04-2024 - 31-03-2025)".
            pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|" + reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
            // Renders the cleared grid and the new title before the query starts.
            this.StateHasChanged();

            // Restricts the bill table to credit notes. Every later condition is appended after
            // this one with AND.
            string sWhere = " AND PR.VOU_TYPE = 'CRNT'";
            // The ids are joined with commas. For example, aBookIds [3, 7] adds " AND PR.BOOK_ID
            // IN (3,7)".
            if (aBookIds.Count > 0) sWhere += " AND PR.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
            // Tests the delivery account when one is set, otherwise the supplier. This is the same
            // expression as the CS join, so the filter matches the party name shown.
            if (aAccIds.Count > 0) sWhere += " AND ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) IN (" + string.Join(',', aAccIds) + ")";
            // Item and item group filters apply to detail columns. In the Summary view these are
            // null because of the detail join condition, so there they test the note's lines.
            string detIn = rptView == 2 ? " AND PRD.{0} IN ({1})" : " AND PR.ID IN (SELECT PUR_BILL_ID FROM @YEAR.T_PUR_BILL_DET WHERE {0} IN ({1}))";
            // For example, aItemIds [5, 9] in Details adds " AND PRD.ITEM_ID IN (5,9)". In Summary
            // it adds a subquery that keeps any note with a line for item 5 or 9.
            if (aItemIds.Count > 0) sWhere += string.Format(detIn, "ITEM_ID", string.Join(',', aItemIds));
            if (aItemGrpIds.Count > 0) sWhere += string.Format(detIn, "ITEM_GRP_ID", string.Join(',', aItemGrpIds));
            // Both ends are inclusive through BETWEEN.
            if (fromDate.Year > 2000) sWhere += $" AND PR.TRANS_DATE BETWEEN {fromDate.toSql("D", true)} AND {toDate.toSql("D", true)}";

            // The "{rptView} = 2" in the detail join is false in Summary, so each note joins no
            // lines and yields one row. In Details each line yields a row. The OUTER APPLY reads
            // the first allowance row (SR_NO 1) as the round-off. It prefixes the amount with its
            // type sign, '+' when the type is null, and casts the result. For example, type '-'
            // and amount 0.50 give -0.50. Only notes with IS_OPEN = 0 are listed.
            string sql = "SELECT PR.TRANS_DATE, PR.TRANS_CHR, PR.TRANS_NO, PR.PUR_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS SUPPLIER, CAR.AREA_NAME SUPPLIER_AREA, PR.DUE_DAYS, " +
                " PR.TOT_QTY1, PR.TOT_QTY2, PR.TOT_QTY3, PR.AVG_RATE, PR.TOT_AMT, PR.TOT_ADD, PR.TOT_LESS, PR.TOT_TAX1, PR.TOT_TAX2, PR.TOT_TAX3, PR.TOT_TAX4, PR.TOT_TAX5, PR.TOT_NET_AMT, PR.RCVD_AMOUNT AS PAID_AMOUNT, " +
                " ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, PRD.QTY1, PRD.QTY2, PRD.QTY3, PRD.RATE, UOM.U_NAME AS RATE_ON, PRD.AMOUNT, " +
                " PRD.ADD_AMT, PRD.LESS_AMT, PRD.TAX1_AMT, PRD.TAX2_AMT, PRD.TAX3_AMT, PRD.TAX4_AMT, PRD.TAX5_AMT, PRD.NET_AMOUNT, RO.ROUND_AMT, " +
                " PRD.ITEM_BATCH_NO, PRD.ITEM_SERIAL_NO, PRD.MFG_DATE, PRD.EXP_DATE, PRD.PUR_ORDR_NO, PRD.PUR_CHLN_NO, " +
                " PR.TRANS_LR_NO, PR.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, PR.DRIVER_NAME, PR.VEHICLE_NO, " +
                " PR.E_BILL_NO, PR.E_BILL_DATE, PR.REMARKS, PR.ID AS BILL_ID, 'creditnote?entryid=' + RTRIM(PR.ID) AS REF_NO_LINK " +
                " FROM @YEAR.T_PUR_BILL PR " +
                $" LEFT JOIN @YEAR.T_PUR_BILL_DET PRD ON PR.ID = PRD.PUR_BILL_ID AND {rptView} = 2 " +
                " LEFT JOIN @YEAR.M_ACCOUNT BK ON PR.BOOK_ID = BK.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT CS ON ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) = CS.ID " +
                " LEFT JOIN @YEAR.M_AREA CAR ON CS.AREA_ID = CAR.ID " +
                " LEFT JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
                " LEFT JOIN @YEAR.M_UOM UOM ON PRD.RATE_ON = UOM.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT TRN ON PR.TRANSPORT_ID = TRN.ID " +
                " OUTER APPLY (" +
                "     SELECT TOP 1 CAST(RTRIM(ISNULL(AL_TYPE,'+')) + RTRIM(AL_AMT) AS decimal(7,2)) ROUND_AMT" +
                "     FROM @YEAR.T_PUR_BILL_DET_AL XAL WHERE XAL.PUR_BILL_ID = PR.ID AND XAL.SR_NO = 1 ) RO " +
                " WHERE PR.IS_OPEN = 0 " + sWhere +
                " ORDER BY BK.ACC_NAME, PR.TRANS_DATE, PR.TRANS_NO";
            // The note-level fields repeat on every line row of the same note in Details.
            detailRows = await _db.GetDataAsync<R_PUR_REG>(sql);

            // A document's totals repeat on each of its lines in Details: they are kept on its first line
            // only, so the footers count each document once.
            for (int i = 1; i < detailRows.Count; i++)
            {
                var row = detailRows[i];
                // This compares each row with the one before it, so it relies on a note's lines
                // coming next to each other. For example, a note with three lines and TOT_NET_AMT
                // 500 keeps 500 on its first row and 0 on the next two. The footer then sums 500,
                // not 1500. In Summary each BILL_ID appears once and nothing is zeroed.
                if (row.BILL_ID == detailRows[i - 1].BILL_ID)
                    row.TOT_AMT = row.TOT_ADD = row.TOT_LESS = row.TOT_TAX1 = row.TOT_TAX2 = row.TOT_TAX3 = row.TOT_TAX4 = row.TOT_TAX5
                        = row.TOT_NET_AMT = row.PAID_AMOUNT = row.ROUND_AMT = decimal.Zero;
            }

            // The rate footer is cleared on every load so that a Summary load, or a Details load
            // with zero quantity, does not keep the previous average.
            if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
            // The average is set only in Details, where QTY2 and NET_AMOUNT are filled from the
            // note lines.
            if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
            {
                // The footer shows net amount divided by total weight or meter. For example, a net
                // of 1000.00 over a QTY2 of 40 shows 25.00. When QTY2 sums to zero the footer stays
                // empty, to avoid division by zero.
                if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                    detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
            }

            // Ends the loading state and renders the loaded rows and footers.
            loading = false;
            this.StateHasChanged();
        }

        /// <summary>
        /// Empties every list and the grouping map held by the page, so the rows and lookup lists
        /// are not referenced after disposal. SuppressFinalize then stops the runtime from calling
        /// a finalizer on this instance.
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

        /// <summary>
        /// One query row. In Summary only the note-level fields are filled. In Details the line
        /// fields are also filled, and the note-level totals are kept only on each note's first
        /// line.
        /// </summary>
        private class R_PUR_REG
        {
            /// <summary>
            /// The note's id. It is compared between neighbouring rows to zero repeated totals, and
            /// it is the key of the Details group.
            /// </summary>
            public int BILL_ID { get; set; }
            public string TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }
            public string PUR_REF_NO { get; set; }
            public string BOOK { get; set; }
            /// <summary>
            /// Name of the delivery account when set, otherwise of the supplier.
            /// </summary>
            public string SUPPLIER { get; set; }
            public string SUPPLIER_AREA { get; set; }
            public short DUE_DAYS { get; set; }
            public string REMARKS { get; set; }
            public decimal TOT_QTY1 { get; set; }
            public decimal TOT_QTY2 { get; set; }
            public decimal AVG_RATE { get; set; }
            public decimal TOT_AMT { get; set; }
            public decimal TOT_ADD { get; set; }
            public decimal TOT_LESS { get; set; }
            public decimal TOT_TAX1 { get; set; }
            public decimal TOT_TAX2 { get; set; }
            public decimal TOT_TAX3 { get; set; }
            public decimal TOT_TAX4 { get; set; }
            public decimal TOT_TAX5 { get; set; }
            public decimal TOT_NET_AMT { get; set; }
            /// <summary>
            /// Read from the bill's RCVD_AMOUNT column.
            /// </summary>
            public decimal PAID_AMOUNT { get; set; }
            public string TRANSPORT { get; set; }
            public string TRANS_LR_NO { get; set; }
            public DateTime TRANS_LR_DATE { get; set; }
            public string DRIVER_NAME { get; set; }
            public string VEHICLE_NO { get; set; }
            public string E_BILL_NO { get; set; }
            public DateTime E_BILL_DATE { get; set; }

            public string PUR_ORDR_NO { get; set; }
            public string PUR_CHLN_NO { get; set; }
            public string ITEM_GROUP { get; set; }
            public string ITEM_CODE { get; set; }
            public string ITEM_NAME { get; set; }
            public decimal QTY1 { get; set; }
            /// <summary>
            /// Weight or meter quantity of a line. Its sum is the divisor of the Details rate
            /// footer.
            /// </summary>
            public decimal QTY2 { get; set; }
            public decimal QTY3 { get; set; }
            public decimal RATE { get; set; }
            public string RATE_ON { get; set; }
            public decimal AMOUNT { get; set; }
            public string ITEM_BATCH_NO { get; set; }
            public string ITEM_SERIAL_NO { get; set; }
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
            /// The signed round-off from the first allowance row. It is zeroed with the other
            /// totals on a note's later lines.
            /// </summary>
            public decimal ROUND_AMT { get; set; }
            /// <summary>
            /// A line's net amount. Its sum is the dividend of the Details rate footer.
            /// </summary>
            public decimal NET_AMOUNT { get; set; }
            /// <summary>
            /// "creditnote?entryid=" followed by the note id. The TRANS_NO link column uses it as
            /// its value member.
            /// </summary>
            public string REF_NO_LINK { get; set; }
        }
    }
}
