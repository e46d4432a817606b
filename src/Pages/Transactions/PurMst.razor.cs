/*
 * Blazor page at /purchase that adds, browses, searches, prints and saves purchase bills. A bill
 * is a header (bindRow), item lines (detailRows) and add/less rows (alRows). On first render the
 * page sizes the grids from the browser height, loads the lists it needs, builds the grid columns
 * and opens any bill given by EntryID through PageChange. A line edit runs cellValidated, then
 * setTotalValue, then calcNetAmtWithAddLess, which rewrites the header totals and, with auto
 * rounding, the Round Off row. AddClick and EditClick copy the shown bill into currRow, curr_det
 * and curr_al, and SaveClick hands those copies, with the live rows, to GetUpdateSql.
 */
using System.Data;
using Blazored.Toast.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using zenlaFen.Prints;

namespace zenlaFen.Pages.Transactions;

[Route("/purchase")]
public class PurMst : ComponentBase, IDisposable
{
    /// <summary>
    /// loading feeds the pager's Loading parameter and is raised around slow work. While print is
    /// true, the print dialog is drawn at the end of the render tree.
    /// </summary>
    private bool loading = true, print = false;
    /// <summary>
    /// The height defaults hold only until the first render replaces them from the browser height.
    /// listTop places the order and challan dialogs. nCmpStateId is the company state that
    /// partyChanged compares with each supplier's STATE_ID to set equalState.
    /// </summary>
    private int screenHeight = 450, detailHeight = 170, listTop = 0, nCmpStateId = 0;
    /// <summary>
    /// Shown beside Due Days but kept off bindRow. dueDaysChanged rebuilds it from TRANS_DATE and
    /// DUE_DAYS rather than loading it with the bill.
    /// </summary>
    private DateTime dueDate = DateTime.Now.Date;
    /// <summary>
    /// Each flag puts its pick dialog into the render tree; the dialog's close and OK handlers
    /// clear it again.
    /// </summary>
    private bool showOrderList = false, showChallanList = false;
    private bool fromChlnOrdr = false;
    /// <summary>
    /// autoAmtRound and autoCalcTax start on. LoadData switches them from the ROUND_TOT_NET_AMT and
    /// AUTO_TAX_CALC settings, where only the value "1" keeps them on. equalState is true when the
    /// supplier is in the company's state, and cellValidated then gives an item its TAX1 and TAX2
    /// percents instead of TAX3.
    /// </summary>
    private bool autoAmtRound = true, autoCalcTax = true, equalState = false;
    private string modelTitle = "";
    /// <summary>
    /// cVouType is written to every saved bill and used in each numbering, duplicate, search and
    /// print filter here, so all of them see only bills of this type. cPrintChr is the bill prefix
    /// typed in the print dialog.
    /// </summary>
    private string cVouType = "PRBL", cPrintChr = "";
    private string title = "Purchase Entry";
    /// <summary>
    /// Book and bill number range for printing. PrintClick prefills them from the bill on screen,
    /// and the user edits them in the print dialog.
    /// </summary>
    private short printBookID = 0;
    private int nPrintFrom = 0, nPrintTo = 0;
    [Inject] private IJSRuntime? _js { get; set; } = default!;
    [Inject] private Blazored.Toast.Services.IToastService? tSrv { get; set; } = default;
    [Inject] private IInventory_Services _dbInv { get; set; } = default;
    [Inject] private ICommon_Service _dbCmn { get; set; } = default;
    [Inject] private IAccount_Services _dbAccLst { get; set; } = default;
    [Inject] private ISqlDB _db { get; set; } = default;
    [Inject] private IStringLocalizer<Resource> localizer { get; set; } = default!;

    /// <summary>
    /// Bill ID read from the query string. When it is above zero, it is added to dataItems on first
    /// render and that bill is loaded.
    /// </summary>
    [SupplyParameterFromQuery] public int EntryID { get; set; } = 0;

    /// <summary>
    /// Bill IDs the pager walks. PageChange treats a non-zero first page value as a 1-based
    /// position in this list. It is filled from EntryID, from newly saved bills and from search
    /// rows the user clicks, and it shrinks when a bill is deleted.
    /// </summary>
    private List<int> dataItems = new();
    /// <summary>
    /// Labels for the radio list bound to BASE_BY. The code treats BASE_BY 1 as direct, 2 as by
    /// order and 3 as by challan. OnInitialized replaces these labels with localized ones in the
    /// same order.
    /// </summary>
    private List<string> recBaseTypes = new List<string>() { "Direct", "By Order", "By Challan" };
    /// <summary>
    /// bindRow is the form model that each header input writes to. currRow holds a copy of the bill
    /// as it was before Add or Edit; it is the old image when saving and is restored on a cancelled
    /// edit.
    /// </summary>
    private zenlaFen.Model.T_PUR_BILL currRow = new(), bindRow = new();
    private List<zenlaFen.Model.T_PUR_BILL> itemViewRows = new(), searchViewRows = new();

    /// <summary>
    /// detailRows are the item lines in the grid. curr_det is a copy taken by AddClick or EditClick
    /// and handed to GetUpdateSql next to the live lines.
    /// </summary>
    private List<zenlaFen.Model.T_PUR_BILL_DET> detailRows = new(), curr_det = new();
    private List<zenlaFen.Model.T_ORDR_DET_VIEW> orderList = new();
    private List<zenlaFen.Model.T_CHLN_DET_VIEW> challanList = new();
    /// <summary>
    /// alRows are the bill's add/less rows, seeded from the "M" tax setup rows and holding any
    /// Round Off row. curr_al is their copy, taken in the same way as curr_det.
    /// </summary>
    private List<zenlaFen.Model.T_PUR_BILL_DET_AL> alRows = new(), curr_al = new();

    /// <summary>
    /// allPartyList holds every supplier account loaded. partyList is what the supplier combo
    /// shows, narrowed by payTypeChanged to the accounts allowed for the chosen pay type.
    /// </summary>
    private List<AccList> bookList = new(), partyList = new(), allPartyList = new();
    private List<AccList> deliveryList = new(), agentList = new();
    private List<AccList> transportList = new();
    private List<valbemexAccount.Model.M_DEPARTMENT> deptList = new();
    private List<valbemexCommon.Model.M_STD_LIST> payTypeList = new();

    private List<zenlaFen.Model.M_ITEM_GROUP> itemGrpList = new();
    private List<zenlaFen.Model.M_ITEM_COMPANY> icompList = new();
    /// <summary>
    /// allItemList is every item. itemList is the list narrowed by item group in cellValidated, and
    /// item choices are looked up in it.
    /// </summary>
    private List<zenlaFen.Model.M_ITEM> itemList = new(), allItemList = new();
    private List<zenlaFen.Model.M_UOM> uomList = new();
    /// <summary>
    /// Tax setup rows for this page. Those with SHOW_IN "D" become paired percent and amount
    /// columns on the item grid; those with SHOW_IN "M" become add/less rows through taxDetUpdate.
    /// </summary>
    private List<zenlaFen.Model.M_TAX_SETUP> taxSetup = new();
    /// <summary>
    /// Name/value settings for this page. They supply the delivery caption, rounding, auto tax, due
    /// days and the default cash, bank and book-based supplier accounts.
    /// </summary>
    private List<valbemexCommon.Model.M_APP_SETTINGS> appSetting = new();

    /// <summary>
    /// One paging object is passed to the pager and to the bill form's inputs and grids, so they
    /// share one page status. PageStatus and PageLastStatus decide whether numbering, validation,
    /// save and cancel act as add, edit or delete.
    /// </summary>
    private DGPaging paging = new DGPaging { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };

    private List<DGColumn> detColumns = new(), viewColumns = new(), alColumns = new();
    private List<DGColumn> orderDetColumns = new(), challanDetColumns = new();

    /// <summary>
    /// srchMnth is the month button last pressed, drawn highlighted. delivery is the caption of the
    /// delivery combo, which a DELIVERY_AS setting can replace.
    /// </summary>
    private string srchMnth = "", searchChr = "", delivery = "Delivery";
    private int searchFromNo = 0, searchToNo = 0;
    /// <summary>
    /// A search date with a year before 2001 counts as unset: onSearchClick then fills a default
    /// range and SearchClick skips the date filter. fyFromDate is the S_DATE value read on first
    /// render, the base year for the month buttons.
    /// </summary>
    private DateTime searchFromDate = new(), searchToDate = new(), fyFromDate = new();
    short srchBookID = 0;

    #region "Layout"
    /// <summary>
    /// Builds the page by hand: a ValbemexForm whose Pagination, SearchContent and ChildContent
    /// fragments hold the toolbar, the search panel and the bill form, followed by the print dialog
    /// when print is set. Each nested fragment has its own builder, so sequence numbers restart at
    /// 0 inside it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Width", "98%");
        builder.AddComponentParameter(3, "Pagination", (RenderFragment)(builder2 =>
        {
            builder2.OpenComponent<Pagination<int>>(0);
            builder2.AddComponentParameter(1, "DataItems", dataItems);
            builder2.AddComponentParameter(2, "Paging", paging);
            builder2.AddComponentParameter(3, "ShowInfo", false);
            builder2.AddComponentParameter(4, "Loading", loading);
            // PageChange reads the array either as a position in dataItems or, when its first
            // value is zero, as a bill ID in its third value.
            builder2.AddComponentParameter(5, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            builder2.AddComponentParameter(6, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            builder2.AddComponentParameter(7, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            builder2.AddComponentParameter(8, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
            builder2.AddComponentParameter(9, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
            builder2.AddComponentParameter(10, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, onSearchClick));
            builder2.AddComponentParameter(11, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            builder2.AddComponentParameter(12, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            builder2.AddComponentParameter(13, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.View | GridViewStatus.Print);
            builder2.CloseComponent();
        }));
        builder.AddComponentParameter(4, "SearchContent", (RenderFragment)(builder2 =>
        {
            builder2.OpenElement(0, "table");
            builder2.AddAttribute(1, "style", "table-layout:fixed");
            builder2.OpenElement(2, "tr");
            builder2.OpenElement(3, "td");
            builder2.AddAttribute(4, "rowspan", "3");
            // Search results grid. A row click adds that bill's ID to dataItems and loads it
            // through onSearchRowClick.
            builder2.OpenComponent<DataGridComponent<T_PUR_BILL>>(5);
            builder2.AddComponentParameter(6, "DataItems", searchViewRows);
            builder2.AddComponentParameter(7, "Columns", viewColumns);
            builder2.AddComponentParameter(8, "Height", screenHeight.ToString() + "px");
            builder2.AddComponentParameter(9, "GVStatus", GridViewStatus.None);
            builder2.AddComponentParameter(10, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            builder2.AddComponentParameter(11, "OrderColumns", "2:asc");
            builder2.AddComponentParameter(12, "FooterVisible", true);
            builder2.AddComponentParameter(13, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
            builder2.CloseComponent();
            builder2.CloseElement();
            builder2.OpenElement(14, "td");
            builder2.AddAttribute(15, "style", "align-content:center;");
            builder2.OpenElement(16, "button");
            builder2.AddAttribute(17, "class", "btn btn-primary");
            builder2.AddAttribute(18, "type", "button");
            builder2.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
            builder2.AddMarkupContent(20, "<i class=\"bi bi-search\"></i>");
            builder2.CloseElement();
            builder2.OpenElement(21, "button");
            builder2.AddAttribute(22, "class", "btn btn-secondary");
            builder2.AddAttribute(23, "type", "button");
            builder2.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
            builder2.AddMarkupContent(25, "<i class=\"bi bi-eraser\"></i>");
            builder2.CloseElement();
            builder2.CloseElement();
            builder2.CloseElement();

            builder2.OpenElement(26, "tr");
            builder2.OpenElement(27, "td");
            builder2.OpenElement(28, "div");
            builder2.AddAttribute(29, "class", "container");
            builder2.AddAttribute(30, "style", "width:550px;");
            // Prefix plus from/to bill numbers. SearchClick adds the number range only when the
            // from number is above zero.
            builder2.OpenComponent<ValbemexText_From_ToNo>(31);
            builder2.AddComponentParameter(32, "Name", "txtsearchNo");
            builder2.AddComponentParameter(33, "Caption", "Entry");
            builder2.AddComponentParameter(34, "ToCaption", "To");
            builder2.AddComponentParameter(35, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
            builder2.AddComponentParameter(36, "Text", searchChr);
            builder2.AddComponentParameter(37, "TextChanged", EventCallback.Factory.Create<string>(this, value => searchChr = value));
            builder2.AddComponentParameter(38, "Number", searchFromNo);
            builder2.AddComponentParameter(39, "NumberChanged", EventCallback.Factory.Create<int>(this, value => searchFromNo = value));
            builder2.AddComponentParameter(40, "Number2", searchToNo);
            builder2.AddComponentParameter(41, "Number2Changed", EventCallback.Factory.Create<int>(this, value => searchToNo = value));
            builder2.CloseComponent();
            builder2.AddMarkupContent(42, "<div style=\"height:20px;\"></div>");
            // Date range. Left at a year before 2001, it is ignored by SearchClick.
            builder2.OpenComponent<ValbemexDate_From_To>(43);
            builder2.AddComponentParameter(44, "Type", inputType.DATE);
            builder2.AddComponentParameter(45, "Name", "txtSearchDate");
            builder2.AddComponentParameter(46, "Caption", "Date");
            builder2.AddComponentParameter(47, "ToCaption", "To");
            builder2.AddComponentParameter(48, "Style", "width:60px|width:135px|width:40px|width:135px");
            builder2.AddComponentParameter(49, "Value", searchFromDate);
            builder2.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchFromDate = value));
            builder2.AddComponentParameter(51, "ToValue", searchToDate);
            builder2.AddComponentParameter(52, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchToDate = value));
            builder2.CloseComponent();
            builder2.AddMarkupContent(53, "<div style=\"height:20px;\"></div>");
            // Book filter. SearchClick uses it only when it is above zero, so zero means all
            // books.
            builder2.OpenComponent<ValbemexCombo<short, AccList>>(54);
            builder2.AddComponentParameter(55, "Name", "cmbSearchBook");
            builder2.AddComponentParameter(56, "DataSource", bookList);
            builder2.AddComponentParameter(57, "FieldValue", "ID");
            builder2.AddComponentParameter(58, "FieldText", "ACC_NAME");
            builder2.AddComponentParameter(59, "Caption", localizer["Book"].Value);
            builder2.AddComponentParameter(60, "Style", "width:80px|width:400px");
            builder2.AddComponentParameter(61, "Value", srchBookID);
            builder2.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<short>(this, value => srchBookID = value));
            builder2.CloseComponent();
            builder2.CloseElement();
            builder2.CloseElement();
            builder2.CloseElement();

            builder2.OpenElement(63, "tr");
            builder2.OpenElement(64, "td");
            builder2.OpenElement(65, "div");
            builder2.AddAttribute(66, "class", "container");
            builder2.AddAttribute(67, "style", "width:550px;");
            // Months run April to March to match mnthClick, which puts January to March in the
            // year after fyFromDate.
            var months = new[]
            {
                ("4", "Apr"), ("5", "May"), ("6", "Jun"), ("7", "Jul"), ("8", "Aug"), ("9", "Sep"),
                ("10", "Oct"), ("11", "Nov"), ("12", "Dec"), ("1", "Jan"), ("2", "Feb"), ("3", "Mar")
            };
            // The loop reuses sequence numbers 68 to 73 for each button, which Blazor accepts for
            // content emitted in a loop. The selected month is drawn as a filled button and the
            // others as outlines.
            foreach (var (mnth, caption) in months)
            {
                builder2.OpenElement(68, "button");
                builder2.AddAttribute(69, "class", "btn " + (srchMnth.Equals(mnth) ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                builder2.AddAttribute(70, "type", "button");
                // In C# each foreach pass has its own mnth variable, so each button's lambda
                // passes its own month.
                builder2.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(mnth)));
                builder2.AddAttribute(72, "style", "width:80px;");
                builder2.AddContent(73, caption);
                builder2.CloseElement();
            }
            builder2.CloseElement();
            builder2.CloseElement();
            builder2.CloseElement();
            builder2.CloseElement();
        }));
        // The bill form: header inputs bound to bindRow, the item grid, the transport fields, the
        // add/less grid with the net amount, and the order or challan pick dialogs.
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.OpenComponent<EditForm>(0);
            builder2.AddComponentParameter(1, "Model", bindRow);
            builder2.AddComponentParameter(2, "ChildContent", (RenderFragment<EditContext>)(context => builder3 =>
            {
                builder3.OpenElement(0, "table");
                builder3.AddAttribute(1, "class", "table table-bordered");
                builder3.AddAttribute(2, "style", "table-layout:fixed;");
                builder3.OpenElement(3, "thead");
                builder3.OpenElement(4, "tr");
                builder3.OpenElement(5, "th");
                builder3.OpenComponent<ValbemexCombo<short, AccList>>(6);
                builder3.AddComponentParameter(7, "Name", "cmbBookId");
                builder3.AddComponentParameter(8, "DataSource", bookList);
                builder3.AddComponentParameter(9, "FieldValue", "ID");
                builder3.AddComponentParameter(10, "FieldText", "ACC_NAME");
                builder3.AddComponentParameter(11, "Caption", localizer["Book"].Value);
                builder3.AddComponentParameter(12, "Style", "width:80px|width:450px");
                // Changing the book also fetches a new bill number and sets which tax and batch
                // columns show, through bookChanged.
                builder3.AddComponentParameter(13, "ItemChanged", EventCallback.Factory.Create<object>(this, bookChanged));
                builder3.AddComponentParameter(14, "Required", true);
                builder3.AddComponentParameter(15, "Paging", paging);
                builder3.AddComponentParameter(16, "Value", bindRow.BOOK_ID);
                builder3.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.BOOK_ID = value));
                builder3.CloseComponent();
                builder3.OpenElement(18, "table");
                builder3.OpenElement(19, "tr");
                builder3.OpenElement(20, "td");
                builder3.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(21);
                builder3.AddComponentParameter(22, "Name", "cmbPAY_TYPE");
                builder3.AddComponentParameter(23, "DataSource", payTypeList);
                builder3.AddComponentParameter(24, "FieldValue", "STD_ID");
                builder3.AddComponentParameter(25, "FieldText", "STD_VALUE");
                builder3.AddComponentParameter(26, "Style", "|width:100px;border-radius:0;");
                // A pay type change narrows the supplier list and picks a default supplier through
                // payTypeChanged.
                builder3.AddComponentParameter(27, "ItemChanged", EventCallback.Factory.Create<object>(this, payTypeChanged));
                builder3.AddComponentParameter(28, "Required", true);
                builder3.AddComponentParameter(29, "Paging", paging);
                builder3.AddComponentParameter(30, "Value", bindRow.PAY_TYPE);
                builder3.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.PAY_TYPE = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(32, "td");
                builder3.OpenComponent<ValbemexCombo<short, AccList>>(33);
                builder3.AddComponentParameter(34, "Name", "cmbSUPPLIER_ID");
                builder3.AddComponentParameter(35, "DataSource", partyList);
                builder3.AddComponentParameter(36, "FieldValue", "ID");
                builder3.AddComponentParameter(37, "FieldText", "ACC_NAME");
                builder3.AddComponentParameter(38, "Style", "|width:425px;");
                // A supplier change sets equalState, which later decides the tax split in
                // cellValidated.
                builder3.AddComponentParameter(39, "ItemChanged", EventCallback.Factory.Create<object>(this, partyChanged));
                builder3.AddComponentParameter(40, "Required", true);
                builder3.AddComponentParameter(41, "Paging", paging);
                builder3.AddComponentParameter(42, "Value", bindRow.SUPPLIER_ID);
                builder3.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.SUPPLIER_ID = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(44, "tr");
                builder3.OpenElement(45, "td");
                builder3.AddAttribute(46, "colspan", "2");
                builder3.OpenComponent<ValbemexCombo<short, AccList>>(47);
                builder3.AddComponentParameter(48, "Name", "cmbDELIVERY_ID");
                builder3.AddComponentParameter(49, "DataSource", deliveryList);
                builder3.AddComponentParameter(50, "FieldValue", "ID");
                builder3.AddComponentParameter(51, "FieldText", "ACC_NAME");
                // Caption is "Delivery" unless the DELIVERY_AS setting replaced it in LoadData,
                // along with the list behind it.
                builder3.AddComponentParameter(52, "Caption", delivery);
                builder3.AddComponentParameter(53, "Style", "width:80px|width:450px");
                builder3.AddComponentParameter(54, "ItemChanged", EventCallback.Factory.Create<object>(this, deliveryChanged));
                builder3.AddComponentParameter(55, "Paging", paging);
                builder3.AddComponentParameter(56, "Value", bindRow.DELIVERY_ID);
                builder3.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DELIVERY_ID = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(58, "tr");
                builder3.OpenElement(59, "td");
                builder3.AddAttribute(60, "colspan", "2");
                builder3.OpenComponent<ValbemexCombo<short, valbemexAccount.Model.M_DEPARTMENT>>(61);
                builder3.AddComponentParameter(62, "Name", "cmbDEPARTMENT_ID");
                builder3.AddComponentParameter(63, "DataSource", deptList);
                builder3.AddComponentParameter(64, "FieldValue", "ID");
                builder3.AddComponentParameter(65, "FieldText", "DEPARTMENT");
                builder3.AddComponentParameter(66, "Caption", localizer["Department"].Value);
                builder3.AddComponentParameter(67, "Style", "width:80px|width:400px");
                builder3.AddComponentParameter(68, "Paging", paging);
                builder3.AddComponentParameter(69, "Value", bindRow.DEPARTMENT_ID);
                builder3.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DEPARTMENT_ID = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();

                builder3.OpenElement(71, "th");
                builder3.OpenElement(72, "table");
                builder3.OpenElement(73, "tr");
                builder3.OpenElement(74, "td");
                builder3.OpenComponent<ValbemexText_No>(75);
                builder3.AddComponentParameter(76, "Name", "txtTRANS_CHR");
                builder3.AddComponentParameter(77, "Caption", localizer["Bill No."].Value);
                // Editing the prefix asks for the next number under that prefix.
                // txt_TRANS_NO_Change acts only in add mode.
                builder3.AddComponentParameter(78, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_TRANS_NO_Change));
                builder3.AddComponentParameter(79, "Style", "width:110px|width:50px;text-align:center|width:90px;text-align:center;");
                builder3.AddComponentParameter(80, "Required", true);
                builder3.AddComponentParameter(81, "Paging", paging);
                builder3.AddComponentParameter(82, "Text", bindRow.TRANS_CHR);
                builder3.AddComponentParameter(83, "TextChanged", EventCallback.Factory.Create<string>(this, value => bindRow.TRANS_CHR = value));
                builder3.AddComponentParameter(84, "Number", bindRow.TRANS_NO);
                builder3.AddComponentParameter(85, "NumberChanged", EventCallback.Factory.Create<int>(this, value => bindRow.TRANS_NO = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(86, "td");
                builder3.AddAttribute(87, "class", "px-3");
                builder3.OpenComponent<ValbemexDate>(88);
                builder3.AddComponentParameter(89, "Type", inputType.DATE);
                builder3.AddComponentParameter(90, "Name", "txtTRANS_DATE");
                builder3.AddComponentParameter(91, "Caption", localizer["Date"].Value);
                builder3.AddComponentParameter(92, "Style", "width:110px|width:140px");
                builder3.AddComponentParameter(93, "Required", true);
                // A new bill date recomputes the due date shown beside Due Days.
                builder3.AddComponentParameter(94, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
                builder3.AddComponentParameter(95, "Paging", paging);
                builder3.AddComponentParameter(96, "Value", bindRow.TRANS_DATE);
                builder3.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TRANS_DATE = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(98, "table");
                builder3.OpenElement(99, "tr");
                builder3.OpenElement(100, "td");
                builder3.OpenComponent<ValbemexText>(101);
                builder3.AddComponentParameter(102, "Name", "txtPurRefNo");
                builder3.AddComponentParameter(103, "Caption", localizer["Ref. No."].Value);
                builder3.AddComponentParameter(104, "MaxLength", 25);
                builder3.AddComponentParameter(105, "Style", "width:110px|width:200px");
                builder3.AddComponentParameter(106, "Paging", paging);
                builder3.AddComponentParameter(107, "Value", bindRow.PUR_REF_NO);
                builder3.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.PUR_REF_NO = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(109, "td");
                builder3.AddAttribute(110, "class", "px-3");
                builder3.OpenComponent<ValbemexRadioB>(111);
                builder3.AddComponentParameter(112, "Name", "radBaseType");
                builder3.AddComponentParameter(113, "Caption", localizer["Purchase"].Value);
                builder3.AddComponentParameter(114, "Values", recBaseTypes);
                builder3.AddComponentParameter(115, "Style", "width:80px|width:310px");
                // Choosing direct, by order or by challan shows or hides the order and challan
                // number columns.
                builder3.AddComponentParameter(116, "ItemChanged", EventCallback.Factory.Create<byte>(this, baseTypeChanged));
                builder3.AddComponentParameter(117, "Paging", paging);
                builder3.AddComponentParameter(118, "Value", bindRow.BASE_BY);
                builder3.AddComponentParameter(119, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.BASE_BY = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(120, "table");
                builder3.OpenElement(121, "tr");
                builder3.OpenElement(122, "td");
                builder3.OpenComponent<ValbemexNum<short>>(123);
                builder3.AddComponentParameter(124, "Name", "txtDUE_DAYS");
                builder3.AddComponentParameter(125, "Caption", localizer["Due Days"].Value);
                builder3.AddComponentParameter(126, "Style", "width:110px|width:90px");
                // A change in due days recomputes the due date through the same handler as the
                // bill date.
                builder3.AddComponentParameter(127, "ItemChanged", EventCallback.Factory.Create<object>(this, dueDaysChanged));
                builder3.AddComponentParameter(128, "Paging", paging);
                builder3.AddComponentParameter(129, "Value", bindRow.DUE_DAYS);
                builder3.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DUE_DAYS = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(131, "td");
                builder3.AddAttribute(132, "class", "px-3");
                builder3.OpenComponent<ValbemexDate>(133);
                builder3.AddComponentParameter(134, "Type", inputType.DATE);
                builder3.AddComponentParameter(135, "Name", "txtDueDate");
                builder3.AddComponentParameter(136, "Caption", localizer["Date"].Value);
                builder3.AddComponentParameter(137, "Style", "width:70px|width:140px");
                builder3.AddComponentParameter(138, "Paging", paging);
                // Bound to the dueDate field, not to bindRow.
                builder3.AddComponentParameter(139, "Value", dueDate);
                builder3.AddComponentParameter(140, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dueDate = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(141, "tr");
                builder3.OpenElement(142, "td");
                builder3.AddAttribute(143, "colspan", "2");
                builder3.OpenComponent<ValbemexText>(144);
                builder3.AddComponentParameter(145, "Caption", localizer["Remarks"].Value);
                builder3.AddComponentParameter(146, "Name", "txtRemarks");
                builder3.AddComponentParameter(147, "Style", "width:80px|width:410px");
                builder3.AddComponentParameter(148, "Paging", paging);
                builder3.AddComponentParameter(149, "Value", bindRow.REMARKS);
                builder3.AddComponentParameter(150, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.REMARKS = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();

                builder3.OpenElement(151, "tr");
                builder3.OpenElement(152, "th");
                builder3.AddAttribute(153, "colspan", "2");
                // Item lines. A cell button on the order or challan column opens a pick dialog,
                // and each validated cell recalculates the line and the bill totals.
                builder3.OpenComponent<DataGridComponent<T_PUR_BILL_DET>>(154);
                builder3.AddComponentParameter(155, "Name", "detGrid");
                builder3.AddComponentParameter(156, "DataItems", detailRows);
                builder3.AddComponentParameter(157, "Columns", detColumns);
                builder3.AddComponentParameter(158, "Height", detailHeight.ToString() + "px");
                builder3.AddComponentParameter(159, "Width", "100%");
                builder3.AddComponentParameter(160, "CellButtonClick", EventCallback.Factory.Create<sColumnEventArg>(this, cellButtonClick));
                builder3.AddComponentParameter(161, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                builder3.AddComponentParameter(162, "Searching", false);
                builder3.AddComponentParameter(163, "Ordering", false);
                builder3.AddComponentParameter(164, "FooterVisible", true);
                builder3.AddComponentParameter(165, "EditAt", rowEditAt.Row);
                builder3.AddComponentParameter(166, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.View);
                builder3.AddComponentParameter(167, "MinRowRequire", 1);
                builder3.AddComponentParameter(168, "Paging", paging);
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();

                builder3.OpenElement(169, "tr");
                builder3.OpenElement(170, "th");
                builder3.AddAttribute(171, "style", "vertical-align:top");
                builder3.OpenComponent<ValbemexCombo<short, AccList>>(172);
                builder3.AddComponentParameter(173, "Name", "cmbTRANSPORT_ID");
                builder3.AddComponentParameter(174, "DataSource", transportList);
                builder3.AddComponentParameter(175, "FieldValue", "ID");
                builder3.AddComponentParameter(176, "FieldText", "ACC_NAME");
                builder3.AddComponentParameter(177, "Caption", localizer["Transport"].Value);
                builder3.AddComponentParameter(178, "Style", "width:110px|width:350px");
                builder3.AddComponentParameter(179, "Paging", paging);
                builder3.AddComponentParameter(180, "Value", bindRow.TRANSPORT_ID);
                builder3.AddComponentParameter(181, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.TRANSPORT_ID = value));
                builder3.CloseComponent();
                builder3.OpenElement(182, "table");
                builder3.OpenElement(183, "tr");
                builder3.OpenElement(184, "td");
                builder3.OpenComponent<ValbemexText>(185);
                builder3.AddComponentParameter(186, "Caption", "LR " + localizer["No."].Value);
                builder3.AddComponentParameter(187, "Name", "txtTRANS_LR_NO");
                builder3.AddComponentParameter(188, "Style", "width:110px|width:150px");
                builder3.AddComponentParameter(189, "Paging", paging);
                builder3.AddComponentParameter(190, "Value", bindRow.TRANS_LR_NO);
                builder3.AddComponentParameter(191, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.TRANS_LR_NO = value));
                builder3.CloseComponent();
                builder3.OpenComponent<ValbemexDate>(192);
                builder3.AddComponentParameter(193, "Type", inputType.DATE);
                builder3.AddComponentParameter(194, "Name", "txtTRANS_LR_DATE");
                builder3.AddComponentParameter(195, "Caption", "LR " + localizer["Date"].Value);
                builder3.AddComponentParameter(196, "Style", "width:110px|width:150px");
                builder3.AddComponentParameter(197, "Paging", paging);
                builder3.AddComponentParameter(198, "Value", bindRow.TRANS_LR_DATE);
                builder3.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TRANS_LR_DATE = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(200, "td");
                builder3.AddAttribute(201, "class", "px-3");
                builder3.OpenComponent<ValbemexText>(202);
                builder3.AddComponentParameter(203, "Caption", localizer["Driver"].Value);
                builder3.AddComponentParameter(204, "Name", "txtDRIVER_NAME");
                builder3.AddComponentParameter(205, "Style", "width:110px|width:200px");
                builder3.AddComponentParameter(206, "Paging", paging);
                builder3.AddComponentParameter(207, "Value", bindRow.DRIVER_NAME);
                builder3.AddComponentParameter(208, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.DRIVER_NAME = value));
                builder3.CloseComponent();
                builder3.OpenComponent<ValbemexText>(209);
                builder3.AddComponentParameter(210, "Caption", localizer["Vehicle No."].Value);
                builder3.AddComponentParameter(211, "Name", "txtVEHICLE_NO");
                builder3.AddComponentParameter(212, "Style", "width:110px|width:150px");
                builder3.AddComponentParameter(213, "Paging", paging);
                builder3.AddComponentParameter(214, "Value", bindRow.VEHICLE_NO);
                builder3.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.VEHICLE_NO = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.OpenElement(216, "tr");
                builder3.OpenElement(217, "td");
                builder3.OpenComponent<ValbemexText>(218);
                builder3.AddComponentParameter(219, "Caption", "e-" + localizer["Bill"].Value);
                builder3.AddComponentParameter(220, "Name", "txtE_BILL_NO");
                builder3.AddComponentParameter(221, "Style", "width:110px|width:150px");
                builder3.AddComponentParameter(222, "Paging", paging);
                builder3.AddComponentParameter(223, "Value", bindRow.E_BILL_NO);
                builder3.AddComponentParameter(224, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.E_BILL_NO = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(225, "td");
                builder3.AddAttribute(226, "class", "px-3");
                builder3.OpenComponent<ValbemexDate>(227);
                builder3.AddComponentParameter(228, "Type", inputType.DATE);
                builder3.AddComponentParameter(229, "Name", "txtE_BILL_DATE");
                builder3.AddComponentParameter(230, "Caption", "e-" + localizer["Bill"].Value + " " + localizer["Date"].Value);
                builder3.AddComponentParameter(231, "Style", "width:110px|width:130px");
                builder3.AddComponentParameter(232, "Paging", paging);
                builder3.AddComponentParameter(233, "Value", bindRow.E_BILL_DATE);
                builder3.AddComponentParameter(234, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.E_BILL_DATE = value));
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();

                builder3.OpenElement(235, "th");
                builder3.AddAttribute(236, "class", "p-0");
                builder3.AddAttribute(237, "style", "vertical-align:top");
                builder3.OpenElement(238, "table");
                builder3.OpenElement(239, "tr");
                builder3.OpenElement(240, "td");
                // Add/less rows can only be edited here, not added or deleted. Each edit to type,
                // percent or amount recomputes the net total.
                builder3.OpenComponent<DataGridComponent<T_PUR_BILL_DET_AL>>(241);
                builder3.AddComponentParameter(242, "Name", "alGrid");
                builder3.AddComponentParameter(243, "DataItems", alRows);
                builder3.AddComponentParameter(244, "Columns", alColumns);
                builder3.AddComponentParameter(245, "Height", "140px");
                builder3.AddComponentParameter(246, "Width", "500px");
                builder3.AddComponentParameter(247, "Searching", false);
                builder3.AddComponentParameter(248, "Ordering", false);
                builder3.AddComponentParameter(249, "EditAt", rowEditAt.Row);
                builder3.AddComponentParameter(250, "GVStatus", GridViewStatus.Edit);
                builder3.AddComponentParameter(251, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, addLessCellValidated));
                builder3.AddComponentParameter(252, "MinRowRequire", 0);
                builder3.AddComponentParameter(253, "Paging", paging);
                builder3.CloseComponent();
                builder3.CloseElement();
                builder3.OpenElement(254, "td");
                builder3.AddAttribute(255, "class", "p-2");
                builder3.OpenElement(256, "div");
                builder3.AddAttribute(257, "class", "border rounded");
                builder3.AddAttribute(258, "style", "width:170px;");
                builder3.OpenElement(259, "p");
                builder3.AddAttribute(260, "class", "px-1");
                builder3.AddAttribute(261, "style", "background-color:lightgray;");
                builder3.AddContent(262, localizer["Net Amount"].Value);
                builder3.CloseElement();
                builder3.OpenElement(263, "p");
                // Net amount is formatted with two decimals and then passed through toLungNum
                // before display.
                builder3.AddContent(264, bindRow.TOT_NET_AMT.ToString("N2").toLungNum());
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();
                builder3.CloseElement();

                // The order pick dialog is in the tree only while showOrderList is true. Its grid
                // allows several rows to be selected, and OK hands the chosen IDs to onOkClicked.
                if (showOrderList)
                {
                    builder3.OpenComponent<ValbemexModelDialog>(265);
                    builder3.AddComponentParameter(266, "Title", modelTitle);
                    builder3.AddComponentParameter(267, "Left", 100);
                    builder3.AddComponentParameter(268, "Top", listTop);
                    builder3.AddComponentParameter(269, "Width", 950);
                    builder3.AddComponentParameter(270, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onOkClicked));
                    builder3.AddComponentParameter(271, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onModelClose));
                    builder3.AddComponentParameter(272, "ModelContent", (RenderFragment)(builder4 =>
                    {
                        builder4.OpenComponent<DataGridComponent<T_ORDR_DET_VIEW>>(0);
                        builder4.AddComponentParameter(1, "Name", "ordDetGrid");
                        builder4.AddComponentParameter(2, "DataItems", orderList);
                        builder4.AddComponentParameter(3, "Columns", orderDetColumns);
                        builder4.AddComponentParameter(4, "RowSelection", rowSelection.Multiple);
                        builder4.AddComponentParameter(5, "Height", "200px");
                        builder4.AddComponentParameter(6, "Width", "950px");
                        builder4.AddComponentParameter(7, "Searching", true);
                        builder4.AddComponentParameter(8, "Ordering", true);
                        builder4.AddComponentParameter(9, "FooterVisible", true);
                        builder4.AddComponentParameter(10, "Paging", new DGPaging() { Enabled = false, PageSize = 0 });
                        builder4.CloseComponent();
                    }));
                    builder3.CloseComponent();
                }
                // Same dialog for challan lines, driven by showChallanList and answered by
                // onChallanOkClicked.
                if (showChallanList)
                {
                    builder3.OpenComponent<ValbemexModelDialog>(273);
                    builder3.AddComponentParameter(274, "Title", modelTitle);
                    builder3.AddComponentParameter(275, "Left", 100);
                    builder3.AddComponentParameter(276, "Top", listTop);
                    builder3.AddComponentParameter(277, "Width", 950);
                    builder3.AddComponentParameter(278, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onChallanOkClicked));
                    builder3.AddComponentParameter(279, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onChallanModelClose));
                    builder3.AddComponentParameter(280, "ModelContent", (RenderFragment)(builder4 =>
                    {
                        builder4.OpenComponent<DataGridComponent<T_CHLN_DET_VIEW>>(0);
                        builder4.AddComponentParameter(1, "Name", "chlnDetGrid");
                        builder4.AddComponentParameter(2, "DataItems", challanList);
                        builder4.AddComponentParameter(3, "Columns", challanDetColumns);
                        builder4.AddComponentParameter(4, "RowSelection", rowSelection.Multiple);
                        builder4.AddComponentParameter(5, "Height", "200px");
                        builder4.AddComponentParameter(6, "Width", "950px");
                        builder4.AddComponentParameter(7, "Searching", true);
                        builder4.AddComponentParameter(8, "Ordering", true);
                        builder4.AddComponentParameter(9, "FooterVisible", true);
                        builder4.AddComponentParameter(10, "Paging", new DGPaging() { Enabled = false, PageSize = 0 });
                        builder4.CloseComponent();
                    }));
                    builder3.CloseComponent();
                }
            }));
            builder2.CloseComponent();
        }));
        builder.CloseComponent();

        // The print dialog is plain modal markup shown with display:block while print is true.
        // Both the close icon and the cancel button just clear print.
        if (print)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "modal");
            builder.AddAttribute(8, "tabindex", "-1");
            builder.AddAttribute(9, "style", "display:block;");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-dialog");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "modal-content");
            builder.AddAttribute(14, "style", "width:550px;");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "modal-header");
            builder.AddAttribute(17, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "btn-close");
            builder.AddAttribute(21, "data-bs-dismiss", "modal");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddAttribute(23, "aria-label", "Close");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "p-3");
            builder.OpenComponent<ValbemexCombo<short, AccList>>(26);
            builder.AddComponentParameter(27, "Name", "cmbPrinthBook");
            builder.AddComponentParameter(28, "DataSource", bookList);
            builder.AddComponentParameter(29, "FieldValue", "ID");
            builder.AddComponentParameter(30, "FieldText", "ACC_NAME");
            builder.AddComponentParameter(31, "Caption", localizer["Book"].Value);
            builder.AddComponentParameter(32, "Style", "width:80px|width:400px");
            builder.AddComponentParameter(33, "Value", printBookID);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<short>(this, value => printBookID = value));
            builder.CloseComponent();
            builder.OpenComponent<ValbemexText_No>(35);
            builder.AddComponentParameter(36, "Name", "txtPrintFrom");
            builder.AddComponentParameter(37, "Caption", localizer["Bill"].Value + " " + localizer["No."].Value);
            builder.AddComponentParameter(38, "Style", "width:80px|width:50px;text-align:center|width:90px;text-align:center;");
            builder.AddComponentParameter(39, "Text", cPrintChr);
            builder.AddComponentParameter(40, "TextChanged", EventCallback.Factory.Create<string>(this, value => cPrintChr = value));
            builder.AddComponentParameter(41, "Number", nPrintFrom);
            builder.AddComponentParameter(42, "NumberChanged", EventCallback.Factory.Create<int>(this, value => nPrintFrom = value));
            builder.CloseComponent();
            builder.OpenComponent<ValbemexNum<int>>(43);
            builder.AddComponentParameter(44, "Name", "txtPrintTo");
            builder.AddComponentParameter(45, "Caption", localizer["To"].Value);
            builder.AddComponentParameter(46, "Style", "width:80px|width:140px");
            builder.AddComponentParameter(47, "Value", nPrintTo);
            builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<int>(this, value => nPrintTo = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "modal-footer");
            builder.OpenComponent<ValbemexBtn>(51);
            builder.AddComponentParameter(52, "Name", "btnSave");
            // The check button runs PrintStart with the book, prefix and range typed above.
            builder.AddComponentParameter(53, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintStart));
            builder.AddComponentParameter(54, "CssClass", "btn bi-check-square-fill");
            builder.AddComponentParameter(55, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
            builder.CloseComponent();
            builder.OpenComponent<ValbemexBtn>(56);
            builder.AddComponentParameter(57, "Name", "btnCancel");
            builder.AddComponentParameter(58, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddComponentParameter(59, "CssClass", "btn bi-x-square-fill");
            builder.AddComponentParameter(60, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
    #endregion

    /// <summary>
    /// Sets paging.PageName, the key LoadData uses to select this page's tax setup and settings,
    /// and localizes the titles. Blazor runs this before the first render, so the key is in place
    /// when OnAfterRenderAsync calls LoadData.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "purchase";
        title = localizer["Purchase"];
        modelTitle = $"{localizer["Purchase"]} {localizer["Order"]}";

        // Replaces the radio labels with localized text in the same order that BASE_BY values
        // follow.
        recBaseTypes = new() { localizer["Direct"], localizer["By Order"], localizer["By Challan"] };
        delivery = localizer["Delivery"];
        base.OnInitialized();
    }

    /// <summary>
    /// Loads every list the form needs, one awaited call after another, and applies the page
    /// settings. It runs once, on first render and before any grid column is built, because the
    /// columns take these lists as their data sources.
    /// </summary>
    private async Task LoadData()
    {
        //Book A/C
        bookList = await _dbAccLst.GetAccList(AccTypes.Library, "", true);
        //Party A/C, M.C.
        allPartyList = await _dbAccLst.GetAccList(AccTypes.MerchandiseCreditors, "", true);
        // Ordinary creditors are appended after merchandise creditors, so both kinds are offered
        // as suppliers.
        var ordinaryCrs = await _dbAccLst.GetAccList(AccTypes.OrdinaryCreditors, "", true);
        allPartyList.AddRange(ordinaryCrs);


        // partyList starts as the same list object as allPartyList. payTypeChanged later swaps in
        // a filtered copy and tells the two apart by their counts.
        partyList = allPartyList;

        //delivery List
        deliveryList = await _dbAccLst.GetAccList(AccTypes.GoDown, "", true);

        //Department List
        deptList = await _dbAccLst.GetDepartmentList(0);

        // Pay types come from the standard list. A pay type's NUM_VALUE is the account type that
        // payTypeChanged looks for in each supplier's ACC_TYPE_IDs.
        payTypeList = await _dbCmn.GetStdList("PUR_PAY_TYPE");

        agentList = await _dbAccLst.GetAccList(AccTypes.Agents, "", true);

        transportList = await _dbAccLst.GetAccList(AccTypes.Transport, "", true);


        //Item Group List
        itemGrpList = await _dbInv.GetItemGroupList(true);
        //ItemCompany
        icompList = await _dbInv.GetItemCompanyList();
        //Item List
        itemList = allItemList = await _dbInv.GetItemList(0, true);
        uomList = await _dbInv.GetUOMList();

        //Taxsetup
        taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql("S") + " ORDER BY INDEX_NO;");

        //M.APP_SETTINGS
        appSetting = await _dbCmn.GetDefValues(paging.PageName);
        // When DELIVERY_AS holds text, it becomes the delivery caption and the delivery list
        // switches from godown accounts to debtor/creditor accounts.
        var s = appSetting.Find(x => x.NAME == "DELIVERY_AS");
        if (s != null && !s.VALUE.isEmpty())
        {
            delivery = s.VALUE;
            deliveryList.Clear();
            //Delivery List
            var deliveryLst = await _dbAccLst.GetAccList(AccTypes.DebtorsCreditors, "", true);
            deliveryList.AddRange(deliveryLst);
        }
        // A missing setting leaves auto rounding on. A present one keeps it on only for the value
        // "1".
        s = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
        if (s != null)
            autoAmtRound = s.VALUE.toString() == "1";
        // Same rule for auto tax: a missing setting keeps it on, and any value other than "1"
        // turns it off.
        s = appSetting.Find(x => x.NAME == "AUTO_TAX_CALC");
        if (s != null)
            autoCalcTax = s.VALUE.toString() == "1";
    }

    /// <summary>
    /// All setup happens on the first render, where JS interop is available: sizing, reading stored
    /// values, loading lists, building columns and opening the first bill. loading is cleared and
    /// StateHasChanged called at the end so the form shows the loaded data.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            loading = true;
            // The first value of the returned array is used as the height. Example: 900 gives a
            // 350px search grid and a 260px item grid; 680 gives 130px and 40px, and the item grid
            // is then raised to 70px.
            var dim = await _js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = dim[0] - 550;
            detailHeight = dim[0] - 640;
            if (detailHeight < 70)
                detailHeight = 70;

            //get from State
            var sdt = await Common.GetValue("S_DATE", _js);
            fyFromDate = sdt.toDateTime();

            // STATE_ID is the company state that partyChanged compares with each supplier.
            var com_state = await Common.GetValue("STATE_ID", _js);
            nCmpStateId = com_state.toInteger();

            // LoadData must finish first: the columns below take itemList, uomList and icompList
            // as combo sources, and the tax columns come from taxSetup.
            await LoadData();
            viewColumns.AddRange(new DGColumn[]
            {
                new() { Name = "TRANS_CHR", Caption = localizer["Bill Chr."],  Width = "50px", CellAlignment = CellAlignment.TopCenter },
                new() { Name = "TRANS_NO", Caption = localizer["Bill No."], Width = "90px", InputType = inputType.NUM, Format = "N0", CellAlignment = CellAlignment.TopCenter, FooterText = "COUNT" },
                new() { Name = "TRANS_DATE", Caption = localizer["Date"], Width = "100px", InputType = inputType.DATE, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.TopCenter },
                new() { Name = "BOOK_NAME", Caption = localizer["Book"], Width = "240px" },
                new() { Name = "SUPPLIER_NAME", Caption = localizer["Supplier"], Width = "330px" },
                new() { Name = "TOT_QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.NUM, Format = "N0", FooterText = "SUM" },
                new() { Name = "TOT_QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"], Width = "140px", InputType = inputType.NUM, Format = "N3", FooterText = "SUM" },
                new() { Name = "AVG_RATE", Caption = localizer["Rate"], InputType = inputType.NUM, Format = "N2" },
                new() { Name = "TOT_NET_AMT", Caption = localizer["Total"] + " " + localizer["Amount"], Width = "140px", InputType = inputType.NUM, Format = "N2", CellAlignment = CellAlignment.TopRight, FooterText = "SUM" },
                new() { Name = "DUE_DAYS", Caption = localizer["Due Days"], Width = "70px", InputType = inputType.NUM, Format = "N0", CellAlignment = CellAlignment.TopCenter },
                new() { Name = "PUR_REF_NO", Caption = localizer["Ref. No."], Width = "150px", CellAlignment = CellAlignment.TopCenter },
            });

            // The order and challan number columns start hidden. baseTypeChanged shows one of them
            // to match BASE_BY.
            detColumns.AddRange(new DGColumn[]
            {
                new() { Name = "SR_NO", Caption = localizer["Sr."], Width = "40px", AllowEdit = false, CellAlignment = CellAlignment.TopCenter },
                new() { Name = "PUR_ORDR_NO", Width = "150px", Caption = localizer["Order"], Visible = false, InputType = inputType.TEXT, },
                new() { Name = "PUR_CHLN_NO", Width = "150px", Caption = localizer["Challan"], Visible = false, InputType = inputType.TEXT, },

                new() { Name = "ITEM_ID", Caption = localizer["Item Name"], InputType = inputType.COMBO, DataSource = itemList, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required = true },
                new() { Name = "QTY1", Caption = localizer["Piece"],  Width = "80px", InputType = inputType.NUM, Format = "N0", FooterText = "SUM" },
                new() { Name = "QTY2", Caption = localizer["Weight"] + "/" + localizer["Litre"],  InputType = inputType.NUM, Format = "N3", FooterText = "SUM" },
                new() { Name = "RATE", Caption = localizer["Rate"],  InputType = inputType.NUM, Format = "N2" },
                new() { Name = "RATE_ON", Caption = localizer["Rate On"],  Width = "120px", InputType = inputType.COMBO, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new() { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.NUM, Format = "N2", FooterText = "SUM" },
                new() { Name = "ITEM_BATCH_NO", Width = "200px", Caption = localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."],MaxLength = 30 },
                new() { Name = "ITEM_SERIAL_NO", Width = "150px", Caption = localizer["Item"] + " " + localizer["Serial"] + " " +  localizer["No."],MaxLength = 30 },
                new() { Name = "MFG_DATE", Caption = localizer["Mfg.Date"], Width = "160px", InputType = inputType.DATE, Format = "dd-MM-yyyy" },
                new() { Name = "EXP_DATE", Caption = localizer["Exp.Date"], Width = "160px", InputType = inputType.DATE, Format = "dd-MM-yyyy" },
                new() { Name = "ITEM_COMP_ID", Caption = localizer["Item"] + " " + localizer["Company"], Width = "250px", InputType = inputType.COMBO, DataSource = icompList, ValueMember = "ID", DisplayMember = "COMP_NAME" },
            });

            // Only detail-level tax setup rows become columns, one set per DB_FIELD_NAME. Each
            // adds a percent and an amount column named by appending _PER and _AMT, so a
            // DB_FIELD_NAME of TAX1 yields TAX1_PER and TAX1_AMT, the line fields that
            // setTotalValue fills.
            var taxSetups = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(x => x.DB_FIELD_NAME).ToList();
            if (taxSetups.Count > 0)
            {
                foreach (var trow in taxSetups)
                {
                    detColumns.Add(new() { Name = trow.DB_FIELD_NAME + "_PER", Caption = localizer[trow.AL_CAPTION] + " (%)", Width = "90px", InputType = inputType.NUM, Format = "N2" });
                    detColumns.Add(new() { Name = trow.DB_FIELD_NAME + "_AMT", Caption = localizer[trow.AL_CAPTION] + " (" + trow.AL_TYPE + "₹)",  Width = "100px", InputType = inputType.NUM, Format = "N2", FooterText = "SUM" });
                }
                // NET_AMOUNT is added only when there is at least one detail tax row. bookChanged
                // looks it up only under that same condition.
                detColumns.Add(new() { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.NUM, Format = "N2", FooterText="SUM" });
            }
            // Clears only the filtered copy; taxSetup keeps its rows for bookChanged and
            // taxDetUpdate.
            taxSetups.Clear();

            alColumns.AddRange(new DGColumn[]
            {
                new() { Name = "AL_CAPTION", Caption = localizer["Caption"], Width = "150px" },
                new() { Name = "AL_TYPE", Caption = "+/-", Width = "35px" },
                new() { Name = "AL_PER", Caption = "%", Width = "50px", InputType = inputType.NUM, Format = "N2" },
                new() { Name = "AL_AMT", Caption = localizer["Amount"], Width = "150px", InputType = inputType.NUM, Format = "N2" },
            });

            orderDetColumns.AddRange(new DGColumn[]
            {
                new() { Name = "ORDER_NO", Width = "130px", Caption = localizer["Order"], FooterText = "COUNT" },
                new() { Name = "ORDER_DATE", Width = "130px", Caption = localizer["Date"], InputType = inputType.DATE, Format = "dd-MM-yyyy" },
                new() { Name = "ITEM_NAME", Width = "300px", Caption = localizer["Item Name"]},
                new() { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.NUM, Format = "N0" },
                new() { Name = "QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"],  InputType = inputType.NUM, Format = "N3" },
            });

            challanDetColumns.AddRange(new DGColumn[]
            {
                new() { Name = "CHALLAN_NO", Width = "130px", Caption = localizer["Challan"], FooterText = "COUNT"  },
                new() { Name = "CHALLAN_DATE", Width = "130px", Caption = localizer["Date"], InputType = inputType.DATE, Format = "dd-MM-yyyy" },
                new() { Name = "ITEM_NAME", Width = "300px", Caption = localizer["Item Name"]},
                new() { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.NUM, Format = "N0" },
                new() { Name = "QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"],  InputType = inputType.NUM, Format = "N3" }
            });

            // An entry ID from the query string becomes the first pager item.
            if (EntryID > 0) dataItems.Add(EntryID);

            if (dataItems.Count > 0)
            {
                // Asks PageChange for the last bill in dataItems by position. Example: dataItems
                // holding 57 gives {1, 57}, and PageChange loads dataItems[0], which is 57. The
                // second value is not read.
                int[] aPage = { dataItems.Count, dataItems[dataItems.Count - 1] };
                PageChange(aPage);
            }

            loading = false;
            StateHasChanged();
        }
    }

    #region "Data Operation"
    /// <summary>
    /// Starts a new bill. The bill on screen is copied into currRow, and its lines and add/less
    /// rows into curr_det and curr_al. bindRow is then reset to a blank bill and the live lists are
    /// emptied, so the form opens empty while the copies remain for SaveClick and CancelClick.
    /// </summary>
    private void AddClick()
    {
        _db.CopyClassValue(currRow, bindRow);
        _db.CopyClassValue(bindRow, new zenlaFen.Model.T_PUR_BILL());
        curr_det = _db.CopyClass(detailRows);
        detailRows.Clear();
        curr_al = _db.CopyClass(alRows);
        alRows.Clear();

        // Book and department carry over from the bill that was shown, so consecutive entries keep
        // the same book and department.
        bindRow.BOOK_ID = currRow.BOOK_ID;
        bindRow.PAY_TYPE = currRow.PAY_TYPE;
        bindRow.DEPARTMENT_ID = currRow.DEPARTMENT_ID;

        // With no previous book, the first book in the list is used. The same goes for the
        // department just below.
        if (bookList.Count > 0 && bindRow.BOOK_ID < 1)
            bindRow.BOOK_ID = bookList[0].ID;

        if (deptList.Count > 0 && bindRow.DEPARTMENT_ID < 1)
            bindRow.DEPARTMENT_ID = deptList[0].ID;

        // Fetches the next bill number for the book and prefix. The call is not awaited, so
        // TRANS_NO is filled when the query ends, and it runs only when paging.PageStatus is
        // already Add.
        txt_TRANS_NO_Change(null);
        bindRow.TRANS_DATE = DateTime.Now.Date;
        // A new bill starts as a direct purchase with pay type 1. For that pay type,
        // payTypeChanged narrows the supplier list and picks the CASH_ACC_ID setting or the first
        // listed supplier.
        bindRow.BASE_BY = 1;
        bindRow.PAY_TYPE = 1;
        var payType = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
        payTypeChanged(payType);

        //DUE_DAYS
        var dayrow = appSetting.Find(x => x.NAME == "DUE_DAYS");
        if (dayrow != null)
            bindRow.DUE_DAYS = (short)dayrow.VALUE.toInteger();

        // alRows was emptied above, so this recreates each add/less row from the "M" tax setup.
        taxDetUpdate();
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Takes the same copies as AddClick but keeps the bill on screen for editing. It then adds any
    /// add/less rows that the tax setup has but the bill lacks.
    /// </summary>
    void EditClick()
    {
        _db.CopyClassValue(currRow, bindRow);
        curr_det = _db.CopyClass(detailRows);
        curr_al = _db.CopyClass(alRows);
        taxDetUpdate();
    }

    /// <summary>
    /// Brings alRows in line with the "M" tax setup rows, matched by caption. A matching row only
    /// has its account ID updated from setup, so its percent and amount stay. A missing row is
    /// added with a temporary negative ID and the next serial. Example: with two setup rows where
    /// the first already exists, the second is added with ID -1 and SR_NO 1. SaveClick later swaps
    /// IDs below 1 for new ones.
    /// </summary>
    private void taxDetUpdate()
    {
        short id = 1;
        var taxSetups = taxSetup.FindAll(x => x.SHOW_IN == "M");
        foreach (var row in taxSetups)
        {
            var aVal = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
            if (aVal != null)
            {
                if (aVal.AL_ACC_ID != row.AL_ACC_ID)
                    aVal.AL_ACC_ID = row.AL_ACC_ID;
            }
            else
            {
                // AL_TYPE takes the first character of the setup's type. calcNetAmtWithAddLess
                // subtracts a row whose type is '-' and adds any other.
                alRows.Add(new T_PUR_BILL_DET_AL() { ID = (id * -1), SR_NO = id++, AL_ACC_ID = row.AL_ACC_ID, AL_CAPTION = row.AL_CAPTION, AL_BASE_FIELD = row.AL_BASE_FIELD, AL_PER = row.AL_PER, AL_AMT = row.AL_AMT, AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0] });
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// Handles a book change: fetches a new number and sets column visibility from the book's
    /// TAX_TYPE. With TAX_TYPE 1, the tax percent and amount columns, NET_AMOUNT and the batch,
    /// serial, date and company columns show; otherwise they hide. A book not found in bookList
    /// counts as not TAX_TYPE 1.
    /// </summary>
    private void bookChanged()
    {
        txt_TRANS_NO_Change(null);

        //GST Columns
        var bookRow = bookList.Find(x => x.ID == bindRow.BOOK_ID);
        bool gstState = bookRow != null ? bookRow.TAX_TYPE == 1 : false;

        var taxSetups = taxSetup.FindAll(x => x.SHOW_IN == "D");
        if (taxSetups.Count > 0)
        {
            int rows = 0;
            foreach (var trow in taxSetups)
            {
                // Tax fields whose name contains ADD or LESS are left as they are, whatever the
                // book. Counting them also decides NET_AMOUNT below.
                if (trow.DB_FIELD_NAME.Contains("ADD") || trow.DB_FIELD_NAME.Contains("LESS"))
                    rows++;
                else
                {
                    detColumns.GetColumn(trow.DB_FIELD_NAME + "_PER").Visible = gstState;
                    detColumns.GetColumn(trow.DB_FIELD_NAME + "_AMT").Visible = gstState;
                }
            }
            // NET_AMOUNT follows the book only when no ADD or LESS field is among the detail tax
            // rows; otherwise it keeps its current visibility.
            if (rows == 0)
                detColumns.GetColumn("NET_AMOUNT").Visible = gstState;
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = gstState;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = gstState;
            detColumns.GetColumn("MFG_DATE").Visible = gstState;
            detColumns.GetColumn("EXP_DATE").Visible = gstState;
            detColumns.GetColumn("ITEM_COMP_ID").Visible = gstState;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Gets the next bill number for the current book and prefix while adding. In other modes it
    /// does nothing, so an edited bill keeps its number. The filter matches voucher type, book,
    /// prefix (null and empty treated alike) and IS_OPEN 0, the same filter SaveClick uses when
    /// renumbering.
    /// </summary>
    private async void txt_TRANS_NO_Change(ChangeEventArgs? arg)
    {
        if (paging.PageStatus == AEDVStatus.Add)
        {
            string whr = $"VOU_TYPE = {cVouType.toSql("S")} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", "TRANS_NO", whr);
            StateHasChanged();
        }
    }

    /// <summary>
    /// Due date is the bill date plus DUE_DAYS. For example, 30 due days puts it 30 days after
    /// TRANS_DATE, and 0 makes it the bill date.
    /// </summary>
    private void dueDaysChanged()
    {
        this.dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }

    /// <summary>
    /// Sets equalState by comparing the supplier's STATE_ID with the company state. A null row, as
    /// from PageChange when the supplier is not in allPartyList, leaves equalState unchanged. The
    /// other-state notice appears only while adding or editing, so paging through bills raises no
    /// notice.
    /// </summary>
    private void partyChanged(object row)
    {
        if (row == null) return;
        equalState = nCmpStateId == ((AccList)row).STATE_ID;
        if (!equalState)
        {
            if (paging.PageStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Edit)
                tSrv.ShowInfo("Client from other state.");
        }
    }

    private void deliveryChanged(object row)
    {
    }

    #region "Print"
    /// <summary>
    /// Prefills the print dialog with the book, prefix and number of the bill on screen, so
    /// printing that one bill needs no typing.
    /// </summary>
    void PrintClick()
    {
        if (bindRow != null)
        {
            printBookID = bindRow.BOOK_ID;
            cPrintChr = bindRow.TRANS_CHR;
            nPrintFrom = bindRow.TRANS_NO;
            nPrintTo = bindRow.TRANS_NO;
        }
        print = true;
    }

    /// <summary>
    /// Prints a range of bills. The SQL gathers the IDs of matching bills of this voucher type into
    /// one comma-separated string, for example "12,15,", and TrimEnd drops the last comma. An empty
    /// result shows Data Not Found. Otherwise PurBillPrint gets the IDs with the book's TAX_TYPE,
    /// and a false result is reported as missing settings.
    /// </summary>
    private async void PrintStart()
    {
        string sql = $"DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_PUR_BILL S " +
            $" WHERE ISNULL(S.TRANS_CHR,'') = {cPrintChr.toSql("C", false)} " +
            $" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql("S")} " +
            $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
            $" SELECT @X;";
        string sIDs = _db.ExecScaler<string>(sql).TrimEnd(',');
        if (!sIDs.isEmpty())
        {
            var bookRow = bookList.FirstOrDefault(x => x.ID == printBookID);
            INVPrints _rpt = new(_db, _js);
            if (await _rpt.PurBillPrint(sIDs, paging.PageName, printBookID, bookRow.TAX_TYPE))
                tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Print Successfully."]}");
            else
                tSrv.ShowInfo(localizer["Settings Not Found!"]);

            // The dialog closes only after a print attempt. When no bill matches, it stays open so
            // the range can be changed.
            print = false;
            StateHasChanged();
        }
        else tSrv.ShowInfo(localizer["Data Not Found!"]);
    }

    #endregion

    /// <summary>
    /// Narrows suppliers to accounts of the type tied to the pay type and picks a default supplier.
    /// In None or View status it instead restores the full list, only when the counts show it was
    /// narrowed, and leaves the supplier as it is. The row argument is only checked for null; the
    /// pay type itself is read from bindRow.PAY_TYPE.
    /// </summary>
    private void payTypeChanged(object row)
    {
        if (row == null) return;

        if (paging.PageStatus == AEDVStatus.None || paging.PageStatus == AEDVStatus.View)
        {
            if (partyList.Count != allPartyList.Count)
            {
                partyList = allPartyList;
                StateHasChanged();
            }
            return;
        }

        var accRow = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
        // ACC_TYPE_IDs is split on commas and each part matched whole. Example: NUM_VALUE 5
        // matches "3,5" but not "35".
        partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs.Split(',', StringSplitOptions.None).Contains(accRow.NUM_VALUE.toString()));

        // The supplier is cleared first, so a pay type without a default leaves it at zero for the
        // user to choose.
        bindRow.SUPPLIER_ID = 0;
        // Pay type 1 takes CASH_ACC_ID and pay type 2 takes BANK_ACC_ID from settings. Each falls
        // back to the first listed supplier when the setting is missing.
        if (bindRow.PAY_TYPE == 1)
        {
            var crow = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
            if (crow != null)
                bindRow.SUPPLIER_ID = (short)crow.VALUE.toInteger();
            else if (partyList.Count > 0)
                bindRow.SUPPLIER_ID = partyList[0].ID;
        }
        else if (bindRow.PAY_TYPE == 2)
        {
            var brow = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
            if (brow != null)
                bindRow.SUPPLIER_ID = (short)brow.VALUE.toInteger();
            else if (partyList.Count > 0)
                bindRow.SUPPLIER_ID = partyList[0].ID;
        }
        else
        {
            // Other pay types look for a setting whose FROM_VAL equals the book ID and use its
            // TO_VAL as the supplier.
            var frow = appSetting.Find(x => x.FROM_VAL.toString().Equals(bindRow.BOOK_ID.toString()));
            if (frow != null) bindRow.SUPPLIER_ID = (short)frow.TO_VAL.toInteger();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Shows the order number column for BASE_BY 2 and the challan number column for BASE_BY 3, and
    /// hides both for direct bills. It reads bindRow.BASE_BY, not its argument.
    /// </summary>
    private void baseTypeChanged(byte val)
    {
        detColumns.GetColumn("PUR_ORDR_NO").Visible = bindRow.BASE_BY == 2;
        detColumns.GetColumn("PUR_CHLN_NO").Visible = bindRow.BASE_BY == 3;
        StateHasChanged();
    }

    /// <summary>
    /// Opens a pick dialog from the order or challan column's cell button. It loads the order or
    /// challan lines for the bill's book and supplier and removes those already on this bill, so a
    /// source line can't be added twice.
    /// </summary>
    private async void cellButtonClick(sColumnEventArg e)
    {
        if (e.Column.Name.Equals("PUR_ORDR_NO"))
        {
            orderList = await _dbInv.GetPurOrderDet(bindRow.BOOK_ID, bindRow.SUPPLIER_ID);
            var aUsedid = detailRows.Select(x => x.PUR_ORDR_DET_ID).ToArray();
            // ToArray materialises the filtered lines before Clear; the lazy Where would otherwise
            // read the list after it was emptied and yield nothing.
            var oList = orderList.Where(x => !aUsedid.Contains(x.ID)).ToArray();
            orderList.Clear();
            orderList.AddRange(oList);
            modelTitle = e.Column.Caption;
            // The dialog is placed 83px above the click's screen position, and a result below 1
            // becomes 300. Example: ScreenY 400 gives 317, and ScreenY 50 gives 300. Without an
            // event argument, listTop keeps its last value.
            if (e.RealEventArg != null)
            {
                if (e.RealEventArg is MouseEventArgs)
                {
                    var me = e.RealEventArg as MouseEventArgs;
                    if (me != null)
                        listTop = (int)(me.ScreenY - 83);
                }
                if (listTop < 1)
                    listTop = 300;
            }
            showOrderList = true;
            StateHasChanged();
            return;
        }

        // The challan branch mirrors the order branch, keyed on PUR_CHLN_DET_ID.
        if (e.Column.Name.Equals("PUR_CHLN_NO"))
        {
            challanList = await _dbInv.GetPurChallanDet(bindRow.BOOK_ID, bindRow.SUPPLIER_ID);
            var aUsedid = detailRows.Select(x => x.PUR_CHLN_DET_ID).ToArray();
            var oList = challanList.Where(x => !aUsedid.Contains(x.ID)).ToArray();
            challanList.Clear();
            challanList.AddRange(oList);
            modelTitle = e.Column.Caption;
            if (e.RealEventArg != null)
            {
                if (e.RealEventArg is MouseEventArgs)
                {
                    var me = e.RealEventArg as MouseEventArgs;
                    if (me != null)
                        listTop = (int)(me.ScreenY - 83);
                }
                if (listTop < 1)
                    listTop = 300;
            }
            showChallanList = true;
            StateHasChanged();
            return;
        }
    }

    /// <summary>
    /// Reacts to an edited line cell. A group change narrows the item combo. An item change fills
    /// rate, unit and percents from the item. Any quantity, rate, unit, percent or amount change
    /// recomputes the line and the bill totals.
    /// </summary>
    private void cellValidated(sColumnEventArg e)
    {
        var row = e.Row as T_PUR_BILL_DET;
        if (row == null) return;

        string fieldName = e.Column.Name;
        switch (fieldName)
        {
            case "ITEM_GRP_ID":
                // With a group chosen, only its items are offered. The combo's DataSource is
                // swapped, so the next item choice sees the narrowed list.
                if (row.ITEM_GRP_ID > 0)
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                else itemList = allItemList.FindAll(x => x.GROUP_ID != row.ITEM_GRP_ID);

                detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                break;
            case "ITEM_ID":
                // RATE_ON defaults to 1. It is replaced by the item's unit when the item is found
                // in itemList, which may be narrowed to a group.
                if (row.RATE_ON < 1) row.RATE_ON = 1;
                var itemRow = itemList.Find(x => x.ID == row.ITEM_ID);
                if (itemRow != null)
                {
                    // The previous item's amounts go, so a percent the new item lacks leaves none.
                    row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                    // The group is filled from the item only when none was chosen.
                    if (row.ITEM_GRP_ID < 1)
                        row.ITEM_GRP_ID = itemRow.GROUP_ID;
                    // A typed or copied rate is kept; BUY_RATE fills it only when it is zero.
                    if (row.RATE == 0) row.RATE = itemRow.BUY_RATE;
                    row.RATE_ON = itemRow.UNIT_ID;
                    // Challan-based bills copy every percent from the item as stored.
                    if (bindRow.BASE_BY == 3)
                    {
                        row.TAX1_PER = itemRow.TAX1_PER;
                        row.TAX2_PER = itemRow.TAX2_PER;
                        row.TAX3_PER = itemRow.TAX3_PER;
                        row.TAX4_PER = itemRow.TAX4_PER;
                        row.TAX5_PER = itemRow.TAX5_PER;
                        row.LESS_PER = itemRow.LESS_PER;
                        row.ADD_PER = itemRow.ADD_PER;
                    }
                    else
                    {
                        // Other bills split tax by the supplier's state. Example: an item with
                        // TAX1 9, TAX2 9 and TAX3 18 gets 9 and 9 from a same-state supplier and
                        // 18 from an other-state one. An item without a TAX3 percent falls back to
                        // TAX1 and TAX2 even across states.
                        row.TAX1_PER = 0;
                        row.TAX2_PER = 0;
                        row.TAX3_PER = 0;
                        if (!equalState && itemRow.TAX3_PER > 0)
                            row.TAX3_PER = itemRow.TAX3_PER;
                        else
                        {
                            row.TAX1_PER = itemRow.TAX1_PER;
                            row.TAX2_PER = itemRow.TAX2_PER;
                        }
                        row.TAX4_PER = itemRow.TAX4_PER;
                        row.TAX5_PER = itemRow.TAX5_PER;
                        row.LESS_PER = itemRow.LESS_PER;
                        row.ADD_PER = itemRow.ADD_PER;
                    }
                }
                setTotalValue(row);
                // The item's stock balance is written into the item column footer once the query
                // returns.
                showItemStock(row.ITEM_ID);
                break;
            // These fields all feed setTotalValue, which rebuilds the line's amounts and the bill
            // totals.
            case "RATE_ON":
            case "ADD_PER":
            case "ADD_AMT":
            case "RATE":
            case "QTY1":
            case "QTY2":
            case "QTY3":
            case "LESS_PER":
            case "LESS_AMT":
            case "TAX1_PER":
            case "TAX1_AMT":
            case "TAX2_PER":
            case "TAX2_AMT":
            case "TAX3_PER":
            case "TAX3_AMT":
            case "TAX4_PER":
            case "TAX4_AMT":
            case "TAX5_PER":
            case "TAX5_AMT":
                setTotalValue(row);
                break;
        }
        StateHasChanged();
    }

    /// <summary>
    /// After a change to an add/less type, percent or amount, it warns when the row is Round Off
    /// and recomputes the net total. With auto rounding on, that recomputation rewrites the Round
    /// Off row anyway.
    /// </summary>
    private async void addLessCellValidated(sColumnEventArg e)
    {
        if (e.Column.Name == "AL_TYPE" || e.Column.Name == "AL_PER" || e.Column.Name == "AL_AMT")
        {
            string captionName = ((T_PUR_BILL_DET_AL)e.Row).AL_CAPTION;
            if (autoAmtRound && captionName.equals(localizer["Round Off"]) || captionName.equals("Round Off"))
                tSrv.ShowInfo("Auto Round On, We cannot change!");
            calcNetAmtWithAddLess();
        }
    }

    /// <summary>
    /// Computes one line in this order: AMOUNT from quantity and rate by the rate unit, then add
    /// and less from their percents, then each tax on the amount after add and less, then
    /// NET_AMOUNT. The bill totals follow through calcNetAmtWithAddLess. An amount is recomputed
    /// from its percent when the percent is non-zero and either auto tax is on or the amount is
    /// still zero; a zero percent leaves its amount as it is.
    /// </summary>
    private void setTotalValue(T_PUR_BILL_DET row)
    {
        var uomRow = uomList.Find(x => x.ID == row.RATE_ON);
        if (uomRow != null)
        {
            // Unit type 2 prices QTY2, type 3 prices QTY3 and other types price QTY1, each divided
            // by P_UNIT_QTY when that is above 1. Example: QTY2 250, P_UNIT_QTY 100 and RATE 40
            // give 250 / 100 * 40 = 100.00. Without a unit row the amount is QTY1 * RATE. Rounding
            // is half away from zero to two places, so 2.345 becomes 2.35.
            if (uomRow.U_TYPE_ID == 2)
                row.AMOUNT = Math.Round((row.QTY2 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1) * row.RATE), 2, MidpointRounding.AwayFromZero);
            else if (uomRow.U_TYPE_ID == 3)
                row.AMOUNT = Math.Round((row.QTY3 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1) * row.RATE), 2, MidpointRounding.AwayFromZero);
            else
                row.AMOUNT = Math.Round((row.QTY1 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1) * row.RATE), 2, MidpointRounding.AwayFromZero);
        }
        else
            row.AMOUNT = Math.Round(row.QTY1 * row.RATE, 2, MidpointRounding.AwayFromZero);

        // Add and less are taken on AMOUNT before tax. Example: AMOUNT 1000 with LESS_PER 10 gives
        // LESS_AMT 100.00.
        if (row.LESS_PER != 0 & (autoCalcTax || row.LESS_AMT == 0))
            row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);

        if (row.ADD_PER != 0 & (autoCalcTax || row.ADD_AMT == 0))
            row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);

        // Taxes are charged on the amount after add and less. Continuing the example, nAmt is 900,
        // and TAX1_PER 9 and TAX2_PER 9 each give 81.00.
        decimal nAmt = (row.AMOUNT + row.ADD_AMT - row.LESS_AMT);

        if (row.TAX1_PER != 0 & (autoCalcTax || row.TAX1_AMT == 0))
            row.TAX1_AMT = Math.Round((row.TAX1_PER * nAmt) / 100, 2, MidpointRounding.AwayFromZero);

        if (row.TAX2_PER != 0 & (autoCalcTax || row.TAX2_AMT == 0))
            row.TAX2_AMT = Math.Round((row.TAX2_PER * nAmt) / 100, 2, MidpointRounding.AwayFromZero);

        if (row.TAX3_PER != 0 & (autoCalcTax || row.TAX3_AMT == 0))
            row.TAX3_AMT = Math.Round((row.TAX3_PER * nAmt) / 100, 2, MidpointRounding.AwayFromZero);

        if (row.TAX4_PER != 0 & (autoCalcTax || row.TAX4_AMT == 0))
            row.TAX4_AMT = Math.Round((row.TAX4_PER * nAmt) / 100, 2, MidpointRounding.AwayFromZero);

        if (row.TAX5_PER != 0 & (autoCalcTax || row.TAX5_AMT == 0))
            row.TAX5_AMT = Math.Round((row.TAX5_PER * nAmt) / 100, 2, MidpointRounding.AwayFromZero);

        // NET_AMOUNT is nAmt plus all five taxes; in the example, 900 + 81 + 81 = 1062.00.
        row.NET_AMOUNT = nAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
        calcNetAmtWithAddLess();
        StateHasChanged();
    }

    /// <summary>
    /// Rebuilds the header totals from every line, then applies the add/less rows and Round Off.
    /// The TOT fields are recomputed in full on each call, so calling this after any line or
    /// add/less change keeps them in step.
    /// </summary>
    private void calcNetAmtWithAddLess()
    {
        // Running signed total of the add/less rows.
        decimal aVal = 0;
        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);

        // With auto round on, the Round Off row is skipped here because its amount is derived from
        // the final total below. Counting it in this sum would round twice.
        foreach (var trow in alRows)
        {
            if (autoAmtRound && trow.AL_CAPTION.equals(localizer["Round Off"]))
                continue;
            if (autoAmtRound && trow.AL_CAPTION.equals("Round Off"))
                continue;
            // An add/less row with a percent is filled from its percent of TOT_AMT, the sum of
            // line amounts before taxes. This happens only when its base field is empty or
            // TOT_NET_AMT. Example: AL_PER 2 on TOT_AMT 5000 gives 100.00. With auto tax off, a
            // non-zero amount is kept as typed.
            if (trow.AL_PER != 0 && (autoCalcTax || trow.AL_AMT == 0) && (trow.AL_BASE_FIELD.isEmpty() || trow.AL_BASE_FIELD == "TOT_NET_AMT"))
                trow.AL_AMT = Math.Round(bindRow.TOT_AMT * trow.AL_PER / 100, 2, MidpointRounding.AwayFromZero);
            // A '-' row subtracts its amount; any other type adds it.
            aVal += trow.AL_TYPE == '-' ? -trow.AL_AMT : trow.AL_AMT;
        }

        // The net total is the sum of the line NET_AMOUNTs plus the add/less total. Line taxes and
        // line add/less are already inside NET_AMOUNT.
        bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + aVal;
        var roundOff = alRows.Find(x => x.AL_CAPTION.equals(localizer["Round Off"]) || x.AL_CAPTION.equals("Round Off"));
        if (roundOff != null && autoAmtRound)
        {
            // val is what must be taken away to reach a whole number. Example: 1062.40 rounds to
            // 1062, so val is 0.40, Round Off becomes '-' 0.40 and the total 1062. 1062.60 rounds
            // to 1063, so val is -0.40, Round Off becomes '+' 0.40 and the total 1063. 1062.50
            // also rounds up.
            var val = bindRow.TOT_NET_AMT - Math.Round(bindRow.TOT_NET_AMT, 0, MidpointRounding.AwayFromZero);
            roundOff.AL_TYPE = (val < 0) ? '+' : '-';
            roundOff.AL_AMT = Math.Abs(val);
            bindRow.TOT_NET_AMT = bindRow.TOT_NET_AMT - val;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Reads the item's stock balance, taking BAL_QTY2 when BAL_QTY1 is null, and writes it into
    /// the item column footer. Zeros are trimmed from the ends of the text, so 12.500 shows as
    /// 12.5.
    /// </summary>
    private async void showItemStock(int itemID)
    {
        decimal? nBalance = await _db.ExecScalerAsync<decimal?>($"SELECT ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}");
        detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + nBalance.toString().Trim('0');
    }

    /// <summary>
    /// Saves, updates or deletes the bill according to paging.PageLastStatus. Outside delete it
    /// checks the number, drops blank lines and validates. It then assigns IDs and serials,
    /// recomputes totals, and queues between _db.Beging and _db.End the header, line and add/less
    /// changes, the journal procedures, the order and challan flag updates and the stock balance
    /// calls. End's result counts as success when empty and is otherwise shown as an error.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;
            Dictionary<string, string> error = new();

            if (paging.PageLastStatus != AEDVStatus.Delete)
            {
                if (!bindRow.TRANS_NO.isEmpty())
                {
                    // Looks for another bill with the same voucher type, book, prefix and number.
                    // An ID above zero means the number is taken.
                    int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_PUR_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql("S")} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N")} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0");
                    // Only while adding is the user offered a fresh number. Accepting takes the
                    // next number under the same filter and clears the clash; declining turns it
                    // into a validation error below.
                    if (nFind > 0 && paging.PageLastStatus == AEDVStatus.Add)
                    {
                        string rMal = $"{localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]}\n" + localizer["Do you want generate new no.?"];
                        if (await _js.InvokeAsync<bool>("confirm", rMal))
                        {
                            string whr = $"VOU_TYPE = {cVouType.toSql("S")} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", "TRANS_NO", whr);
                            nFind = 0;
                        }
                    }
                    if (nFind > 0)
                    {
                        error.Add("txtTRANS_CHR", $"{localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]}");
                    }
                }
                // Lines with no item, such as the blank row the pick handlers append, are removed
                // before validation and saving.
                var emptyrows = detailRows.FindAll(x => x.ITEM_ID == 0);
                foreach (var row in emptyrows)
                    detailRows.Remove(row);

                // paging.IsValid returns the error dictionary used from here on, starting from any
                // number clash found above.
                error = paging.IsValid(error);
            }
            if (error.Count == 0)
            {
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // The header and any line or add/less row with an ID below 1, such as the
                    // negative IDs given to new rows, get fresh IDs before the SQL is built. Lines
                    // are renumbered 1, 2, 3 in grid order and linked to the bill's ID.
                    if (bindRow.ID < 1)
                        bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                    short nSrNo = 1;
                    foreach (var row in detailRows)
                    {
                        row.SR_NO = nSrNo++;
                        if (row.PUR_BILL_ID < 1)
                            row.PUR_BILL_ID = bindRow.ID;
                        if (row.ID < 1)
                            row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                    }
                    foreach (var row in alRows)
                    {
                        if (row.PUR_BILL_ID < 1)
                            row.PUR_BILL_ID = bindRow.ID;
                        if (row.ID < 1)
                            row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                    }

                    // Quantity totals and the net total are refreshed last, so the saved header
                    // matches the lines left after blank ones were removed.
                    bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                    bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                    bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
                    calcNetAmtWithAddLess();
                }

                string ordr_chln = "", chln = "", freeOrdr = "", freeChln = "";
                foreach (var row in detailRows)
                {
                    if (bindRow.BASE_BY == 2 && row.PUR_ORDR_DET_ID != 0)
                        ordr_chln += row.PUR_ORDR_DET_ID + ",";
                    else if (row.PUR_CHLN_DET_ID != 0)
                        chln += row.PUR_CHLN_DET_ID + ",";
                }
                ordr_chln = ordr_chln.TrimEnd(',', ' ');
                chln = chln.TrimEnd(',', ' ');

                List<string> aList = new();
                // Stock balance procedure calls are built per item, company and batch: for every
                // line on delete, and on edit for each old line that still has a live line with
                // the same item, company and batch.
                if (paging.PageLastStatus == AEDVStatus.Delete)
                {
                    foreach (var trow in detailRows)
                    {
                        aList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {trow.ITEM_ID}, {trow.ITEM_COMP_ID}, {trow.ITEM_BATCH_NO.toSql("C")}");
                    }
                }
                else if (paging.PageLastStatus == AEDVStatus.Edit)
                {
                    foreach (var trow in curr_det)
                    {
                        var ftrow = detailRows.FindAll(x => x.ITEM_ID == trow.ITEM_ID &&
                                                    x.ITEM_COMP_ID == trow.ITEM_COMP_ID &&
                                                    x.ITEM_BATCH_NO.toString() == trow.ITEM_BATCH_NO.toString());
                        if (ftrow.Count > 0)
                        {
                            aList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {trow.ITEM_ID}, {trow.ITEM_COMP_ID}, {trow.ITEM_BATCH_NO.toSql("C")}");
                        }
                        // An order or challan line taken off the bill goes back to its pick list.
                        if (trow.PUR_ORDR_DET_ID > 0 && !detailRows.Exists(x => x.PUR_ORDR_DET_ID == trow.PUR_ORDR_DET_ID)) freeOrdr += trow.PUR_ORDR_DET_ID + ",";
                        if (trow.PUR_CHLN_DET_ID > 0 && !detailRows.Exists(x => x.PUR_CHLN_DET_ID == trow.PUR_CHLN_DET_ID)) freeChln += trow.PUR_CHLN_DET_ID + ",";
                    }
                }

                bindRow.VOU_TYPE = cVouType;
                // From here to End, each statement is queued with AddSql and then sent by End.
                _db.Beging();
                // GetUpdateSql gets the mode plus the live data and its copy, for the header, the
                // lines and the add/less rows in that order.
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL]", paging.PageLastStatus, bindRow, currRow));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));
                // The journal procedure is queued after the bill rows.
                _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL] {cVouType.toSql("S")}, {bindRow.ID}");
                // Source lines used by the bill are marked IS_ACTIVE 0 on save and 1 on delete.
                // Only the order list is updated when it has IDs; the challan list is updated
                // otherwise.
                if (!ordr_chln.isEmpty())
                    _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = {((paging.PageLastStatus == AEDVStatus.Delete) ? 1 : 0)} WHERE ID IN ({ordr_chln})");
                else if (!chln.isEmpty())
                    _db.AddSql($"UPDATE @YEAR.T_PUR_CHLN_DET SET IS_ACTIVE = {((paging.PageLastStatus == AEDVStatus.Delete) ? 1 : 0)} WHERE ID IN ({chln})");
                // Order and challan lines removed during an edit are set back to IS_ACTIVE 1.
                if (!freeOrdr.isEmpty())
                    _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = 1 WHERE ID IN ({freeOrdr.TrimEnd(',')})");
                if (!freeChln.isEmpty())
                    _db.AddSql($"UPDATE @YEAR.T_PUR_CHLN_DET SET IS_ACTIVE = 1 WHERE ID IN ({freeChln.TrimEnd(',')})");

                _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql("S")}");

                // The stock procedure calls are queued last, joined by semicolons into one AddSql
                // entry.
                if (aList.Count > 0)
                    _db.AddSql(String.Join(";", aList));

                string sql = await _db.End();

                if (sql.isEmpty())
                {
                    // A new bill's ID joins dataItems so the pager can reach it, and the stock
                    // footer text is cleared.
                    if (paging.PageLastStatus == AEDVStatus.Add)
                    {
                        dataItems.Add(bindRow.ID);
                        detColumns.GetColumn("ITEM_ID").FooterText = "";
                        paging.PageStatus = AEDVStatus.Add;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                        paging.PageStatus = AEDVStatus.None;
                    }
                    else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
                    {
                        dataItems.Remove(bindRow.ID);
                        if (dataItems.Count > 0)
                        {
                            int[] aPage = { 0, 0, dataItems[dataItems.Count - 1] };
                            PageChange(aPage);
                        }
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Delete Successfully."]}");
                    }
                    else
                    {
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                    }
                }
                else
                {
                    tSrv.ShowError(sql);
                }
            }
            else
            {
                // Errors are listed numbered from 1, one per line, in a single error notice.
                int i = 1;
                string errMsg = "";
                foreach (var keyValue in error)
                    errMsg += i++ + ". " + keyValue.Value + Environment.NewLine;
                tSrv.ShowError(errMsg);
            }
            loading = false;
            StateHasChanged();
        }
        catch (Exception e)
        { tSrv.ShowError(title + " : " + e.Message); loading = false; }
    }

    private void DeleteClick()
    {
    }

    /// <summary>
    /// Abandons the current add or edit. After an add, the last bill in dataItems is loaded again;
    /// with none, the blank form stays. During an edit, bindRow is first restored from currRow and
    /// then reloaded by ID, which also restores its lines and add/less rows. Either way the page
    /// returns to no mode.
    /// </summary>
    private void CancelClick()
    {
        if (paging.PageLastStatus == AEDVStatus.Add)
        {
            if (dataItems.Count > 0)
            {
                int[] aPage = { 0, 0, dataItems[dataItems.Count - 1] };
                PageChange(aPage);
            }
        }
        else if (paging.PageStatus == AEDVStatus.Edit)
        {
            _db.CopyClassValue(bindRow, currRow);
            if (bindRow.ID > 0)
            {
                int[] aPage = { 0, 0, bindRow.ID };
                PageChange(aPage);
            }
        }

        paging.PageStatus = AEDVStatus.None;
        StateHasChanged();
    }

    /// <summary>
    /// When the search panel opens with no results and no usable start date, the range defaults to
    /// S_DATE through now.
    /// </summary>
    private async void onSearchClick()
    {
        if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
        {
            var dt = await Common.GetValue("S_DATE", _js);
            searchFromDate = dt.toDateTime();
            searchToDate = DateTime.Now;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Builds the WHERE tail from the filled criteria and loads matching bills of this voucher type
    /// into the search grid. A number range is added only when the from number is above zero, and
    /// the to number is used as given, so both need filling. The date range is added only when the
    /// from year is 2001 or later.
    /// </summary>
    private async void SearchClick()
    {
        loading = true;
        StateHasChanged();
        string sql = "";
        sql = " AND P.VOU_TYPE = " + cVouType.toSql("S");
        if (!searchChr.isEmpty())
            sql += " AND ISNULL(P.TRANS_CHR,'') = " + searchChr.toSql("C");
        if (searchFromNo > 0) sql += $" AND P.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";

        if (srchBookID > 0)
            sql += " AND P.BOOK_ID = " + srchBookID;
        if (searchFromDate.Year >= 2001)
            sql += " AND P.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D");

        // SUPPLIER_NAME shows the delivery account's name, prefixed by the member code when one
        // exists. It falls back to the supplier's code and name when the bill's delivery ID has no
        // M_ACCOUNT row.
        var rSql = $"SELECT P.[ID], P.[TRANS_DATE], P.[TRANS_CHR], P.[TRANS_NO], P.[DUE_DAYS], P.[TOT_QTY1], P.[TOT_QTY2], P.[TOT_QTY3], P.[AVG_RATE], " +
            $" P.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME,  ISNULL(RTRIM(S.ACC_CODE) + '-','') + S.ACC_NAME) SUPPLIER_NAME, P.PUR_REF_NO, P.[BOOK_ID], P.[SUPPLIER_ID] " +
            $" FROM @YEAR.T_PUR_BILL As P " +
            $" LEFT JOIN @YEAR.M_ACCOUNT As B ON P.[BOOK_ID] = B.[ID] " +
            $" LEFT JOIN @YEAR.M_ACCOUNT As S ON P.[SUPPLIER_ID] = S.[ID] " +
            $" LEFT JOIN @YEAR.M_ACCOUNT As M ON P.[DELIVERY_ID] = M.[ID] " +
            $" LEFT JOIN @YEAR.M_MEMBER As MBR ON P.[DELIVERY_ID] = MBR.[ID] " +
            $" WHERE P.IS_OPEN = 0 " + sql;
        searchViewRows = await _db.GetDataAsync<T_PUR_BILL>(rSql);
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Sets the search range to one month of the financial year that starts in fyFromDate's year,
    /// with months 1 to 3 in the following year. Example: with fyFromDate in year Y, button 2 gives
    /// the 1st to the last day of February in Y+1, and button 4 gives April in Y. The search then
    /// runs at once.
    /// </summary>
    private void mnthClick(string mnth)
    {
        srchMnth = mnth;
        int add = 0;
        if (srchMnth.toInteger() < 4)
            add = 1;
        searchFromDate = ((fyFromDate.Year + add) + "/" + srchMnth + "/01").toDateTime();
        searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
        SearchClick();
    }

    /// <summary>
    /// Clears the month, the numbers and the dates; year 1 dates make SearchClick skip the date
    /// filter. The prefix, the book and the current results are kept.
    /// </summary>
    private void SearchClearClick()
    {
        srchMnth = "";
        searchFromNo = searchToNo = 0;
        searchFromDate = searchToDate = "0001/01/01".toDateTime();
    }

    /// <summary>
    /// Adds the clicked bill to dataItems once, so the pager can return to it, then loads it by ID.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
        var row = e.Row as T_PUR_BILL;
        if (row == null) return;
        if (!dataItems.Contains(row.ID))
            dataItems.Add(row.ID);
        int[] aPage = { 0, 0, row.ID };
        PageChange(aPage);
    }

    /// <summary>
    /// Loads one bill with its lines and add/less rows. An aPage of {0, x, id} loads by ID; any
    /// other first value n loads dataItems[n - 1]. It does nothing until the item columns are
    /// built, or while dataItems is empty. A missing bill leaves a blank header. It then refreshes
    /// equalState and the due date; no copy is taken here.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        if (detColumns.Count < 1) return;
        if (dataItems == null || dataItems.Count < 1) return;
        int nId = 0;
        if (aPage[0] == 0 && aPage.Length > 2)
            nId = aPage[2];
        else nId = dataItems[aPage[0] - 1];

        var sql = $"SELECT * FROM @YEAR.T_PUR_BILL WHERE ID = {nId}";
        var aRows = await _db.GetDataAsync<T_PUR_BILL>(sql);

        sql = $"SELECT * FROM @YEAR.T_PUR_BILL_DET WHERE PUR_BILL_ID = {nId}";
        detailRows = await _db.GetDataAsync<T_PUR_BILL_DET>(sql);
        sql = $"SELECT * FROM @YEAR.T_PUR_BILL_DET_AL WHERE PUR_BILL_ID = {nId}";
        alRows = await _db.GetDataAsync<T_PUR_BILL_DET_AL>(sql);

        if (aRows != null && aRows.Count > 0)
            _db.CopyClassValue(bindRow, aRows[0]);
        else
            _db.CopyClassValue(bindRow, new zenlaFen.Model.T_PUR_BILL());

        partyChanged(allPartyList.Find(x => x.ID == bindRow.SUPPLIER_ID));
        dueDaysChanged();
        StateHasChanged();
    }
    #endregion

    #region "Order"
    /// <summary>
    /// Closing the order dialog without OK just hides it.
    /// </summary>
    private void onModelClose(sEventArgs e)
    {
        fromChlnOrdr = false;
        showOrderList = false;
        StateHasChanged();
    }

    /// <summary>
    /// Adds the chosen order lines to the bill; e.Value holds the selected IDs as strings. Blank
    /// lines are removed first. Each chosen line is then copied with a negative ID, and one blank
    /// line is appended for further entry. Example: with two lines already present, the new ones
    /// get IDs -3 and -4 and SR_NO 3 and 4.
    /// </summary>
    private void onOkClicked(sEventArgs e)
    {
        var vals = e.Value;
        var list = orderList.FindAll(x => ((List<string>)vals).Contains(x.ID.ToString()));

        var emptyrows = detailRows.FindAll(x => x.ITEM_ID == 0);
        foreach (var row in emptyrows)
            detailRows.Remove(row);

        fromChlnOrdr = true;
        int id = (detailRows.Count + 1) * -1;
        foreach (var trow in list)
        {
            // Quantities, percents and amounts are copied as stored on the source line, not
            // recomputed. setTotalValue runs only if a cell of the line is validated later.
            detailRows.Add(new T_PUR_BILL_DET()
            {
                ID = id--,
                SR_NO = (short)(detailRows.Count + 1),
                PUR_ORDR_DET_ID = trow.ID,
                PUR_ORDR_ID = trow.ORDER_ID,
                PUR_ORDR_NO = trow.ORDER_NO,
                ITEM_GRP_ID = trow.ITEM_GRP_ID,
                ITEM_ID = trow.ITEM_ID,
                RATE_ON = trow.RATE_ON,
                QTY1 = trow.QTY1,
                QTY2 = trow.QTY2,
                QTY3 = trow.QTY3,
                RATE = trow.RATE,
                AMOUNT = trow.AMOUNT,
                ADD_PER = trow.ADD_PER,
                ADD_AMT = trow.ADD_AMT,
                LESS_PER = trow.LESS_PER,
                LESS_AMT = trow.LESS_AMT,
                TAX1_PER = trow.TAX1_PER,
                TAX1_AMT = trow.TAX1_AMT,
                TAX2_PER = trow.TAX2_PER,
                TAX2_AMT = trow.TAX2_AMT,
                TAX3_PER = trow.TAX3_PER,
                TAX3_AMT = trow.TAX3_AMT,
                TAX4_PER = trow.TAX4_PER,
                TAX4_AMT = trow.TAX4_AMT,
                TAX5_PER = trow.TAX5_PER,
                TAX5_AMT = trow.TAX5_AMT,
                NET_AMOUNT = trow.NET_AMOUNT,
                ITEM_BATCH_NO = trow.ITEM_BATCH_NO,
                ITEM_SERIAL_NO = trow.ITEM_SERIAL_NO,
                MFG_DATE = trow.MFG_DATE,
                EXP_DATE = trow.EXP_DATE,
                ITEM_COMP_ID = trow.ITEM_COMP_ID
            });
        }
        detailRows.Add(new zenlaFen.Model.T_PUR_BILL_DET());
        fromChlnOrdr = false;
        showOrderList = false;

        StateHasChanged();
    }

    #endregion

    #region "Challan"
    private void onChallanModelClose(sEventArgs e)
    {
        fromChlnOrdr = false;
        showChallanList = false;
        StateHasChanged();
    }

    /// <summary>
    /// Same as onOkClicked but for challan lines, keyed on PUR_CHLN_DET_ID. The copied amounts are
    /// then summed into the bill totals.
    /// </summary>
    private void onChallanOkClicked(sEventArgs e)
    {
        var vals = e.Value;
        var list = challanList.FindAll(x => ((List<string>)vals).Contains(x.ID.ToString()));

        var emptyrows = detailRows.FindAll(x => x.ITEM_ID == 0);
        foreach (var row in emptyrows)
            detailRows.Remove(row);

        fromChlnOrdr = true;
        int id = (detailRows.Count + 1) * -1;
        foreach (var trow in list)
        {
            detailRows.Add(new T_PUR_BILL_DET()
            {
                ID = id--,
                SR_NO = (short)(detailRows.Count + 1),
                PUR_CHLN_DET_ID = trow.ID,
                PUR_CHLN_ID = trow.CHALLAN_ID,
                PUR_CHLN_NO = trow.CHALLAN_NO,
                ITEM_GRP_ID = trow.ITEM_GRP_ID,
                ITEM_ID = trow.ITEM_ID,
                RATE_ON = trow.RATE_ON,
                QTY1 = trow.QTY1,
                QTY2 = trow.QTY2,
                QTY3 = trow.QTY3,
                RATE = trow.RATE,
                AMOUNT = trow.AMOUNT,
                ADD_PER = trow.ADD_PER,
                ADD_AMT = trow.ADD_AMT,
                LESS_PER = trow.LESS_PER,
                LESS_AMT = trow.LESS_AMT,
                TAX1_PER = trow.TAX1_PER,
                TAX1_AMT = trow.TAX1_AMT,
                TAX2_PER = trow.TAX2_PER,
                TAX2_AMT = trow.TAX2_AMT,
                TAX3_PER = trow.TAX3_PER,
                TAX3_AMT = trow.TAX3_AMT,
                TAX4_PER = trow.TAX4_PER,
                TAX4_AMT = trow.TAX4_AMT,
                TAX5_PER = trow.TAX5_PER,
                TAX5_AMT = trow.TAX5_AMT,
                NET_AMOUNT = trow.NET_AMOUNT,
                ITEM_BATCH_NO = trow.ITEM_BATCH_NO,
                ITEM_SERIAL_NO = trow.ITEM_SERIAL_NO,
                MFG_DATE = trow.MFG_DATE,
                EXP_DATE = trow.EXP_DATE,
                ITEM_COMP_ID = trow.ITEM_COMP_ID
            });
        }
        detailRows.Add(new zenlaFen.Model.T_PUR_BILL_DET());
        calcNetAmtWithAddLess();
        fromChlnOrdr = false;
        showChallanList = false;

        StateHasChanged();
    }

    #endregion
    /// <summary>
    /// Empties the lists and column definitions when the component is disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        dataItems.Clear();
        recBaseTypes.Clear();
        payTypeList.Clear();
        searchViewRows.Clear();
        detailRows.Clear();
        curr_det.Clear();
        alRows.Clear();
        curr_al.Clear();

        bookList.Clear();
        partyList.Clear();
        agentList.Clear();


        itemGrpList.Clear();
        itemList.Clear();
        allItemList.Clear();
        uomList.Clear();

        taxSetup.Clear();

        detColumns.Clear();
        viewColumns.Clear();
        alColumns.Clear();
        GC.SuppressFinalize(this);
    }
}
