/*
 * Shows a register of purchase-return documents in a grid, either as Summary with one row per
 * document or as Details with one row per item line. On first render the page reads stored start
 * and end dates, the company name source and the browser size through JS interop, fills the book,
 * account, item and item-group lists for the filters, and defines every grid column once.
 * RptViewChanged switches column visibility between the two views and, once the first load has
 * finished, reloads. LoadData turns the selected ids and dates into a SQL filter, runs one query,
 * blanks repeated document totals and sets the rate footers.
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
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace zenlaFen.Pages.Reports;

[Route("/purretregister")]
public class RptPurchaseReturn : ComponentBase, IDisposable
{
    /// <summary>
    /// One row shape serves both views. In Summary the detail table is not joined, so the line
    /// fields (item, quantities, line amounts, batch, dates) come back empty and NET_AMOUNT falls
    /// back to the document total. In Details every line of a document repeats the TOT_* values,
    /// and LoadData uses BILL_ID to blank all but the first.
    /// </summary>
    class R_SAL_REG
    {        
        /// <summary>
        /// Key of the document. It is compared between neighbouring rows in LoadData and named as
        /// SuppressOn for the document-level columns.
        /// </summary>
        public int BILL_ID { get; set; }
        public string TRANS_CHR { get; set; }
        public int TRANS_NO { get; set; }
        public DateTime TRANS_DATE { get; set; }
        public string SALE_REF_NO { get; set; }
        public string BOOK { get; set; }
        public string CUSTOMER { get; set; }
        public string CUSTOMER_AREA { get; set; }
        public string CUSTOMER_MOBILE { get; set; }
        public Int16 DUE_DAYS { get; set; }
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
        public decimal RCVD_AMOUNT { get; set; }
        public string TRANSPORT { get; set; }
        public string TRANS_LR_NO { get; set; }
        public DateTime TRANS_LR_DATE { get; set; }
        public string DRIVER_NAME { get; set; }
        public string VEHICLE_NO { get; set; }
        public string E_BILL_NO { get; set; }
        public DateTime E_BILL_DATE { get; set; }
        public string ITEM_GROUP { get; set; }
        public string ITEM_CODE { get; set; }
        public string ITEM_NAME { get; set; }
        public decimal QTY1 { get; set; }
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
        /// Signed value taken from the first adjustment line of the document. The OUTER APPLY in
        /// the query builds it from a sign and an amount.
        /// </summary>
        public decimal ROUND_AMT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        public string SAL_ORDR_NO { get; set; }
        public string SAL_CHLN_NO { get; set; }
        /// <summary>
        /// Relative link to the entry page, built in SQL from the document id. The TRANS_NO column
        /// shows it as a hyperlink.
        /// </summary>
        public string REF_NO_LINK { get; set; }        
    }
    [Inject]
    private IJSRuntime js { get; set; }
    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; }
    [Inject]
    private IInventory_Services _dbInvtLst { get; set; }
    [Inject]
    private IAccount_Services _dbAccLst { get; set; }
    [Inject]
    private ICommon_Service _dbCmn { get; set; }
    [Inject]
    private ISqlDB _db { get; set; }
    /// <summary>
    /// True while data is being fetched. RptViewChanged skips its reload while this is set, which
    /// keeps the first-render setup from starting a second load.
    /// </summary>
    private bool loading;
    /// <summary>
    /// 1 means Summary and 2 means Details. RptViewChanged indexes reportViewAs with rptView - 1,
    /// so only these two values are valid.
    /// </summary>
    private byte rptView = 1;
    /// <summary>
    /// Browser height minus 350, set on first render and used as the grid height in pixels.
    /// </summary>
    private int screenHeight;
    private int screenWidth;
    private string pageTitle { get; set; }
    private string reportTitle { get; set; } = "";
    /// <summary>
    /// Built once on first render. LoadData and RptViewChanged only look columns up by name, so
    /// each name used there must exist in this list.
    /// </summary>
    private List<DGColumn> detColumns = new List<DGColumn>();
    private List<R_SAL_REG> detailRows = new List<R_SAL_REG>();
    private List<AccList> bookList = new List<AccList>();
    private List<AccList> accList = new List<AccList>();
    private List<M_ITEM> itemList = new List<M_ITEM>();
    private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
    /// <summary>
    /// Selected filter ids. The combos receive these same list instances, and LoadData joins their
    /// contents into IN (...) clauses. An empty list adds no condition at all.
    /// </summary>
    private List<int> aItemIds = new List<int>();
    private List<int> aItemGrpIds = new List<int>();
    private List<short> aBookIds = new List<short>();
    private List<short> aAccIds = new List<short>();
    private DateTime fromDate;
    private DateTime toDate;
    /// <summary>
    /// Grid grouping, rebuilt by RptViewChanged each time with BOOK as the only key.
    /// </summary>
    private Dictionary<string, string> aGroup = new Dictionary<string, string>();
    /// <summary>
    /// Replaced with localized captions on first render. The order must stay Summary then Details
    /// to match rptView 1 and 2.
    /// </summary>
    private List<string> reportViewAs = new List<string>() { "Summary", "Details" };
    /// <summary>
    /// The page hands its title, loading state, load action and the two render fragments to
    /// ValbemexReport, which lays out the filter and report areas.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed constants so that Blazor's diffing can match frames
        // between renders. They must stay unique and unchanged in each builder method.
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        // The load button calls LoadData directly, with the current filter and view state.
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddComponentParameter(5, "FilterArea", (RenderFragment)BuildFilterArea);
        builder.AddComponentParameter(6, "ReportArea", (RenderFragment)BuildReportArea);
        builder.CloseComponent();
    }
    /// <summary>
    /// Lays out one table row with three cells: book and customer combos, the date range with the
    /// view radio, and item-group and item combos.
    /// </summary>
    private void BuildFilterArea(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.OpenElement(1, "tr");

        // BOOK AND CUSTOMER
        builder.OpenElement(2, "td");
        builder.OpenComponent<ValbemexCombo<short, AccList>>(3);
        // The combo receives the list instance itself, not a copy of its ids. LoadData reads
        // aBookIds when it builds the book filter.
        builder.AddComponentParameter(4, "Values", aBookIds);
        builder.AddComponentParameter(5, "Name", "cmbBOOK_IDs");
        builder.AddComponentParameter(6, "DataSource", bookList);
        builder.AddComponentParameter(7, "FieldValue", "ID");
        builder.AddComponentParameter(8, "FieldText", "ACC_NAME");
        builder.AddComponentParameter(9, "Caption", (string)localizer["Book"]);
        builder.AddComponentParameter(10, "Style", "width:90px|width:380px");
        builder.AddComponentParameter(11, "Multiselection", true);
        builder.CloseComponent();
        builder.OpenComponent<ValbemexCombo<short, AccList>>(12);
        builder.AddComponentParameter(13, "Values", aAccIds);
        builder.AddComponentParameter(14, "Name", "cmbACC_IDs");
        // accList holds both customers and suppliers, joined on first render. The selected ids
        // filter SL.CUSTOMER_ID whichever kind they are.
        builder.AddComponentParameter(15, "DataSource", accList);
        builder.AddComponentParameter(16, "FieldValue", "ID");
        builder.AddComponentParameter(17, "FieldText", "ACC_NAME");
        builder.AddComponentParameter(18, "Caption", (string)localizer["Customer"]);
        builder.AddComponentParameter(19, "Style", "width:90px|width:380px");
        builder.AddComponentParameter(20, "Multiselection", true);
        builder.CloseComponent();
        builder.CloseElement();

        // DATE AND VIEW
        builder.OpenElement(21, "td");
        builder.OpenComponent<ValbemexDate_From_To>(22);
        builder.AddComponentParameter(23, "Type", inputType.textDate);
        builder.AddComponentParameter(24, "Name", "txtInftDate");
        builder.AddComponentParameter(25, "Caption", (string)localizer["Date"]);
        builder.AddComponentParameter(26, "ToCaption", (string)localizer["To"]);
        builder.AddComponentParameter(27, "Style", "width:70px|width:120px|width:40px|width:120px");
        builder.AddComponentParameter(28, "Value", fromDate);
        // The date range writes back through these callbacks, so fromDate and toDate always hold
        // the last picked values when LoadData formats the title and the date filter.
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { fromDate = value; }));
        builder.AddComponentParameter(30, "ToValue", toDate);
        builder.AddComponentParameter(31, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { toDate = value; }));
        builder.CloseComponent();
        builder.OpenComponent<ValbemexRadioB>(32);
        builder.AddComponentParameter(33, "Name", "rptView");
        builder.AddComponentParameter(34, "Caption", (string)localizer["View"]);
        builder.AddComponentParameter(35, "Values", reportViewAs);
        // A view change runs RptViewChanged, which both switches column visibility and reloads the
        // data.
        builder.AddComponentParameter(36, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
        builder.AddComponentParameter(37, "Style", "width:70px|width:280px");
        builder.AddComponentParameter(38, "Value", rptView);
        // Stores the picked position as rptView: 1 for Summary, 2 for Details.
        builder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => { rptView = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        // ITEM GROUP AND ITEM
        builder.OpenElement(40, "td");
        builder.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(41);
        builder.AddComponentParameter(42, "Values", aItemGrpIds);
        builder.AddComponentParameter(43, "Name", "cmbITEM_GRP_IDs");
        builder.AddComponentParameter(44, "DataSource", itemGrpList);
        builder.AddComponentParameter(45, "FieldValue", "ID");
        builder.AddComponentParameter(46, "FieldText", "ITEM_GROUP");
        builder.AddComponentParameter(47, "Caption", (string)localizer["Item Category"]);
        builder.AddComponentParameter(48, "Style", "width:100px|width:260px");
        builder.AddComponentParameter(49, "Multiselection", true);
        builder.CloseComponent();
        builder.OpenComponent<ValbemexCombo<int, M_ITEM>>(50);
        builder.AddComponentParameter(51, "Values", aItemIds);
        builder.AddComponentParameter(52, "Name", "cmbITEM_IDs");
        builder.AddComponentParameter(53, "DataSource", itemList);
        builder.AddComponentParameter(54, "FieldValue", "ID");
        builder.AddComponentParameter(55, "FieldText", "ITEM_NAME");
        builder.AddComponentParameter(56, "Caption", (string)localizer["Item"]);
        builder.AddComponentParameter(57, "Style", "width:60px|width:300px");
        builder.AddComponentParameter(58, "Multiselection", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
    private void BuildReportArea(RenderTreeBuilder builder)
    {
        // The grid receives the current detailRows instance. LoadData replaces that instance after
        // each query and then calls StateHasChanged, so the grid picks up the new list on the next
        // render.
        builder.OpenComponent<DataGridComponent<R_SAL_REG>>(0);
        builder.AddComponentParameter(1, "Name", "rptGrid");
        builder.AddComponentParameter(2, "DataItems", detailRows);
        builder.AddComponentParameter(3, "Columns", detColumns);
        // With a browser height of 900 this passes "550px".
        builder.AddComponentParameter(4, "Height", screenHeight.ToString() + "px");
        builder.AddComponentParameter(5, "GroupColumns", aGroup);
        builder.AddComponentParameter(6, "Searching", false);
        builder.AddComponentParameter(7, "FooterVisible", true);
        builder.AddComponentParameter(8, "GVStatus", default(GridViewStatus));
        builder.CloseComponent();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Setup runs after the first render only, because it calls JS interop and waits on several
        // service calls. Everything below fills fields that the filter and report areas read on
        // the following render.
        if (firstRender == true)
        {
            // Sets the plain title first. RptViewChanged later adds the view name to it.
            reportTitle = localizer["Purchase"] + " " + localizer["Return"] + " " + localizer["Register"];
            reportViewAs = new List<string>() { localizer["Summary"], localizer["Details"] };
            string str = await Common.GetValue("S_DATE", js, "");
            // Reads the stored start and end dates. The end date is capped at today, so a later
            // stored end date never reaches the query.
            fromDate = str.toDateTime();
            str = await Common.GetValue("E_DATE", js, "");
            toDate = str.toDateTime();
            if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;
            // Keeping loading true here makes the RptViewChanged call below skip its reload. The
            // first data load therefore waits for the user.
            loading = true;
            int[] aBrWH = await js.InvokeAsync<int[]>("getBrowserDimension");
            // The browser reports height in position 0 and width in position 1. The grid height
            // leaves 350 pixels for the page around it.
            screenHeight = aBrWH[0] - 350; screenWidth = aBrWH[1] - 20;
            bookList = await _dbAccLst.GetAccList(AccTypes.Books, "", false);
            accList = await _dbAccLst.GetAccList(AccTypes.Customer, "", true);
            List<AccList> supplier = await _dbAccLst.GetAccList(AccTypes.Supplier, "", true);
            // Suppliers are appended to the customer list, so the one Customer combo offers both
            // kinds of account.
            accList.AddRange(supplier);
            itemList = await _dbInvtLst.GetItemList(0, true, "");
            itemGrpList = await _dbInvtLst.GetItemGroupList(true);
            // Column order here is the grid's display order. Date, letter, bill number, customer
            // and reference carry SuppressOn keyed to BILL_ID. Most numeric columns sum in the
            // footer, and the bill number counts.
            detColumns.AddRange([
                new() { Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = inputType.textDate, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID" },
                new() { Name = "TRANS_CHR", Width = "50px", Caption = ".", CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID" },
                new() { Name = "TRANS_NO", Width = "80px", Caption = localizer["Bill"] + " " + localizer["No."], InputType = inputType.HyperLink, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID", FooterText = "COUNT" },
                new() { Name = "CUSTOMER", Width = "250px", Caption = localizer["Customer"], SuppressOn = "BILL_ID" },
                new() { Name = "ITEM_CODE", Width = "60px", Caption = localizer["Code"], InputType = inputType.integer, Format = "N0" },
                new() { Name = "ITEM_NAME", Width = "230px", Caption = localizer["Item Name"] },
                new() { Name = "QTY1", Width = "80px", Caption = localizer["Piece"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N0", FooterText = "SUM" },
                new() { Name = "QTY2", Width = "100px", Caption = localizer["Weight"] + "/" + localizer["Meter"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N3", FooterText = "SUM" },
                new() { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2" },
                new() { Name = "AMOUNT", Width = "110px", Caption = localizer["Amount"] + ".", CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "LESS_AMT", Width = "90px", Caption = localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "TAX1_AMT", Width = "90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "TAX2_AMT", Width = "90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },                
                new() { Name = "NET_AMOUNT", Width = "110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "ITEM_BATCH_NO", Width = "150px", Caption = localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."] },
                new() { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = localizer["Item"] + " " + localizer["Serial"] + " " + localizer["No."] },
                new() { Name = "MFG_DATE", Width = "100px", Caption = localizer["Mfg.Date"], InputType = inputType.textDate, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
                new() { Name = "EXP_DATE", Width = "100px", Caption = localizer["Exp.Date"], InputType = inputType.textDate, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
                new() { Name = "TOT_QTY1", Width = "80px", Caption = localizer["Total"] + " " + localizer["Piece"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N0", FooterText = "SUM" },
                new() { Name = "TOT_QTY2", Width = "100px", Caption = localizer["Total"] + " " + localizer["Weight"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N3", FooterText = "SUM" },
                new() { Name = "AVG_RATE", Width = "100px", Caption = localizer["Avg.Rate"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2" },
                new() { Name = "TOT_AMT", Width = "120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N0", FooterText = "SUM" },
                new() { Name = "TOT_LESS", Width = "100px", Caption = localizer["Total"] + " " + localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "TOT_TAX1", Width = "100px", Caption = localizer["Total"] + " " + localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "TOT_TAX2", Width = "100px", Caption = localizer["Total"] + " " + localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "ROUND_AMT", Width = "90px", Caption = localizer["Round"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N2", FooterText = "SUM" },
                new() { Name = "TOT_NET_AMT", Width = "120px", Caption = localizer["Net"] + " " + localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N0", FooterText = "SUM" },
                new() { Name = "RCVD_AMOUNT", Width = "120px", Caption = localizer["Received"] + " " + localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.integer, Format = "N0", FooterText = "SUM" },
                new() { Name = "SALE_REF_NO", Width = "120px", Caption = localizer["Ref. No."], SuppressOn = "BILL_ID" },
                new() { Name = "REMARKS", Width = "200px", Caption = localizer["Remarks"] },
                new() { Name = "TRANSPORT", Width = "200px", Caption = localizer["Transport"] },
                new() { Name = "TRANS_LR_NO", Width = "200px", Caption = localizer["LR"] + " " + localizer["No."] },
                new() { Name = "TRANS_LR_DATE", Width = "200px", Caption = localizer["LR"] + " " + localizer["Date"], InputType = inputType.textDate, Format = "dd-MM-yyyy" },
                new() { Name = "DRIVER_NAME", Width = "200px", Caption = localizer["Driver"] },
                new() { Name = "VEHICLE_NO", Width = "150px", Caption = localizer["Vehicle"] },
                new() { Name = "E_BILL_NO", Width = "150px", Caption = "e-" + localizer["Bill"] + localizer["No."] },
                new() { Name = "E_BILL_DATE", Width= "120px", Caption = "e-" +localizer["Bill"] + localizer["Date"], InputType = inputType.textDate, Format = "dd-MM-yyyy" },
                new() { Name = "BOOK", Width = "250px", Caption = localizer["Book"] },
                ]);
            // Applies the initial view's column visibility and title. With loading still true, no
            // query runs here.
            RptViewChanged();
            loading = false;
            StateHasChanged();
        }
    }
    private void RptViewChanged()
    {
        // Before setup has built the columns there is nothing to toggle, so an early radio event
        // does nothing.
        if(detColumns.Count < 1) return;
        // Reloads only when no load is running. During first-render setup loading is true, so this
        // is skipped there.
        if (loading == false) LoadData();
        bool isDetail = rptView == 2;
        reportTitle = localizer["Purchase"] + " " + localizer["Return"] + " " + localizer["Register"];
        // With rptView 2 the title ends in " ( Details ) ", using the localized caption.
        reportTitle = reportTitle + " ( " + reportViewAs[rptView - 1] + " ) ";
        // Line-level columns are shown only in Details.
        detColumns.GetColumn("ITEM_CODE").Visible = isDetail; detColumns.GetColumn("ITEM_NAME").Visible = isDetail; detColumns.GetColumn("QTY1").Visible = isDetail;
        detColumns.GetColumn("QTY2").Visible = isDetail; detColumns.GetColumn("RATE").Visible = isDetail; detColumns.GetColumn("AMOUNT").Visible = isDetail;
        detColumns.GetColumn("LESS_AMT").Visible = isDetail; detColumns.GetColumn("TAX1_AMT").Visible = isDetail;
        detColumns.GetColumn("TAX2_AMT").Visible = isDetail; 
        detColumns.GetColumn("NET_AMOUNT").Visible = isDetail;
        detColumns.GetColumn("ITEM_BATCH_NO").Visible = isDetail; detColumns.GetColumn("ITEM_SERIAL_NO").Visible = isDetail;
        detColumns.GetColumn("MFG_DATE").Visible = isDetail; detColumns.GetColumn("EXP_DATE").Visible = isDetail;

        // Document-level totals and transport details are shown only in Summary. Columns not named
        // here, such as date, customer, bill number, round, net total, received and book, stay
        // visible in both views.
        detColumns.GetColumn("TOT_QTY1").Visible = !isDetail; detColumns.GetColumn("TOT_QTY2").Visible = !isDetail; detColumns.GetColumn("AVG_RATE").Visible = !isDetail;
        detColumns.GetColumn("TOT_AMT").Visible = !isDetail; detColumns.GetColumn("TOT_LESS").Visible = !isDetail; detColumns.GetColumn("TOT_TAX1").Visible = !isDetail;
        detColumns.GetColumn("TOT_TAX2").Visible = !isDetail; detColumns.GetColumn("TRANSPORT").Visible = !isDetail; detColumns.GetColumn("TRANS_LR_NO").Visible = !isDetail;
        detColumns.GetColumn("TRANS_LR_DATE").Visible = !isDetail; detColumns.GetColumn("DRIVER_NAME").Visible = !isDetail; detColumns.GetColumn("VEHICLE_NO").Visible = !isDetail;
        detColumns.GetColumn("E_BILL_NO").Visible = !isDetail; detColumns.GetColumn("E_BILL_DATE").Visible = !isDetail; detColumns.GetColumn("REMARKS").Visible = !isDetail;
        // Dictionary.Add throws on a duplicate key, so the dictionary is cleared before BOOK is
        // added again on each view change.
        aGroup.Clear();
        aGroup.Add("BOOK", "BOOK");
    }
    private async void LoadData()
    {
        // Clearing the rows and rendering before the query makes the grid show an empty, loading
        // state while the database call runs.
        loading = true;
        detailRows.Clear();

        // ----------------------------------------------- PAGE TITLE AND DATA-ACCESS ------------------------------------
        pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
        // The page title has the form company name, a bar, the report title, then the date range
        // as dd-MM-yyyy.
        pageTitle = pageTitle + reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
        StateHasChanged();

        // ------------------------------------------- REPORT QUERY ----------------------------------------------------
        string sFilterString = " AND SL.VOU_TYPE = 'PRBLR'";

        // BOOK FILTER
        if (aBookIds.Count > 0)
            sFilterString = sFilterString + " AND SL.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";

        // CUSTOMER FILTER
        if (aAccIds.Count > 0)
            sFilterString = sFilterString + " AND SL.CUSTOMER_ID IN (" + string.Join(',', aAccIds) + ")";

        // ITEM FILTER
        string detIn = rptView == 2 ? " AND SLD.{0} IN ({1})" : " AND SL.ID IN (SELECT SAL_BILL_ID FROM @YEAR.T_SAL_BILL_DET WHERE {0} IN ({1}))";
        if (aItemIds.Count > 0)
            sFilterString = sFilterString + string.Format(detIn, "ITEM_ID", string.Join(',', aItemIds));
        // The item-group filter uses the same template with ITEM_GRP_ID. When both item and group
        // ids are picked, both conditions must hold.
        if (aItemGrpIds.Count > 0)
            sFilterString = sFilterString + string.Format(detIn, "ITEM_GRP_ID", string.Join(',', aItemGrpIds));

        // ----------------------------------------------- REPORT DATA-ACCESS --------------------------------------------
        if (fromDate.Year > 2000)
            sFilterString = sFilterString + " AND SL.TRANS_DATE BETWEEN " + fromDate.toSql() + " AND " + toDate.toSql();

        // The detail join carries the condition "{rptView} = 2". In Summary that condition becomes
        // 1 = 2, so no line rows join and each document gives one row. Customer shows the delivery
        // account, prefixed by its trimmed member code and a dash when one exists, and falls back
        // to the bill's customer account. The round amount joins the sign (default '+') to the
        // first adjustment line's amount, so '-' and 0.40 give -0.40. Rows are ordered by book,
        // date and number.
        string cmdText = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.SALE_REF_NO, BK.ACC_NAME AS BOOK, " +
                "ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + MA.ACC_NAME, CS.ACC_NAME) AS CUSTOMER,  " +
                "CAR.AREA_NAME CUSTOMER_AREA, ISNULL(MA.MOBILE_1,MA.MOBILE_2) AS CUSTOMER_MOBILE, SL.DUE_DAYS,  " +
                "SL.REMARKS, SL.TOT_QTY1, SL.TOT_QTY2, SL.AVG_RATE, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, SL.TOT_TAX1, SL.TOT_TAX2, " +
                "SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, SL.TOT_NET_AMT, SL.RCVD_AMOUNT, " +
                " ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, " +
                " SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, ISNULL(SLD.NET_AMOUNT,SL.TOT_NET_AMT) NET_AMOUNT, RO.ROUND_AMT, " +
                " SLD.ITEM_BATCH_NO, SLD.ITEM_SERIAL_NO, SLD.MFG_DATE, SLD.EXP_DATE, SLD.SAL_ORDR_NO, SLD.SAL_CHLN_NO, " +
                "SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO,  SL.E_BILL_NO, SL.E_BILL_DATE, " +
                "SL.ID AS BILL_ID, 'purchasereturn?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK " +
                " FROM @YEAR.T_SAL_BILL SL " +
                $" LEFT JOIN @YEAR.T_SAL_BILL_DET SLD ON SL.ID = SLD.SAL_BILL_ID AND {rptView} = 2 " +
                " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID " +
                " LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID " +
                " LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] " +
                " LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID " +
                " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
                " LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID " +
                " LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID " +
                " OUTER APPLY ( " +
                "     SELECT TOP 1 CAST(RTRIM(ISNULL(AL_TYPE,'+')) + RTRIM(AL_AMT) AS decimal(7,2)) ROUND_AMT " +
                "     FROM @YEAR.T_SAL_BILL_DET_AL XAL WHERE XAL.SAL_BILL_ID = SL.ID AND XAL.SR_NO = 1 " +
                " ) RO " +
                " WHERE SL.IS_OPEN = 0 " + sFilterString +
                " ORDER BY BK.ACC_NAME, SL.TRANS_DATE, SL.TRANS_NO";

        // The query text carries all filter values, so no parameters are passed. The result
        // replaces detailRows as a new list.
        detailRows = await _db.GetDataAsync<R_SAL_REG>(cmdText, null, CommandType.Text);

        // A document's totals repeat on each of its lines in Details: they are kept on its first line
        // only, so the footers count each document once.
        for (int i = 1; i < detailRows.Count; i++)
        {
            // This relies on a document's lines arriving next to each other, as the ORDER BY by
            // book, date and number produces. The loop starts at 1, so the first row of each
            // document keeps its totals.
            var row = detailRows[i];
            if (row.BILL_ID == detailRows[i - 1].BILL_ID)
                row.TOT_AMT = row.TOT_ADD = row.TOT_LESS = row.TOT_TAX1 = row.TOT_TAX2 = row.TOT_TAX3 = row.TOT_TAX4 = row.TOT_TAX5
                    = row.TOT_NET_AMT = row.RCVD_AMOUNT = row.ROUND_AMT = decimal.Zero;
        }

        // In Details the RATE footer shows net total divided by quantity. Weight/meter (QTY2) is
        // the divisor when it is non-zero, otherwise pieces (QTY1). With sums of 1,000 and 250 the
        // footer reads "4.00". If both sums are zero, the footer stays empty.
        if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
        if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
        {
            if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
            else if (detailRows.Sum(x => x.QTY1).toDecimal() != 0)
                detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY1).toDecimal()).ToString("N2");
        }
        // In Summary the AVG_RATE footer is net total divided by total quantity, using weight when
        // its sum is non-zero and pieces otherwise. Sums of 600 net, 0 weight and 40 pieces give
        // "15.00". It is computed after the blanking loop, so each document counts once.
        if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 1)
        {
            if (detailRows.Sum(x => x.TOT_QTY2).toDecimal() != 0)
                detColumns.GetColumn("AVG_RATE").FooterText = (detailRows.Sum(x => x.TOT_NET_AMT).toDecimal() / detailRows.Sum(x => x.TOT_QTY2).toDecimal()).ToString("N2");
            else if (detailRows.Sum(x => x.TOT_QTY1).toDecimal() != 0)
                detColumns.GetColumn("AVG_RATE").FooterText = (detailRows.Sum(x => x.TOT_NET_AMT).toDecimal() / detailRows.Sum(x => x.TOT_QTY1).toDecimal()).ToString("N2");
        }
        // Clearing loading here lets later view changes reload again, and the render shows the new
        // rows and footers.
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Empties the component's lists and the grouping dictionary when Blazor removes the page.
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
