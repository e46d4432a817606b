/*
 * Provides the /salesopen page, where opening sale bills (T_SAL_BILL rows with IS_OPEN set) are
 * entered and browsed one record at a time. The render tree is built by hand: a pager wired to the
 * add, edit, save and cancel handlers, a search panel whose grid lists matching bills, and an
 * EditForm bound to bindRow. After the first render the component loads the combo lists, the grid
 * columns and any EntryID from the query string. PageChange then loads one bill by ID into
 * bindRow. Clicking a search row adds that bill's ID to dataItems so the pager can return to it.
 * EditClick snapshots bindRow into currRow, so Cancel can restore the bill and SaveClick can pass
 * both rows to the generated update SQL.
 */
namespace zenlaFen.Pages.Transactions;

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.Toast.Services;
using System.Data;

using System.Linq;
using System.Collections.Generic;
using valbemexBlazor.Controls;
using valbemexBlazor;
using valbemexCommon.Model;
using valbemexCommon;
using valbemexAccount.Model;
using zenlaFen.Model;
using Microsoft.Extensions.Localization;
using valbemexCommon.Resources;
using valbemexAccount;
using Blazored.Toast.Configuration;
using System.ComponentModel.DataAnnotations;



/// <summary>
/// The component implements IDisposable so its list fields are emptied when Blazor removes it.
/// </summary>
[Route("/salesopen")]
public class SaleOpen : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime _js { get; set; }
    [Inject]
    private IToastService tSrv { get; set; }
    [Inject]
    private IInventory_Services _dbInvtLst { get; set; }
    [Inject]
    private ICommon_Service _dbCmn { get; set; }
    [Inject]
    private IAccount_Services _dbAccLst { get; set; }


    [Inject]
    private ISqlDB _db { get; set; }
    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; }
    /// <summary>
    /// Starts true and is passed to the pager as Loading, so the pager shows that state until
    /// OnAfterRenderAsync has finished loading on the first render.
    /// </summary>
    bool loading = true;
    /// <summary>
    /// Grid height in pixels until the first render, when it is replaced by the browser dimension
    /// minus 500.
    /// </summary>
    int screenHeight = 450;
    /// <summary>
    /// OnInitialized replaces this default with a localized caption. It also prefixes the save
    /// toasts and the exception message in SaveClick.
    /// </summary>
    string title = "Sales Opening Entry";
    string delivery = "Delivery";
    /// <summary>
    /// Bill IDs the pager steps through, filled from EntryID and from search-row clicks. PageChange
    /// treats a nonzero first element of its array as a 1-based position in this list.
    /// </summary>
    List<int> dataItems = [];
    /// <summary>
    /// Snapshot of bindRow taken by EditClick. CancelClick restores from it, and SaveClick passes
    /// it to GetUpdateSql alongside bindRow.
    /// </summary>
    T_SAL_BILL currRow = new();
    /// <summary>
    /// Model of the EditForm. The handlers copy values into this same instance rather than
    /// assigning a new one, so the form keeps the object it was given.
    /// </summary>
    T_SAL_BILL bindRow = new();
    List<T_SAL_BILL> searchViewRows = [];
    List<DGColumn> viewColumns = [];
    /// <summary>
    /// Shown beside Due Days but not stored in bindRow. dueDaysChanged derives it from TRANS_DATE
    /// plus DUE_DAYS.
    /// </summary>
    DateTime dueDate;

    List<AccList> bookList = [];
    List<AccList> partyList = [];
    List<AccList> deliveryList = [];
    List<AccList> agentList = [];
    /// <summary>
    /// PageSize 1 makes the pager show one bill per page. The same object goes to the pager and to
    /// each input, and its PageStatus and PageLastStatus steer SaveClick and CancelClick.
    /// </summary>
    DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View};

    /// <summary>
    /// Search filters. A zero number, empty text or a default DateTime leaves that condition out of
    /// the WHERE clause SearchClick builds.
    /// </summary>
    string searchChr = "";
    int searchFromNo = 0;
    int searchToNo = 0;
    DateTime searchFromDate;
    DateTime searchToDate;
    short srchBookID = 0;
    /// <summary>
    /// Read from the query string, as in /salesopen?EntryID=57. A positive value becomes an entry
    /// of dataItems and is loaded after the first render.
    /// </summary>
    [SupplyParameterFromQuery]
    public int EntryID { get; set; }

    /// <summary>
    /// Sequence numbers are literal and unique across the whole tree so Blazor's diff can match
    /// frames between renders. A new element needs its own unused constant, never a number computed
    /// at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Width", "600px");
        // Pager fragment: navigation reaches PageChange as an int array, and the toolbar buttons
        // raise the add, edit, delete, save and cancel handlers of this component.
        builder.AddAttribute(3, "Pagination", (RenderFragment)(pb =>
        {
            pb.OpenComponent<Pagination<int>>(4);
            pb.AddComponentParameter(5, "DataItems", dataItems);
            pb.AddComponentParameter(6, "Paging", paging);
            pb.AddComponentParameter(7, "ShowInfo", false);
            pb.AddComponentParameter(8, "Loading", loading);
            pb.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            pb.AddComponentParameter(10, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            pb.AddComponentParameter(11, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            pb.AddComponentParameter(12, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
            pb.AddComponentParameter(13, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            pb.AddComponentParameter(14, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            pb.AddComponentParameter(15, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.Save | GridViewStatus.Cancel);
            pb.CloseComponent();
        }));
        // Search panel: a grid of matching bills in a three-row cell beside the search and eraser
        // buttons, with the book, entry range and date range filters beneath.
        builder.AddAttribute(16, "SearchContent", (RenderFragment)(sb =>
        {
            sb.OpenElement(17, "table");
            sb.AddAttribute(18, "style", "table-layout:fixed");
            sb.OpenElement(19, "tr");
            sb.OpenElement(20, "td");
            sb.AddAttribute(21, "rowspan", "3");
            sb.OpenComponent<DataGridComponent<T_SAL_BILL>>(22);
            sb.AddComponentParameter(23, "DataItems", searchViewRows);
            sb.AddComponentParameter(24, "Columns", viewColumns);
            sb.AddComponentParameter(25, "Height", screenHeight.ToString() + "px");
            sb.AddComponentParameter(26, "GVStatus", GridViewStatus.None);
            sb.AddComponentParameter(27, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            sb.AddComponentParameter(28, "OrderColumns", "2:asc");
            // A new DGPaging is created for the search grid on every render, separate from the
            // shared paging object used by the entry pager and inputs.
            sb.AddComponentParameter(29, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
            sb.CloseComponent();
            sb.CloseElement();
            sb.OpenElement(30, "td");
            sb.AddAttribute(31, "style", "align-content:center;");
            sb.OpenElement(32, "button");
            sb.AddAttribute(33, "class", "btn btn-primary");
            sb.AddAttribute(34, "type", "button");
            sb.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
            sb.AddMarkupContent(36, "<i class=\"bi bi-search\"></i>");
            sb.CloseElement();
            sb.OpenElement(37, "button");
            sb.AddAttribute(38, "class", "btn btn-secondary");
            sb.AddAttribute(39, "type", "button");
            sb.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
            sb.AddMarkupContent(41, "<i class=\"bi bi-eraser\"></i>");
            sb.CloseElement();
            sb.CloseElement();
            sb.CloseElement();
            sb.OpenElement(42, "tr");
            sb.OpenElement(43, "td");
            sb.OpenElement(44, "div");
            sb.AddAttribute(45, "class", "container");
            sb.AddAttribute(46, "style", "width:450px;");
            sb.OpenComponent<ValbemexCombo<short, AccList>>(47);
            sb.AddComponentParameter(48, "Name", "cmbSearchBook");
            sb.AddComponentParameter(49, "DataSource", bookList);
            sb.AddComponentParameter(50, "FieldValue", "ID");
            sb.AddComponentParameter(51, "FieldText", "ACC_NAME");
            sb.AddComponentParameter(52, "Caption", (string)localizer["Book"]);
            sb.AddComponentParameter(53, "Style", "width:80px|width:300px");
            sb.AddComponentParameter(54, "Value", srchBookID);
            // Each ValueChanged lambda writes the picked value back into its field, giving two-way
            // binding without @bind syntax.
            sb.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<short>(this, v => srchBookID = v));
            sb.CloseComponent();
            sb.AddMarkupContent(56, "<div style=\"height:20px;\"></div>");
            sb.OpenComponent<ValbemexText_From_ToNo>(57);
            sb.AddComponentParameter(58, "Name", "txtsearchNo");
            sb.AddComponentParameter(59, "Caption", "Entry");
            sb.AddComponentParameter(60, "ToCaption", "To");
            sb.AddComponentParameter(61, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
            sb.AddComponentParameter(62, "Text", searchChr);
            sb.AddComponentParameter(63, "TextChanged", EventCallback.Factory.Create<string>(this, v => searchChr = v));
            sb.AddComponentParameter(64, "Number", searchFromNo);
            sb.AddComponentParameter(65, "NumberChanged", EventCallback.Factory.Create<int>(this, v => searchFromNo = v));
            sb.AddComponentParameter(66, "Number2", searchToNo);
            sb.AddComponentParameter(67, "Number2Changed", EventCallback.Factory.Create<int>(this, v => searchToNo = v));
            sb.CloseComponent();
            sb.AddMarkupContent(68, "<div style=\"height:20px;\"></div>");
            sb.OpenComponent<ValbemexDate_From_To>(69);
            sb.AddComponentParameter(70, "Type", inputType.Date);
            sb.AddComponentParameter(71, "Name", "txtSearchDate");
            sb.AddComponentParameter(72, "Caption", "Date");
            sb.AddComponentParameter(73, "ToCaption", "To");
            sb.AddComponentParameter(74, "Style", "width:60px|width:135px|width:40px|width:135px");
            sb.AddComponentParameter(75, "Value", searchFromDate);
            sb.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchFromDate = v));
            sb.AddComponentParameter(77, "ToValue", searchToDate);
            sb.AddComponentParameter(78, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchToDate = v));
            sb.CloseComponent();
            sb.CloseElement();
            sb.CloseElement();
            sb.CloseElement();
            sb.CloseElement();
        }));
        builder.AddAttribute(79, "ChildContent", (RenderFragment)(cb =>
        {
            cb.OpenComponent<EditForm>(80);
            cb.AddComponentParameter(81, "Model", bindRow);
            // EditForm's ChildContent is a RenderFragment<EditContext>. The context argument is
            // not used, and every input binds directly to a bindRow member.
            cb.AddAttribute(82, "ChildContent", (RenderFragment<EditContext>)(context => fb =>
            {
                fb.OpenElement(83, "div");
                fb.AddAttribute(84, "class", "p-2 m-1");

                fb.OpenComponent<ValbemexCombo<short, AccList>>(85);
                fb.AddComponentParameter(86, "Name", "cmbBookId");
                fb.AddComponentParameter(87, "DataSource", bookList);
                fb.AddComponentParameter(88, "FieldValue", "ID");
                fb.AddComponentParameter(89, "FieldText", "ACC_NAME");
                fb.AddComponentParameter(90, "Caption", (string)localizer["Book"]);
                fb.AddComponentParameter(91, "Style", "width:100px|width:430px");
                fb.AddComponentParameter(92, "Required", true);
                fb.AddComponentParameter(93, "Paging", paging);
                fb.AddComponentParameter(94, "Value", bindRow.BOOK_ID);
                fb.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.BOOK_ID = v));
                fb.CloseComponent();

                fb.OpenComponent<ValbemexCombo<short, AccList>>(96);
                fb.AddComponentParameter(97, "Name", "cmbSupId");
                fb.AddComponentParameter(98, "DataSource", partyList);
                fb.AddComponentParameter(99, "FieldValue", "ID");
                fb.AddComponentParameter(100, "FieldText", "ACC_NAME");
                fb.AddComponentParameter(101, "Caption", (string)localizer["Customer"]);
                fb.AddComponentParameter(102, "Style", "width:100px|width:430px");
                fb.AddComponentParameter(103, "Required", true);
                fb.AddComponentParameter(104, "Paging", paging);
                fb.AddComponentParameter(105, "Value", bindRow.CUSTOMER_ID);
                fb.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.CUSTOMER_ID = v));
                fb.CloseComponent();

                fb.OpenComponent<ValbemexCombo<short, AccList>>(107);
                fb.AddComponentParameter(108, "Name", "cmbDELIVERY_ID");
                fb.AddComponentParameter(109, "DataSource", deliveryList);
                fb.AddComponentParameter(110, "FieldValue", "ID");
                fb.AddComponentParameter(111, "FieldText", "ACC_NAME");
                fb.AddComponentParameter(112, "Caption", delivery);
                fb.AddComponentParameter(113, "Style", "width:100px|width:430px");
                fb.AddComponentParameter(114, "Paging", paging);
                fb.AddComponentParameter(115, "Value", bindRow.DELIVERY_ID);
                fb.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.DELIVERY_ID = v));
                fb.CloseComponent();

                fb.OpenElement(117, "table");
                fb.OpenElement(118, "tr");
                fb.OpenElement(119, "td");
                fb.OpenComponent<ValbemexText_No>(120);
                fb.AddComponentParameter(121, "Name", "txtTRANS_CHR");
                fb.AddComponentParameter(122, "Caption", (string)localizer["Bill No."]);
                fb.AddComponentParameter(123, "Style", "width:100px|width:50px;text-align:center|width:90px;text-align:center;");
                fb.AddComponentParameter(124, "Required", true);
                fb.AddComponentParameter(125, "Paging", paging);
                fb.AddComponentParameter(126, "Text", bindRow.TRANS_CHR);
                fb.AddComponentParameter(127, "TextChanged", EventCallback.Factory.Create<string>(this, v => bindRow.TRANS_CHR = v));
                fb.AddComponentParameter(128, "Number", bindRow.TRANS_NO);
                fb.AddComponentParameter(129, "NumberChanged", EventCallback.Factory.Create<int>(this, v => bindRow.TRANS_NO = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.AddMarkupContent(130, "<td width=\"48px\"></td>");
                fb.OpenElement(131, "td");
                fb.OpenComponent<ValbemexDate>(132);
                fb.AddComponentParameter(133, "Type", inputType.Date);
                fb.AddComponentParameter(134, "Name", "txtTRANS_DATE");
                fb.AddComponentParameter(135, "Caption", (string)localizer["Date"]);
                fb.AddComponentParameter(136, "Style", "width:100px|width:140px");
                fb.AddComponentParameter(137, "Required", true);
                // Changing the bill date recomputes dueDate through dueDaysChanged, so the shown
                // due date follows the new date.
                fb.AddComponentParameter(138, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
                fb.AddComponentParameter(139, "Paging", paging);
                fb.AddComponentParameter(140, "Value", bindRow.TRANS_DATE);
                fb.AddComponentParameter(141, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => bindRow.TRANS_DATE = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.CloseElement();
                fb.CloseElement();

                fb.OpenElement(142, "table");
                fb.OpenElement(143, "tr");
                fb.OpenElement(144, "td");
                fb.OpenComponent<ValbemexText>(145);
                fb.AddComponentParameter(146, "Name", "txtSALE_REF_NO");
                fb.AddComponentParameter(147, "Caption", (string)localizer["Ref. No."]);
                fb.AddComponentParameter(148, "MaxLength", 15);
                fb.AddComponentParameter(149, "Style", "width:100px|width:140px");
                fb.AddComponentParameter(150, "Paging", paging);
                fb.AddComponentParameter(151, "Value", bindRow.SALE_REF_NO);
                fb.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.SALE_REF_NO = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.AddMarkupContent(153, "<td width=\"48px\"></td>");
                fb.OpenElement(154, "td");
                fb.OpenComponent<ValbemexNum<decimal>>(155);
                fb.AddComponentParameter(156, "Name", "txtTOT_NET_AMT");
                fb.AddComponentParameter(157, "Caption", (string)localizer["Amount"]);
                fb.AddComponentParameter(158, "Style", "width:100px|width:140px");
                fb.AddComponentParameter(159, "Required", true);
                fb.AddComponentParameter(160, "Paging", paging);
                fb.AddComponentParameter(161, "Value", bindRow.TOT_NET_AMT);
                fb.AddComponentParameter(162, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => bindRow.TOT_NET_AMT = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.CloseElement();
                fb.CloseElement();

                fb.OpenElement(163, "table");
                fb.OpenElement(164, "tr");
                fb.OpenElement(165, "td");
                fb.OpenComponent<ValbemexNum<short>>(166);
                fb.AddComponentParameter(167, "Name", "txtDUE_DAYS");
                fb.AddComponentParameter(168, "Caption", (string)localizer["Due Days"]);
                fb.AddComponentParameter(169, "Style", "width:100px|width:90px");
                // Changing Due Days likewise calls dueDaysChanged to recompute the due date shown
                // to the right.
                fb.AddComponentParameter(170, "ItemChanged", EventCallback.Factory.Create<object>(this, dueDaysChanged));
                fb.AddComponentParameter(171, "Paging", paging);
                fb.AddComponentParameter(172, "Value", bindRow.DUE_DAYS);
                fb.AddComponentParameter(173, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.DUE_DAYS = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.AddMarkupContent(174, "<td width=\"98\"></td>");
                fb.OpenElement(175, "td");
                fb.OpenComponent<ValbemexDate>(176);
                fb.AddComponentParameter(177, "Type", inputType.Date);
                fb.AddComponentParameter(178, "Name", "txtDueDate");
                fb.AddComponentParameter(179, "Caption", (string)localizer["Date"]);
                fb.AddComponentParameter(180, "Style", "width:100px|width:140px");
                fb.AddComponentParameter(181, "Paging", paging);
                // Bound to the dueDate field, not to bindRow. An edit here changes only the
                // displayed value, and the next dueDaysChanged call overwrites it.
                fb.AddComponentParameter(182, "Value", dueDate);
                fb.AddComponentParameter(183, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => dueDate = v));
                fb.CloseComponent();
                fb.CloseElement();
                fb.CloseElement();
                fb.CloseElement();

                fb.OpenComponent<ValbemexCombo<short, AccList>>(184);
                fb.AddComponentParameter(185, "Name", "cmbAgentId");
                fb.AddComponentParameter(186, "DataSource", agentList);
                fb.AddComponentParameter(187, "FieldValue", "ID");
                fb.AddComponentParameter(188, "FieldText", "ACC_NAME");
                fb.AddComponentParameter(189, "Caption", (string)localizer["Agent"]);
                fb.AddComponentParameter(190, "Style", "width:100px|width:430px");
                fb.AddComponentParameter(191, "Paging", paging);
                fb.AddComponentParameter(192, "Value", bindRow.AGENT_ID);
                fb.AddComponentParameter(193, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.AGENT_ID = v));
                fb.CloseComponent();

                fb.OpenComponent<ValbemexText>(194);
                fb.AddComponentParameter(195, "Caption", (string)localizer["Remarks"]);
                fb.AddComponentParameter(196, "Name", "txtRemarks");
                fb.AddComponentParameter(197, "Style", "width:100px|width:430px");
                fb.AddComponentParameter(198, "Paging", paging);
                fb.AddComponentParameter(199, "Value", bindRow.REMARKS);
                fb.AddComponentParameter(200, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.REMARKS = v));
                fb.CloseComponent();

                fb.CloseElement();
            }));
            cb.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// PageName is set on the shared paging object before the first render. The title and the
    /// Delivery caption are replaced with localized text here.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "salesopen";
        title = $"{localizer["Sales"]} {localizer["Opening"]}";
        delivery = localizer["Delivery"];
        base.OnInitialized();
    }
    /// <summary>
    /// Work that calls into JavaScript runs here, after the first render, where JS interop is
    /// available. The firstRender check keeps the loading and the AddRange of columns from
    /// repeating on later renders.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            loading = true;
            int[] dim = await _js.InvokeAsync<int[]>("getBrowserDimension");
            // The first returned dimension minus 500 becomes the grid height. A value of 950 gives
            // the 450px default.
            screenHeight = dim[0] - 500;
            string dd = await Common.GetValue("S_DATE", _js);
            // The search range defaults from the day before the S_DATE value, the date a new
            // opening bill takes, up to the current moment.
            searchFromDate = dd.toDateTime().AddDays(-1);
            searchToDate = DateTime.Now;
            bookList = await _dbAccLst.GetAccList(AccTypes.Sale, "", true);
            partyList = await _dbAccLst.GetAccList(AccTypes.DirectCustomer, "", true);
            deliveryList = await _dbAccLst.GetAccList(AccTypes.Warehouse, "", true);
            
            // A non-empty DELIVERY_AS sales default renames the Delivery caption and appends
            // store-area accounts after the warehouse accounts. Without it, only warehouses are
            // offered.
            var sDel = (await _dbCmn.GetDefValues("sales")).Find(x => x.NAME == "DELIVERY_AS");
            if (sDel != null && !sDel.VALUE.isEmpty())
            {
                delivery = sDel.VALUE;
                List<AccList> dels=await _dbAccLst.GetAccList(AccTypes.StoreArea,"",true);
                deliveryList.AddRange(dels);
            }
            agentList = await _dbAccLst.GetAccList(AccTypes.Agent, "", true);

            // Column names must match the properties SearchClick fills, including the BOOK_NAME
            // and CUSTOMER_NAME aliases from its joins.
            viewColumns.AddRange(new DGColumn[]
            {
               new DGColumn () { Name="TRANS_CHR",Caption=localizer["Bill Chr."],Width="50px" ,CellAlignment=CellAlignment.Center},
               new DGColumn () { Name="TRANS_NO",Caption=localizer["Bill No."],Width="90px",InputType=inputType.Numeric ,Format="N0",CellAlignment=CellAlignment.Center},
               new DGColumn () { Name="TRANS_DATE",Caption=localizer["Date"],Width="100px",InputType=inputType.Date ,Format="dd-MM-yyyy",CellAlignment=CellAlignment.Center},
               new DGColumn () { Name="BOOK_NAME",Caption=localizer["Book"],Width="230px"},
               new DGColumn () { Name="CUSTOMER_NAME",Caption=localizer["Customer"],Width="320px"},
               new DGColumn () { Name="TOT_NET_AMT",Caption=$"{localizer["Total"]} {localizer["Amount"]}",Width="100px",InputType=inputType.Numeric,Format="N2",CellAlignment=CellAlignment.Right},
               new DGColumn () { Name="SALE_REF_NO",Caption=localizer["Ref. No."],Width="150px",CellAlignment=CellAlignment.Center},
               new DGColumn () { Name="DUE_DAYS",Caption=localizer["Due Days"],Width="70px",InputType=inputType.Numeric,Format="N0",CellAlignment=CellAlignment.Center},
            });

            if (EntryID>0)
            {
                dataItems.Add(EntryID);
            }
            if (dataItems.Count > 0)
            {
                // pg[0] is a 1-based position, so {Count, lastId} loads the last ID. With EntryID
                // 57 and an empty list, pg is {1, 57} and PageChange reads dataItems[0], which is
                // 57.
                int[] pg = new int[] { dataItems.Count, dataItems[dataItems.Count - 1] };
                // PageChange is async void and not awaited, so loading is cleared below before the
                // bill arrives. PageChange calls StateHasChanged itself once bindRow is filled.
                PageChange(pg);
            }
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Clears the form for a new bill: blank values, the first book as default, and a bill date one
    /// day before S_DATE, matching the default search start. SaveClick also calls this after a
    /// NewAdd save to ready the next entry.
    /// </summary>
    private async void AddClick()
    {
        // In every use here the second argument's values go into the first, so bindRow is reset in
        // place and stays the form's model.
        _db.CopyClassValue(bindRow, new T_SAL_BILL());
        if (bookList.Count > 0)
        {
            bindRow.BOOK_ID = bookList[0].ID;
        }
        var d = (await Common.GetValue("S_DATE", _js)).toDateTime();
        bindRow.TRANS_DATE = d.AddDays(-1);
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Takes the pre-edit snapshot that CancelClick restores and that SaveClick passes as the old
    /// row.
    /// </summary>
    private void EditClick()
    {
        _db.CopyClassValue(currRow, bindRow);
    }

    /// <summary>
    /// Worked example: a TRANS_DATE of the 1st with DUE_DAYS 30 gives the 31st. DUE_DAYS 0 gives
    /// TRANS_DATE itself.
    /// </summary>
    private void dueDaysChanged()
    {
        dueDate=bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }
    /// <summary>
    /// Validates the entry unless the last action was Delete, gives new rows an ID, then runs one
    /// generated statement inside the Beging/End pair. The outcome is shown as a toast, and the
    /// numbered error list appears if validation fails.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;
            Dictionary<string, string> errs = [];
            // A delete needs no field checks, so validation and the duplicate lookup are skipped
            // for it.
            if (paging.PageLastStatus!=AEDVStatus.Delete)
            {

                if (!bindRow.TRANS_NO.isEmpty())
                {
                    // Looks for another opening bill with the same book, number and prefix. ID !=
                    // excludes the row being edited, and ISNULL on both sides makes a null and an
                    // empty TRANS_CHR compare equal.
                    int id = _db.ExecScaler<int>("SELECT ID FROM @YEAR.T_SAL_BILL WHERE ID != " + bindRow.ID + " AND TRANS_DATE IS NOT NULL " +
                    $"AND BOOK_ID = {bindRow.BOOK_ID.toSql("N", true)} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N", true)} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C", true)},'') AND IS_OPEN = 1");
                    if (id > 0)
                    {
                        // The error is keyed by the txtTRANS_CHR input name, and its message shows
                        // the prefix and number joined by a space.
                        errs.Add("txtTRANS_CHR", String.Format(localizer["{0} {1} already exist!"], localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO));
                    }
                }
               // From here on errs is whatever paging.IsValid returns for the collected errors.
               errs= paging.IsValid(errs);
            }
            if (errs.Count==0)
            {
                // Only a new row (ID below 1) gets an ID, and it is assigned before the SQL is
                // generated so the insert carries it.
                if (paging.PageLastStatus != AEDVStatus.Delete && bindRow.ID < 1)
                {
                    bindRow.ID= await _db.GetNewIDAsync("", "TRANS_ID", 1);
                }
                // The flag is set before the SQL is built, so the stored row is one the duplicate
                // check and the search query select.
                bindRow.IS_OPEN = true;
                _db.Beging();
                _db.AddSql(_db.GetUpdateSql<T_SAL_BILL>("@YEAR.[T_SAL_BILL]", paging.PageLastStatus, bindRow, currRow));
                // End returns an empty string on success. Any other text is the error message
                // shown below.
                string r = await _db.End();
                if (r.isEmpty())
                {
                    // After saving a new bill the page stays in NewAdd and AddClick blanks the
                    // form for the next one. Any other save returns to View.
                    if (paging.PageLastStatus == AEDVStatus.NewAdd)
                    {
                        paging.PageStatus = AEDVStatus.NewAdd;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                        AddClick();
                    }
                    else
                    {
                        paging.PageStatus = AEDVStatus.View;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                    }

                }
                else
                {
                    tSrv.ShowError(r);
                }

            }
            else
            {
                // Errors are numbered in order. Two errors A and B produce "1. A", a newline, "2.
                // B" and a newline.
                int i = 1;
                string msg = "";
                foreach (var err in errs)
                {
                    msg += i++ + ". " + err.Value + Environment.NewLine;
                }
                tSrv.ShowError(msg);
            }
            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // The catch block clears loading but does not call StateHasChanged, so the page shows
            // the change on its next render.
            tSrv.ShowError(title + " : " + ex.Message);
            loading = false;
        }
    }
    private void DeleteClick()
    {
    }

    /// <summary>
    /// Cancelling a new entry reloads the last bill in dataItems, if any. Cancelling an edit copies
    /// the currRow snapshot back. Both cases end in View.
    /// </summary>
    private void CancelClick()
    {
        if (paging.PageLastStatus==AEDVStatus.NewAdd)
        {
            if (dataItems.Count>0)
            {
                // The {0, 0, id} form makes PageChange load the ID in the third element rather
                // than a list position.
                PageChange(new int[] { 0, 0, dataItems[dataItems.Count - 1] });
            }
        }
        else if (paging.PageStatus==AEDVStatus.Edit)
        {
            _db.CopyClassValue(bindRow, currRow);
        }
        paging.PageStatus = AEDVStatus.View;
        StateHasChanged();
    }
    /// <summary>
    /// Builds the WHERE clause from the non-empty filters, appends it to the fixed IS_OPEN = 1
    /// condition and replaces the grid rows with the result.
    /// </summary>
    private async void SearchClick()
    {
        loading = true;
        StateHasChanged();
        string whr = "";
        if (srchBookID > 0)
        {
            whr += " AND S.BOOK_ID = " + srchBookID.ToString();
        }
        if (!searchChr.isEmpty())
        {
            whr += " AND S.TRANS_CHR = " + searchChr.toSql("C", true);
        }
        if (searchFromNo > 0)
        {
            whr += " AND S.TRANS_NO >= " + searchFromNo.ToString();
        }
        if (searchToNo > 0)
        {
            whr += " AND S.TRANS_NO <= " + searchToNo.ToString();
        }
        if (searchFromDate != default)
        {
            // Dates are written as yyyyMMdd literals, and the From bound uses only the date part,
            // so the whole first day is included.
            whr += " AND S.TRANS_DATE >= '" + searchFromDate.Date.ToString("yyyyMMdd") + "'";
        }
        if (searchToDate != default)
        {
            // The To bound is exclusive at midnight after the chosen day. A To value of the 15th
            // at 14:30 becomes "before the 16th", so bills from late on the 15th still match.
            whr += " AND S.TRANS_DATE < '" + searchToDate.Date.AddDays(1).ToString("yyyyMMdd") + "'";
        }
        
        // The LEFT JOINs keep bills whose book or customer has no M_ACCOUNT row; their name
        // columns come back null.
        string sql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[SALE_REF_NO], S.[DUE_DAYS], S.[TOT_NET_AMT], " +
            " B.ACC_NAME BOOK_NAME, C.ACC_NAME CUSTOMER_NAME, S.[BOOK_ID], S.[DELIVERY_ID] " +
            " FROM @YEAR.T_SAL_BILL As S " +
            " LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
            " LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
            " WHERE S.IS_OPEN = 1 " + whr;
        searchViewRows = await _db.GetDataAsync<T_SAL_BILL>(sql);
        loading = false;
        StateHasChanged();
    }

    private void SearchClearClick()
    {
       
    }
    /// <summary>
    /// Loads the clicked bill into the form and makes it reachable from the pager.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
        var row = e.Row as T_SAL_BILL;
        if (row == null) { return; }
        // The ID is added only if absent, so repeated clicks on one row do not create duplicate
        // pager pages.
        if (!dataItems.Contains(row.ID))
            dataItems.Add(row.ID);
        // The ID is in dataItems by now, so the early return in PageChange does not skip this
        // load.
        PageChange(new int[] { 0, 0, row.ID });

    }
    /// <summary>
    /// Array contract: a first element of 0 with at least three elements means "load the ID in
    /// element 2". Any other first element is a 1-based position in dataItems.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        // This returns even for calls that carry an explicit ID, so callers must add the ID to
        // dataItems first.
        if (dataItems == null || dataItems.Count < 1) { return; }
        int id = 0;
        if (aPage[0] == 0 && aPage.Length > 2)
        {
            id = aPage[2];
        }
        else
        {
            id = dataItems[aPage[0] - 1];
        }
        string sql = $"SELECT * FROM @YEAR.T_SAL_BILL WHERE ID = {id}";
        var tR = await _db.GetDataAsync<T_SAL_BILL>(sql);
        // If no row has that ID, the form is reset to a blank bill instead of keeping the previous
        // one.
        if (tR != null && tR.Count > 0)
        {
            _db.CopyClassValue(bindRow, tR[0]);
        }
        else
        {
            _db.CopyClassValue(bindRow, new T_SAL_BILL());
        }
        // Recomputes the due date for the newly loaded TRANS_DATE and DUE_DAYS.
        dueDaysChanged();
        StateHasChanged();

    }

    /// <summary>
    /// Empties the list fields when Blazor removes the component.
    /// </summary>
    void IDisposable.Dispose()
    {
        dataItems.Clear();
        searchViewRows.Clear();
        bookList.Clear();
        partyList.Clear();
        agentList.Clear();
        viewColumns.Clear();
        GC.SuppressFinalize(this);
    }
}
