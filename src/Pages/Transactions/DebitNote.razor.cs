/*
 * Runs a Blazor page for entering, browsing, searching, printing and saving debit-note vouchers,
 * which are kept in the sales-bill tables under voucher type "DRNT". After the first render it
 * reads the browser height and two stored company values through JavaScript, loads the books,
 * parties, items, units, tax setup and page settings, builds the grid columns, and opens any entry
 * passed in the query string. Grid edits go through cellValidated into setTotalValue and then
 * calcNetAmtWithAddLess, which keep the line amounts and the header totals in bindRow current.
 * SaveClick validates the entry, assigns IDs, recomputes the totals and writes header, lines,
 * add/less rows, the UPDATE_SAL_JRNL procedures and stock refreshes as one batch. The snapshots
 * taken by EditClick (currRow, curr_det and curr_al) are passed to the update SQL as the old
 * values, and CancelClick restores from them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using zenlaFen.Model;
using zenlaFen.Prints;

namespace zenlaFen.Pages.Transactions
{
    /// <summary>
    /// Served at /debitnote, and the EntryID query value chooses an entry to open on first render.
    /// IDisposable is implemented so that Dispose can empty the cached lists when the component is
    /// removed.
    /// </summary>
    [Route("/debitnote")]
    public class DebitNote : ComponentBase, IDisposable
    {
		#region Variables
		/// <summary>
		/// Replaced with the localized caption in OnInitialized. It also starts every success toast
		/// and prefixes the message of any exception caught in SaveClick.
		/// </summary>
		private string title = "Debit Note";
		/// <summary>
		/// Holds the IDs of the entries the pager steps through, and pager position n reads
		/// dataItems[n-1]. It grows with EntryID, with search-row clicks and with each new save,
		/// and it shrinks when a delete succeeds.
		/// </summary>
		private List<int> dataItems = new List<int>();
		/// <summary>
		/// loading drives the pager's busy state, and print shows the print dialog. equalState is
		/// set by partyChanged when the customer's state equals the company state, and
		/// cellValidated reads it to choose which tax percentages an item brings.
		/// </summary>
		private bool loading = true, print = false, equalState = false;
		/// <summary>
		/// The heights are recomputed from the browser height on first render. nPrintFrom and
		/// nPrintTo bound the TRANS_NO range that PrintStart prints, and nCmpStateId is the company
		/// state read from browser storage.
		/// </summary>
		private int screenHeight = 450, detailHeight = 170, nPrintFrom = 0, nPrintTo = 0, nCmpStateId = 0;
		/// <summary>
		/// The number-range filter applies only when searchFromNo is above zero, and it then uses
		/// BETWEEN with searchToNo. If searchToNo stays 0, the range therefore matches nothing.
		/// </summary>
		private int searchFromNo = 0, searchToNo = 0;
		/// <summary>
		/// Both default to on and are overridden by the ROUND_TOT_NET_AMT and AUTO_TAX_CALC
		/// settings in LoadData. When autoCalcTax is off, a tax, add or less amount is recomputed
		/// only while it is still zero, so amounts typed by hand are kept.
		/// </summary>
		private bool autoAmtRound = true, autoCalcTax = true;
		/// <summary>
		/// Every numbering, duplicate, search, print and journal query filters on cVouType, and
		/// SaveClick writes it into VOU_TYPE. cPrintChr is the TRANS_CHR prefix used for printing.
		/// </summary>
		private string cVouType = "DRNT", cPrintChr = "";
		/// <summary>
		/// srchBookID 0 means no book filter in SearchClick. printBookID chooses both the book to
		/// print and the tax type passed to the print routine.
		/// </summary>
		private short printBookID = 0, srchBookID = 0;
		private byte noOfCopy = 2;
		/// <summary>
		/// A searchFromDate with a year before 2001 marks the date filter as unset, and
		/// SearchClearClick relies on this. fyFromDate supplies the base year for the month
		/// buttons.
		/// </summary>
		private DateTime dueDate, searchFromDate, searchToDate, fyFromDate;
		/// <summary>
		/// bindRow is the form model that every input binds to. currRow is a copy of bindRow taken
		/// by EditClick, used as the old row when saving and restored by CancelClick. AddClick
		/// takes the new entry's book from currRow.
		/// </summary>
		T_SAL_BILL currRow = new T_SAL_BILL(), bindRow = new T_SAL_BILL();
		List<T_SAL_BILL> itemViewRows = new List<T_SAL_BILL>();
		/// <summary>
		/// Search results shown in the left grid of the search panel; each is a slim T_SAL_BILL
		/// carrying BOOK_NAME and CUSTOMER_NAME from the joins in SearchClick.
		/// </summary>
		private List<T_SAL_BILL> searchViewRows = new List<T_SAL_BILL>();
		/// <summary>
		/// detailRows are the editable lines of the open entry. curr_det is a deep copy taken by
		/// AddClick or EditClick, used as the old lines in the save SQL and by CancelClick.
		/// </summary>
		private List<T_SAL_BILL_DET> detailRows = new List<T_SAL_BILL_DET>(), curr_det = new List<T_SAL_BILL_DET>();
        private List<T_ORDR_DET_VIEW> orderList = new List<T_ORDR_DET_VIEW>();
        private List<T_CHLN_DET_VIEW> challanList = new List<T_CHLN_DET_VIEW>();
        /// <summary>
        /// alRows are the entry-level add/less adjustments, such as the "Round Off" row, and
        /// curr_al is their snapshot, handled like curr_det.
        /// </summary>
        private List<T_SAL_BILL_DET_AL> alRows = new List<T_SAL_BILL_DET_AL>(), curr_al = new List<T_SAL_BILL_DET_AL>();
		/// <summary>
		/// After LoadData, partyList and allPartyList point to the same list object, so the
		/// non-billing members appended there also appear in the customer combo. deliveryList gains
		/// the transport accounts only when the DELIVERY_AS setting has a value.
		/// </summary>
		private List<AccList> bookList = new List<AccList>(), partyList = new List<AccList>(), allPartyList = new List<AccList>(), deliveryList = new List<AccList>();
        /// <summary>
        /// Pay types from the "PUR_PAY_TYPE" standard list. payTypeChanged treats STD_ID 1 and 2
        /// specially and sends every other value to a book-based customer lookup.
        /// </summary>
        private List<M_STD_LIST> payTypeList = new List<M_STD_LIST>();
        private List<AccList> transportList = new List<AccList>();
		private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
		/// <summary>
		/// allItemList keeps every item. itemList may be narrowed to one group by an ITEM_GRP_ID
		/// edit, and it is also the DataSource of the ITEM_ID column.
		/// </summary>
		private List<M_ITEM> itemList = new List<M_ITEM>(), allItemList = new List<M_ITEM>();
		private List<M_UOM> uomList = new List<M_UOM>();
		private List<M_ITEM_COMPANY> icompList = new List<M_ITEM_COMPANY>();
		/// <summary>
		/// Batches of the most recently chosen item, refilled on each ITEM_ID change and searched
		/// again when a batch number is typed.
		/// </summary>
		private List<VItemBatch> itemBatchList = new List<VItemBatch>();
		/// <summary>
		/// Tax and add/less setup for this page ordered by INDEX_NO. Rows with SHOW_IN "D" become
		/// percentage and amount column pairs in the detail grid, and rows with SHOW_IN "M" become
		/// add/less rows.
		/// </summary>
		private List<M_TAX_SETUP> taxSetup = new List<M_TAX_SETUP>();
		/// <summary>
		/// Page defaults keyed by NAME, such as DUE_DAYS, CASH_ACC_ID, BANK_ACC_ID, DELIVERY_AS,
		/// ROUND_TOT_NET_AMT and AUTO_TAX_CALC. Rows whose FROM_VAL matches a book ID map that book
		/// to a customer.
		/// </summary>
		private List<M_APP_SETTINGS> appSetting = new List<M_APP_SETTINGS>();
		/// <summary>
		/// A single paging object is shared by the pager and every input, so all of them follow one
		/// PageStatus. PageSize 1 makes each pager step show one entry. SaveClick reads
		/// PageLastStatus to tell add, edit and delete apart.
		/// </summary>
		DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
		private List<DGColumn> detColumns = new List<DGColumn>();
		private List<DGColumn> viewColumns = new List<DGColumn>();
        private List<DGColumn> alColumns = new List<DGColumn>();
		/// <summary>
		/// srchMnth is empty for no month filter, otherwise a month number "1" to "12" that is
		/// added as a MONTH() condition and also highlights the matching button.
		/// </summary>
		private string srchMnth = "", searchChr = "";
		/// <summary>
		/// Caption of the delivery combo, first localized and replaced by the DELIVERY_AS setting
		/// value when that value is not empty.
		/// </summary>
		private string delivery = "Delivery";
        #endregion

        /// <summary>
        /// Used for the getBrowserDimension and confirm browser calls and, through Common.GetValue,
        /// for reading the stored S_DATE and STATE_ID values.
        /// </summary>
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
        private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; }

        /// <summary>
        /// Builds the page as a ValbemexForm with three fragments (pager toolbar, search panel and
        /// entry form), followed by a modal print dialog while print is true. The integer passed
        /// with each call is the sequence number Blazor uses to match frames between renders, so
        /// each must stay unique and fixed in position when markup is edited.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<valbemexBlazor.Controls.ValbemexForm>(0);
            __builder.AddAttribute(1, "Title", (string)(title));
            __builder.AddAttribute(2, "Width", "98%");
            // The pager receives the entry ID list and wires each toolbar action (page change,
            // add, edit, delete, print, search, save and cancel) to the handlers below. Loading
            // shows a busy state while data is fetched.
            __builder.AddAttribute(3, "Pagination", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<valbemexBlazor.Controls.Pagination<int>>(4);
                __builder2.AddAttribute(5, "DataItems", (List<int>)(dataItems));
                __builder2.AddAttribute(6, "Paging", (object)(paging));
                __builder2.AddAttribute(7, "ShowInfo", (bool)(false));
                __builder2.AddAttribute(8, "Loading", (bool)(loading));
                __builder2.AddAttribute(9, "onPageChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int[]>(this, PageChange));
                __builder2.AddAttribute(10, "onAddClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, AddClick));
                __builder2.AddAttribute(11, "onEditClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, EditClick));
                __builder2.AddAttribute(12, "onDeleteClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, DeleteClick));
                __builder2.AddAttribute(13, "onPrintClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, PrintClick));
                __builder2.AddAttribute(14, "onSearchClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, onSearchClick));
                __builder2.AddAttribute(15, "onSaveClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, SaveClick));
                __builder2.AddAttribute(16, "onCancelClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sEventArgs>(this, CancelClick));
                __builder2.AddAttribute(17, "GVStatus", (valbemexBlazor.Controls.GridViewStatus)(valbemexBlazor.Controls.GridViewStatus.Save | valbemexBlazor.Controls.GridViewStatus.Cancel));
                __builder2.CloseComponent();
            }
            ));
            // The search panel lays out a results grid spanning three rows on the left, search and
            // clear buttons beside it, then number, date and book filters, and below them a row of
            // month buttons.
            __builder.AddAttribute(18, "SearchContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(19, "table");
                __builder2.AddAttribute(20, "style", "table-layout:fixed");
                __builder2.OpenElement(21, "tr");
                __builder2.OpenElement(22, "td");
                __builder2.AddAttribute(23, "rowspan", "3");
                // Results come from searchViewRows with the view columns and a summed footer. A
                // row click goes to onSearchRowClick, which opens that entry in the form.
                __builder2.OpenComponent<valbemexBlazor.Controls.DataGridComponent<zenlaFen.Model.T_SAL_BILL>>(24);
                __builder2.AddAttribute(25, "DataItems", (List<zenlaFen.Model.T_SAL_BILL>)(searchViewRows));
                __builder2.AddAttribute(26, "Columns", (List<valbemexBlazor.Controls.DGColumn>)(viewColumns));
                // screenHeight is computed on first render from the browser height, so the grid
                // grows with the window.
                __builder2.AddAttribute(27, "Height", (string)(screenHeight.ToString()+"px"));
                __builder2.AddAttribute(28, "GVStatus", default(valbemexBlazor.Controls.GridViewStatus));
                __builder2.AddAttribute(29, "onRowClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>(this, onSearchRowClick));
				__builder2.AddAttribute(30, "OrderColumns", (string)("2:asc"));
				__builder2.AddAttribute(31, "FooterVisible", (bool)(true));
				__builder2.AddAttribute(32, "Paging", (object)(new DGPaging() { Enabled = true, PageSize = 0 }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(33, "\r\n                ");
                __builder2.OpenElement(34, "td");
                __builder2.AddAttribute(35, "style", "align-content:center;");
                __builder2.OpenElement(36, "button");
                __builder2.AddAttribute(37, "class", "btn btn-primary");
                __builder2.AddAttribute(38, "type", "button");
                // The magnifier button runs SearchClick with the current filters, and the eraser
                // button resets the month, number and date filters without searching.
                __builder2.AddAttribute(39, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SearchClick));
                __builder2.AddMarkupContent(40, "<i class=\"bi bi-search\"></i>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(41, "\r\n                    ");
                __builder2.OpenElement(42, "button");
                __builder2.AddAttribute(43, "class", "btn btn-secondary");
                __builder2.AddAttribute(44, "type", "button");
                __builder2.AddAttribute(45, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SearchClearClick));
                __builder2.AddMarkupContent(46, "<i class=\"bi bi-eraser\"></i>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(47, "\r\n            ");
                __builder2.OpenElement(48, "tr");
                __builder2.OpenElement(49, "td");
                __builder2.OpenElement(50, "div");
                __builder2.AddAttribute(51, "class", "container");
                __builder2.AddAttribute(52, "style", "width:550px;");
                // Two-way binds the prefix and the from/to numbers, which SearchClick turns into
                // TRANS_CHR and TRANS_NO BETWEEN conditions.
                __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexText_From_ToNo>(53);
                __builder2.AddAttribute(54, "Name", "txtsearchNo");
                __builder2.AddAttribute(55, "Caption", "Entry");
                __builder2.AddAttribute(56, "ToCaption", "To");
                __builder2.AddAttribute(57, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
                __builder2.AddAttribute(58, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((searchChr)));
                __builder2.AddAttribute(59, "TextChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => searchChr = __value, searchChr)));
                __builder2.AddAttribute(60, "Number", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((searchFromNo)));
                __builder2.AddAttribute(61, "NumberChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => searchFromNo = __value, searchFromNo)));
                __builder2.AddAttribute(62, "Number2", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((searchToNo)));
                __builder2.AddAttribute(63, "Number2Changed", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => searchToNo = __value, searchToNo)));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(64, "\r\n                        <div style=\"height:20px;\"></div>\r\n                        ");
                // The date range is applied only when the from date's year is 2001 or later, so
                // the cleared value of year 1 leaves it off.
                __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexDate_From_To>(65);
                __builder2.AddAttribute(66, "Type", (valbemexBlazor.Controls.inputType)(valbemexBlazor.Controls.inputType.Date));
                __builder2.AddAttribute(67, "Name", "txtSearchDate");
                __builder2.AddAttribute(68, "Caption", "Date");
                __builder2.AddAttribute(69, "ToCaption", "To");
                __builder2.AddAttribute(70, "Style", "width:60px|width:135px|width:40px|width:135px");
                __builder2.AddAttribute(71, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>((searchFromDate)));
                __builder2.AddAttribute(72, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => searchFromDate = __value, searchFromDate)));
                __builder2.AddAttribute(73, "ToValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>((searchToDate)));
                __builder2.AddAttribute(74, "ToValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => searchToDate = __value, searchToDate)));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(75, "\r\n                        <div style=\"height:20px;\"></div>\r\n                        ");
                // Book filter that sets srchBookID; a value of 0 adds no condition.
                __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(76);
                __builder2.AddAttribute(77, "Name", "cmbSearchBook");
                __builder2.AddAttribute(78, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((bookList)));
                __builder2.AddAttribute(79, "FieldValue", "ID");
                __builder2.AddAttribute(80, "FieldText", "ACC_NAME");
                __builder2.AddAttribute(81, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Book"])));
                __builder2.AddAttribute(82, "Style", "width:80px|width:400px");
                __builder2.AddAttribute(83, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((srchBookID)));
                __builder2.AddAttribute(84, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => srchBookID = __value, srchBookID)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(85, "\r\n            ");
                __builder2.OpenElement(86, "tr");
                __builder2.OpenElement(87, "td");
                __builder2.OpenElement(88, "div");
                __builder2.AddAttribute(89, "class", "container");
                __builder2.AddAttribute(90, "style", "width:550px;");
                __builder2.OpenElement(91, "button");
                // The month buttons run April through March to follow the financial year that
                // mnthClick assumes. The button whose number equals srchMnth is filled and the
                // rest are outlined.
                __builder2.AddAttribute(92, "class", "btn " + (srchMnth.Equals("4") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(93, "type", "button");
                __builder2.AddAttribute(94, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("4")));
                __builder2.AddAttribute(95, "style", "width:80px;");
                __builder2.AddContent(96, "Apr");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(97, "\r\n                        ");
                __builder2.OpenElement(98, "button");
                __builder2.AddAttribute(99, "class", "btn " + (srchMnth.Equals("5") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(100, "type", "button");
                __builder2.AddAttribute(101, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("5")));
                __builder2.AddAttribute(102, "style", "width:80px;");
                __builder2.AddContent(103, "May");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(104, "\r\n                        ");
                __builder2.OpenElement(105, "button");
                __builder2.AddAttribute(106, "class", "btn " + (srchMnth.Equals("6") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(107, "type", "button");
                __builder2.AddAttribute(108, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("6")));
                __builder2.AddAttribute(109, "style", "width:80px;");
                __builder2.AddContent(110, "Jun");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(111, "\r\n                        ");
                __builder2.OpenElement(112, "button");
                __builder2.AddAttribute(113, "class", "btn " + (srchMnth.Equals("7") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(114, "type", "button");
                __builder2.AddAttribute(115, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("7")));
                __builder2.AddAttribute(116, "style", "width:80px;");
                __builder2.AddContent(117, "Jul");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(118, "\r\n                        ");
                __builder2.OpenElement(119, "button");
                __builder2.AddAttribute(120, "class", "btn " + (srchMnth.Equals("8") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(121, "type", "button");
                __builder2.AddAttribute(122, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("8")));
                __builder2.AddAttribute(123, "style", "width:80px;");
                __builder2.AddContent(124, "Aug");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(125, "\r\n                        ");
                __builder2.OpenElement(126, "button");
                __builder2.AddAttribute(127, "class", "btn " + (srchMnth.Equals("9") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(128, "type", "button");
                __builder2.AddAttribute(129, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("9")));
                __builder2.AddAttribute(130, "style", "width:80px;");
                __builder2.AddContent(131, "Sep");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(132, "\r\n                        ");
                __builder2.OpenElement(133, "button");
                __builder2.AddAttribute(134, "class", "btn " + (srchMnth.Equals("10") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(135, "type", "button");
                __builder2.AddAttribute(136, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("10")));
                __builder2.AddAttribute(137, "style", "width:80px;");
                __builder2.AddContent(138, "Oct");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(139, "\r\n                        ");
                __builder2.OpenElement(140, "button");
                __builder2.AddAttribute(141, "class", "btn " + (srchMnth.Equals("11") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(142, "type", "button");
                __builder2.AddAttribute(143, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("11")));
                __builder2.AddAttribute(144, "style", "width:80px;");
                __builder2.AddContent(145, "Nov");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(146, "\r\n                        ");
                __builder2.OpenElement(147, "button");
                __builder2.AddAttribute(148, "class", "btn " + (srchMnth.Equals("12") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(149, "type", "button");
                __builder2.AddAttribute(150, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("12")));
                __builder2.AddAttribute(151, "style", "width:80px;");
                __builder2.AddContent(152, "Dec");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(153, "\r\n                        ");
                __builder2.OpenElement(154, "button");
                __builder2.AddAttribute(155, "class", "btn " + (srchMnth.Equals("1") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(156, "type", "button");
                __builder2.AddAttribute(157, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("1")));
                __builder2.AddAttribute(158, "style", "width:80px;");
                __builder2.AddContent(159, "Jan");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(160, "\r\n                        ");
                __builder2.OpenElement(161, "button");
                __builder2.AddAttribute(162, "class", "btn " + (srchMnth.Equals("2") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(163, "type", "button");
                __builder2.AddAttribute(164, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("2")));
                __builder2.AddAttribute(165, "style", "width:80px;");
                __builder2.AddContent(166, "Feb");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(167, "\r\n                        ");
                __builder2.OpenElement(168, "button");
                __builder2.AddAttribute(169, "class", "btn " + (srchMnth.Equals("3") ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                __builder2.AddAttribute(170, "type", "button");
                __builder2.AddAttribute(171, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => mnthClick("3")));
                __builder2.AddAttribute(172, "style", "width:80px;");
                __builder2.AddContent(173, "Mar");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(174, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The entry form is bound to bindRow. Each input two-way binds one bindRow field
                // and gets the shared paging object, so editability follows the page status.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(175);
                __builder2.AddAttribute(176, "Model", (object)(bindRow));
                __builder2.AddAttribute(177, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
                    __builder3.OpenElement(178, "table");
                    __builder3.AddAttribute(179, "class", "table table-bordered");
                    __builder3.AddAttribute(180, "style", "table-layout:fixed;");
                    __builder3.OpenElement(181, "thead");
                    __builder3.OpenElement(182, "tr");
                    __builder3.OpenElement(183, "th");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(184);
                    __builder3.AddAttribute(185, "Name", "cmbBookId");
                    __builder3.AddAttribute(186, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((bookList)));
                    __builder3.AddAttribute(187, "FieldValue", "ID");
                    __builder3.AddAttribute(188, "FieldText", "ACC_NAME");
                    __builder3.AddAttribute(189, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Book"])));
                    __builder3.AddAttribute(190, "Style", "width:80px|width:450px");
                    // Changing the book renumbers the entry for that book and shows or hides the
                    // tax columns by the book's tax type.
                    __builder3.AddAttribute(191, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, bookChanged));
                    __builder3.AddAttribute(192, "Required", (bool)(true));
                    __builder3.AddAttribute(193, "Paging", (object)(paging));
                    __builder3.AddAttribute(194, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((bindRow.BOOK_ID)));
                    __builder3.AddAttribute(195, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.BOOK_ID = __value, bindRow.BOOK_ID)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(196, "\r\n                            ");
                    __builder3.OpenElement(197, "table");
                    __builder3.OpenElement(198, "tr");
                    __builder3.OpenElement(199, "td");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<byte, valbemexCommon.Model.M_STD_LIST>>(200);
                    __builder3.AddAttribute(201, "Name", "cmbPAY_TYPE");
                    __builder3.AddAttribute(202, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexCommon.Model.M_STD_LIST>>((payTypeList)));
                    __builder3.AddAttribute(203, "FieldValue", "STD_ID");
                    __builder3.AddAttribute(204, "FieldText", "STD_VALUE");
                    __builder3.AddAttribute(205, "Style", "|width:100px;border-radius:0;");
                    // A pay type change resets the customer to the account the settings give for
                    // that pay type.
                    __builder3.AddAttribute(206, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, payTypeChanged));
                    __builder3.AddAttribute(207, "Required", (bool)(true));
                    __builder3.AddAttribute(208, "Paging", (object)(paging));
                    __builder3.AddAttribute(209, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<byte>((bindRow.PAY_TYPE)));
                    __builder3.AddAttribute(210, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.PAY_TYPE = __value, bindRow.PAY_TYPE)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(211, "\r\n                                    ");
                    __builder3.OpenElement(212, "td");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(213);
                    __builder3.AddAttribute(214, "Name", "cmbSupId");
                    __builder3.AddAttribute(215, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((partyList)));
                    __builder3.AddAttribute(216, "FieldValue", "ID");
                    __builder3.AddAttribute(217, "FieldText", "ACC_NAME");
                    __builder3.AddAttribute(218, "Style", "|width:425px");
                    __builder3.AddAttribute(219, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, partyChanged));
                    // The customer combo is disabled when fewer than two parties are available,
                    // since there is then nothing to choose.
                    __builder3.AddAttribute(220, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>((partyList.Count < 2)));
                    __builder3.AddAttribute(221, "Required", (bool)(true));
                    __builder3.AddAttribute(222, "Paging", (object)(paging));
                    __builder3.AddAttribute(223, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((bindRow.CUSTOMER_ID)));
                    __builder3.AddAttribute(224, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.CUSTOMER_ID = __value, bindRow.CUSTOMER_ID)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(225, "\r\n                            ");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(226);
                    __builder3.AddAttribute(227, "Name", "cmbDELIVERY_ID");
                    __builder3.AddAttribute(228, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((deliveryList)));
                    __builder3.AddAttribute(229, "FieldValue", "ID");
                    __builder3.AddAttribute(230, "FieldText", "ACC_NAME");
                    __builder3.AddAttribute(231, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((delivery)));
                    __builder3.AddAttribute(232, "Style", "width:80px|width:450px");
                    // The caption comes from delivery, so the DELIVERY_AS setting can relabel this
                    // combo. deliveryChanged does nothing at present.
                    __builder3.AddAttribute(233, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, deliveryChanged));
                    __builder3.AddAttribute(234, "Paging", (object)(paging));
                    __builder3.AddAttribute(235, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((bindRow.DELIVERY_ID)));
                    __builder3.AddAttribute(236, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.DELIVERY_ID = __value, bindRow.DELIVERY_ID)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(237, "\r\n                            ");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(238);
                    __builder3.AddAttribute(239, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Remarks"])));
                    __builder3.AddAttribute(240, "Name", "txtRemarks");
                    __builder3.AddAttribute(241, "Style", "width:80px|width:420px");
                    __builder3.AddAttribute(242, "Paging", (object)(paging));
                    __builder3.AddAttribute(243, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.REMARKS)));
                    __builder3.AddAttribute(244, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.REMARKS = __value, bindRow.REMARKS)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(245, "\r\n                        ");
                    __builder3.OpenElement(246, "th");
                    __builder3.OpenElement(247, "table");
                    __builder3.OpenElement(248, "tr");
                    __builder3.OpenElement(249, "td");
                    __builder3.AddAttribute(250, "colspan", "2");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText_No>(251);
                    __builder3.AddAttribute(252, "Name", "txtTRANS_CHR");
                    __builder3.AddAttribute(253, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)localizer["Debit Note"])+" "+((string)localizer["No."])));
                    // Typing a new prefix calls txt_TRANS_NO_Change, which fetches the next number
                    // for that book and prefix, but only in add status.
                    __builder3.AddAttribute(254, "onChangeText", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, txt_TRANS_NO_Change));
                    __builder3.AddAttribute(255, "Style", "width:110px|width:50px;text-align:center|width:90px;text-align:center;");
                    __builder3.AddAttribute(256, "Required", (bool)(true));
                    __builder3.AddAttribute(257, "Paging", (object)(paging));
                    __builder3.AddAttribute(258, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.TRANS_CHR)));
                    __builder3.AddAttribute(259, "TextChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANS_CHR = __value, bindRow.TRANS_CHR)));
                    __builder3.AddAttribute(260, "Number", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((bindRow.TRANS_NO)));
                    __builder3.AddAttribute(261, "NumberChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANS_NO = __value, bindRow.TRANS_NO)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(262, "\r\n                                ");
                    __builder3.OpenElement(263, "tr");
                    __builder3.OpenElement(264, "td");
                    __builder3.AddAttribute(265, "colspan", "2");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexDate>(266);
                    __builder3.AddAttribute(267, "Type", (valbemexBlazor.Controls.inputType)(valbemexBlazor.Controls.inputType.Date));
                    __builder3.AddAttribute(268, "Name", "txtTRANS_DATE");
                    __builder3.AddAttribute(269, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Date"])));
                    __builder3.AddAttribute(270, "Style", "width:110px|width:140px");
                    __builder3.AddAttribute(271, "Required", (bool)(true));
                    // A date change recomputes dueDate from the new date plus DUE_DAYS.
                    __builder3.AddAttribute(272, "DateChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, dueDaysChanged));
                    __builder3.AddAttribute(273, "Paging", (object)(paging));
                    __builder3.AddAttribute(274, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>((bindRow.TRANS_DATE)));
                    __builder3.AddAttribute(275, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANS_DATE = __value, bindRow.TRANS_DATE)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(276, "\r\n                                ");
                    __builder3.OpenElement(277, "tr");
                    __builder3.OpenElement(278, "td");
                    __builder3.AddAttribute(279, "colspan", "2");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(280);
                    __builder3.AddAttribute(281, "Name", "txtSALE_REF_NO");
                    __builder3.AddAttribute(282, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Ref. No."])));
                    __builder3.AddAttribute(283, "MaxLength", (int)(25));
                    __builder3.AddAttribute(284, "Style", "width:110px|width:250px");
                    __builder3.AddAttribute(285, "Paging", (object)(paging));
                    __builder3.AddAttribute(286, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.SALE_REF_NO)));
                    __builder3.AddAttribute(287, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.SALE_REF_NO = __value, bindRow.SALE_REF_NO)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(288, "\r\n                            <div style=\"height:35px;\"></div>");
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(289, "\r\n                    ");
                    __builder3.OpenElement(290, "tr");
                    __builder3.OpenElement(291, "th");
                    __builder3.AddAttribute(292, "colspan", "2");
                    // The detail grid edits whole rows, sums footers, and has no search or
                    // ordering. Each validated cell goes to cellValidated, and MinRowRequire 1
                    // asks for at least one line.
                    __builder3.OpenComponent<valbemexBlazor.Controls.DataGridComponent<zenlaFen.Model.T_SAL_BILL_DET>>(293);
                    __builder3.AddAttribute(294, "Name", "detGrid");
                    __builder3.AddAttribute(295, "DataItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.T_SAL_BILL_DET>>((detailRows)));
                    __builder3.AddAttribute(296, "Columns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>((detColumns)));
                    __builder3.AddAttribute(297, "Height", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((detailHeight.ToString() + "px")));
                    __builder3.AddAttribute(298, "Width", "100%");
                    __builder3.AddAttribute(299, "CellButtonClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sColumnEventArg>(this, cellButtonClick));
                    __builder3.AddAttribute(300, "CellValidated", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sColumnEventArg>(this, cellValidated));
                    __builder3.AddAttribute(301, "Searching", (bool)(false));
                    __builder3.AddAttribute(302, "Ordering", (bool)(false));
                    __builder3.AddAttribute(303, "FooterVisible", (bool)(true));
                    __builder3.AddAttribute(304, "EditAt", (valbemexBlazor.Controls.rowEditAt)(valbemexBlazor.Controls.rowEditAt.Row));
                    __builder3.AddAttribute(305, "GVStatus", (valbemexBlazor.Controls.GridViewStatus)(valbemexBlazor.Controls.GridViewStatus.Save | valbemexBlazor.Controls.GridViewStatus.Cancel));
                    __builder3.AddAttribute(306, "MinRowRequire", (int)(1));
                    __builder3.AddAttribute(307, "Paging", (object)(paging));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(308, "\r\n                    ");
                    __builder3.OpenElement(309, "tr");
                    __builder3.OpenElement(310, "th");
                    __builder3.AddAttribute(311, "style", "vertical-align:top");
                    // Transport, LR, driver, vehicle and e-bill fields are plain two-way bindings
                    // to bindRow with no handlers of their own.
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(312);
                    __builder3.AddAttribute(313, "Name", "cmbTRANSPORT_ID");
                    __builder3.AddAttribute(314, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((transportList)));
                    __builder3.AddAttribute(315, "FieldValue", "ID");
                    __builder3.AddAttribute(316, "FieldText", "ACC_NAME");
                    __builder3.AddAttribute(317, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Transport"])));
                    __builder3.AddAttribute(318, "Style", "width:110px|width:350px");
                    __builder3.AddAttribute(319, "Paging", (object)(paging));
                    __builder3.AddAttribute(320, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((bindRow.TRANSPORT_ID)));
                    __builder3.AddAttribute(321, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANSPORT_ID = __value, bindRow.TRANSPORT_ID)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(322, "\r\n                            ");
                    __builder3.OpenElement(323, "table");
                    __builder3.OpenElement(324, "tr");
                    __builder3.OpenElement(325, "td");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(326);
                    __builder3.AddAttribute(327, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("LR "+((string)localizer["No."]))));
                    __builder3.AddAttribute(328, "Name", "txtTRANS_LR_NO");
                    __builder3.AddAttribute(329, "Style", "width:110px|width:150px");
                    __builder3.AddAttribute(330, "Paging", (object)(paging));
                    __builder3.AddAttribute(331, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.TRANS_LR_NO)));
                    __builder3.AddAttribute(332, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANS_LR_NO = __value, bindRow.TRANS_LR_NO)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(333, "\r\n                                        ");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexDate>(334);
                    __builder3.AddAttribute(335, "Type", (valbemexBlazor.Controls.inputType)(valbemexBlazor.Controls.inputType.Date));
                    __builder3.AddAttribute(336, "Name", "txtTRANS_LR_DATE");
                    __builder3.AddAttribute(337, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("LR "+((string)localizer["Date"]))));
                    __builder3.AddAttribute(338, "Style", "width:110px|width:150px");
                    __builder3.AddAttribute(339, "Paging", (object)(paging));
                    __builder3.AddAttribute(340, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>((bindRow.TRANS_LR_DATE)));
                    __builder3.AddAttribute(341, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.TRANS_LR_DATE = __value, bindRow.TRANS_LR_DATE)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(342, "\r\n                                    ");
                    __builder3.OpenElement(343, "td");
                    __builder3.AddAttribute(344, "class", "px-3");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(345);
                    __builder3.AddAttribute(346, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Driver"])));
                    __builder3.AddAttribute(347, "Name", "txtDRIVER_NAME");
                    __builder3.AddAttribute(348, "Style", "width:110px|width:200px");
                    __builder3.AddAttribute(349, "Paging", (object)(paging));
                    __builder3.AddAttribute(350, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.DRIVER_NAME)));
                    __builder3.AddAttribute(351, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.DRIVER_NAME = __value, bindRow.DRIVER_NAME)));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(352, "\r\n                                        ");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(353);
                    __builder3.AddAttribute(354, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Vehicle No."])));
                    __builder3.AddAttribute(355, "Name", "txtVEHICLE_NO");
                    __builder3.AddAttribute(356, "Style", "width:110px|width:150px");
                    __builder3.AddAttribute(357, "Paging", (object)(paging));
                    __builder3.AddAttribute(358, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.VEHICLE_NO)));
                    __builder3.AddAttribute(359, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.VEHICLE_NO = __value, bindRow.VEHICLE_NO)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(360, "\r\n                                ");
                    __builder3.OpenElement(361, "tr");
                    __builder3.OpenElement(362, "td");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(363);
                    __builder3.AddAttribute(364, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(("e-"+((string)localizer["Bill"]))));
                    __builder3.AddAttribute(365, "Name", "txtE_BILL_NO");
                    __builder3.AddAttribute(366, "Style", "width:110px|width:150px");
                    __builder3.AddAttribute(367, "Paging", (object)(paging));
                    __builder3.AddAttribute(368, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((bindRow.E_BILL_NO)));
                    __builder3.AddAttribute(369, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.E_BILL_NO = __value, bindRow.E_BILL_NO)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(370, "\r\n                                    ");
                    __builder3.OpenElement(371, "td");
                    __builder3.AddAttribute(372, "class", "px-3");
                    __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexDate>(373);
                    __builder3.AddAttribute(374, "Type", (valbemexBlazor.Controls.inputType)(valbemexBlazor.Controls.inputType.Date));
                    __builder3.AddAttribute(375, "Name", "txtE_BILL_DATE");
                    __builder3.AddAttribute(376, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((("e-"+((string)localizer["Bill"]))+" "+((string)localizer["Date"]))));
                    __builder3.AddAttribute(377, "Style", "width:110px|width:130px");
                    __builder3.AddAttribute(378, "Paging", (object)(paging));
                    __builder3.AddAttribute(379, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>((bindRow.E_BILL_DATE)));
                    __builder3.AddAttribute(380, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => bindRow.E_BILL_DATE = __value, bindRow.E_BILL_DATE)));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(381, "\r\n                        ");
                    __builder3.OpenElement(382, "th");
                    __builder3.AddAttribute(383, "class", "p-0");
                    __builder3.AddAttribute(384, "style", "vertical-align:top");
                    __builder3.OpenElement(385, "table");
                    __builder3.OpenElement(386, "tr");
                    __builder3.OpenElement(387, "td");
                    // The add/less grid edits single cells and allows zero rows. Each validated
                    // cell goes to addLessCellValidated, which recomputes the net amount.
                    __builder3.OpenComponent<valbemexBlazor.Controls.DataGridComponent<zenlaFen.Model.T_SAL_BILL_DET_AL>>(388);
                    __builder3.AddAttribute(389, "Name", "alGrid");
                    __builder3.AddAttribute(390, "DataItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.T_SAL_BILL_DET_AL>>((alRows)));
                    __builder3.AddAttribute(391, "Columns", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>((alColumns)));
                    __builder3.AddAttribute(392, "Height", "140px");
                    __builder3.AddAttribute(393, "Width", "500px");
                    __builder3.AddAttribute(394, "Searching", (bool)(false));
                    __builder3.AddAttribute(395, "Ordering", (bool)(false));
                    __builder3.AddAttribute(396, "EditAt", (valbemexBlazor.Controls.rowEditAt)(valbemexBlazor.Controls.rowEditAt.Cell));
                    __builder3.AddAttribute(397, "GVStatus", (valbemexBlazor.Controls.GridViewStatus)(valbemexBlazor.Controls.GridViewStatus.View));
                    __builder3.AddAttribute(398, "CellValidated", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sColumnEventArg>(this, addLessCellValidated));
                    __builder3.AddAttribute(399, "MinRowRequire", (int)(0));
                    __builder3.AddAttribute(400, "Paging", (object)(paging));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(401, "\r\n                                    ");
                    __builder3.OpenElement(402, "td");
                    __builder3.AddAttribute(403, "class", "p-2");
                    __builder3.OpenElement(404, "div");
                    __builder3.AddAttribute(405, "class", "border rounded");
                    __builder3.AddAttribute(406, "style", "width:180px;");
                    __builder3.OpenElement(407, "p");
                    __builder3.AddAttribute(408, "class", "px-1");
                    __builder3.AddAttribute(409, "style", "background-color:lightgray;");
                    __builder3.AddContent(410, (string)localizer["Net Amount"]);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(411, "\r\n                                            ");
                    __builder3.OpenElement(412, "p");
                    // Shows the running TOT_NET_AMT that calcNetAmtWithAddLess and SaveClick
                    // maintain, formatted with N2 and then passed through toLungNum.
                    __builder3.AddContent(413, bindRow.TOT_NET_AMT.ToString("N2").toLungNum());
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            // The print dialog is drawn only while print is true. Its close and cancel buttons
            // clear print, so the next render removes the dialog.
            if (print)
            {
                __builder.OpenElement(414, "div");
                __builder.AddAttribute(415, "class", "modal");
                __builder.AddAttribute(416, "tabindex", "-1");
                __builder.AddAttribute(417, "style", "display:block;");
                __builder.OpenElement(418, "div");
                __builder.AddAttribute(419, "class", "modal-dialog");
                __builder.OpenElement(420, "div");
                __builder.AddAttribute(421, "class", "modal-content");
                __builder.AddAttribute(422, "style", "width:550px;");
                __builder.OpenElement(423, "div");
                __builder.AddAttribute(424, "class", "modal-header");
                __builder.AddAttribute(425, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                __builder.OpenElement(426, "button");
                __builder.AddAttribute(427, "type", "button");
                __builder.AddAttribute(428, "class", "btn-close");
                __builder.AddAttribute(429, "data-bs-dismiss", "modal");
                __builder.AddAttribute(430, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => print = false));
                __builder.AddAttribute(431, "aria-label", "Close");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(432, "\r\n                ");
                __builder.OpenElement(433, "div");
                __builder.AddAttribute(434, "class", "p-3");
                // Book, prefix and number range inputs bound to the print fields that PrintClick
                // prefills from the open entry.
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<short, valbemexAccount.Model.AccList>>(435);
                __builder.AddAttribute(436, "Name", "cmbPrinthBook");
                __builder.AddAttribute(437, "DataSource", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>((bookList)));
                __builder.AddAttribute(438, "FieldValue", "ID");
                __builder.AddAttribute(439, "FieldText", "ACC_NAME");
                __builder.AddAttribute(440, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Book"])));
                __builder.AddAttribute(441, "Style", "width:80px|width:400px");
                __builder.AddAttribute(442, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<short>((printBookID)));
                __builder.AddAttribute(443, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<short>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => printBookID = __value, printBookID)));
                __builder.CloseComponent();
                __builder.AddMarkupContent(444, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexText_No>(445);
                __builder.AddAttribute(446, "Name", "txtPrintFrom");
                __builder.AddAttribute(447, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(((string)localizer["Bill"])+" "+((string)localizer["No."])));
                __builder.AddAttribute(448, "Style", "width:80px|width:50px;text-align:center|width:90px;text-align:center;");
                __builder.AddAttribute(449, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((cPrintChr)));
                __builder.AddAttribute(450, "TextChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => cPrintChr = __value, cPrintChr)));
                __builder.AddAttribute(451, "Number", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((nPrintFrom)));
                __builder.AddAttribute(452, "NumberChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => nPrintFrom = __value, nPrintFrom)));
                __builder.CloseComponent();
                __builder.AddMarkupContent(453, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexNum<int>>(454);
                __builder.AddAttribute(455, "Name", "txtPrintTo");
                __builder.AddAttribute(456, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["To"])));
                __builder.AddAttribute(457, "Style", "width:80px|width:140px");
                __builder.AddAttribute(458, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((nPrintTo)));
                __builder.AddAttribute(459, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => nPrintTo = __value, nPrintTo)));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.AddMarkupContent(460, "\r\n                ");
                __builder.OpenElement(461, "div");
                __builder.AddAttribute(462, "class", "modal-footer");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexNum<byte>>(463);
                __builder.AddAttribute(464, "Name", "txtNoOfCopy");
                __builder.AddAttribute(465, "Caption", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((localizer["Copy"])));
                __builder.AddAttribute(466, "Style", "width:60px|width:50px");
                __builder.AddAttribute(467, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<byte>((noOfCopy)));
                __builder.AddAttribute(468, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => noOfCopy = __value, noOfCopy)));
                __builder.CloseComponent();
                __builder.AddMarkupContent(469, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(470);
                __builder.AddAttribute(471, "Name", "btnDownload");
                // The three icon buttons call PrintStart with print types 0, 2 and 1, passed on
                // unchanged to SaleBillPrint.
                __builder.AddAttribute(472, "onClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintStart(0)));
                __builder.AddAttribute(473, "CssClass", "btn bi-download ps-4");
                __builder.AddAttribute(474, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                __builder.CloseComponent();
                __builder.AddMarkupContent(475, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(476);
                __builder.AddAttribute(477, "Name", "btnPreview");
                __builder.AddAttribute(478, "onClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintStart(2)));
                __builder.AddAttribute(479, "CssClass", "btn bi-file-earmark pe-2");
                __builder.AddAttribute(480, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                __builder.CloseComponent();
                __builder.AddMarkupContent(481, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(482);
                __builder.AddAttribute(483, "Name", "btnPrint");
                __builder.AddAttribute(484, "onClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => PrintStart(1)));
                __builder.AddAttribute(485, "CssClass", "btn bi-printer ps-2");
                __builder.AddAttribute(486, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                __builder.CloseComponent();
                __builder.AddMarkupContent(487, "\r\n                    ");
                __builder.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(488);
                __builder.AddAttribute(489, "Name", "btnCancel");
                __builder.AddAttribute(490, "onClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => print = false));
                __builder.AddAttribute(491, "CssClass", "btn bi-x-square-fill");
                __builder.AddAttribute(492, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        #nullable enable
        /// <summary>
        /// Filled from the query string, for example /debitnote?EntryID=123. A positive value is
        /// appended to dataItems and opened after the first render.
        /// </summary>
        [Microsoft.AspNetCore.Components.SupplyParameterFromQuery]
        public int EntryID { get; set; }
        #nullable disable

		#region Methods
		/// <summary>
		/// paging.PageName must be set here, before LoadData, because LoadData filters the tax
		/// setup and the default values by this name.
		/// </summary>
		protected override void OnInitialized() 
		{
            paging.PageName = "debitnote";
			title = localizer["Debit Note"];
            delivery = localizer["Delivery"];
            base.OnInitialized(); 
		}

		#region Data Load
		/// <summary>
		/// Fills every lookup list and reads the page settings. OnAfterRenderAsync awaits this call
		/// before building columns, because those columns keep references to itemList and uomList.
		/// </summary>
		private async Task LoadData()
		{
			bookList = await _dbAccLst.GetAccList(AccTypes.Principal, "", true);
			// Chained assignment makes both fields refer to one list, so the AddRange below
			// extends partyList as well.
			partyList = allPartyList = await _dbAccLst.GetAccList(AccTypes.Debitors, "", true);
			allPartyList.AddRange(await _dbAccLst.GetAccList(AccTypes.MembersNonBilling, "", true));

			deliveryList = await _dbAccLst.GetAccList(AccTypes.Suppliers, "", true);
			payTypeList = await _dbCmn.GetStdList("PUR_PAY_TYPE");
			transportList = await _dbAccLst.GetAccList(AccTypes.MembersTransport, "", true);

			itemGrpList = await _dbInvtLst.GetItemGroupList(true);
			itemList = allItemList = await _dbInvtLst.GetItemList(0, true, "");
			uomList = await _dbInvtLst.GetUOMList();
			icompList = await _dbInvtLst.GetItemCompanyList();

			// Tax setup rows for this page in INDEX_NO order. The page name passes through toSql
			// before it is placed in the query text.
			taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql("S", true) + " ORDER BY INDEX_NO;");
			appSetting = await _dbCmn.GetDefValues(paging.PageName);

			// A non-empty DELIVERY_AS value renames the delivery caption and adds the transport
			// accounts to the delivery choices.
			M_APP_SETTINGS as_dr = appSetting.Find(x => x.NAME == "DELIVERY_AS");
			if (as_dr != null && !as_dr.VALUE.isEmpty()) {
				delivery = as_dr.VALUE;
				deliveryList.AddRange(await _dbAccLst.GetAccList(AccTypes.Transports, "", true));
			}
            // Only the exact value "1" turns rounding on. Any other value present turns it off,
            // and a missing row keeps the default of true.
            as_dr = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
            if (as_dr != null) {
                autoAmtRound = as_dr.VALUE.toString() == "1";
            }
            // Same rule as above for AUTO_TAX_CALC: the value "1" keeps automatic recalculation
            // on, another value turns it off, and a missing row leaves it on.
            as_dr = appSetting.Find(x => x.NAME == "AUTO_TAX_CALC");
            if (as_dr != null) {
                autoCalcTax = as_dr.VALUE.toString() == "1";
            }
        }
        #endregion

		/// <summary>
		/// All setup runs on the first render only, because the JavaScript calls need a rendered
		/// page. Later renders do nothing here.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender) 
		{
            if (firstRender)
            {
				loading = true;
                // Element 0 of the returned array is the browser height. For a height of 900,
                // screenHeight is 410 and detailHeight 220. For 700, detailHeight would be 20 and
                // is raised to the 70 floor.
                int[] browserDim = await _js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = browserDim[0] - 490;
                detailHeight = browserDim[0] - 680;
                if (detailHeight < 70) detailHeight = 70;

				// S_DATE, the start of the financial year, is the base for the month buttons.
				// STATE_ID is the company state that partyChanged compares with the customer's
				// state.
				string cFYDt = await Common.GetValue("S_DATE", _js, "");
				fyFromDate = cFYDt.toDateTime();
				string cStateId = await Common.GetValue("STATE_ID", _js, "");
				nCmpStateId = cStateId.toInteger();

				// Must finish before the columns below are built, because their combo DataSource
				// values capture itemList and uomList as they stand at that moment, and LoadData
				// replaces those lists.
				await LoadData();

				// The column Names must match the fields selected and aliased in SearchClick, such
				// as BOOK_NAME and CUSTOMER_NAME, or those cells stay empty.
				viewColumns.AddRange(new DGColumn[] {
					new DGColumn(){Name="TRANS_CHR",Caption=localizer["Bill Chr."],Width="50px",CellAlignment=CellAlignment.MiddleCenter},
					new DGColumn(){Name="TRANS_NO",Caption=localizer["Bill No."],Width="90px",InputType=inputType.Numeric,Format="N0",CellAlignment=CellAlignment.MiddleCenter},
					new DGColumn(){Name="TRANS_DATE",Caption=localizer["Date"],Width="100px",InputType=inputType.Date,Format="dd-MM-yyyy",CellAlignment=CellAlignment.MiddleCenter},
					new DGColumn(){Name="BOOK_NAME",Caption=localizer["Book"],Width="240px"},
					new DGColumn(){Name="CUSTOMER_NAME",Caption=localizer["Customer"],Width="330px"},
					new DGColumn(){Name="TOT_QTY1",Caption=localizer["Piece"],Width="80px",InputType=inputType.Numeric,Format="N0",FooterText="SUM"},
					new DGColumn(){Name="TOT_QTY2",Caption=localizer["Weight"]+"/"+localizer["Meter"],Width="140px",InputType=inputType.Numeric,Format="N3",FooterText="SUM"},
					new DGColumn(){Name="AVG_RATE",Caption=localizer["Rate"],InputType=inputType.Numeric,Format="N2"},
					new DGColumn(){Name="TOT_NET_AMT", Caption=localizer["Total"]+" "+localizer["Amount"],Width="140px",InputType=inputType.Numeric,Format="N2",CellAlignment=CellAlignment.MiddleRight,FooterText="SUM"},
					new DGColumn(){Name="DUE_DAYS",Caption=localizer["Due Days"],Width="70px",InputType=inputType.Numeric,Format="N0",CellAlignment=CellAlignment.MiddleCenter},
					new DGColumn(){Name="SALE_REF_NO",Caption=localizer["Ref. No."],Width="150px",CellAlignment=CellAlignment.MiddleCenter},
				});
				// The order and challan columns exist but are hidden. ITEM_ID and RATE_ON are
				// combos fed by the loaded item and unit lists.
				detColumns.AddRange(new DGColumn[] {
					new DGColumn(){Name="SR_NO",Caption=localizer["Sr."],Width="40px",AllowEdit=false,CellAlignment=CellAlignment.MiddleCenter},
					new DGColumn(){Name="SAL_ORDR_NO",Width="150px",Caption=localizer["Order"],Visible=false,InputType=inputType.Text},
					new DGColumn(){Name="SAL_CHLN_NO",Width="150px",Caption=localizer["Challan"],Visible=false,InputType=inputType.Text},
					new DGColumn(){Name="ITEM_ID",Caption=localizer["Item Name"],InputType=inputType.Combo,DataSource=itemList,ValueMember="ID",DisplayMember="ITEM_NAME",Width="350px",Required=true},
					new DGColumn(){Name="QTY1",Caption=localizer["Piece"],Width="80px",InputType=inputType.Numeric,Format="N0",FooterText="SUM"},
					new DGColumn(){Name="QTY2",Caption=localizer["Weight"]+"/"+localizer["Meter"],InputType=inputType.Numeric,Format="N3",FooterText="SUM"},
					new DGColumn(){Name="RATE",Caption=localizer["Rate"],InputType=inputType.Numeric,Format="N2"},
					new DGColumn(){Name="RATE_ON",Caption=localizer["Rate On"],Width="120px",InputType=inputType.Combo,DataSource=uomList,ValueMember="ID",DisplayMember="U_NAME"},
					new DGColumn(){Name="AMOUNT", Caption=localizer["Amount"],Width="140px",InputType=inputType.Numeric,Format="N2",FooterText="SUM"},
				});

				// One pair of columns is added for each distinct DB_FIELD_NAME with SHOW_IN "D". A
				// field TAX1, for instance, yields TAX1_PER and TAX1_AMT, which must match
				// T_SAL_BILL_DET properties for values to show.
				List<M_TAX_SETUP> TI = taxSetup.Where(x => x.SHOW_IN == "D").DistinctBy(x => x.DB_FIELD_NAME).ToList();
				if (TI.Count > 0)
				{
					foreach (M_TAX_SETUP itm in TI)
					{
						detColumns.Add(new DGColumn() { Name = itm.DB_FIELD_NAME + "_PER", Caption = localizer[itm.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.Numeric, Format = "N2" });
						detColumns.Add(new DGColumn() { Name = itm.DB_FIELD_NAME + "_AMT", Caption = localizer[itm.AL_CAPTION] + " (" + itm.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Numeric, Format = "N2", FooterText = "SUM" });
					}
					// A NET_AMOUNT column is added only when at least one tax field exists.
					// bookChanged later finds it by name.
					detColumns.Add(new DGColumn() { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.Numeric, Format = "N2", FooterText = "SUM" });
				}
				TI.Clear();

				alColumns.AddRange(new DGColumn[]
				{
					new DGColumn(){Name="AL_CAPTION",Caption=localizer["Caption"],Width="150px"},
					new DGColumn(){Name="AL_TYPE",Caption="+/-",Width="35px"},
					new DGColumn(){Name="AL_PER",Caption="%",Width="50px"},
					new DGColumn(){Name="AL_AMT",Caption=localizer["Amount"],Width="150px"},
				});

				if (EntryID > 0) dataItems.Add(EntryID);
				// Passes position dataItems.Count, so PageChange opens the last ID in the list,
				// which is EntryID when one was given.
				if (dataItems.Count > 0) PageChange(new int[] { dataItems.Count, dataItems[dataItems.Count - 1] });

				loading = false;
				StateHasChanged();
			}
        }

		/// <summary>
		/// Resets the form to a blank entry with defaults. The ordering matters: the book is set
		/// before numbering, and the pay type before the customer lookup.
		/// </summary>
		private void AddClick() 
		{
			// Overwrites bindRow's values in place rather than replacing the object, so the
			// EditForm keeps its model reference.
			_db.CopyClassValue<T_SAL_BILL>(bindRow, new T_SAL_BILL());

			// Deep copies of the lines of the entry that was on screen are kept before the grids
			// are cleared.
			curr_det = _db.CopyClass<T_SAL_BILL_DET>(detailRows);
			curr_al = _db.CopyClass<T_SAL_BILL_DET_AL>(alRows);
			detailRows.Clear();
			alRows.Clear();

			bindRow.BOOK_ID = currRow.BOOK_ID;
			// Keeps the book of the last edited entry; when none was set, it falls back to the
			// first book in the list.
			if (bookList.Count > 0 && bindRow.BOOK_ID < 1) bindRow.BOOK_ID = bookList[0].ID;
			// Runs after BOOK_ID is set because the number lookup filters on BOOK_ID and
			// TRANS_CHR.
			txt_TRANS_NO_Change(null);
			bindRow.TRANS_DATE = DateTime.Now.Date;
			// With BASE_BY 1 rather than 3, cellValidated picks tax percentages by comparing
			// states instead of copying all of them from the item.
			bindRow.BASE_BY = 1;
			bindRow.PAY_TYPE = 1;
            M_STD_LIST std = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            // Pay type 1 makes payTypeChanged load the CASH_ACC_ID account, or the first party, as
            // the customer.
            payTypeChanged(std);

			// When the DUE_DAYS setting exists, its value is cast to short and used as the default
			// number of days.
			M_APP_SETTINGS as_dr = appSetting.Find(x => x.NAME == "DUE_DAYS");
			if (as_dr != null) { bindRow.DUE_DAYS = (short)as_dr.VALUE.toInteger(); }

			short iSrNo = 1;
			// Each add/less setup row (SHOW_IN "M") becomes a new row with SR_NO counting from 1,
			// and AL_TYPE takes the first character of the setup's type, such as '+' or '-'.
			List<M_TAX_SETUP> TI = taxSetup.Where(x => x.SHOW_IN == "M").ToList();
			foreach(M_TAX_SETUP itm in TI)
			{
				T_SAL_BILL_DET_AL al = new T_SAL_BILL_DET_AL() { AL_ACC_ID= itm.AL_ACC_ID, AL_CAPTION = itm.AL_CAPTION, AL_PER=itm.AL_PER, AL_AMT=itm.AL_AMT, AL_TYPE = itm.AL_TYPE.toString().ToCharArray()[0], SR_NO = iSrNo++ };
				alRows.Add(al);
			}

			loading = false;
			StateHasChanged();
		}

		/// <summary>
		/// Starts editing by copying the current header and rows into currRow, curr_det and
		/// curr_al, then aligns the add/less rows with the current setup.
		/// </summary>
		private void EditClick() 
		{
			_db.CopyClassValue<T_SAL_BILL>(currRow, bindRow);

			curr_det = _db.CopyClass<T_SAL_BILL_DET>(detailRows);
			curr_al = _db.CopyClass<T_SAL_BILL_DET_AL>(alRows);

			short iSrNo = 1;
			// A row whose AL_CAPTION matches a setup row only gets its AL_ACC_ID updated. Each
			// setup row with no matching row is appended with setup defaults and an SR_NO counting
			// from 1.
			foreach (M_TAX_SETUP row in taxSetup.Where(x => x.SHOW_IN == "M").ToList())
			{
				T_SAL_BILL_DET_AL e = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
				if (e != null) { if (e.AL_ACC_ID != row.AL_ACC_ID) { e.AL_ACC_ID = row.AL_ACC_ID; } }
				else { T_SAL_BILL_DET_AL al = new T_SAL_BILL_DET_AL() { AL_ACC_ID = row.AL_ACC_ID, AL_CAPTION = row.AL_CAPTION, AL_PER = row.AL_PER, AL_AMT=row.AL_AMT, AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0], SR_NO = iSrNo++ }; alRows.Add(al); }
			}
		}

		/// <summary>
		/// Runs when the book changes: it renumbers, shows or hides the tax columns, and picks the
		/// default customer again.
		/// </summary>
		private void bookChanged() 
        {
            txt_TRANS_NO_Change(null);
            AccList e = bookList.Find(x => x.ID == bindRow.BOOK_ID);
            // The tax columns are shown only for a book with TAX_TYPE 1; a book that is not found
            // counts as non-tax.
            bool bIsTaxInvoice = e != null && e.TAX_TYPE==1;

			List<M_TAX_SETUP> TI = taxSetup.Where(x => x.SHOW_IN == "D").ToList();

            if (TI.Count > 0)
            {
				int iAddLessCount = 0;
				foreach (M_TAX_SETUP itm in TI)
				{
					// Fields whose names contain ADD or LESS are only counted, so their columns
					// stay visible whatever the book.
					if (itm.DB_FIELD_NAME.Contains("ADD") || itm.DB_FIELD_NAME.Contains("LESS"))
					{
						iAddLessCount++;
					}
					else
					{
						detColumns.GetColumn(itm.DB_FIELD_NAME + "_PER").Visible = bIsTaxInvoice;
						detColumns.GetColumn(itm.DB_FIELD_NAME + "_AMT").Visible = bIsTaxInvoice;
					}
				}

				// NET_AMOUNT is toggled only when no add or less fields exist, so with such fields
				// present it stays visible.
				if (iAddLessCount == 0) detColumns.GetColumn("NET_AMOUNT").Visible = bIsTaxInvoice;
            }
            
			// bindRow is passed only as a non-null argument so that the pay-type logic runs and
			// resets the customer, for example to the account mapped to the new book.
			payTypeChanged(bindRow);
            StateHasChanged();
        }
		#region txt_TRANS_NO_Change
		/// <summary>
		/// In add status only, sets TRANS_NO to the value GetMaxNoAsync returns for this voucher
		/// type, book and prefix among non-opening entries. It is async void, so callers cannot
		/// wait for the number.
		/// </summary>
		private async void txt_TRANS_NO_Change(ChangeEventArgs arg) 
		{
            if (paging.PageLastStatus == AEDVStatus.Add || paging.PageStatus == AEDVStatus.Add)
            {
                // ISNULL on both sides lets an empty prefix match stored NULL prefixes. IS_OPEN =
                // 0 leaves opening entries out of the numbering.
                string cWhere = $"VOU_TYPE = {cVouType.toSql("S", true)} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C", true)},'') AND IS_OPEN = 0";
                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_BILL", "TRANS_NO", cWhere);
                StateHasChanged();
            }
        }
		#endregion

		/// <summary>
		/// For example, a TRANS_DATE with DUE_DAYS 30 gives a dueDate 30 days later. It is also
		/// called from PageChange after loading an entry.
		/// </summary>
		private void dueDaysChanged()
        {
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
        }
		/// <summary>
		/// A null party leaves equalState unchanged. Otherwise equalState becomes true when the
		/// party's STATE_ID equals the company state read on first render.
		/// </summary>
		private void partyChanged(object row)
		{
			if (row == null) return;
            equalState = nCmpStateId == ((AccList)row).STATE_ID;
        }

        private void deliveryChanged(object row)
		{
		}

        #region Print Order

        /// <summary>
        /// Prefills the dialog with the open entry's book, prefix and number, so both ends of the
        /// range start on that entry.
        /// </summary>
        private void PrintClick()
		{
			if (bindRow != null)
			{
				printBookID = bindRow.BOOK_ID;
				cPrintChr = bindRow.TRANS_CHR;
				nPrintFrom = nPrintTo	= bindRow.TRANS_NO;
			}
			print = true;
		}

		/// <summary>
		/// Collects the IDs of the entries in the chosen book, prefix and number range and passes
		/// them to INVPrints.SaleBillPrint. The dialog closes only when some IDs were found.
		/// </summary>
		private async void PrintStart(byte nPrintType = 1)
		{
			// The T-SQL appends each matching ID and a comma to @X and returns it as one string.
			// Three entries would give, for example, "11,12,13," before trimming.
			string cSql = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_SAL_BILL S " +
				"WHERE ISNULL(S.TRANS_CHR,'') = " + cPrintChr.toSql("C", false) + " " +
				$" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql("S", true)} " +
				$" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
				" SELECT @X;";
			// Removes the trailing comma so the list can be passed as is. An empty result means no
			// entry matched.
			string ID = _db.ExecScaler<string>(cSql).TrimEnd(',');

			if (!ID.isEmpty()) 
			{
				// The chosen book's TAX_TYPE tells the print routine which layout to use.
				AccList AC = bookList.FirstOrDefault(x => x.ID == printBookID);
				INVPrints vPrint = new INVPrints(_db, _js);
				// A false result is reported as missing print settings, while the dialog still
				// closes.
				if (await vPrint.SaleBillPrint(ID, paging.PageName, printBookID, AC.TAX_TYPE, nPrintType, noOfCopy))
				{
                    tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Print Successfully."]}", null);
				}
				else
				{
					tSrv.ShowInfo(localizer["Settings Not Found!"], null);
				}
				print = false;
				StateHasChanged();
			}
			else
			{
				tSrv.ShowInfo(localizer["Data Not Found!"], null);
			}
		}
		#endregion

		/// <summary>
		/// Picks the default customer for the current pay type. While viewing or loading it only
		/// makes sure the full party list is in use, so a stored customer is left untouched.
		/// </summary>
		private void payTypeChanged(object row)
        {
            if (row == null) return;
			if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Load)
			{
				if (partyList.Count != allPartyList.Count) { partyList = allPartyList; StateHasChanged(); }
				return;
			}

            // Clears the customer first, so a pay type with no matching setting leaves it at 0 and
            // the required customer combo must be filled by hand.
            bindRow.CUSTOMER_ID = 0;
            if (bindRow.PAY_TYPE == 1)
            {
				// Cash uses the CASH_ACC_ID setting; when that row is missing, the first party is
				// used instead.
				M_APP_SETTINGS as_dr = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
				if (as_dr != null) { bindRow.CUSTOMER_ID = (short)as_dr.VALUE.toInteger(); }
                else if (partyList.Count > 0) bindRow.CUSTOMER_ID = partyList[0].ID;
            }
            else if (bindRow.PAY_TYPE == 2)
            {
				// Bank follows the same rule using BANK_ACC_ID.
				M_APP_SETTINGS as_dr = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
				if (as_dr != null) { bindRow.CUSTOMER_ID = (short)as_dr.VALUE.toInteger(); }
				else if (partyList.Count > 0) bindRow.CUSTOMER_ID = partyList[0].ID;
            }
            else
            {
				// Any other pay type looks for a setting whose FROM_VAL equals the book ID and
				// takes its TO_VAL as the customer ID.
				M_APP_SETTINGS as_dr = appSetting.Find(x => x.FROM_VAL.toString().Equals(bindRow.BOOK_ID.toString()));
				if (as_dr != null) { bindRow.CUSTOMER_ID = (short)as_dr.TO_VAL.toInteger(); }
            }
			StateHasChanged();
        }

        #region Events
        #region Datagrid Changes  
        private void cellButtonClick(sColumnEventArg e)
        {
        }
        #endregion

        #region Add Less Change
        /// <summary>
        /// Recomputes the header totals from the lines, adds the signed add/less rows, then applies
        /// the round-off row. Call it after any change to line amounts or add/less rows.
        /// </summary>
        private void calcNetAmtWithAddLess()
        {
            decimal sum = 0;
            foreach (T_SAL_BILL_DET_AL row2 in alRows)
            {
                // A row captioned literally "Round Off" is never summed here. A row with the
                // localized caption is skipped only when automatic rounding is on, so with
                // rounding off it counts like any other adjustment.
                if ((!autoAmtRound || !row2.AL_CAPTION.equals(localizer["Round Off"])) && !row2.AL_CAPTION.equals("Round Off"))
                {
                    // A row with a percentage takes it of the current line amount total, unless
                    // auto tax is off and it already has an amount.
                    if (row2.AL_PER != 0 && (autoCalcTax || row2.AL_AMT == 0))
                    {
                        // Only rows based on the line amount total are recomputed. With a line
                        // total of 10000 and AL_PER 2, AL_AMT becomes 200. Rows with another base
                        // field keep their amount.
                        if (row2.AL_BASE_FIELD.isEmpty() || row2.AL_BASE_FIELD=="TOT_AMT")
                            row2.AL_AMT = Math.Round(detailRows.Sum(x => x.AMOUNT) * row2.AL_PER / 100, 2, MidpointRounding.AwayFromZero);
                    }
                    // '-' rows subtract and every other type adds. A '-' row of 200 lowers the sum
                    // by 200.
                    sum += row2.AL_TYPE=='-'? -row2.AL_AMT : row2.AL_AMT;
                }
            }
            // Header totals are recomputed from the lines here so the footer and the net amount
            // panel stay consistent while editing; SaveClick recomputes them again.
            bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
            bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
            bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
            bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
            bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
            bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
            bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
            bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
            // Net amount equals the sum of the line net amounts plus the signed add/less
            // adjustments, before any rounding.
            bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + sum;

			// Round Off
			T_SAL_BILL_DET_AL al_dr = alRows.Find(x => x.AL_CAPTION.equals(localizer["Round Off"]) || x.AL_CAPTION.equals("Round Off"));
			// A round-off row is recalculated when automatic rounding is on, or when it is still
			// zero. Otherwise its typed value is left as it is.
			if (al_dr != null)
			{
				if (autoAmtRound || al_dr.AL_AMT == 0)
				{
					// Rounds away from zero to whole units. A net of 1234.56 rounds to 1235,
					// giving dAmt -0.44, so the row becomes '+' 0.44 and the net 1235. A net of
					// 1234.40 gives '-' 0.40 and a net of 1234.
					decimal dAmt = Math.Round(bindRow.TOT_NET_AMT, 0, MidpointRounding.AwayFromZero);
					dAmt = bindRow.TOT_NET_AMT - dAmt;
					al_dr.AL_TYPE = dAmt < 0 ? '+' : '-';
					al_dr.AL_AMT = Math.Abs(dAmt);
					bindRow.TOT_NET_AMT = bindRow.TOT_NET_AMT - dAmt;
				}
			}
			StateHasChanged();
        }

        /// <summary>
        /// Any change to an add/less row's type, percentage or amount triggers a full net
        /// recalculation.
        /// </summary>
        private void addLessCellValidated(sColumnEventArg e)
        {
			switch (e.Column.Name) {
				case "AL_TYPE":
				case "AL_PER":
				case "AL_AMT":
					string cCaption = ((T_SAL_BILL_DET_AL)e.Row).AL_CAPTION;
					// By operator precedence, the notice appears for the localized caption only
					// while automatic rounding is on, but always for the literal caption "Round
					// Off". The recalculation below then runs in every case.
					if (autoAmtRound && cCaption.equals(localizer["Round Off"]) || cCaption.equals("Round Off")) {
						tSrv.ShowInfo("Auto Round On, We cannot change!");
					}
					// With automatic rounding on, this recalculation overwrites whatever was typed
					// into the round-off row.
					calcNetAmtWithAddLess();
					break;
			}
        }
		#endregion
		#endregion

        #region CRUD Operation
		/// <summary>
		/// Computes one line's AMOUNT, its add and less amounts, its tax amounts and its
		/// NET_AMOUNT, then refreshes the entry totals. Every amount is rounded to 2 decimals, with
		/// midpoints rounded away from zero.
		/// </summary>
		private void setTotalValue(T_SAL_BILL_DET row)
		{
			// The line's rate unit decides which quantity is priced. Unit type 2 uses QTY2, type 3
			// uses QTY3, and any other type uses QTY1. A P_UNIT_QTY of 1 or less counts as 1.
			M_UOM u = uomList.Find(x => x.ID == row.RATE_ON);
			if (u != null) {
                if (u.U_TYPE_ID == 2) {
                    // For example, QTY2 50 with P_UNIT_QTY 10 and RATE 200 gives 50 / 10 * 200 =
                    // 1000.00.
                    row.AMOUNT = Math.Round(row.QTY2/(u.P_UNIT_QTY>1? u.P_UNIT_QTY : 1) * row.RATE, 2, MidpointRounding.AwayFromZero);
                }
				else if (u.U_TYPE_ID == 3) {
					row.AMOUNT = Math.Round(row.QTY3/(u.P_UNIT_QTY>1? u.P_UNIT_QTY : 1) * row.RATE, 2, MidpointRounding.AwayFromZero);
				}
				else {
					row.AMOUNT = Math.Round(row.QTY1/(u.P_UNIT_QTY>1? u.P_UNIT_QTY : 1) * row.RATE, 2, MidpointRounding.AwayFromZero);
				}
            }
            else {
                // Without a matching unit, the line is priced on piece count, so QTY1 12 at RATE
                // 15.5 gives 186.00.
                row.AMOUNT = Math.Round(row.QTY1 * row.RATE, 2, MidpointRounding.AwayFromZero);
			}

            // Less and add amounts are percentages of AMOUNT. When automatic calculation is off,
            // an existing nonzero amount is kept, so a hand-typed value survives.
            if (row.LESS_PER!=0 && (autoCalcTax || row.LESS_AMT== 0))  row.LESS_AMT = Math.Round(row.LESS_PER * row.AMOUNT / 100, 2, MidpointRounding.AwayFromZero);
            if (row.ADD_PER!=0 && (autoCalcTax || row.ADD_AMT==0)) row.ADD_AMT = Math.Round(row.ADD_PER * row.AMOUNT / 100, 2, MidpointRounding.AwayFromZero);

			// Taxes are charged on the amount after add and less. With AMOUNT 1000 and LESS_PER 5,
			// the base is 950, and TAX1_PER 9 gives 85.50.
			decimal _cAmt = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;
			if (row.TAX1_PER!=0 && (autoCalcTax || row.TAX1_AMT == 0)) row.TAX1_AMT = Math.Round(row.TAX1_PER * _cAmt / 100, 2, MidpointRounding.AwayFromZero);
			if (row.TAX2_PER!=0 && (autoCalcTax || row.TAX2_AMT == 0)) row.TAX2_AMT = Math.Round(row.TAX2_PER * _cAmt / 100, 2, MidpointRounding.AwayFromZero);
			if (row.TAX3_PER!=0 && (autoCalcTax || row.TAX3_AMT == 0)) row.TAX3_AMT = Math.Round(row.TAX3_PER * _cAmt / 100, 2, MidpointRounding.AwayFromZero);
			if (row.TAX4_PER!=0 && (autoCalcTax || row.TAX4_AMT == 0)) row.TAX4_AMT = Math.Round(row.TAX4_PER * _cAmt / 100, 2, MidpointRounding.AwayFromZero);
			if (row.TAX5_PER!=0 && (autoCalcTax || row.TAX5_AMT == 0)) row.TAX5_AMT = Math.Round(row.TAX5_PER * _cAmt / 100, 2, MidpointRounding.AwayFromZero);

			// Continuing the example, two 9% taxes give 950 + 85.50 + 85.50 = 1121.00.
			row.NET_AMOUNT = _cAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);

            // Rolls the new line values into the header totals and the round-off row.
            calcNetAmtWithAddLess();
            StateHasChanged();
		}

		/// <summary>
		/// Reacts to each validated detail cell by the column's name. It is async void because the
		/// batch lookup is awaited inside it, and the grid does not wait for that.
		/// </summary>
		private async void cellValidated(sColumnEventArg e) 
		{
			T_SAL_BILL_DET row = e.Row as T_SAL_BILL_DET;
			if (row == null) return;
			switch (e.Column.Name) {
				// Narrows the item combo to the chosen group. The item column's DataSource is
				// re-pointed because it holds the list object itself.
				case "ITEM_GRP_ID":
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
					detColumns.GetColumn("ITEM_ID").DataSource = itemList;
					break;
				case "ITEM_ID":
					// Defaults the rate unit to 1, and then to the item's unit when the item is
					// found.
					if (row.RATE_ON < 1) row.RATE_ON = 1;
                    M_ITEM item = itemList.Find(x => x.ID == row.ITEM_ID);
					if (item!=null) {
						// Amounts are zeroed so that setTotalValue recomputes them from the new
						// percentages even when automatic calculation is off.
						row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
						if (row.ITEM_GRP_ID<1) row.ITEM_GRP_ID = item.GROUP_ID;
						// The rate is replaced by the item's BUY_RATE on every item change.
						if (row.RATE!=item.BUY_RATE) row.RATE = item.BUY_RATE;
						row.RATE_ON = item.UNIT_ID;
                        // BASE_BY 3 copies all of the item's percentages. Any other value,
                        // including the 1 set by AddClick, chooses taxes by state.
                        if (bindRow.BASE_BY == 3)
                        {
                            row.TAX1_PER = item.TAX1_PER;
                            row.TAX2_PER = item.TAX2_PER;
                            row.TAX3_PER = item.TAX3_PER;
                            row.TAX4_PER = item.TAX4_PER;
                            row.TAX5_PER = item.TAX5_PER;
                            row.LESS_PER = item.LESS_PER;
                            row.ADD_PER = item.ADD_PER;
                        }
                        else
                        {
                            row.TAX1_PER = row.TAX2_PER = row.TAX3_PER = 0;
                            // When the customer is in another state and the item has a TAX3 rate,
                            // only TAX3 applies. Otherwise TAX1 and TAX2 apply and TAX3 stays 0.
                            if (!equalState && item.TAX3_PER > 0) row.TAX3_PER = item.TAX3_PER;
                            else
                            {
                                row.TAX1_PER = item.TAX1_PER;
                                row.TAX2_PER = item.TAX2_PER;
                            }

                            row.TAX4_PER = item.TAX4_PER;
                            row.TAX5_PER = item.TAX5_PER;
                            row.LESS_PER = item.LESS_PER;
                            row.ADD_PER = item.ADD_PER;
                        }
					}
					// Batch details are filled automatically only when the item has exactly one
					// batch. With none or several, the user must pick.
					List<VItemBatch> batchList = await _dbInvtLst.GetItemBatchList(row.ITEM_ID);
					itemBatchList.Clear();
                    if (batchList.Count > 0) itemBatchList.AddRange(batchList);
                    if (itemBatchList.Count == 1) {
						row.ITEM_BATCH_NO = itemBatchList[0].ITEM_BATCH_NO;
						row.MFG_DATE = itemBatchList[0].MFG_DATE;
						row.EXP_DATE = itemBatchList[0].EXP_DATE;
						row.ITEM_SERIAL_NO = itemBatchList[0].ITEM_SERIAL_NO;
						row.ITEM_COMP_ID = itemBatchList[0].ITEM_COMP_ID;
					}
					// Runs after the batch fill, so the line is priced with its final percentages.
					// The stock query then fills the item column footer.
					setTotalValue(row);
					showItemStock(row.ITEM_ID);
					break;
				case "ITEM_BATCH_NO":
					// A typed batch number fills the dates, serial and company only when exactly
					// one loaded batch matches it.
					List<VItemBatch> batchNoList = itemBatchList.FindAll(x => x.ITEM_BATCH_NO == row.ITEM_BATCH_NO);
					if (batchNoList.Count == 1) 
					{
						row.ITEM_BATCH_NO = batchNoList[0].ITEM_BATCH_NO;
						row.MFG_DATE = batchNoList[0].MFG_DATE;
						row.EXP_DATE = batchNoList[0].EXP_DATE;
						row.ITEM_SERIAL_NO = batchNoList[0].ITEM_SERIAL_NO;
						row.ITEM_COMP_ID = batchNoList[0].ITEM_COMP_ID;
					}
					showItemStock(row.ITEM_ID);
					break;
				// Each of these edits reprices the whole line through setTotalValue.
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
                    // Sets the new amount from the changed percentage first, so it takes effect
                    // even when automatic calculation is off, since setTotalValue recomputes a
                    // nonzero amount only while autoCalcTax is set.
                    if (e.Column.Name.Equals("ADD_PER"))  row.ADD_AMT = row.ADD_PER * row.AMOUNT / 100;
                    else if (e.Column.Name.Equals("LESS_PER")) row.LESS_AMT = row.LESS_PER * row.AMOUNT / 100;
					setTotalValue(row);
					break;
			}
			StateHasChanged();
        }

		/// <summary>
		/// Shows the item's balance in the item column footer, taking BAL_QTY1 when present and
		/// BAL_QTY2 otherwise. A batch filter is added only when batchNo is given, which the calls
		/// shown never do.
		/// </summary>
		private async void showItemStock(int itemID, string batchNo = "")
		{
			string cBatch = "";
			if (!batchNo.isEmpty()) {
				cBatch = "AND ITEM_BATCH_NO = " + batchNo.toSql("C", true);
			}
			// TOP 1 without ORDER BY returns whichever matching row the database yields first. A
			// null result shows an empty value after "Stock :".
			decimal? balQty = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID} {cBatch}");
			detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + (string)localizer["Stock"] + " : " + balQty.toString();
		}

		/// <summary>
		/// Finishes an add, edit or delete according to PageLastStatus. Validation errors are
		/// collected in a dictionary keyed by control name and shown as a numbered list. Any
		/// exception ends in an error toast with loading cleared.
		/// </summary>
		private async void SaveClick()
		{
			try
			{
				loading = true;
				Dictionary<string, string> error = new Dictionary<string, string>();

				// Numbering checks, empty-line removal and form validation run only for add and
				// edit. A delete skips them.
				if (paging.PageLastStatus != AEDVStatus.Delete)
				{
					if (!bindRow.TRANS_NO.isEmpty())
					{
						// Looks for another non-opening entry of this voucher type with the same
						// book, prefix and number. ID != bindRow.ID stops an edited entry from
						// matching itself.
						int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_SAL_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql("S", true)} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N", true)} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N", true)} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C", true)},'') AND IS_OPEN = 0");
						// Only a new entry is offered a fresh number. A duplicate found while
						// editing goes straight to the error list.
						if (nFind > 0 && paging.PageLastStatus == AEDVStatus.Add)
						{
							string cMsg = localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO.ToString()] + "\n";
							cMsg += localizer["Do you want generate new no.?"];
							if (await _js.InvokeAsync<bool>("confirm", cMsg))
							{
								txt_TRANS_NO_Change(null);
								// txt_TRANS_NO_Change is async void and cannot be awaited, so the
								// half-second wait gives its query time to set the new number
								// before saving continues.
								await Task.Delay(500);
								nFind = 0;
							}
						}
						if (nFind > 0)
						{
							error.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO.ToString()]);
						}
					}

					// FindAll returns a separate list, so removing lines without an item from
					// detailRows while looping over that list is allowed.
					foreach (T_SAL_BILL_DET emptyRow in detailRows.FindAll(x => x.ITEM_ID == 0))
					{
						detailRows.Remove(emptyRow);
					}
					// paging.IsValid adds the form's own validation errors to those already
					// collected.
					error = paging.IsValid(error, null);
				}

				if (error.Count == 0)
				{
					if (paging.PageLastStatus != AEDVStatus.Delete)
					{
						// New header, line and add/less rows receive IDs from the TRANS_ID
						// sequence. Rows that already have an ID keep it.
						if (bindRow.ID < 1) bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);

						// Lines are renumbered from 1 in their current order, closing the gaps
						// left by removed lines.
						short nSrNo = 1;
						foreach (T_SAL_BILL_DET det in detailRows)
						{
							det.SR_NO = nSrNo++;
							if (det.SAL_BILL_ID < 1) det.SAL_BILL_ID = bindRow.ID;
							if (det.ID < 1) det.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
						}
						foreach (T_SAL_BILL_DET_AL al in alRows)
						{
							if (al.SAL_BILL_ID < 1) al.SAL_BILL_ID = bindRow.ID;
							if (al.ID < 1) al.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
						}

						// Totals are recomputed from the final lines so the stored header never
						// depends on stale screen values.
						bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
						bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
						bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
						// Average throws on an empty sequence, so saving with no lines ends in the
						// catch below with an error toast.
						bindRow.AVG_RATE = detailRows.Average(x => x.RATE);
						bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
						bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
						bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
						bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
						bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
						bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
						bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
						bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);

						decimal dNetAmt = detailRows.Sum(x => x.NET_AMOUNT) + alRows.Where(x => x.AL_CAPTION != "Round Off").Sum(x => x.AL_TYPE == '-' ? -x.AL_AMT : x.AL_AMT);
						// The signed add/less rows other than the "Round Off" row are added to
						// the line NET_AMOUNT sum; the round-off adjustment is applied below.
						if (alRows.Count > 0)
						{
							// Midpoints round away from zero, as the on-screen total in
							// calcNetAmtWithAddLess does (1234.50 becomes 1235).
							decimal dRoundOff = dNetAmt - Math.Round(dNetAmt, 0, MidpointRounding.AwayFromZero);
							// Only the first row captioned exactly "Round Off" is recalculated.
							// With a pre-round net of 1234.56, it is set to '+' 0.44 and the net
							// becomes 1235.
							List<T_SAL_BILL_DET_AL> roundRows = alRows.FindAll(x => x.AL_CAPTION == "Round Off");
							if (roundRows.Count > 0)
							{
								roundRows[0].AL_TYPE = dRoundOff < 0 ? '+' : '-';
								roundRows[0].AL_AMT = Math.Abs(dRoundOff);
								dNetAmt -= dRoundOff;
							}
							foreach (T_SAL_BILL_DET_AL al in roundRows)
							{
								if (al.SAL_BILL_ID < 1) al.SAL_BILL_ID = bindRow.ID;
							}
						}
						bindRow.TOT_NET_AMT = dNetAmt;
					}

					// Statements collected here refresh stock balances through UPDATE_ITEM_STK_BAL
					// for each item, company and batch combination the save touches.
					List<string> stockSql = new List<string>();
					if (paging.PageLastStatus == AEDVStatus.Delete)
					{
						foreach (T_SAL_BILL_DET det in detailRows)
						{
							// On delete, each line's item, company and batch balance is refreshed.
							stockSql.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {det.ITEM_ID}, {det.ITEM_COMP_ID}, {det.ITEM_BATCH_NO.toSql("C", true)}");
						}
					}
					else if (paging.PageLastStatus == AEDVStatus.Edit)
					{
						// On edit, an old line's combination is refreshed only when the new lines
						// still contain the same item, company and batch.
						foreach (T_SAL_BILL_DET row in curr_det)
						{
							if (detailRows.FindAll(x => x.ITEM_ID == row.ITEM_ID && x.ITEM_COMP_ID == row.ITEM_COMP_ID && x.ITEM_BATCH_NO.toString() == row.ITEM_BATCH_NO.toString()).Count > 0)
							{
								stockSql.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C", true)}");
							}
						}
					}

					bindRow.VOU_TYPE = cVouType;
					// Header, lines, add/less rows, both journal procedures and stock refreshes go
					// into one batch that runs at End. Each GetUpdateSql compares the new rows
					// with the snapshot to build statements for the current status.
					_db.Beging();
					_db.AddSql(_db.GetUpdateSql<T_SAL_BILL>("@YEAR.[T_SAL_BILL]", paging.PageLastStatus, bindRow, currRow));
					_db.AddSql(_db.GetUpdateSql<T_SAL_BILL_DET>("@YEAR.[T_SAL_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
					_db.AddSql(_db.GetUpdateSql<T_SAL_BILL_DET_AL>("@YEAR.[T_SAL_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));
					_db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL] {cVouType.toSql("S", true)}, {bindRow.ID}");
					_db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql("S", true)}");
					if (stockSql.Count > 0) _db.AddSql(string.Join(";", stockSql));
					// End runs the batch and returns an error message. An empty message means
					// everything succeeded.
					string cError = await _db.End();

					if (cError.isEmpty())
					{
						// After an add, the new ID joins the pager list, the stock footer is
						// cleared, and the page stays in add status for the next entry.
						if (paging.PageLastStatus == AEDVStatus.Add)
						{
							dataItems.Add(bindRow.ID);
							detColumns.GetColumn("ITEM_ID").FooterText = "";
							paging.PageStatus = AEDVStatus.Add;
							tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}", null);
						}
						else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
						{
							// After a delete, the ID leaves the pager list and the page returns to
							// view status.
							dataItems.Remove(bindRow.ID);
							paging.PageStatus = AEDVStatus.View;
							tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Delete Successfully."]}", null);
						}
						else
						{
							paging.PageStatus = AEDVStatus.View;
							tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}", null);
						}
					}
					else
					{
						tSrv.ShowError(cError, null);
					}
				}
				else
				{
					// Errors are listed as "1. message", "2. message" in the order they were
					// added, with the duplicate-number error first.
					int nErrNo = 1;
					string cErrors = "";
					foreach (KeyValuePair<string, string> err in error)
					{
						cErrors += (nErrNo++).ToString() + ". " + err.Value + Environment.NewLine;
					}
					tSrv.ShowError(cErrors, null);
				}
				loading = false;
				StateHasChanged();
			}
			catch (Exception ex)
			{
				// loading is cleared here but no re-render is requested, so the screen updates on
				// the next event.
				tSrv.ShowError(title + " : " + ex.Message, null);
				loading = false;
			}
		}

		private void DeleteClick()
		{
		}
        #endregion

        #region Header Events
        /// <summary>
        /// Leaves add or edit mode. A cancelled add reopens the last entry in the pager list, and a
        /// cancelled edit restores the header and rows from the snapshots taken by EditClick.
        /// </summary>
        private void CancelClick()
		{
			if (paging.PageLastStatus == AEDVStatus.Add)
			{
				// The three-element form tells PageChange to open the ID in element 2 directly.
				if (dataItems.Count > 0)
					PageChange(new int[] { 0, 0, dataItems[dataItems.Count - 1] });
			}
			else if (paging.PageStatus == AEDVStatus.Edit)
			{
				// Deep copies are taken so that the snapshots stay unchanged if the user edits
				// again.
				_db.CopyClassValue<T_SAL_BILL>(bindRow, currRow);
				detailRows = _db.CopyClass<T_SAL_BILL_DET>(curr_det);
				alRows = _db.CopyClass<T_SAL_BILL_DET_AL>(curr_al);
			}
			paging.PageStatus = AEDVStatus.View;
			StateHasChanged();
        }

        #region Search
        /// <summary>
        /// Opening the search panel with no results and no date set runs a first search limited to
        /// today's date.
        /// </summary>
        private void onSearchClick() {
            if (searchViewRows.Count < 1 && searchFromDate.Year < 2001) {
                searchFromDate = searchToDate = DateTime.Now;
                SearchClick();
            }
        }

		/// <summary>
		/// Builds the filter conditions and runs the joined search query. Empty or zero filters add
		/// no condition, so only voucher type and IS_OPEN = 0 always apply.
		/// </summary>
		private async void SearchClick()
		{
			loading = true;
			StateHasChanged();

            // The conditions start with " AND " because they are appended after the fixed "WHERE
            // S.IS_OPEN = 0" in the final query.
            string cSql = " AND S.VOU_TYPE = " + cVouType.toSql("S", true);
            if (!searchChr.isEmpty()) {
                cSql += " AND ISNULL(S.TRANS_CHR,'') = " + searchChr.toSql("C", true);
            }
            if (searchFromNo > 0) {
                cSql += $" AND S.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
            }
            // The month filter and the date range can both apply. mnthClick sets them together, so
            // they agree.
            if (!srchMnth.isEmpty()) {
                cSql += " AND MONTH(S.TRANS_DATE) = " + srchMnth;
            }
            if (srchBookID > 0) {
                cSql += " AND S.BOOK_ID = " + srchBookID;
            }
            // Years before 2001 mean the date filter is unset; SearchClearClick sets year 1 for
            // that reason.
            if (searchFromDate.Year >= 2001) {
                cSql += " AND S.TRANS_DATE BETWEEN " + searchFromDate.toSql("D", true) + " AND " + searchToDate.toSql("D", true);
            }

            // CUSTOMER_NAME shows the delivery member or account, prefixed by its code, when
            // DELIVERY_ID matches one. Otherwise it shows the customer account with its code.
            // BOOK_NAME comes from the book account.
            cSql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[SALE_REF_NO], S.[DUE_DAYS], S.[TOT_QTY1], S.[TOT_QTY2], S.[TOT_QTY3], " +
                " S.[AVG_RATE], S.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(C.ACC_CODE) + '-','') + C.ACC_NAME) " +
                "AS CUSTOMER_NAME, S.[BOOK_ID], S.[CUSTOMER_ID] " +
                " FROM @YEAR.T_SAL_BILL As S " +
                " LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
                " LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
                " LEFT JOIN @YEAR.M_ACCOUNT As M ON S.[DELIVERY_ID] = M.[ID] " +
                " LEFT JOIN @YEAR.M_MEMBER As MBR ON S.[DELIVERY_ID] = MBR.[ID] " +
                " WHERE S.IS_OPEN = 0 " + cSql;
            searchViewRows = await _db.GetDataAsync<T_SAL_BILL>(cSql);
			loading = false;
			StateHasChanged();
		}

		/// <summary>
		/// Sets the month filter and a date range covering that month within the financial year,
		/// then searches.
		/// </summary>
		private void mnthClick(string mnth)
		{
			srchMnth = mnth;
			int nPlus = 0;
			if (srchMnth.toInteger() < 4) nPlus = 1;
			// Months 1 to 3 fall in the calendar year after the year of fyFromDate. With a year
			// start in year Y, "2" searches February of Y+1, and "4" searches April of Y.
			searchFromDate = ((fyFromDate.Year + nPlus).ToString() + "/" + (srchMnth) + "/01").toDateTime();
			// The end date is one day before the first of the next month, which gives the last day
			// of the month, such as the 28th or 29th for February.
			searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
			SearchClick();
		}

		/// <summary>
		/// Resets the month, number range and dates, but not the prefix or book filter, and does
		/// not search again.
		/// </summary>
		private void SearchClearClick()
		{
			srchMnth = "";
			searchFromNo = searchToNo = 0;
			searchFromDate = searchToDate = "0001/01/01".toDateTime();
		}

		/// <summary>
		/// Adds the clicked entry's ID to the pager list if it is missing, then opens it directly
		/// by ID.
		/// </summary>
		private void onSearchRowClick(sRowEventArg e)
		{
			T_SAL_BILL row = e.Row as T_SAL_BILL;
			if (row == null) return;

            if (!dataItems.Contains(row.ID)) dataItems.Add(row.ID);
			PageChange(new int[] { 0, 0, row.ID });
        }
        #endregion
        #endregion

        #region Pagging
        /// <summary>
        /// Loads one entry with its lines and add/less rows by ID. aPage either gives a 1-based
        /// position in dataItems or, as {0, 0, id}, an ID to open directly.
        /// </summary>
        private async void PageChange(int[] aPage) 
		{
			if (dataItems == null || dataItems.Count < 1) return;
			int nId = 0;

			// For example, with dataItems {101, 205}, aPage {2, 205} reads position 2 and opens
			// 205, while {0, 0, 330} opens 330 whether or not it is listed.
			if (aPage[0] == 0 && aPage.Length > 2)
				nId = aPage[2];
			else 
				nId = dataItems[aPage[0]-1];

			string qry = $"SELECT * FROM @YEAR.T_SAL_BILL WHERE ID = {nId}";
			List<T_SAL_BILL> aRows = await _db.GetDataAsync<T_SAL_BILL>(qry);

			qry = $"SELECT * FROM @YEAR.T_SAL_BILL_DET WHERE SAL_BILL_ID = {nId}";
			detailRows = await _db.GetDataAsync<T_SAL_BILL_DET>(qry);

			qry = $"SELECT * FROM @YEAR.T_SAL_BILL_DET_AL WHERE SAL_BILL_ID = {nId}";
			alRows = await _db.GetDataAsync<T_SAL_BILL_DET_AL>(qry);
			
			// Values are copied into the existing bindRow so the form keeps its model. An ID that
			// is not found gives a blank header while the line grids are still replaced.
			if (aRows != null && aRows.Count > 0)
			{
				_db.CopyClassValue<T_SAL_BILL>(bindRow, aRows[0]);
			}
			else
			{
				_db.CopyClassValue<T_SAL_BILL>(bindRow, new T_SAL_BILL());
			}

			// Sets equalState for the loaded customer, searching allPartyList so that non-billing
			// members are found too.
			partyChanged(allPartyList.Find(x => x.ID == bindRow.CUSTOMER_ID));
			dueDaysChanged();
			StateHasChanged();
        }
        #endregion
        #endregion

        /// <summary>
        /// Empties the cached lists and column definitions when the page is removed.
        /// GC.SuppressFinalize is called even though the class declares no finalizer.
        /// </summary>
        void IDisposable.Dispose()
        {
            dataItems.Clear();
            payTypeList.Clear();
            searchViewRows.Clear();
            detailRows.Clear();
            curr_det.Clear();
            alRows.Clear();
            curr_al.Clear();
            bookList.Clear();
            partyList.Clear();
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
