/*
 * Runs the purchase order entry page: a header with book, supplier, agent, number, date, due days
 * and remarks, and a line grid that recomputes amounts and taxes as cells change. On first render
 * it reads the company state and a start date from the browser, loads the account, item, unit and
 * tax setup lists, and builds the grid columns from them. It then opens the order named by the
 * EntryID query value. The pager steps through dataItems, a list of order IDs, and PageChange
 * loads the header and lines for one ID into bindRow and detailRows. Add and edit keep snapshots
 * in currRow and curr_det, which SaveClick passes with the new values to build its SQL and
 * CancelClick restores. The search panel filters orders by date, number, prefix and month, and
 * opens the row that is clicked.
 */
using Blazored.Toast.Services;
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
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace zenlaFen.Pages.Transactions {

    /// <summary>
    /// The page is served at /purchaseorder, and a positive EntryID in the query string is opened
    /// once the first render has finished.
    /// </summary>
    [Route("/purchaseorder")]
    public class PurOrdrMst : ComponentBase, IDisposable {

        /// <summary>
        /// Used only to read values the browser keeps (STATE_ID and S_DATE) through Common.GetValue
        /// during the first render.
        /// </summary>
        [Inject] private IJSRuntime _js { get; set; } = default!;

        [Inject] private IToastService tSrv { get; set; } = default!;

        [Inject] private IInventory_Services _dbInvtLst { get; set; } = default!;

        [Inject] private ICommon_Service _dbCmnLst { get; set; } = default!;

        [Inject] private IAccount_Services _dbAccLst { get; set; } = default!;

        /// <summary>
        /// Runs every query on this page, including the batch that SaveClick queues with Beging,
        /// AddSql and End, and supplies new IDs and suggested order numbers.
        /// </summary>
        [Inject] private ISqlDB _db { get; set; } = default!;

        [Inject] private IStringLocalizer<Resource> localizer { get; set; } = default!;

        /// <summary>
        /// Replaced with a localized caption in OnInitialized; it heads the form and begins every
        /// success or error toast.
        /// </summary>
        private string title = "Purchase Order Entry";

        /// <summary>
        /// Order IDs that the pager steps through. PageChange turns a 1-based page number into an
        /// ID from this list, SaveClick adds or removes IDs, and a search row is added when it is
        /// opened.
        /// </summary>
        private List<int> dataItems = new List<int>();

        /// <summary>
        /// Passed to the pager. It stays true until the first render has loaded its lists and
        /// columns, and SaveClick and SearchClick set it again while they run.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Read from the query string. A value above zero is added to dataItems during the first
        /// render, so that order is the first one shown.
        /// </summary>
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }

        /// <summary>
        /// Model of the EditForm and source of every header control. Handlers overwrite its values
        /// in place and never assign a new object, so the form and its controls keep the same
        /// instance.
        /// </summary>
        private T_PUR_ORDR bindRow = new T_PUR_ORDR();
        /// <summary>
        /// Snapshot taken by EditClick. SaveClick passes it to GetUpdateSql as the row before
        /// editing, and CancelClick copies it back into bindRow.
        /// </summary>
        private T_PUR_ORDR currRow = new T_PUR_ORDR();

        private List<T_PUR_ORDR> itemViewRows = new List<T_PUR_ORDR>();
        /// <summary>
        /// Rows in the search grid, replaced as a whole by each SearchClick.
        /// </summary>
        private List<T_PUR_ORDR> searchViewRows = new List<T_PUR_ORDR>();

        /// <summary>
        /// Lines of the order being shown or edited, bound to detGrid. PageChange replaces it,
        /// AddClick empties it, and SaveClick numbers, links and totals it.
        /// </summary>
        private List<T_PUR_ORDR_DET> detailRows = new List<T_PUR_ORDR_DET>();
        /// <summary>
        /// Snapshot of the lines, taken by AddClick and EditClick. It is the 'before' side of the
        /// line SQL in SaveClick and what CancelClick restores after an edit.
        /// </summary>
        private List<T_PUR_ORDR_DET> curr_det = new List<T_PUR_ORDR_DET>();

        private List<AccList> bookList = new List<AccList>();
        /// <summary>
        /// Suppliers followed by customers, so either kind of account can be chosen in the supplier
        /// combo.
        /// </summary>
        private List<AccList> partyList = new List<AccList>();
        private List<AccList> agentList = new List<AccList>();
        private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        /// <summary>
        /// Items offered in the item column. It starts as the same list as allItemList and is
        /// replaced by a filtered list when a line's group changes.
        /// </summary>
        private List<M_ITEM> itemList = new List<M_ITEM>();
        /// <summary>
        /// Full item list. Item defaults are looked up here, and PageChange uses it to reset the
        /// item column.
        /// </summary>
        private List<M_ITEM> allItemList = new List<M_ITEM>();
        /// <summary>
        /// Units for the Rate On column. setTotalValue also reads them to decide which quantity is
        /// priced and how it is divided.
        /// </summary>
        private List<M_UOM> uomList = new List<M_UOM>();
        /// <summary>
        /// Tax setup rows for the 'purchase' menu, in INDEX_NO order. Rows with SHOW_IN "D" add a
        /// percent column and an amount column to the line grid.
        /// </summary>
        private List<M_TAX_SETUP> taxSetup = new List<M_TAX_SETUP>();

        /// <summary>
        /// Shared by the pager and every input control. PageSize 1 shows one order at a time, and
        /// PageLastStatus tells SaveClick and CancelClick whether an insert, edit or delete is in
        /// progress.
        /// </summary>
        private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
        private List<DGColumn> detColumns = new List<DGColumn>();
        private List<DGColumn> viewColumns = new List<DGColumn>();
        private List<DGColumn> alColumns = new List<DGColumn>();

        /// <summary>
        /// Search bounds. A zero number or a default date adds no condition in SearchClick.
        /// </summary>
        private int searchFromNo;
        private int searchToNo;
        private DateTime searchFromDate;
        private DateTime searchToDate;

        /// <summary>
        /// Builds the markup in code and hands ValbemexForm three fragments: the pager toolbar, the
        /// search panel and the entry form. Each sequence number belongs to one place in the
        /// source, and Blazor matches nodes by these numbers when it compares renders, so a reused
        /// number must stay at the same call inside a loop.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "95%");
            // The toolbar takes the list of IDs and the shared paging state, and its buttons call
            // the matching handlers below.
            builder.AddAttribute(3, "Pagination", (RenderFragment)(pager => {
                pager.OpenComponent<Pagination<int>>(4);
                pager.AddComponentParameter(5, "DataItems", dataItems);
                pager.AddComponentParameter(6, "Paging", paging);
                pager.AddComponentParameter(7, "ShowInfo", false);
                pager.AddComponentParameter(8, "Loading", loading);
                pager.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                pager.AddComponentParameter(10, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
                pager.AddComponentParameter(11, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
                pager.AddComponentParameter(12, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
                pager.AddComponentParameter(13, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
                pager.AddComponentParameter(14, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
                pager.AddComponentParameter(15, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
                // Flags that choose which toolbar actions are offered.
                pager.AddComponentParameter(16, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.Insert | GridViewStatus.Print);
                pager.CloseComponent();
            }));
            // The search panel's inputs only write into the search fields. The query runs when the
            // search button or a month button is clicked.
            builder.AddAttribute(17, "SearchContent", (RenderFragment)(search => {
                search.OpenElement(18, "table");
                search.AddAttribute(19, "style", "table-layout:fixed");
                search.OpenElement(20, "tr");
                search.OpenElement(21, "td");
                search.AddAttribute(22, "style", "align-content:center;");
                search.OpenElement(23, "div");
                search.AddAttribute(24, "class", "container");
                search.OpenElement(25, "div");
                search.AddAttribute(26, "class", "row");

                search.OpenElement(27, "div");
                search.AddAttribute(28, "class", "col-4");
                search.OpenComponent<ValbemexDate_From_To>(29);
                search.AddComponentParameter(30, "Type", inputType.date);
                search.AddComponentParameter(31, "Name", "txtSearchDate");
                search.AddComponentParameter(32, "Caption", $"{localizer["Date"]}");
                search.AddComponentParameter(33, "ToCaption", $"{localizer["To"]}");
                search.AddComponentParameter(34, "Style", "width:80px|width:120px|width:40px|width:120px");
                search.AddComponentParameter(35, "Value", searchFromDate);
                search.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchFromDate = value));
                search.AddComponentParameter(37, "ToValue", searchToDate);
                search.AddComponentParameter(38, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchToDate = value));
                search.CloseComponent();
                search.CloseElement();

                search.OpenElement(39, "div");
                search.AddAttribute(40, "class", "col-5");
                search.OpenComponent<ValbemexText_From_ToNo>(41);
                search.AddComponentParameter(42, "Name", "txtsearchNo");
                search.AddComponentParameter(43, "Caption", $"{localizer["Order"]} {localizer["No."]}");
                search.AddComponentParameter(44, "ToCaption", $"{localizer["To"]}");
                search.AddComponentParameter(45, "Style", "width:100px|width:50px|width:110px|width:40px|width:110px");
                // searchChr is the order prefix. SearchClick matches it exactly when it is not
                // empty.
                search.AddComponentParameter(46, "Text", searchChr);
                search.AddComponentParameter(47, "TextChanged", EventCallback.Factory.Create<string>(this, value => searchChr = value));
                search.AddComponentParameter(48, "Number", searchFromNo);
                search.AddComponentParameter(49, "NumberChanged", EventCallback.Factory.Create<int>(this, value => searchFromNo = value));
                search.AddComponentParameter(50, "Number2", searchToNo);
                search.AddComponentParameter(51, "Number2Changed", EventCallback.Factory.Create<int>(this, value => searchToNo = value));
                search.CloseComponent();
                search.CloseElement();

                search.OpenElement(52, "div");
                search.AddAttribute(53, "class", "col-2");
                search.OpenElement(54, "button");
                search.AddAttribute(55, "class", "btn btn-primary");
                search.AddAttribute(56, "type", "button");
                search.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
                search.AddMarkupContent(58, "<i class=\"bi bi-search\"></i>");
                search.CloseElement();
                search.OpenElement(59, "button");
                search.AddAttribute(60, "class", "btn btn-secondary");
                search.AddAttribute(61, "type", "button");
                search.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
                search.AddMarkupContent(63, "<i class=\"bi bi-eraser\"></i>");
                search.CloseElement();
                search.CloseElement();

                search.OpenElement(64, "div");
                search.AddAttribute(65, "class", "col-4");
                // The twelve month buttons are listed from 4 to 12 and then 1 to 3. foreach gives
                // each pass its own month variable, so each button's lambda passes its own month
                // to mnthClick.
                foreach (var month in new[] { "4", "5", "6", "7", "8", "9", "10", "11", "12", "1", "2", "3" }) {
                    search.OpenElement(66, "button");
                    // The button whose text equals srchMnth is drawn filled, which shows the month
                    // filter currently applied.
                    search.AddAttribute(67, "class", "btn " + (srchMnth.Equals(month) ? "btn-primary" : "btn-outline-primary") + " p-0 m-0");
                    search.AddAttribute(68, "type", "button");
                    search.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(month)));
                    search.AddAttribute(70, "style", "width:25px;");
                    search.AddContent(71, month);
                    search.CloseElement();
                }
                search.CloseElement();

                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();

                search.OpenElement(72, "tr");
                search.OpenElement(73, "td");
                // Results grid without edit actions. Clicking a row calls onSearchRowClick, which
                // opens that order in the form.
                search.OpenComponent<DataGridComponent<T_PUR_ORDR>>(74);
                search.AddComponentParameter(75, "DataItems", searchViewRows);
                search.AddComponentParameter(76, "Columns", viewColumns);
                search.AddComponentParameter(77, "Height", "560px");
                search.AddComponentParameter(78, "GVStatus", GridViewStatus.None);
                search.AddComponentParameter(79, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
                search.AddComponentParameter(80, "OrderColumns", "2:asc");
                search.AddComponentParameter(81, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
                search.CloseComponent();
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
            }));
            builder.AddAttribute(82, "ChildContent", (RenderFragment)(form => {
                form.OpenComponent<EditForm>(83);
                form.AddComponentParameter(84, "Model", bindRow);
                // Every control below is bound to bindRow and receives paging, and ValueChanged
                // writes each edit straight into bindRow.
                form.AddAttribute(85, "ChildContent", (RenderFragment<EditContext>)(context => entry => {
                    entry.OpenElement(86, "table");
                    entry.AddAttribute(87, "class", "table table-bordered");
                    entry.AddAttribute(88, "style", "table-layout:fixed;");
                    entry.OpenElement(89, "thead");
                    entry.OpenElement(90, "tr");

                    entry.OpenElement(91, "th");
                    // Changing the book calls bookChanged, which asks for a new suggested number
                    // for that book.
                    entry.OpenComponent<ValbemexCombo<short, AccList>>(92);
                    entry.AddComponentParameter(93, "Name", "cmbBookId");
                    entry.AddComponentParameter(94, "DataSource", bookList);
                    entry.AddComponentParameter(95, "FieldValue", "ID");
                    entry.AddComponentParameter(96, "FieldText", "ACC_NAME");
                    entry.AddComponentParameter(97, "Caption", $"{localizer["Book"]}");
                    entry.AddComponentParameter(98, "Style", "width:80px|width:380px");
                    entry.AddComponentParameter(99, "ItemChanged", EventCallback.Factory.Create<object>(this, bookChanged));
                    entry.AddComponentParameter(100, "Required", true);
                    entry.AddComponentParameter(101, "Paging", paging);
                    entry.AddComponentParameter(102, "Value", bindRow.BOOK_ID);
                    entry.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.BOOK_ID = value));
                    entry.CloseComponent();
                    // Changing the supplier calls partyChanged, which records whether the party is
                    // in the company's state. cellValidated uses that to choose taxes.
                    entry.OpenComponent<ValbemexCombo<short, AccList>>(104);
                    entry.AddComponentParameter(105, "Name", "cmbSupId");
                    entry.AddComponentParameter(106, "DataSource", partyList);
                    entry.AddComponentParameter(107, "FieldValue", "ID");
                    entry.AddComponentParameter(108, "FieldText", "ACC_NAME");
                    entry.AddComponentParameter(109, "Caption", $"{localizer["Supplier"]}");
                    entry.AddComponentParameter(110, "Style", "width:80px|width:380px");
                    entry.AddComponentParameter(111, "ItemChanged", EventCallback.Factory.Create<object>(this, partyChanged));
                    entry.AddComponentParameter(112, "Required", true);
                    entry.AddComponentParameter(113, "Paging", paging);
                    entry.AddComponentParameter(114, "Value", bindRow.SUPPLIER_ID);
                    entry.AddComponentParameter(115, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.SUPPLIER_ID = value));
                    entry.CloseComponent();
                    entry.OpenComponent<ValbemexCombo<short, AccList>>(116);
                    entry.AddComponentParameter(117, "Name", "cmbAgentId");
                    entry.AddComponentParameter(118, "DataSource", agentList);
                    entry.AddComponentParameter(119, "FieldValue", "ID");
                    entry.AddComponentParameter(120, "FieldText", "ACC_NAME");
                    entry.AddComponentParameter(121, "Caption", $"{localizer["Agent"]}");
                    entry.AddComponentParameter(122, "Style", "width:80px|width:380px");
                    entry.AddComponentParameter(123, "Paging", paging);
                    entry.AddComponentParameter(124, "Value", bindRow.AGENT_ID);
                    entry.AddComponentParameter(125, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.AGENT_ID = value));
                    entry.CloseComponent();
                    entry.CloseElement();

                    entry.OpenElement(126, "th");
                    entry.OpenElement(127, "table");
                    entry.OpenElement(128, "tr");
                    entry.OpenElement(129, "td");
                    // The control holds both the prefix (TRANS_CHR) and the number (TRANS_NO). A
                    // prefix change runs txt_TRANS_NO_Change with the new text, which replaces the
                    // number with a suggestion for that prefix.
                    entry.OpenComponent<ValbemexText_No>(130);
                    entry.AddComponentParameter(131, "Name", "txtTRANS_CHR");
                    entry.AddComponentParameter(132, "Caption", $"{localizer["Order"]} {localizer["No."]}");
                    entry.AddComponentParameter(133, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_TRANS_NO_Change));
                    entry.AddComponentParameter(134, "Style", "width:110px|width:50px;text-align:center|width:90px;text-align:center;");
                    entry.AddComponentParameter(135, "Required", true);
                    entry.AddComponentParameter(136, "Paging", paging);
                    entry.AddComponentParameter(137, "Text", bindRow.TRANS_CHR);
                    entry.AddComponentParameter(138, "TextChanged", EventCallback.Factory.Create<string>(this, value => bindRow.TRANS_CHR = value));
                    entry.AddComponentParameter(139, "Number", bindRow.TRANS_NO);
                    entry.AddComponentParameter(140, "NumberChanged", EventCallback.Factory.Create<int>(this, value => bindRow.TRANS_NO = value));
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.OpenElement(141, "td");
                    entry.AddAttribute(142, "class", "px-3");
                    entry.OpenComponent<ValbemexDate>(143);
                    entry.AddComponentParameter(144, "Type", inputType.date);
                    entry.AddComponentParameter(145, "Name", "txtTRANS_DATE");
                    entry.AddComponentParameter(146, "Caption", $"{localizer["Date"]}");
                    entry.AddComponentParameter(147, "Style", "width:80px|width:140px");
                    entry.AddComponentParameter(148, "Required", true);
                    // A new order date runs dueDaysChanged, so the due date follows it.
                    entry.AddComponentParameter(149, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
                    entry.AddComponentParameter(150, "Paging", paging);
                    entry.AddComponentParameter(151, "Value", bindRow.TRANS_DATE);
                    entry.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TRANS_DATE = value));
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.CloseElement();
                    entry.CloseElement();

                    entry.OpenComponent<ValbemexText>(153);
                    entry.AddComponentParameter(154, "Name", "txtORDER_REF_NO");
                    entry.AddComponentParameter(155, "Caption", $"{localizer["Ref. No."]}");
                    entry.AddComponentParameter(156, "MaxLength", 15);
                    entry.AddComponentParameter(157, "Style", "width:110px|width:140px");
                    entry.AddComponentParameter(158, "Paging", paging);
                    entry.AddComponentParameter(159, "Value", bindRow.ORDER_REF_NO);
                    entry.AddComponentParameter(160, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.ORDER_REF_NO = value));
                    entry.CloseComponent();

                    entry.OpenElement(161, "table");
                    entry.OpenElement(162, "tr");
                    entry.OpenElement(163, "td");
                    // Changing due days also runs dueDaysChanged.
                    entry.OpenComponent<ValbemexNum<short>>(164);
                    entry.AddComponentParameter(165, "Caption", $"{localizer["Due Days"]}");
                    entry.AddComponentParameter(166, "Style", "width:110px|width:90px");
                    entry.AddComponentParameter(167, "ItemChanged", EventCallback.Factory.Create<object>(this, dueDaysChanged));
                    entry.AddComponentParameter(168, "Paging", paging);
                    entry.AddComponentParameter(169, "Value", bindRow.DUE_DAYS);
                    entry.AddComponentParameter(170, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DUE_DAYS = value));
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.OpenElement(171, "td");
                    entry.AddAttribute(172, "class", "px-3");
                    entry.OpenComponent<ValbemexDate>(173);
                    entry.AddComponentParameter(174, "Type", inputType.date);
                    entry.AddComponentParameter(175, "Name", "txtDueDate");
                    entry.AddComponentParameter(176, "Caption", $"{localizer["Date"]}");
                    entry.AddComponentParameter(177, "Style", "width:80px|width:140px");
                    entry.AddComponentParameter(178, "Paging", paging);
                    // dueDate is a page field, not part of bindRow. It is computed from the order
                    // date and due days, and editing it here changes only that field.
                    entry.AddComponentParameter(179, "Value", dueDate);
                    entry.AddComponentParameter(180, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dueDate = value));
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.CloseElement();
                    entry.CloseElement();
                    entry.CloseElement();
                    entry.CloseElement();

                    entry.OpenElement(181, "tr");
                    entry.OpenElement(182, "th");
                    entry.AddAttribute(183, "colspan", "2");
                    // Line grid. Each edited cell runs cellValidated, columns with FooterText SUM
                    // show totals in the footer, and MinRowRequire keeps at least one line.
                    entry.OpenComponent<DataGridComponent<T_PUR_ORDR_DET>>(184);
                    entry.AddComponentParameter(185, "Name", "detGrid");
                    entry.AddComponentParameter(186, "DataItems", detailRows);
                    entry.AddComponentParameter(187, "Columns", detColumns);
                    entry.AddComponentParameter(188, "Height", "200px");
                    entry.AddComponentParameter(189, "Width", "100%");
                    entry.AddComponentParameter(190, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                    entry.AddComponentParameter(191, "Searching", false);
                    entry.AddComponentParameter(192, "Ordering", false);
                    entry.AddComponentParameter(193, "FooterVisible", true);
                    entry.AddComponentParameter(194, "EditAt", rowEditAt.Bottom);
                    entry.AddComponentParameter(195, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.Insert);
                    entry.AddComponentParameter(196, "MinRowRequire", 1);
                    entry.AddComponentParameter(197, "Paging", paging);
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.CloseElement();

                    entry.OpenElement(198, "tr");
                    entry.OpenElement(199, "th");
                    entry.AddAttribute(200, "style", "vertical-align:top");
                    entry.OpenComponent<ValbemexText>(201);
                    entry.AddComponentParameter(202, "Caption", $"{localizer["Remarks"]}");
                    entry.AddComponentParameter(203, "Name", "txtRemarks");
                    entry.AddComponentParameter(204, "Style", "width:80px|width:410px");
                    entry.AddComponentParameter(205, "Paging", paging);
                    entry.AddComponentParameter(206, "Value", bindRow.REMARKS);
                    entry.AddComponentParameter(207, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.REMARKS = value));
                    entry.CloseComponent();
                    entry.CloseElement();
                    entry.AddMarkupContent(208, "<th></th>");
                    entry.CloseElement();

                    entry.CloseElement();
                    entry.CloseElement();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets the page name the shared paging state carries and localizes the title. Data loading
        /// waits for OnAfterRenderAsync.
        /// </summary>
        protected override void OnInitialized() {

            paging.PageName = "purchaseorder";
            title = $"{localizer["Purchase"]} {localizer["Order"]}";
            base.OnInitialized();
        }

        /// <summary>
        /// Loads every lookup list that the combos and grid columns use, one query after another.
        /// It must finish before the columns are built, because the columns take these lists as
        /// their data sources.
        /// </summary>
        private async Task LoadData() {

            bookList = await _dbAccLst.GetAccList(AccTypes.BookLabel, "", true);
            partyList = await _dbAccLst.GetAccList(AccTypes.Supplier, "", true);
            var cusList = await _dbAccLst.GetAccList(AccTypes.Customer, "", true);
            // Customers are appended after suppliers, so the supplier combo offers both.
            partyList.AddRange(cusList);
            agentList = await _dbAccLst.GetAccList(AccTypes.Agent, "", true);

            itemGrpList = await _dbInvtLst.GetItemGroupList(true);
            var items = await _dbInvtLst.GetItemList(0, true, "");
            // Both fields point at one list until a group change gives itemList a filtered copy.
            itemList = allItemList = items;
            uomList = await _dbInvtLst.GetUOMList();
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'purchase' ORDER BY INDEX_NO;");
        }

        /// <summary>
        /// Runs its setup once, on the first render. Browser values can be read through JS interop
        /// only after a render, and every column is built after LoadData because the list columns
        /// hold references to the loaded lists.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender) {
            if (firstRender) {
                loading = true;
                var stateId = await valbemexBlazor.Common.GetValue("STATE_ID", _js, "");
                // The company's state ID. partyChanged compares each supplier's STATE_ID against
                // it, and it stays 0 until this point.
                nCmpStateId = stateId.toInteger();
                // The search range starts at the stored S_DATE and ends at the current time.
                searchFromDate = (await valbemexBlazor.Common.GetValue("S_DATE", _js, "")).toDateTime();
                searchToDate = DateTime.Now;
                await LoadData();

                viewColumns.AddRange([
                    new DGColumn() { Name = "TRANS_CHR", Caption = $"{localizer["Order"]} {localizer["Chr."]}", Width = "50px", CellAlignment = CellAlignment.MiddleCenter },
                    new DGColumn() { Name = "TRANS_NO", Caption = $"{localizer["Order"]} {localizer["No."]}", Width = "90px", InputType = inputType.number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                    new DGColumn() { Name = "TRANS_DATE", Caption = $"{localizer["Date"]}", Width = "100px", InputType = inputType.date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter },
                    new DGColumn() { Name = "BOOK_NAME", Caption = $"{localizer["Book"]}", Width = "240px" },
                    new DGColumn() { Name = "SUPPLIER_NAME", Caption = $"{localizer["Supplier"]}", Width = "330px" },
                    new DGColumn() { Name = "DUE_DAYS", Caption = $"{localizer["Due Days"]}", Width = "70px", InputType = inputType.number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                    new DGColumn() { Name = "TOT_NET_AMT", Caption = $"{localizer["Total"]} {localizer["Amount"]}", Width = "100px", InputType = inputType.number, Format = "N2", CellAlignment = CellAlignment.MiddleRight },
                ]);

                detColumns.AddRange([
                    new DGColumn() { Name = "SR_NO", Caption = $"{localizer["Sr."]}", Width = "40px", AllowEdit=false, CellAlignment = CellAlignment.MiddleCenter },
                    new DGColumn() { Name = "ITEM_GRP_ID", Caption = $"{localizer["Item Category"]}", InputType = inputType.List, DataSource = itemGrpList, ValueMember = "ID", DisplayMember = "ITEM_GROUP", Width = "150px" },
                    new DGColumn() { Name = "ITEM_ID", Caption = $"{localizer["Item Name"]}", InputType = inputType.List, DataSource = itemList, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required = true },
                    new DGColumn() { Name = "QTY1", Caption = $"{localizer["Piece"]}", Width = "80px", InputType= inputType.number, Format = "N0" },
                    new DGColumn() { Name = "QTY2", Caption = $"{localizer["Weight"]}/{localizer["Meter"]}", InputType= inputType.number, Format = "N3" },
                    new DGColumn() { Name = "RATE", Caption = $"{localizer["Rate"]}", InputType= inputType.number, Format = "N2" },
                    new DGColumn() { Name = "RATE_ON", Caption = $"{localizer["Rate On"]}", Width = "120px", InputType = inputType.List, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                    new DGColumn() { Name = "AMOUNT", Caption = $"{localizer["Amount"]}", Width = "140px", InputType= inputType.number, Format = "N2", FooterText = "SUM" },
                ]);
                // Each tax setup row shown on lines adds a percent column and an amount column
                // named after its DB_FIELD_NAME. For example, a row whose DB_FIELD_NAME is TAX1
                // gives TAX1_PER and TAX1_AMT, the names that cellValidated and setTotalValue
                // handle. NET_AMOUNT is added only when at least one such row exists.
                var tsList = taxSetup.FindAll(x => x.SHOW_IN == "D");
                if (tsList.Count > 0) {
                    foreach (var st in tsList) {
                        detColumns.Add(new DGColumn() { Name = st.DB_FIELD_NAME + "_PER", Caption = localizer[st.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.number, Format = "N2" });
                        detColumns.Add(new DGColumn() { Name = $"{st.DB_FIELD_NAME}_AMT", Caption = $"{localizer[st.AL_CAPTION]} ({st.AL_TYPE}₹)", Width = "100px", InputType = inputType.number, Format = "N2", FooterText = "SUM" });
                    }
                    detColumns.Add( new DGColumn() { Name = "NET_AMOUNT", Caption = $"{localizer["Net Amount"]}", Width = "140px", InputType = inputType.number, Format = "N2", FooterText = "SUM" } );
                }
                // Clears only the list that FindAll returned. taxSetup keeps its rows.
                tsList.Clear();

                alColumns.AddRange([
                    new DGColumn() { Name = "AL_CAPTION", Caption = $"{localizer["Caption"]}", Width = "150px" },
                    new DGColumn() { Name = "AL_TYPE", Caption = "+/-", Width = "35px" },
                    new DGColumn() { Name = "AL_PER", Caption = "%", Width = "50px" },
                    new DGColumn() { Name = "AL_AMT", Caption = $"{localizer["Amount"]}", Width = "150px" },
                ]);

                if (EntryID > 0) {
                    dataItems.Add(EntryID);
                }

                // Opens the last ID in the list. For dataItems {57}, ipage is {1, 57}, and
                // PageChange reads dataItems[1 - 1], which is 57.
                if (dataItems.Count > 0) {
                    int[] ipage = { dataItems.Count, dataItems[^1] };
                    PageChange(ipage);
                }
                loading = false;
                // Needed because the data loaded in this handler does not trigger a new render by
                // itself.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Starts a new order. bindRow is blanked in place, the lines are saved to curr_det and
        /// then cleared, and the first book is chosen when there is one. A number is suggested for
        /// an empty prefix, and the date is set to today. The suggested number arrives when its
        /// query returns, because that handler re-renders on its own.
        /// </summary>
        private void AddClick() {
            _db.CopyClassValue(bindRow, new T_PUR_ORDR());
            curr_det = _db.CopyClass<T_PUR_ORDR_DET>(detailRows);
            detailRows.Clear();
            if (bookList.Count > 0) {
                bindRow.BOOK_ID = bookList[0].ID;
            }
            var e = new ChangeEventArgs() { Value = "" };
            txt_TRANS_NO_Change(e);
            bindRow.TRANS_DATE = DateTime.Now.Date;
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Saves the header and lines before editing starts, so SaveClick can compare old and new
        /// values and CancelClick can restore them.
        /// </summary>
        private void EditClick() {
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass<T_PUR_ORDR_DET>(detailRows);
        }

        /// <summary>
        /// Suggests a number for the current book and the given prefix. A missing value on either
        /// side is compared as empty through ISNULL. The number GetMaxNoAsync returns replaces
        /// TRANS_NO, and the handler re-renders itself because callers do not await it.
        /// </summary>
        private async void txt_TRANS_NO_Change(ChangeEventArgs arg) {

            var _sWhre = $"BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({arg?.Value?.toSql()},'')";
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_ORDR", "TRANS_NO", _sWhre);
            StateHasChanged();
        }

        /// <summary>
        /// Due date is the order date plus DUE_DAYS, so DUE_DAYS 0 gives the order date itself. It
        /// runs when either value changes and whenever an order is loaded.
        /// </summary>
        private void dueDaysChanged() {
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
        }

        private DateTime dueDate = DateTime.Now.Date;
        int nCmpStateId = 0;
        /// <summary>
        /// Asks for a number for the new book with an empty prefix, whatever prefix is typed at
        /// that moment.
        /// </summary>
        private void bookChanged() {
            var e = new ChangeEventArgs() { Value = "" };
            txt_TRANS_NO_Change(e);
        }
        /// <summary>
        /// True when the chosen party's STATE_ID equals nCmpStateId. cellValidated uses it to pick
        /// TAX1 and TAX2 or else TAX3 for a new item.
        /// </summary>
        bool equalState = false;
        /// <summary>
        /// A null row returns at once and leaves equalState as it was. This also happens when
        /// PageChange finds no party for the loaded SUPPLIER_ID.
        /// </summary>
        private void partyChanged(object? row) {
            if (row == null) return;
            var m = (AccList)row;
            equalState = (nCmpStateId == m.STATE_ID);
        }

        private void PrintClick() {
        }

        /// <summary>
        /// Runs after a line cell is edited and recomputes the parts of that line that depend on
        /// it. Rows that are not order lines are ignored.
        /// </summary>
        private void cellValidated(sColumnEventArg e) {

            if (e.Row is not T_PUR_ORDR_DET row) return;
            switch (e.Column.Name) {
                case "ITEM_GRP_ID":
                    // Narrows the item column to the chosen group and the items the lines already
                    // hold, which the other lines still show. The column's DataSource is replaced,
                    // because it holds its own reference to a list.
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID || detailRows.Exists(d => d.ITEM_ID == x.ID));
                    detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                    break;
                // Fills a new item's defaults: the buying rate, the unit, and the tax and add/less
                // percentages. It then zeroes every derived amount so setTotalValue builds them
                // again from the new values.
                case "ITEM_ID":
                    // The lookup uses the full list, so an item's defaults load whatever group the
                    // item column is narrowed to.
                    var itemRow = allItemList.Find(x => x.ID == row.ITEM_ID);
                    if (itemRow != null) {
                        row.RATE = itemRow.BUY_RATE;
                        row.RATE_ON = itemRow.UNIT_ID;
                        row.TAX1_PER = 0;row.TAX2_PER = 0;row.TAX3_PER = 0;
                        // Example: an item with TAX1 9, TAX2 9 and TAX3 18 gets 9 and 9 for a
                        // party in the same state. For a party in another state it gets 18 and
                        // shows the info toast. If the percentage that applies is 0 on the item,
                        // the line keeps 0 for TAX1 to TAX3.
                        if (equalState && itemRow.TAX1_PER > 0) {
                            row.TAX1_PER = itemRow.TAX1_PER;
                            row.TAX2_PER = itemRow.TAX2_PER;
                        }
                        else if(!equalState && itemRow.TAX3_PER > 0) {
                            tSrv.ShowInfo("Client from other state.");
                            row.TAX3_PER = itemRow.TAX3_PER;
                        }
                        row.TAX4_PER = itemRow.TAX4_PER;
                        row.TAX5_PER = itemRow.TAX5_PER;
                        row.LESS_PER = itemRow.LESS_PER;
                        row.ADD_PER = itemRow.ADD_PER;
                        row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                    }
                    // Runs even when the item is not found, so the line is priced from the values
                    // it already holds.
                    setTotalValue(row);
                    break;
                case "RATE_ON":
                case "ADD_PER":
                case "RATE":
                case "QTY1":
                case "QTY2":
                case "QTY3":
                case "LESS_PER":
                case "TAX1_PER":
                case "TAX2_PER":
                case "TAX3_PER":
                case "TAX4_PER":
                case "TAX5_PER":

                    // The add or less amount is first taken from the AMOUNT held before
                    // recalculation. setTotalValue recomputes it only when the percentage is not
                    // zero, so this step is what sets the amount to 0 when the percentage is
                    // cleared.
                    if (e.Column.Name.Equals("ADD_PER")) {
                        row.ADD_AMT = (row.ADD_PER * row.AMOUNT) / 100;
                    }
                    else if (e.Column.Name.Equals("LESS_PER")) {
                        row.LESS_AMT = (row.LESS_PER * row.AMOUNT) / 100;
                    }
                    
                    setTotalValue(row);
                    break;
            }
            // Re-renders so the edited line and the footer sums show the new values.
            StateHasChanged();
        }
        /// <summary>
        /// Prices one line. The unit chosen in RATE_ON decides which quantity is priced: U_TYPE_ID
        /// 2 uses QTY2, 3 uses QTY3 and any other uses QTY1. That quantity is divided by P_UNIT_QTY
        /// when it is above 1. For example, QTY2 50, P_UNIT_QTY 10 and RATE 200 give (50 / 10) *
        /// 200 = 1000. With no matching unit, the line is QTY1 * RATE.
        /// </summary>
        private void setTotalValue(T_PUR_ORDR_DET row) {
            var uomRow = uomList.Find(x => x.ID == row.RATE_ON);
            if (uomRow != null) {
                if (uomRow.U_TYPE_ID == 2) {
                    row.AMOUNT = (row.QTY2 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1)) * row.RATE;
                }
                else if (uomRow.U_TYPE_ID == 3) {
                    row.AMOUNT = (row.QTY3 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1)) * row.RATE;
                }
                else {
                    row.AMOUNT = (row.QTY1 / (uomRow.P_UNIT_QTY > 1 ? uomRow.P_UNIT_QTY : 1)) * row.RATE;
                }
            }
            else { row.AMOUNT = row.QTY1 * row.RATE; }

            if (row.LESS_PER != 0) {
                row.LESS_AMT = (row.LESS_PER * row.AMOUNT) / 100;
            }
            if (row.ADD_PER != 0) {
                row.ADD_AMT = (row.ADD_PER * row.AMOUNT) / 100;
            }
            // Taxes apply to the amount after add and less. With AMOUNT 1000 and LESS_PER 5,
            // LESS_AMT is 50 and the base is 950. TAX1 and TAX2 at 9% then add 85.5 each, so
            // NET_AMOUNT is 1121.
            var tot_amt = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;

            row.TAX1_AMT = (row.TAX1_PER * tot_amt) / 100;
            row.TAX2_AMT = (row.TAX2_PER * tot_amt) / 100;
            row.TAX3_AMT = (row.TAX3_PER * tot_amt) / 100;
            row.TAX4_AMT = (row.TAX4_PER * tot_amt) / 100;
            row.TAX5_AMT = (row.TAX5_PER * tot_amt) / 100;
            row.NET_AMOUNT = tot_amt + row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT;
        }
        /// <summary>
        /// Validates and saves the header and lines for the current action. Validation and
        /// preparation are skipped on delete. All messages are collected first so they can be shown
        /// together. When there are none, new IDs are assigned, lines are numbered and linked,
        /// totals are summed, and both statements are queued and run by End. Its returned text is
        /// empty on success and is otherwise shown as the error.
        /// </summary>
        private async void SaveClick() {
            try {
                loading = true;
                Dictionary<string, string> errList = new();

                if (paging.PageLastStatus != AEDVStatus.Delete) {
                    // Duplicate check: the same number and prefix on another ID in the same book
                    // counts as taken. The ID != filter lets an edited order keep its own number.
                    // The book is part of this filter, because numbers are suggested per book.
                    if (!bindRow.TRANS_NO.isEmpty()) {
                        if (_db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_PUR_ORDR WHERE ID != {bindRow.ID} AND BOOK_ID = {bindRow.BOOK_ID} AND TRANS_DATE IS NOT NULL AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql()},'')") > 0) {
                            errList.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Order"] + localizer["No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]);
                        }
                    }

                    // Lines with no item chosen are dropped before validation and are not saved.
                    var nilItemRows = detailRows.FindAll(x => x.ITEM_ID == 0);
                    foreach (var row in nilItemRows) {
                        detailRows.Remove(row);
                    }

                    // Adds the messages from the form controls to the ones collected above and
                    // returns the combined list.
                    errList = paging.IsValid(errList, null);
                }

                if (errList.Count == 0) {

                    if (paging.PageLastStatus != AEDVStatus.Delete) {

                        // A new order gets its ID before its lines, because each new line copies
                        // it into PUR_ORDR_ID.
                        if (bindRow.ID < 1) {
                            bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        }

                        // Lines are numbered 1, 2, 3 and so on, in grid order, each time the order
                        // is saved, so removed or inserted lines leave no gaps.
                        short nSrNo = 1;
                        foreach (var row in detailRows) {
                            row.SR_NO = nSrNo++;
                            if (row.PUR_ORDR_ID < 1) {
                                row.PUR_ORDR_ID = bindRow.ID;
                            }
                            if (row.ID < 1) {
                                row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                            }
                            row.IS_ACTIVE = true;
                        }

                        // Header totals are the sums of the line fields, so they always match the
                        // lines saved with them.
                        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
                        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
                        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
                        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
                        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
                        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
                        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
                        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
                        bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT);
                    }

                    // The header SQL is queued before the line SQL. Each statement is built from
                    // the action, the new rows and the snapshot taken before the change.
                    _db.Beging();
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_ORDR]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_ORDR_DET]", paging.PageLastStatus, detailRows, curr_det));

                    var errMsg = await _db.End();

                    if (errMsg.isEmpty()) {

                        // A new order's ID is added to dataItems, so the pager can reach it.
                        if (paging.PageLastStatus == AEDVStatus.Insert) {
                            paging.PageStatus = AEDVStatus.Insert;
                            dataItems.Add(bindRow.ID);
                            tSrv.ShowSuccess(
                                $"{title} {localizer["No."]} {bindRow.TRANS_NO}\n" +
                                $"{localizer["Entry Save Successfully."]}"
                            );
                            paging.PageStatus = AEDVStatus.View;
                        }
                        else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID)) {
                            dataItems.Remove(bindRow.ID);
                            paging.PageStatus = AEDVStatus.View;
                            tSrv.ShowSuccess(
                                $"{title} {localizer["No."]} {bindRow.TRANS_NO}\n" +
                                $"{localizer["Entry Delete Successfully."]}"
                                );
                        }
                        else {
                            paging.PageStatus = AEDVStatus.View;
                            tSrv.ShowSuccess(
                                $"{title} {localizer["No."]} {bindRow.TRANS_NO}\n" +
                                $"{localizer["Entry Update Successfully."]}");
                        }
                    }
                    else {
                        tSrv.ShowError(errMsg);
                    }
                }
                else {
                    // Messages are numbered one per line, for example "1. first message" and "2.
                    // second message", and shown in one error toast.
                    int i = 1; string sErr = "";
                    foreach (var kv in errList) {
                        sErr += i++ + ". " + kv.Value + Environment.NewLine;
                    }
                    tSrv.ShowError(sErr);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex) {
                tSrv.ShowError(title + " : " + ex.Message);
                loading = false;
            }
        }

        private void DeleteClick() {
        }

        /// <summary>
        /// Cancelling an insert reloads the last order in dataItems, with the ID passed in the
        /// third slot, and when the list is empty nothing is reloaded. Every cancel returns the
        /// page to view.
        /// </summary>
        private void CancelClick() {

            if (paging.PageLastStatus == AEDVStatus.Insert) {

                if (dataItems.Count > 0) {
                    int[] ipage = new int[3] { 0, 0, dataItems[^1] };
                    PageChange(ipage);
                }
            }
            else if (paging.PageLastStatus == AEDVStatus.Edit) {
                // Cancelling an edit restores the header and lines from the snapshots taken in EditClick.
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass<T_PUR_ORDR_DET>(curr_det);
            }
            paging.PageStatus = AEDVStatus.View;
            StateHasChanged();
        }

        /// <summary>
        /// Month filter set by the month buttons. An empty string means no month condition.
        /// </summary>
        private string srchMnth = "";
        private string searchChr = "";
        /// <summary>
        /// Lists orders with IS_OPEN = 0. The date range, number range, prefix and month filters are
        /// added here, and the month filter matches the month number in any year.
        /// </summary>
        private async void SearchClick() {

            loading = true; StateHasChanged();
            var sWhere = "";
            // The start date is inclusive. The end date becomes 'before midnight of the next day',
            // so the whole of that day is included whatever time searchToDate holds. Dates are
            // sent as yyyyMMdd, a form SQL Server reads the same under any language setting.
            if (searchFromDate != default) {
                sWhere += $" AND P.TRANS_DATE >= '{searchFromDate:yyyyMMdd}'";
            }
            if (searchToDate != default) {
                sWhere += $" AND P.TRANS_DATE < '{searchToDate.Date.AddDays(1):yyyyMMdd}'";
            }
            // A zero bound adds no condition, so only a from-number or only a to-number works as
            // an open range.
            if (searchFromNo > 0) {
                sWhere += $" AND P.TRANS_NO >= {searchFromNo}";
            }
            if (searchToNo > 0) {
                sWhere += $" AND P.TRANS_NO <= {searchToNo}";
            }
            if (!searchChr.isEmpty()) {
                sWhere += $" AND ISNULL(P.TRANS_CHR,'') = {searchChr.toSql()}";
            }
            if (!srchMnth.isEmpty()) {
                sWhere += $" AND MONTH(P.TRANS_DATE) = {srchMnth}";
            }

            var sqlCmd =
                "SELECT P.[ID], P.[TRANS_DATE], P.[TRANS_CHR], P.[TRANS_NO], P.[DUE_DAYS], P.[TOT_NET_AMT], " +
                " B.ACC_NAME BOOK_NAME, S.ACC_NAME SUPPLIER_NAME, P.[BOOK_ID], P.[SUPPLIER_ID] " +
                " FROM @YEAR.T_PUR_ORDR As P " +
                " LEFT JOIN @YEAR.M_ACCOUNT As B ON P.[BOOK_ID] = B.[ID] " +
                " LEFT JOIN @YEAR.M_ACCOUNT As S ON P.[SUPPLIER_ID] = S.[ID] " +
                " WHERE P.IS_OPEN = 0 " + sWhere;

            // Replacing the list gives the search grid the new rows on the following render.
            searchViewRows = await _db.GetDataAsync<T_PUR_ORDR>(sqlCmd);
            loading = false; StateHasChanged();
        }
        /// <summary>
        /// Sets the month and searches at once. Any date, number or prefix filters already entered
        /// still apply.
        /// </summary>
        private void mnthClick(string mnth) {
            srchMnth = mnth;
            SearchClick();
        }
        /// <summary>
        /// Clears only the month filter. The other search fields and the result rows stay as they
        /// are until the next search.
        /// </summary>
        private void SearchClearClick() {
            srchMnth = "";
        }
        /// <summary>
        /// Adds the clicked order to dataItems when it is missing, so the pager includes it, then
        /// opens it by ID with page slot 0.
        /// </summary>
        private void onSearchRowClick(sRowEventArg e) {

            if (e.Row is not T_PUR_ORDR row) return;
            if (!dataItems.Contains(row.ID)) {
                dataItems.Add(row.ID);
            }
            int[] ipage = new int[3] { 0, 0, row.ID };

            PageChange(ipage);
        }

        /// <summary>
        /// Loads one order. When aPage[0] is 0 and a third element exists, that element is the ID.
        /// Otherwise aPage[0] is a 1-based position in dataItems: for dataItems {12, 40, 57},
        /// aPage[0] = 2 loads 40. The header and lines are fetched, and an ID that matches no
        /// header blanks bindRow. The supplier's state check and the due date are then worked out
        /// again for the loaded values.
        /// </summary>
        async void PageChange(int[] aPage) {

            if (dataItems == null || dataItems.Count < 1) return;
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2) {
                nId = aPage[2];
            }
            else {
                nId = dataItems[aPage[0] - 1];
            }
            var sWhere = $"SELECT * FROM @YEAR.T_PUR_ORDR WHERE ID = {nId}";
            var aRows = await _db.GetDataAsync<T_PUR_ORDR>(sWhere);
            sWhere = $"SELECT * FROM @YEAR.T_PUR_ORDR_DET WHERE PUR_ORDR_ID = {nId}";
            detailRows = await _db.GetDataAsync<T_PUR_ORDR_DET>(sWhere);
            // The item column lists every item again, so the order's lines show their items.
            detColumns.GetColumn("ITEM_ID").DataSource = itemList = allItemList;
            if (aRows != null && aRows.Count > 0) {
                _db.CopyClassValue(bindRow, aRows[0]);
            }
            else {
                _db.CopyClassValue(bindRow, new T_PUR_ORDR());
            }
            partyChanged(partyList.Find(x => x.ID == bindRow.SUPPLIER_ID));
            dueDaysChanged();
            StateHasChanged();
        }

        /// <summary>
        /// Empties the page's lists and column sets when the component is removed.
        /// </summary>
        void IDisposable.Dispose() {
            dataItems.Clear();
            searchViewRows.Clear();
            detailRows.Clear();
            curr_det.Clear();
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
}
