/*
 * Lists sales challans over a date range, either as one row per challan (Summary) or as one row
 * per challan line (Details). On first render the page reads the stored date range and the browser
 * size, loads the book, party, item and item-group lists, and defines the grid columns. It then
 * calls RptViewChanged, which runs LoadData and shows or hides the line-level columns. LoadData
 * builds a WHERE clause from four id lists and the dates, then runs one SQL query. It blanks the
 * challan totals on repeated rows of the same challan and sets an average-rate footer. rptView is
 * the shared switch: the query, the filters and the column visibility all read it.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;

using Blazored.Toast.Services;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;

using System.Data;
using System.Data.Common;
using valbemexCommon;

namespace zenlaFen.Pages.Reports
{
    [Route("/salchlnregister")]
    public partial class RptSaleChlnRegister : IDisposable
    {
        [Inject] private IJSRuntime? js { get; set; }
        [Inject] IStringLocalizer<Resource>? localizer { get; set; }
        [Inject] IInventory_Services? _dbInvtLst { get; set; }
        [Inject] IAccount_Services? _dbAccLst { get; set; }
        [Inject] ICommon_Service? _dbCmn { get; set; }
        /// <summary>
        /// Runs the report's SQL text in LoadData; the other injected services only fill the lists
        /// loaded on first render.
        /// </summary>
        [Inject] ISqlDB? _db { get; set; }
        string pageTitle {get; set;}
        /// <summary>
        /// 1 means Summary and 2 means Details. It is spliced into the SQL join condition, picks
        /// the item-filter form in LoadData, and drives which columns RptViewChanged shows.
        /// </summary>
        private byte rptView = 1;
        private string reportTitle { get; set; } = "";
        /// <summary>
        /// Stays empty until the first render fills it. RptViewChanged and the footer code in
        /// LoadData test its Count to skip work before then.
        /// </summary>
        List<DGColumn> detColumns = new List<DGColumn>();
        List<R_SAL_REG> detailRows = new List<R_SAL_REG>();
        List<AccList> bookList = new List<AccList>();
        List<AccList> accList = new List<AccList>();
        List<M_ITEM> itemList = new List<M_ITEM>();
        List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        /// <summary>
        /// The four id lists are filters. An empty list adds no condition, so every book, customer,
        /// item or group is included.
        /// </summary>
        List<int> aItemIds = new List<int>();
        List<int> aItemGrpIds = new List<int>();
        List<short> aBookIds = new List<short>();
        List<short> aAccIds = new List<short>();
        Dictionary<string, string> aGroup = new Dictionary<string, string>();
        /// <summary>
        /// The English labels are replaced with localized ones on first render; the list order
        /// keeps Summary first and Details second.
        /// </summary>
        List<string> reportViewAs = new List<string> { "Summary", "Details"};

        private bool loading;
        private int screenHeight;
        private int screenWidth;
        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// All setup runs once, on the first render, because it needs the JS runtime, which is not
        /// ready before then.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Built from three localized words; LoadData puts it after the company name in
                // pageTitle.
                reportTitle = localizer["Sales"] + " " + localizer["Challan"] + " " + localizer["Register"];
                reportViewAs = new List<string> { localizer["Summary"], localizer["Details"] };
                // The stored start and end dates are read through the JS runtime and converted
                // with toDateTime. They become the report's range until they are changed.
                var sDate = await Common.GetValue("S_DATE", this.js, "");
                fromDate = sDate.toDateTime();
                sDate = await Common.GetValue("E_DATE", this.js, "");
                toDate = sDate.toDateTime();
                // Clamps the end date to today, so a year ending in the future reports only up to
                // the current day.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;
                loading = true;
                // Index 0 is taken as height and index 1 as width. 350 and 20 pixels are reserved
                // for the rest of the page, so a 900-pixel-high window gives a 550-pixel grid
                // height.
                int[] screenSize = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = screenSize[0] - 350;
                screenWidth = screenSize[1] - 20;
                bookList = await _dbAccLst.GetAccList(AccTypes.LedgerBook, "", false);
                // Party and cash-party accounts are merged into one customer list, matching the
                // single CUSTOMER_ID filter in LoadData.
                accList = await _dbAccLst.GetAccList(AccTypes.Party, "", true);
                var accList2 = await _dbAccLst.GetAccList(AccTypes.CashParty, "", true);
                accList.AddRange(accList2);
                itemList = await _dbInvtLst.GetItemList(0, true, "");

                itemGrpList = await _dbInvtLst.GetItemGroupList(true);     

                // Challan-level columns carry SuppressOn BILL_ID, which names the challan's ID
                // from the query. The item-level columns from ITEM_GROUP to SAL_ORDR_NO are
                // defined without it.
                detColumns.AddRange( new List<DGColumn>()
                {
                    new DGColumn{Name="TRANS_DATE", Width="100px", Caption=localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.CenterAlign, SuppressOn="BILL_ID"},
                    new DGColumn{Name="TRANS_CHR", Width="50px", Caption="."+"|"+localizer["Challan"], CellAlignment=CellAlignment.CenterAlign, SuppressOn="BILL_ID"},
                    new DGColumn{Name="TRANS_NO", Width="80px", Caption=localizer["No."]+"|"+localizer["Challan"], InputType=inputType.Link, ValueMember="REF_NO_LINK", CellAlignment=CellAlignment.CenterAlign, SuppressOn="BILL_ID"},
                    new DGColumn{Name="CHLN_REF_NO", Width="120px", Caption= localizer["Ref. No."], SuppressOn="BILL_ID"},
                    new DGColumn{Name="CUSTOMER", Width="250px", Caption=localizer["Customer"], SuppressOn="BILL_ID"},
                    new DGColumn{Name="CUSTOMER_AREA", Width="100px", Caption=localizer["Area"], SuppressOn="BILL_ID"},
                    new DGColumn{Name="ITEM_GROUP", Width="120px", Caption=localizer["Item Category"]},
                    new DGColumn{Name="ITEM_NAME", Width="200px", Caption=localizer["Item Name"]},
                    new DGColumn{Name="QTY1", Width="100px", Caption=localizer["Piece"], CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N0", FooterText="SUM"},
                    new DGColumn{Name="QTY2", Width="100px", Caption=localizer["Weight"] + "/" + localizer["Meter"], CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N3", FooterText="SUM"},
                    new DGColumn{Name="RATE", Width="110px", Caption= localizer["Rate"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2"},
                    new DGColumn{Name="RATE_ON", Width="110px", Caption= localizer["Rate On"], CellAlignment=CellAlignment.CenterAlign},
                    new DGColumn{Name="AMOUNT", Width="110px", Caption= localizer["Amount"]+".",CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="ADD_AMT", Width="90px", Caption= localizer["Add"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="LESS_AMT", Width="90px", Caption= localizer["Less"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="TAX1_AMT", Width="90px", Caption= localizer["SGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="TAX2_AMT", Width="90px", Caption= localizer["CGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="TAX3_AMT", Width="90px", Caption= localizer["IGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="TAX4_AMT", Width="90px", Caption= localizer["Vat"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="TAX5_AMT", Width="90px", Caption= localizer["A.Vat"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="NET_AMOUNT", Width="110px", Caption= localizer["Net Amount"], CellAlignment=CellAlignment.RightAlign,InputType=inputType.Number, Format="N2", FooterText="SUM"},
                    new DGColumn{Name="ITEM_BATCH_NO", Width="150px", Caption=localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."]},
                    new DGColumn{Name="ITEM_SERIAL_NO", Width="100px", Caption=localizer["Item"]+" "+localizer["Serial"]+" "+localizer["No."]},
                    new DGColumn{Name="MFG_DATE", Width="100px", Caption=localizer["Mfg.Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.CenterAlign},
                    new DGColumn{Name="EXP_DATE", Width="100px", Caption=localizer["Exp.Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.CenterAlign},
                    new DGColumn{Name="IS_ACTIVE", Width="60px", Caption= localizer["Active"], InputType=inputType.Check},
                    new DGColumn{Name="SAL_ORDR_NO", Width="150px", Caption=localizer["Order"]+" "+localizer["No."]},
                    new DGColumn{Name="DUE_DAYS", Width="70px", Caption= localizer["Due Days"],CellAlignment=CellAlignment.CenterAlign, SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_AMT", Width="120px", Caption= localizer["Amount"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N0", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_ADD", Width="90px", Caption=localizer["Total"]+" "+ localizer["Add"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_LESS", Width="90px", Caption=localizer["Total"]+" "+ localizer["Less"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_TAX1", Width="90px", Caption=localizer["Total"]+" "+localizer["SGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_TAX2", Width="90px", Caption=localizer["Total"]+" "+localizer["CGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_TAX3", Width="90px", Caption=localizer["Total"]+" "+localizer["IGST"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_TAX4", Width="90px", Caption=localizer["Total"]+" "+localizer["Vat"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_TAX5", Width="90px", Caption=localizer["Total"]+" "+localizer["A.Vat"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N2", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TOT_NET_AMT", Width="120px", Caption=localizer["Total"]+"."+ localizer["Amount"],CellAlignment=CellAlignment.RightAlign, InputType=inputType.Number, Format="N0", FooterText="SUM", SuppressOn="BILL_ID"},
                    new DGColumn{Name="TRANSPORT", Width="200px", Caption=localizer["Transport"], SuppressOn="BILL_ID"},
                    new DGColumn{Name="TRANS_LR_NO", Width="200px", Caption=localizer["LR"]+" "+localizer["No."], SuppressOn="BILL_ID"},
                    new DGColumn{Name="TRANS_LR_DATE", Width="200px", Caption=localizer["LR"]+" "+localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy", SuppressOn="BILL_ID"},
                    new DGColumn{Name="DRIVER_NAME", Width="200px", Caption=localizer["Driver"], SuppressOn="BILL_ID"},
                    new DGColumn{Name="VEHICLE_NO", Width="150px", Caption=localizer["Vehicle"], SuppressOn="BILL_ID"},
                    new DGColumn{Name="E_BILL_NO", Width="150px", Caption="e-"+localizer["Bill"]+localizer["No."], SuppressOn="BILL_ID"},
                    new DGColumn{Name="E_BILL_DATE", Width="120px", Caption="e-"+localizer["Bill"]+localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy", SuppressOn="BILL_ID"},
                    new DGColumn{Name="BOOK", Width="250px", Caption= localizer["Book"], CellAlignment=CellAlignment.CenterAlign, SuppressOn="BILL_ID"},
                    new DGColumn{Name="REMARKS", Width="200px", Caption= localizer["Remarks"], SuppressOn="BILL_ID"},
                });
                // Must come after the columns are added, because RptViewChanged returns at once
                // while detColumns is empty.
                RptViewChanged();
                // LoadData is async void and is not awaited. It returns at its first await, so
                // these two lines run while the query is still pending. LoadData sets loading
                // again itself when it finishes.
                loading = false;
                StateHasChanged();
           }
        }
        /// <summary>
        /// Reloads the data for the current rptView and then sets the visibility of the 21
        /// item-level columns. Those are exactly the columns defined without SuppressOn, so Summary
        /// shows only challan-level data.
        /// </summary>
        private void RptViewChanged()
        {
            // Before the first render has defined the columns, no query is run and no visibility
            // is set.
            if (detColumns.Count<1) return;
            LoadData();
            // Details shows the line columns and Summary hides them, because Summary rows carry no
            // line data.
            bool show = rptView == 2;
            detColumns.GetColumn("ITEM_GROUP").Visible = show;
            detColumns.GetColumn("ITEM_NAME").Visible = show;
            detColumns.GetColumn("QTY1").Visible = show;
            detColumns.GetColumn("QTY2").Visible = show;
            detColumns.GetColumn("RATE").Visible = show;
            detColumns.GetColumn("RATE_ON").Visible = show;
            detColumns.GetColumn("AMOUNT").Visible = show;
            detColumns.GetColumn("ADD_AMT").Visible = show;
            detColumns.GetColumn("LESS_AMT").Visible = show;
            detColumns.GetColumn("TAX1_AMT").Visible = show;
            detColumns.GetColumn("TAX2_AMT").Visible = show;
            detColumns.GetColumn("TAX3_AMT").Visible = show;
            detColumns.GetColumn("TAX4_AMT").Visible = show;
            detColumns.GetColumn("TAX5_AMT").Visible = show;
            detColumns.GetColumn("NET_AMOUNT").Visible = show;
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = show;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = show;
            detColumns.GetColumn("MFG_DATE").Visible = show;
            detColumns.GetColumn("EXP_DATE").Visible = show;
            detColumns.GetColumn("IS_ACTIVE").Visible = show;
            detColumns.GetColumn("SAL_ORDR_NO").Visible = show;
        }
        /// <summary>
        /// Builds and runs one query, then post-processes the rows in place. It is started without
        /// await, so the UI redraws twice: once with the new title and an empty grid, and again
        /// with the results.
        /// </summary>
        private async void LoadData()
        {
            loading = true;
            // Emptying the grid first means the old rows vanish while the new query runs.
            detailRows.Clear();
            // The company name and the report title are joined by a "|". The date range follows in
            // dd-MM-yyyy form, in brackets and separated by " - ".
            pageTitle = await Common.GetValue("CMP_NAME", js, "")+"|";
            pageTitle += reportTitle+$" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
            StateHasChanged();
            string wc="";
            // The ids are joined with commas into an IN list. For example, aBookIds holding 3 and
            // 7 adds " AND SL.BOOK_ID IN (3,7)".
            if (aBookIds.Count>0) wc +=" AND SL.BOOK_ID IN ("+string.Join(',',aBookIds)+")";
            if (aAccIds.Count>0) wc +=" AND SL.CUSTOMER_ID IN ("+string.Join(',',aAccIds)+")";
            // In Summary the lines are not joined, so the item filters test the challan's lines.
            string detIn = rptView == 2 ? " AND {0} IN ({1})" : " AND SL.ID IN (SELECT SLD.SAL_CHLN_ID FROM @YEAR.T_SAL_CHLN_DET SLD JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID WHERE {0} IN ({1}))";
            // Details tests the joined line directly, so challan lines for other items are dropped
            // from the rows. Example with item 5 in Summary: " AND SL.ID IN (SELECT
            // SLD.SAL_CHLN_ID ... WHERE SLD.ITEM_ID IN (5))".
            if (aItemIds.Count>0) wc +=string.Format(detIn,"SLD.ITEM_ID",string.Join(',',aItemIds));
            // IT.GROUP_ID resolves through the main query's join to M_ITEM in Details, and through
            // the subquery's own join in Summary.
            if (aItemGrpIds.Count>0) wc +=string.Format(detIn,"IT.GROUP_ID",string.Join(',',aItemGrpIds));
            // A from date in or before the year 2000 adds no date condition, so the register then
            // spans all dates.
            if (fromDate.Year>2000) wc += " AND SL.TRANS_DATE BETWEEN "+fromDate.toSql("D", true)+" AND "+toDate.toSql("D", true);
            // The detail join carries "{rptView} = 2", which becomes 1 = 2 or 2 = 2. In Summary it
            // matches nothing, giving one row per challan with null line fields. In Details it
            // gives one row per line. REF_NO_LINK makes a link such as "saleschallan?entryid=42"
            // for challan ID 42, and the TRANS_NO column uses it through ValueMember.
            string ssql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.CHLN_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS CUSTOMER, CAR.AREA_NAME CUSTOMER_AREA, SL.DUE_DAYS,  "+
                "SL.REMARKS, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, SL.TOT_NET_AMT,  "+
                "ITG.ITEM_GROUP, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT,  "+
                "SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, SLD.NET_AMOUNT,  "+
                "SLD.ITEM_BATCH_NO, SLD.ITEM_SERIAL_NO, SLD.MFG_DATE, SLD.EXP_DATE, SLD.IS_ACTIVE, SLD.SAL_ORDR_NO, SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO,  "+
                "SL.E_BILL_NO, SL.E_BILL_DATE, SL.ID AS BILL_ID, 'saleschallan?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK "+
                "FROM @YEAR.T_SAL_CHLN SL "+
                $" LEFT JOIN @YEAR.T_SAL_CHLN_DET SLD ON SL.ID = SLD.SAL_CHLN_ID AND {rptView} = 2 "+
                " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID "+
                " LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID "+
                " LEFT JOIN @YEAR.M_AREA CAR ON CS.AREA_ID = CAR.ID "+
                " LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID "+
                " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID "+
                " LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID "+
                " LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID "+
                " WHERE 1=1 "+wc+
                " ORDER BY SL.TRANS_DATE, SL.TRANS_NO, SL.ID";
            // Replaces the list cleared earlier with the query rows, in the ORDER BY sequence that
            // the loop below depends on.
            detailRows = await _db.GetDataAsync<R_SAL_REG>(ssql, null, System.Data.CommandType.Text);
            // Starts at 0, so the first row keeps its totals unless a challan ID is 0. Rows with
            // BILL_ID 7, 7, 9 keep totals on the first 7 and on 9, and the second 7 is zeroed.
            int lastId = 0;
            for (int i=0; i<detailRows.Count; i++)
            {
                // This relies on rows of one challan arriving next to each other: the ORDER BY
                // ends with the challan's ID, so two challans sharing a date and number (of two
                // books or prefixes) do not interleave.
                if (lastId == detailRows[i].BILL_ID){ 
                    // Zeroing every challan-total field keeps the SUM footers of the TOT columns
                    // from counting a challan once per line.
                    detailRows[i].TOT_AMT = decimal.Zero;
                    detailRows[i].TOT_ADD = decimal.Zero;
                    detailRows[i].TOT_LESS = decimal.Zero;
                    detailRows[i].TOT_TAX1 = decimal.Zero;
                    detailRows[i].TOT_TAX2 = decimal.Zero;
                    detailRows[i].TOT_TAX3 = decimal.Zero;
                    detailRows[i].TOT_TAX4 = decimal.Zero;
                    detailRows[i].TOT_TAX5 = decimal.Zero;
                    detailRows[i].TOT_NET_AMT = decimal.Zero;
                }else{
                    lastId = detailRows[i].BILL_ID;
                }
            }
            aGroup.Clear();    
            // The RATE footer is replaced by an average rate only in Details view with rows
            // present. It divides the shown lines' net amounts by the summed QTY2, so an item filter
            // leaves out the other lines of a challan. Example: net 900 over QTY2 of 30 shows
            // 30.00.
            if (detColumns.Count>0) detColumns.GetColumn("RATE").FooterText = null;
            if (detColumns.Count>0 && detailRows.Count>0 && rptView == 2){
                // The average uses the line-level NET_AMOUNT and QTY2, not the TOT fields zeroed
                // above, so the blanking of repeated challan rows does not change it. In Summary
                // these line fields are empty, which is why the footer is limited to Details.
                decimal qty = detailRows.Sum(x => x.QTY2).toDecimal();
                // The zero check guards the division. When QTY2 sums to zero the footer stays
                // empty.
                if (qty !=0) detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
            }
            // Clears the busy flag only after the rows and footer are final, then redraws with
            // them.
            loading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Clears each of the twelve collection fields when the page is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.detColumns.Clear();
            this.detailRows.Clear();
            this.bookList.Clear();
            this.accList.Clear();
            this.itemList.Clear();
            this.itemGrpList.Clear();
            this.aItemIds.Clear();
            this.aItemGrpIds.Clear();
            this.aBookIds.Clear();
            this.aAccIds.Clear();
            this.aGroup.Clear();
            this.reportViewAs.Clear();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// One query row. In Summary the line fields (ITEM_GROUP to NET_AMOUNT, plus QTY3 and
        /// SAL_ORDR_NO) come from an unmatched left join. In Details each row is one challan line
        /// with its challan's header fields repeated.
        /// </summary>
        class R_SAL_REG
        {
            /// <summary>
            /// The challan's own ID, selected as SL.ID AS BILL_ID. LoadData compares it across rows
            /// to find repeats of the same challan, and the grid's SuppressOn settings name it.
            /// </summary>
            public int BILL_ID { get; set; }
            public string TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }
            public string CHLN_REF_NO { get; set; }
            public string BOOK { get; set; }
            public string CUSTOMER { get; set; }
            public string CUSTOMER_AREA { get; set; }
            public short DUE_DAYS { get; set; }
            public string REMARKS { get; set; }
            /// <summary>
            /// TOT_AMT to TOT_NET_AMT hold the challan totals as stored. LoadData sets them to zero
            /// on every row after a challan's first.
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
            public string TRANSPORT { get; set; }
            public string TRANS_LR_NO { get; set; }
            public DateTime TRANS_LR_DATE { get; set; }
            public string DRIVER_NAME { get; set; }
            public string VEHICLE_NO { get; set; }
            public string E_BILL_NO { get; set; }
            public DateTime E_BILL_DATE { get; set; }
            public string ITEM_GROUP { get; set; }
            public string ITEM_NAME { get; set; }
            public decimal QTY1 { get; set; }
            /// <summary>
            /// Used as the divisor of the RATE footer, the sum of NET_AMOUNT over the sum of QTY2.
            /// </summary>
            public decimal QTY2 { get; set; }
            public decimal QTY3 { get; set; }
            public decimal RATE { get; set; }
            public string RATE_ON { get; set; }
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
            public decimal NET_AMOUNT { get; set; }
            public bool IS_ACTIVE { get; set; }
            public string? SAL_ORDR_NO { get; set; }
            /// <summary>
            /// The link target built in SQL from the challan ID; the TRANS_NO column shows the
            /// number and links to this value.
            /// </summary>
            public string? REF_NO_LINK { get; set; }
        }
    }
}
