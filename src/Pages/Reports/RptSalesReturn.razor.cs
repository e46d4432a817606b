/*
 * Builds a report page that lists bills of voucher type SLBLR from the bill tables, either one row
 * per bill (Summary) or one row per bill line (Details). On first render it reads the default date
 * range through JavaScript, sizes the grid to the browser, loads the lookup lists behind the
 * filter combos and builds the grid columns. It then calls RptViewChanged, which starts LoadData
 * and shows or hides columns for the chosen view. LoadData turns the filter selections into SQL,
 * fills detailRows and sets footer values. The filter controls, the grid and these methods all
 * share the same field lists, so an entry made to a list is seen by every one of them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using valbemexAccount.Model;
using zenlaFen.Model;
using System.Linq;

namespace zenlaFen.Pages.Reports;

[Route("/salretregister")]
public class RptSalesReturn : ComponentBase, IDisposable
{
    /// <summary>
    /// The injected services are only used inside OnAfterRenderAsync and LoadData, after the
    /// component has been created.
    /// </summary>
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private IStringLocalizer<Resource> localizer { get; set; }
    [Inject] private IInventory_Services _dbInvtLst { get; set; }
    [Inject] private IAccount_Services _dbAccLst { get; set; }
    [Inject] private ICommon_Service _dbCmn { get; set; }
    [Inject] private ISqlDB _db { get; set; }

    /// <summary>
    /// Stays empty until the first render ends, when it is set to the localized title.
    /// </summary>
    private string reportTitle { get; set; } = "";
    private string pageTitle { get; set; }

    /// <summary>
    /// Passed to the report shell as Loading; it is set to true while the lookup lists are read and
    /// again at the start of each query.
    /// </summary>
    private bool loading;
    /// <summary>
    /// The code treats 2 as Details and any other value as Summary, so the starting value of 1
    /// opens the page in Summary.
    /// </summary>
    byte rptView = 1;
    /// <summary>
    /// Both are derived from getBrowserDimension on first render, so they stay 0 until then.
    /// </summary>
    private int screenHeight, screenWidth;
    /// <summary>
    /// These stay at DateTime.MinValue until the first render, and LoadData adds no date condition
    /// while fromDate's year is 2000 or earlier.
    /// </summary>
    DateTime fromDate, toDate;

    /// <summary>
    /// This list is empty until the first render ends; RptViewChanged and LoadData both check Count
    /// before they look up a column by name.
    /// </summary>
    List<DGColumn> detColumns = new List<DGColumn>();
    /// <summary>
    /// LoadData replaces this list with a new one on each load, and the grid gets the new one the
    /// next time the tree is built.
    /// </summary>
    List<R_PUR_REG> detailRows = new List<R_PUR_REG>();
    /// <summary>
    /// accList holds the supplier accounts followed by the customer accounts, and both kinds are
    /// listed in the one "Supplier" combo.
    /// </summary>
    List<AccList> bookList = new List<AccList>(), accList = new List<AccList>();
    List<M_ITEM> itemList = new List<M_ITEM>();
    List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
    /// <summary>
    /// An empty selection list adds no condition; otherwise its ids are joined with commas into an
    /// SQL IN list.
    /// </summary>
    List<int> aItemIds = new List<int>(), aItemGrpIds = new List<int>();
    List<short> aBookIds = new List<short>(), aAccIds = new List<short>();
    /// <summary>
    /// Passed to the grid as GroupColumns; RptViewChanged clears and refills this same dictionary
    /// each time the view changes.
    /// </summary>
    Dictionary<string, string> aGroup = new Dictionary<string, string>();
    /// <summary>
    /// These English captions show only until the first render replaces them with localized text.
    /// </summary>
    List<string> reportViewAs = new List<string> { "Summary", "Details" };

    /// <summary>
    /// Builds the report by hand with fixed sequence numbers, which the Blazor diff uses to match
    /// frames between renders, so each number must stay tied to its place in the code; the gaps in
    /// the numbering do no harm.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        // LoadData is async void, so this callback ends before the rows arrive; LoadData calls
        // StateHasChanged itself when the query is done.
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, new Action(LoadData)));
        // The filter area is a single table row with three cells: book and account, then dates and
        // view, then item category and item.
        builder.AddComponentParameter(5, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(6, "table");
            filter.OpenElement(7, "tr");

            filter.OpenElement(8, "td");
            filter.OpenComponent<ValbemexCombo<short, AccList>>(9);
            // No ValuesChanged callback is set for any of the four combos, so LoadData finds the
            // selections only in the list objects passed here.
            filter.AddComponentParameter(10, "Values", aBookIds);
            filter.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
            filter.AddComponentParameter(12, "DataSource", bookList);
            filter.AddComponentParameter(13, "FieldValue", "ID");
            filter.AddComponentParameter(14, "FieldText", "ACC_NAME");
            filter.AddComponentParameter(15, "Caption", (string)localizer["Book"]);
            filter.AddComponentParameter(16, "Style", "width:90px|width:380px");
            filter.AddComponentParameter(17, "Multiselection", true);
            filter.CloseComponent();
            filter.OpenComponent<ValbemexCombo<short, AccList>>(19);
            filter.AddComponentParameter(20, "Values", aAccIds);
            filter.AddComponentParameter(21, "Name", "cmbACC_IDs");
            filter.AddComponentParameter(22, "DataSource", accList);
            filter.AddComponentParameter(23, "FieldValue", "ID");
            filter.AddComponentParameter(24, "FieldText", "ACC_NAME");
            filter.AddComponentParameter(25, "Caption", (string)localizer["Supplier"]);
            filter.AddComponentParameter(26, "Style", "width:90px|width:380px");
            filter.AddComponentParameter(27, "Multiselection", true);
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(29, "td");
            filter.OpenComponent<ValbemexDate_From_To>(30);
            filter.AddComponentParameter(31, "Type", inputType.Date);
            filter.AddComponentParameter(32, "Name", "txtInftDate");
            filter.AddComponentParameter(33, "Caption", (string)localizer["Date"]);
            filter.AddComponentParameter(34, "ToCaption", (string)localizer["To"]);
            filter.AddComponentParameter(35, "Style", "width:70px|width:120px|width:40px|width:120px");
            // Each Value and ValueChanged pair gives two-way binding: the callback writes the
            // picked date back to the field that LoadData reads.
            filter.AddComponentParameter(36, "Value", fromDate);
            filter.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            filter.AddComponentParameter(38, "ToValue", toDate);
            filter.AddComponentParameter(39, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            filter.CloseComponent();
            filter.OpenComponent<ValbemexRadioB>(41);
            filter.AddComponentParameter(42, "Name", "rptView");
            filter.AddComponentParameter(43, "Caption", (string)localizer["View"]);
            filter.AddComponentParameter(44, "Values", reportViewAs);
            // A change of view both stores the new value in rptView through ValueChanged and calls
            // RptViewChanged, which reloads the data and switches the columns.
            filter.AddComponentParameter(45, "ItemChanged", EventCallback.Factory.Create<byte>(this, new Action(RptViewChanged)));
            filter.AddComponentParameter(46, "Style", "width:70px|width:280px");
            filter.AddComponentParameter(47, "Value", rptView);
            filter.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => rptView = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(50, "td");
            filter.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(51);
            filter.AddComponentParameter(52, "Values", aItemGrpIds);
            filter.AddComponentParameter(53, "Name", "cmbITEM_GRP_IDs");
            filter.AddComponentParameter(54, "DataSource", itemGrpList);
            filter.AddComponentParameter(55, "FieldValue", "ID");
            filter.AddComponentParameter(56, "FieldText", "ITEM_GROUP");
            filter.AddComponentParameter(57, "Caption", (string)localizer["Item Category"]);
            filter.AddComponentParameter(58, "Style", "width:100px|width:260px");
            filter.AddComponentParameter(59, "Multiselection", true);
            filter.CloseComponent();
            filter.OpenComponent<ValbemexCombo<int, M_ITEM>>(61);
            filter.AddComponentParameter(62, "Values", aItemIds);
            filter.AddComponentParameter(63, "Name", "cmbITEM_IDs");
            filter.AddComponentParameter(64, "DataSource", itemList);
            filter.AddComponentParameter(65, "FieldValue", "ID");
            filter.AddComponentParameter(66, "FieldText", "ITEM_NAME");
            filter.AddComponentParameter(67, "Caption", (string)localizer["Item"]);
            filter.AddComponentParameter(68, "Style", "width:60px|width:300px");
            filter.AddComponentParameter(69, "Multiselection", true);
            filter.CloseComponent();
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));
        // The grid shows detailRows using detColumns, and both are changed in place by
        // RptViewChanged and LoadData.
        builder.AddComponentParameter(70, "ReportArea", (RenderFragment)(report =>
        {
            report.OpenComponent<DataGridComponent<R_PUR_REG>>(71);
            report.AddComponentParameter(72, "Name", "rptGrid");
            report.AddComponentParameter(73, "DataItems", detailRows);
            report.AddComponentParameter(74, "Columns", detColumns);
            // On the first render this gives "0px", because screenHeight is only set afterwards in
            // OnAfterRenderAsync.
            report.AddComponentParameter(75, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(76, "GroupColumns", aGroup);
            report.AddComponentParameter(77, "Searching", false);
            report.AddComponentParameter(78, "FooterVisible", true);
            report.AddComponentParameter(79, "GVStatus", default(GridViewStatus));
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// All setup runs once, after the first render, because it needs JavaScript interop, and that
    /// is not available before the component has rendered; the first render therefore shows an
    /// empty grid.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            this.reportTitle = localizer["Sales"] + " " + localizer["Return"] + " " + localizer["Register"];

            reportViewAs = new List<string> { localizer["Summary"], localizer["Details"] };

            // The range comes from values fetched through the JavaScript runtime and is converted
            // with toDateTime.
            fromDate = (await Common.GetValue(("S_DATE"), js)).toDateTime();
            toDate = (await Common.GetValue(("E_DATE"), js)).toDateTime();

            // This clamps the end date so it never passes today. For example, if E_DATE is the
            // last day of a year that has not ended yet, toDate becomes today's date.
            if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;

            loading = true;
            var dim = await js.InvokeAsync<int[]>("getBrowserDimension");
            // The first element is used as the height and the second as the width. For example,
            // [900, 1600] gives a grid height of 550 and a width of 1580.
            screenHeight = dim[0] - 350;
            screenWidth = dim[1] - 20;

            bookList = await _dbAccLst.GetAccList(AccTypes.BOOK, "", false);
            // Customer accounts are appended to the supplier accounts because LoadData matches the
            // selected ids against ISNULL(DELIVERY_ID, SUPPLIER_ID), which can point to either
            // kind.
            accList = await _dbAccLst.GetAccList(AccTypes.SUPPLIER, "");
            var aCus = await _dbAccLst.GetAccList(AccTypes.CUSTOMER);
            accList.AddRange(aCus);
            itemList = await _dbInvtLst.GetItemList(0, true);
            itemGrpList = await _dbInvtLst.GetItemGroupList(true);

            // Each Name must match a property of R_PUR_REG and a name used in GetColumn calls.
            // SuppressOn "BILL_ID" is set on the bill-level columns, and FooterText "SUM" on the
            // columns that get a footer total. RptViewChanged never sets TRANS_CHR or TRANS_NO, so
            // they keep their default visibility in both views.
            detColumns.AddRange(new[] { new DGColumn { Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MidCenter, SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", CellAlignment = CellAlignment.MidCenter, SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "TRANS_NO", Width = "80px", Caption = localizer["Bill"] + " " + localizer["No."], InputType = inputType.Link, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.MidCenter, SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "SUPPLIER", Width = "250px", Caption = localizer["Supplier"], SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "SUPPLIER_AREA", Width = "100px", Caption = localizer["Area"], SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "ITEM_CODE", Width = "60px", Caption = localizer["Code"], InputType = inputType.Number, Format = "N0" },
                                         new DGColumn { Name = "ITEM_NAME", Width = "230px", Caption = localizer["Item Name"] },
                                         new DGColumn { Name = "QTY1", Width = "80px", Caption = localizer["Piece"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
                                         new DGColumn { Name = "QTY2", Width = "100px", Caption = localizer["Weight"] + "/" + localizer["Meter"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N3", FooterText = "SUM" },
                                         new DGColumn { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2" },
                                         new DGColumn { Name = "AMOUNT", Width = "110px", Caption = localizer["Amount"] + ".", CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "LESS_AMT", Width = "90px", Caption = localizer["Less"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "TAX1_AMT", Width = "90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "TAX2_AMT", Width = "90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "NET_AMOUNT", Width = "110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "ITEM_BATCH_NO", Width = "150px", Caption = localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."] },
                                         new DGColumn { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = localizer["Item"] + " " + localizer["Serial"] + " " + localizer["No."] },
                                         new DGColumn { Name = "MFG_DATE", Width = "100px", Caption = localizer["Mfg.Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MidCenter },
                                         new DGColumn { Name = "EXP_DATE", Width = "100px", Caption = localizer["Exp.Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MidCenter },
                                         new DGColumn { Name = "PUR_CHLN_NO", Width = "150px", Caption = localizer["Challan"] + " " + localizer["No."] },
                                         new DGColumn { Name = "TOT_QTY1", Width = "80px", Caption = localizer["Total"] + " " + localizer["Piece"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
                                         new DGColumn { Name = "TOT_QTY2", Width = "100px", Caption = localizer["Total"] + " " + localizer["Weight"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N3", FooterText = "SUM" },
                                         new DGColumn { Name = "AVG_RATE", Width = "100px", Caption = localizer["Avg.Rate"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2" },
                                         new DGColumn { Name = "TOT_AMT", Width = "120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
                                         new DGColumn { Name = "TOT_LESS", Width = "100px", Caption = localizer["Total"] + " " + localizer["Less"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "TOT_TAX1", Width = "100px", Caption = localizer["Total"] + " " + localizer["SGST"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "TOT_TAX2", Width = "100px", Caption = localizer["Total"] + " " + localizer["CGST"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "ROUND_AMT", Width = "90px", Caption = localizer["Round"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
                                         new DGColumn { Name = "TOT_NET_AMT", Width = "120px", Caption = localizer["Net"] + " " + localizer["Amount"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
                                         new DGColumn { Name = "PAID_AMOUNT", Width = "120px", Caption = localizer["Paid"] + "_" + localizer["Amount"], CellAlignment = CellAlignment.MidRight, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
                                         new DGColumn { Name = "PUR_REF_NO", Width = "120px", Caption = localizer["Ref. No."], SuppressOn = "BILL_ID" },
                                         new DGColumn { Name = "REMARKS", Width = "200px", Caption = localizer["Remarks"] },
                                         new DGColumn { Name = "TRANSPORT", Width = "200px", Caption = localizer["Transport"] },
                                         new DGColumn { Name = "TRANS_LR_NO", Width = "200px", Caption = localizer["LR"] + " " + localizer["No."] },
                                         new DGColumn { Name = "TRANS_LR_DATE", Width = "200px", Caption = localizer["LR"] + " " + localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy" },
                                         new DGColumn { Name = "DRIVER_NAME", Width = "200px", Caption = localizer["Driver"] },
                                         new DGColumn { Name = "VEHICLE_NO", Width = "150px", Caption = localizer["Vehicle"] },
                                         new DGColumn { Name = "E_BILL_NO", Width = "150px", Caption = "e-" + localizer["Bill"] + localizer["No."] },
                                         new DGColumn { Name = "E_BILL_DATE", Width = "120px", Caption = "e-" + localizer["Bill"] + localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy" },
                                        });

            // Until this point detColumns is empty, and RptViewChanged returns early so it never
            // looks up a column that does not exist yet. Now it applies the starting view.
            RptViewChanged();
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Toggles the grid between line columns (Details) and bill-total columns (Summary) and resets
    /// the grouping. It also reloads, because the query itself depends on rptView: in Summary, bill
    /// lines are not joined at all.
    /// </summary>
    void RptViewChanged()
    {
        if (detColumns.Count < 1) return;
        // LoadData is started without being awaited, so the column changes below can be made while
        // the query is still running; they take effect on the next render.
        LoadData();

        bool bDetails = rptView == 2;

        // These item, quantity, tax and batch columns come from bill lines, which the query fills
        // only in Details.
        detColumns.GetColumn("ITEM_CODE").Visible = bDetails;
        detColumns.GetColumn("ITEM_NAME").Visible = bDetails;
        detColumns.GetColumn("QTY1").Visible = bDetails;
        detColumns.GetColumn("QTY2").Visible = bDetails;
        detColumns.GetColumn("RATE").Visible = bDetails;
        detColumns.GetColumn("AMOUNT").Visible = bDetails;
        detColumns.GetColumn("LESS_AMT").Visible = bDetails;
        detColumns.GetColumn("TAX1_AMT").Visible = bDetails;
        detColumns.GetColumn("TAX2_AMT").Visible = bDetails;
        detColumns.GetColumn("NET_AMOUNT").Visible = bDetails;

        detColumns.GetColumn("ITEM_BATCH_NO").Visible = bDetails;
        detColumns.GetColumn("ITEM_SERIAL_NO").Visible = bDetails;
        detColumns.GetColumn("MFG_DATE").Visible = bDetails;
        detColumns.GetColumn("EXP_DATE").Visible = bDetails;
        detColumns.GetColumn("PUR_CHLN_NO").Visible = bDetails;

        // These bill-level and transport columns hold one value per bill, so they are shown only
        // in Summary.
        detColumns.GetColumn("TRANS_DATE").Visible = !bDetails;
        detColumns.GetColumn("PUR_REF_NO").Visible = !bDetails;
        detColumns.GetColumn("SUPPLIER").Visible = !bDetails;
        detColumns.GetColumn("SUPPLIER_AREA").Visible = !bDetails;

        // The totals shown here would repeat on every line of a bill in Details, so that view
        // hides them.
        detColumns.GetColumn("TOT_QTY1").Visible = !bDetails;
        detColumns.GetColumn("TOT_QTY2").Visible = !bDetails;
        detColumns.GetColumn("AVG_RATE").Visible = !bDetails;
        detColumns.GetColumn("TOT_AMT").Visible = !bDetails;
        detColumns.GetColumn("TOT_LESS").Visible = !bDetails;
        detColumns.GetColumn("TOT_TAX1").Visible = !bDetails;
        detColumns.GetColumn("TOT_TAX2").Visible = !bDetails;
        detColumns.GetColumn("ROUND_AMT").Visible = !bDetails;
        detColumns.GetColumn("TOT_NET_AMT").Visible = !bDetails;
        detColumns.GetColumn("PAID_AMOUNT").Visible = !bDetails;

        detColumns.GetColumn("TRANSPORT").Visible = !bDetails;
        detColumns.GetColumn("TRANS_LR_NO").Visible = !bDetails;
        detColumns.GetColumn("TRANS_LR_DATE").Visible = !bDetails;
        detColumns.GetColumn("DRIVER_NAME").Visible = !bDetails;
        detColumns.GetColumn("VEHICLE_NO").Visible = !bDetails;
        detColumns.GetColumn("E_BILL_NO").Visible = !bDetails;
        detColumns.GetColumn("E_BILL_DATE").Visible = !bDetails;
        detColumns.GetColumn("REMARKS").Visible = !bDetails;

        // BOOK is always a group. Details adds a group keyed by BILL_ID whose value lists
        // SUPPLIER, TRANS_DATE and PUR_REF_NO, so each bill's lines sit under one group.
        aGroup.Clear();
        aGroup.Add("BOOK", "BOOK");
        if (rptView == 2) aGroup.Add("BILL_ID", "SUPPLIER,TRANS_DATE,PUR_REF_NO");
    }

    /// <summary>
    /// Clears the grid and shows loading, builds the WHERE conditions from the filters, runs one
    /// query and stores the rows. It then zeroes the totals that repeat within a bill and sets the
    /// RATE footer. Being async void, it returns to its caller at the first await.
    /// </summary>
    private async void LoadData()
    {
        loading = true;
        detailRows.Clear();
        // This render shows the empty grid and the loading state before the query starts.
        StateHasChanged();

        // Every condition begins with " AND" because whereCls is appended after "WHERE PR.IS_OPEN
        // = 0" in the query.
        string whereCls = " AND PR.VOU_TYPE = 'SLBLR'";
        // For example, selected book ids 3 and 7 add " AND PR.BOOK_ID IN (3,7)".
        if (aBookIds.Count > 0) whereCls += " AND PR.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
        // This uses the same ISNULL(DELIVERY_ID, SUPPLIER_ID) expression as the CS join, so the
        // filter matches the name shown in the SUPPLIER column.
        if (aAccIds.Count > 0) whereCls += " AND ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) IN (" + string.Join(',', aAccIds) + ")";
        // In Details the bill lines are joined, so the condition filters the lines themselves. In
        // Summary no lines are joined, so it keeps bills that have at least one matching line. For
        // example, item 12 in Summary adds " AND PR.ID IN (SELECT PUR_BILL_ID FROM
        // @YEAR.T_PUR_BILL_DET WHERE ITEM_ID IN (12))".
        string detIn = rptView == 2 ? " AND PRD.{0} IN ({1})" : " AND PR.ID IN (SELECT PUR_BILL_ID FROM @YEAR.T_PUR_BILL_DET WHERE {0} IN ({1}))";
        if (aItemIds.Count > 0) whereCls += string.Format(detIn, "ITEM_ID", string.Join(',', aItemIds));
        // When both item and category are selected, both conditions are added, so a row or bill
        // must match both.
        if (aItemGrpIds.Count > 0) whereCls += string.Format(detIn, "ITEM_GRP_ID", string.Join(',', aItemGrpIds));
        // BETWEEN includes both end dates, and toDate is used only when fromDate passes the year
        // check.
        if (fromDate.Year > 2000) whereCls += " AND PR.TRANS_DATE BETWEEN " + fromDate.toSql("D", true) + " AND " + toDate.toSql("D", true);

        // The line join carries "AND {rptView} = 2", so in Summary it never matches; each bill
        // then gives one row with empty line columns, and in Details it gives one row per line.
        // ROUND_AMT comes from the allowance row with SR_NO 1: its AL_TYPE sign, or '+' when that
        // is null, is joined to AL_AMT and cast to decimal, so '-' with 0.40 gives -0.40.
        // REF_NO_LINK builds the link from the bill id, so id 45 gives "salesreturn?entryid=45".
        string query = "SELECT PR.TRANS_DATE, PR.TRANS_CHR, PR.TRANS_NO, PR.PUR_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS SUPPLIER, CAR.AREA_NAME SUPPLIER_AREA, PR.DUE_DAYS, " +
                        " PR.TOT_QTY1, PR.TOT_QTY2, PR.TOT_QTY3, PR.AVG_RATE, PR.TOT_AMT, PR.TOT_ADD, PR.TOT_LESS, PR.TOT_TAX1, PR.TOT_TAX2, PR.TOT_TAX3, PR.TOT_TAX4, PR.TOT_TAX5, PR.TOT_NET_AMT, PR.RCVD_AMOUNT AS PAID_AMOUNT, " +
                        " ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, PRD.QTY1, PRD.QTY2, PRD.QTY3, PRD.RATE, UOM.U_NAME AS RATE_ON, PRD.AMOUNT, " +
                        " PRD.ADD_AMT, PRD.LESS_AMT, PRD.TAX1_AMT, PRD.TAX2_AMT, PRD.TAX3_AMT, PRD.TAX4_AMT, PRD.TAX5_AMT, PRD.NET_AMOUNT, RO.ROUND_AMT, " +
                        " PRD.ITEM_BATCH_NO, PRD.ITEM_SERIAL_NO, PRD.MFG_DATE, PRD.EXP_DATE, PRD.PUR_ORDR_NO, PRD.PUR_CHLN_NO, PR.TRANS_LR_NO, PR.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, PR.DRIVER_NAME, PR.VEHICLE_NO, " +
                        " PR.E_BILL_NO, PR.E_BILL_DATE, PR.REMARKS, PR.ID AS BILL_ID, 'salesreturn?entryid=' + RTRIM(PR.ID) AS REF_NO_LINK " +
                        " FROM @YEAR.T_PUR_BILL PR " +
                        $" LEFT JOIN @YEAR.T_PUR_BILL_DET PRD ON PR.ID = PRD.PUR_BILL_ID AND {rptView} = 2 " +
                        " LEFT JOIN @YEAR.M_ACCOUNT BK ON PR.BOOK_ID = BK.ID " +
                        " LEFT JOIN @YEAR.M_ACCOUNT CS ON ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) = CS.ID " +
                        " LEFT JOIN @YEAR.M_AREA CAR ON CS.AREA_ID = CAR.ID " +
                        " LEFT JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID " +
                        " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
                        " LEFT JOIN @YEAR.M_UOM UOM ON PRD.RATE_ON = UOM.ID " +
                        " LEFT JOIN @YEAR.M_ACCOUNT TRN ON PR.TRANSPORT_ID = TRN.ID " +
                        " OUTER APPLY ( " +
                        "    SELECT TOP 1 CAST(RTRIM(ISNULL(AL_TYPE,'+')) + RTRIM(AL_AMT) AS decimal(7,2)) ROUND_AMT " +
                        "    FROM @YEAR.T_PUR_BILL_DET_AL XAL WHERE XAL.PUR_BILL_ID = PR.ID AND XAL.SR_NO = 1 " +
                        " ) RO " +
                        " WHERE PR.IS_OPEN = 0 " + whereCls +
                        " ORDER BY BK.ACC_NAME, PR.TRANS_DATE, PR.TRANS_NO";

        // The result is a new list, so the grid gets it on the next render through the ReportArea
        // parameter.
        detailRows = await _db.GetDataAsync<R_PUR_REG>(query);

        // A document's totals repeat on each of its lines in Details: they are kept on its first line
        // only, so the footers count each document once.
        for (int i = 1; i < detailRows.Count; i++)
        {
            var row = detailRows[i];
            // Only neighbouring rows are compared, so a bill's lines must be next to each other in
            // the result. For example, bill ids 45, 45, 45, 46 lose their totals on the second and
            // third rows only. TOT_QTY1, TOT_QTY2 and AVG_RATE are not zeroed, but they are hidden
            // in Details.
            if (row.BILL_ID == detailRows[i - 1].BILL_ID)
                row.TOT_AMT = row.TOT_ADD = row.TOT_LESS = row.TOT_TAX1 = row.TOT_TAX2 = row.TOT_TAX3 = row.TOT_TAX4 = row.TOT_TAX5
                    = row.TOT_NET_AMT = row.PAID_AMOUNT = row.ROUND_AMT = decimal.Zero;
        }

        // The average-rate footer is set only for Details rows; each load empties it first.
        if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
        if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
        {
            // This skips the division when the weight or meter total is zero, so the footer stays
            // empty. For example, sums of 1000.00 and 40.000 give "25.00".
            if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
        }

        // This render shows the new rows and footers, along with any column changes RptViewChanged
        // made while the query ran.
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Runs when the component is disposed through IDisposable. It empties every list and the group
    /// dictionary, including the ones passed to the filter combos and the grid.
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
    /// Holds one grid row. Its property names match the query's column aliases and the grid column
    /// names, so renaming one means renaming the others too. Line fields stay empty in Summary.
    /// </summary>
    private class R_PUR_REG
    {
        /// <summary>
        /// Identifies a row's bill; it is used to find repeated totals, for SuppressOn in the
        /// columns and as the Details group key.
        /// </summary>
        public int BILL_ID { get; set; }
        public string TRANS_CHR { get; set; }
        public int TRANS_NO { get; set; }
        public DateTime TRANS_DATE { get; set; }
        public string PUR_REF_NO { get; set; }
        public string BOOK { get; set; }
        /// <summary>
        /// The query fills this from the delivery account when one is set and from the supplier
        /// account otherwise.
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
        /// Filled from the RCVD_AMOUNT column through an alias in the query.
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
        /// Signed value from the first allowance row, zeroed on every row after a bill's first.
        /// </summary>
        public decimal ROUND_AMT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        /// <summary>
        /// Used as the ValueMember of the TRANS_NO link column.
        /// </summary>
        public string REF_NO_LINK { get; set; }
    }
}
