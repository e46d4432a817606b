/*
 * Builds the sales bill page at /sales entirely in code by overriding BuildRenderTree. The page is
 * one ValbemexForm that gets three render fragments. The first is a pager toolbar wired to the
 * add, edit, delete, print, search, save and cancel handlers. The second is a search panel with a
 * result grid and number, date, book and month filters. The third is an EditForm over bindRow
 * holding the bill header, item grid, add/less grid and net amount. Every input writes back into
 * bindRow or a page field through callbacks created on this component, so each change re-renders
 * the page with the new values. The order and challan list dialogs and the print panel appear only
 * while showOrderList, showChallanList or print is true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using valbemexAccount.Model;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using zenlaFen.Model;

namespace zenlaFen.Pages.Transactions;

[Route("/sales")]
public partial class SaleMst : ComponentBase, IDisposable
{
    /// <summary>
    /// Rebuilds the whole tree on every render from the current field values, so anything shown
    /// must live in a field or in bindRow. Every Open call must be matched by a Close in the same
    /// order, or later content nests under the wrong element. Sequence numbers are fixed literals
    /// the renderer uses to match frames between renders. When adding a control, keep its numbers
    /// unique within that local function and increasing in source order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Looks up caption text for key through localizer. Only captions wrapped in T are
        // localized; literals such as "Entry", "To" and "Date" in the search filters reach the
        // controls unchanged.
        string T(string key) => localizer[key];
        // Wraps a setter in an EventCallback whose receiver is this component, so the component
        // re-renders after the setter runs and every control reading that field sees the new
        // value. It is the hand-written form of two-way binding, paired with the Value, Text or
        // Number parameter passed just before it. Example: Bind<int>(v => searchFromNo = v) stores
        // 25 when the control reports 25, and the next render passes 25 back as Number.
        EventCallback<TValue> Bind<TValue>(Action<TValue> set) => EventCallback.Factory.Create(this, set);

        // Emits the pager toolbar that ValbemexForm places in its Pagination slot. It receives
        // dataItems, the shared paging object and the loading flag, and forwards each button to a
        // page method.
        void RenderToolbar(RenderTreeBuilder b)
        {
            b.OpenComponent<Pagination<int>>(0);
            b.AddComponentParameter(1, "DataItems", dataItems);
            b.AddComponentParameter(2, "Paging", paging);
            b.AddComponentParameter(3, "ShowInfo", false);
            b.AddComponentParameter(4, "Loading", loading);
            // Page changes arrive as an int array and are handed to PageChange as is.
            b.AddComponentParameter(5, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            b.AddComponentParameter(6, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            b.AddComponentParameter(7, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            b.AddComponentParameter(8, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
            b.AddComponentParameter(9, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
            // The toolbar's search button goes to onSearchClick. This is a different handler from
            // SearchClick, which the magnifier button inside the search panel calls.
            b.AddComponentParameter(10, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, onSearchClick));
            b.AddComponentParameter(11, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            b.AddComponentParameter(12, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            // Flags are OR-ed together, so this toolbar enables add, edit, delete, print and
            // search. Save and cancel are wired as callbacks but are not among these flags.
            b.AddComponentParameter(13, "GVStatus", GridViewStatus.gvsAdd | GridViewStatus.gvsEdit | GridViewStatus.gvsDelete
                                                    | GridViewStatus.gvsPrint | GridViewStatus.gvsSearch);
            b.CloseComponent();
        }

        // Emits the search panel as a two-column table. The result grid fills the left column, and
        // the right column stacks the search buttons, the filter controls and the month buttons.
        void RenderSearch(RenderTreeBuilder b)
        {
            b.OpenElement(0, "table");
            // With a fixed table layout, column widths follow the first row rather than cell
            // content, so wide grid text does not push the filter column aside.
            b.AddAttribute(1, "style", "table-layout:fixed");

            // result grid and search buttons
            b.OpenElement(2, "tr");
            b.OpenElement(3, "td");
            // rowspan 3 keeps the result grid beside all three rows. The next two rows each add
            // one cell, which therefore lands in the right column under the buttons.
            b.AddAttribute(4, "rowspan", "3");
            b.OpenComponent<DataGridComponent<T_SAL_BILL>>(5);
            b.AddComponentParameter(6, "DataItems", searchViewRows);
            b.AddComponentParameter(7, "Columns", viewColumns);
            // Grid height follows screenHeight in pixels; for example 450 yields "450px". The
            // grid's initial ordering is given as "2:asc".
            b.AddComponentParameter(8, "Height", screenHeight.ToString() + "px");
            // gvsNone enables none of the grid's own actions, so a bill is picked only through
            // onSearchRowClick.
            b.AddComponentParameter(9, "GVStatus", GridViewStatus.gvsNone);
            b.AddComponentParameter(10, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            b.AddComponentParameter(11, "OrderColumns", "2:asc");
            b.AddComponentParameter(12, "FooterVisible", true);
            b.AddComponentParameter(13, "Paging", new DGPaging { Enabled = true, PageSize = 0 });
            b.CloseComponent();
            b.CloseElement();

            b.OpenElement(14, "td");
            b.AddAttribute(15, "style", "align-content:center;");
            b.OpenElement(16, "button");
            b.AddAttribute(17, "class", "btn btn-primary");
            b.AddAttribute(18, "type", "button");
            // By the time SearchClick runs, the filter values are already in searchChr,
            // searchFromNo, searchToNo, searchFromDate, searchToDate and srchBookID, because each
            // filter control writes its value through Bind on change. The eraser button runs
            // SearchClearClick.
            b.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
            // AddMarkupContent inserts its string as raw HTML, unlike AddContent, which encodes
            // text. Here only fixed icon tags are passed this way.
            b.AddMarkupContent(20, "<i class=\"bi bi-search\"></i>");
            b.CloseElement();
            b.OpenElement(21, "button");
            b.AddAttribute(22, "class", "btn btn-secondary");
            b.AddAttribute(23, "type", "button");
            b.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
            b.AddMarkupContent(25, "<i class=\"bi bi-eraser\"></i>");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // number, date and book filters
            b.OpenElement(26, "tr");
            b.OpenElement(27, "td");
            b.OpenElement(28, "div");
            b.AddAttribute(29, "class", "container");
            b.AddAttribute(30, "style", "width:550px;");

            // One control carries the entry-number range plus a text prefix. Text binds searchChr,
            // Number binds the start value searchFromNo and Number2 binds the end value
            // searchToNo.
            b.OpenComponent<ValbemexText_From_ToNo>(31);
            b.AddComponentParameter(32, "Name", "txtsearchNo");
            b.AddComponentParameter(33, "Caption", "Entry");
            b.AddComponentParameter(34, "ToCaption", "To");
            // Style is a pipe-separated list of widths for the control's parts; this one has five
            // entries, and the date range below has four.
            b.AddComponentParameter(35, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
            b.AddComponentParameter(36, "Text", searchChr);
            b.AddComponentParameter(37, "TextChanged", Bind<string>(v => searchChr = v));
            b.AddComponentParameter(38, "Number", searchFromNo);
            b.AddComponentParameter(39, "NumberChanged", Bind<int>(v => searchFromNo = v));
            b.AddComponentParameter(40, "Number2", searchToNo);
            b.AddComponentParameter(41, "Number2Changed", Bind<int>(v => searchToNo = v));
            b.CloseComponent();

            b.AddMarkupContent(42, "<div style=\"height:20px;\"></div>");

            // Date range bound to searchFromDate and searchToDate, with Type date for both inputs.
            b.OpenComponent<ValbemexDate_From_To>(43);
            b.AddComponentParameter(44, "Type", inputType.date);
            b.AddComponentParameter(45, "Name", "txtSearchDate");
            b.AddComponentParameter(46, "Caption", "Date");
            b.AddComponentParameter(47, "ToCaption", "To");
            b.AddComponentParameter(48, "Style", "width:60px|width:135px|width:40px|width:135px");
            b.AddComponentParameter(49, "Value", searchFromDate);
            b.AddComponentParameter(50, "ValueChanged", Bind<DateTime>(v => searchFromDate = v));
            b.AddComponentParameter(51, "ToValue", searchToDate);
            b.AddComponentParameter(52, "ToValueChanged", Bind<DateTime>(v => searchToDate = v));
            b.CloseComponent();

            b.AddMarkupContent(53, "<div style=\"height:20px;\"></div>");

            // Lists bookList using each item's ID as the value and ACC_NAME as the text. The
            // chosen ID is stored in srchBookID as a short.
            b.OpenComponent<ValbemexCombo<short, AccList>>(54);
            b.AddComponentParameter(55, "Name", "cmbSearchBook");
            b.AddComponentParameter(56, "DataSource", bookList);
            b.AddComponentParameter(57, "FieldValue", "ID");
            b.AddComponentParameter(58, "FieldText", "ACC_NAME");
            b.AddComponentParameter(59, "Caption", T("Book"));
            b.AddComponentParameter(60, "Style", "width:80px|width:400px");
            b.AddComponentParameter(61, "Value", srchBookID);
            b.AddComponentParameter(62, "ValueChanged", Bind<short>(v => srchBookID = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // month buttons, financial year order
            b.OpenElement(63, "tr");
            b.OpenElement(64, "td");
            b.OpenElement(65, "div");
            b.AddAttribute(66, "class", "container");
            b.AddAttribute(67, "style", "width:550px;");
            // Month buttons run April to March. The first tuple item is the month number as text,
            // compared with srchMnth and passed to mnthClick; the second item is the button label.
            var months = new[]
            {
                ("4", "Apr"), ("5", "May"), ("6", "Jun"), ("7", "Jul"), ("8", "Aug"), ("9", "Sep"),
                ("10", "Oct"), ("11", "Nov"), ("12", "Dec"), ("1", "Jan"), ("2", "Feb"), ("3", "Mar")
            };
            foreach (var (month, caption) in months)
            {
                // Every iteration emits the same sequence numbers 68 to 73, so the renderer
                // matches the twelve buttons between renders by their position in the array.
                b.OpenElement(68, "button");
                // Only the month equal to srchMnth gets the filled btn-primary style. For example,
                // srchMnth equal to "1" highlights Jan, and a value matching no entry leaves all
                // twelve outlined.
                b.AddAttribute(69, "class", "btn " + (srchMnth.Equals(month) ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                b.AddAttribute(70, "type", "button");
                // The lambda captures this pass's month, because a foreach variable is fresh on
                // each pass. So the Jan button calls mnthClick("1"), not the last month of the
                // loop.
                b.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(month)));
                b.AddAttribute(72, "style", "width:80px;");
                b.AddContent(73, caption);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
        }

        // Emits the bill entry table of three rows inside the EditForm. After the table come the
        // order and challan list dialogs, each only when its flag is set.
        void RenderEntryForm(RenderTreeBuilder b)
        {
            b.OpenElement(0, "table");
            b.AddAttribute(1, "class", "table table-bordered");
            b.AddAttribute(2, "style", "table-layout:fixed;");
            b.OpenElement(3, "thead");

            // header: book, party, delivery, department | bill no., date, ref., base, due, remarks
            b.OpenElement(4, "tr");
            b.OpenElement(5, "th");
            b.OpenElement(6, "table");

            b.OpenElement(7, "tr");
            b.OpenElement(8, "td");
            // colspan 2 spans both cells of the pay type and customer row below, so book, delivery
            // and department each take the full width of the left header cell.
            b.AddAttribute(9, "colspan", "2");
            // Book is required. A pick stores bindRow.BOOK_ID through ValueChanged and also raises
            // ItemChanged, so bookChanged receives the selected item as an object.
            b.OpenComponent<ValbemexCombo<short, AccList>>(10);
            b.AddComponentParameter(11, "Name", "cmbBookId");
            b.AddComponentParameter(12, "DataSource", bookList);
            b.AddComponentParameter(13, "FieldValue", "ID");
            b.AddComponentParameter(14, "FieldText", "ACC_NAME");
            b.AddComponentParameter(15, "Caption", T("Book"));
            b.AddComponentParameter(16, "Style", "width:80px|width:450px");
            b.AddComponentParameter(17, "ItemChanged", EventCallback.Factory.Create<object>(this, bookChanged));
            b.AddComponentParameter(18, "Required", true);
            // Every entry control and the toolbar get the same paging instance, so they all read
            // one shared object.
            b.AddComponentParameter(19, "Paging", paging);
            b.AddComponentParameter(20, "Value", bindRow.BOOK_ID);
            b.AddComponentParameter(21, "ValueChanged", Bind<short>(v => bindRow.BOOK_ID = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(22, "tr");
            b.OpenElement(23, "td");
            // Pay type and customer sit side by side with no captions, each Style starting with an
            // empty segment. Pay type lists payTypeList by STD_ID and STD_VALUE and stores the
            // byte in bindRow.PAY_TYPE; payTypeChanged receives the picked item.
            b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(24);
            b.AddComponentParameter(25, "Name", "cmbPAY_TYPE");
            b.AddComponentParameter(26, "DataSource", payTypeList);
            b.AddComponentParameter(27, "FieldValue", "STD_ID");
            b.AddComponentParameter(28, "FieldText", "STD_VALUE");
            b.AddComponentParameter(29, "Style", "|width:100px;border-radius:0;");
            b.AddComponentParameter(30, "ItemChanged", EventCallback.Factory.Create<object>(this, payTypeChanged));
            b.AddComponentParameter(31, "Required", true);
            b.AddComponentParameter(32, "Paging", paging);
            b.AddComponentParameter(33, "Value", bindRow.PAY_TYPE);
            b.AddComponentParameter(34, "ValueChanged", Bind<byte>(v => bindRow.PAY_TYPE = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(35, "td");
            b.OpenComponent<ValbemexCombo<short, AccList>>(36);
            // The combo named cmbSupId is filled from partyList and writes bindRow.CUSTOMER_ID.
            // partyChanged receives the picked item.
            b.AddComponentParameter(37, "Name", "cmbSupId");
            b.AddComponentParameter(38, "DataSource", partyList);
            b.AddComponentParameter(39, "FieldValue", "ID");
            b.AddComponentParameter(40, "FieldText", "ACC_NAME");
            b.AddComponentParameter(41, "Style", "|width:425px");
            b.AddComponentParameter(42, "ItemChanged", EventCallback.Factory.Create<object>(this, partyChanged));
            b.AddComponentParameter(43, "Required", true);
            b.AddComponentParameter(44, "Paging", paging);
            b.AddComponentParameter(45, "Value", bindRow.CUSTOMER_ID);
            b.AddComponentParameter(46, "ValueChanged", Bind<short>(v => bindRow.CUSTOMER_ID = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(47, "tr");
            b.OpenElement(48, "td");
            b.AddAttribute(49, "colspan", "2");
            b.OpenComponent<ValbemexCombo<short, AccList>>(50);
            b.AddComponentParameter(51, "Name", "cmbDELIVERY_ID");
            b.AddComponentParameter(52, "DataSource", deliveryList);
            b.AddComponentParameter(53, "FieldValue", "ID");
            b.AddComponentParameter(54, "FieldText", "ACC_NAME");
            // The delivery caption comes from the delivery field rather than from T. Unlike book,
            // pay type and customer, this combo is not Required.
            b.AddComponentParameter(55, "Caption", delivery);
            b.AddComponentParameter(56, "Style", "width:80px|width:450px");
            b.AddComponentParameter(57, "ItemChanged", EventCallback.Factory.Create<object>(this, deliveryChanged));
            b.AddComponentParameter(58, "Paging", paging);
            b.AddComponentParameter(59, "Value", bindRow.DELIVERY_ID);
            b.AddComponentParameter(60, "ValueChanged", Bind<short>(v => bindRow.DELIVERY_ID = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(61, "tr");
            b.OpenElement(62, "td");
            b.AddAttribute(63, "colspan", "2");
            // Blazor writes a boolean attribute only when it is true, so this cell gets hidden
            // only when lNotUseDept is true. The department combo still renders and stays bound to
            // bindRow.DEPARTMENT_ID while hidden.
            b.AddAttribute(64, "hidden", lNotUseDept);
            b.OpenComponent<ValbemexCombo<short, M_DEPARTMENT>>(65);
            b.AddComponentParameter(66, "Name", "cmbDEPARTMENT_ID");
            b.AddComponentParameter(67, "DataSource", deptList);
            b.AddComponentParameter(68, "FieldValue", "ID");
            b.AddComponentParameter(69, "FieldText", "DEPARTMENT");
            b.AddComponentParameter(70, "Caption", T("Department"));
            b.AddComponentParameter(71, "Style", "width:80px|width:400px");
            b.AddComponentParameter(72, "Paging", paging);
            b.AddComponentParameter(73, "Value", bindRow.DEPARTMENT_ID);
            b.AddComponentParameter(74, "ValueChanged", Bind<short>(v => bindRow.DEPARTMENT_ID = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();

            b.OpenElement(75, "th");
            b.OpenElement(76, "table");
            b.OpenElement(77, "tr");
            b.OpenElement(78, "td");
            // Splits the bill number into a text prefix (TRANS_CHR) and a number (TRANS_NO) inside
            // one required control. Text changes also raise onChangeText to txt_TRANS_NO_Change.
            b.OpenComponent<ValbemexText_No>(79);
            b.AddComponentParameter(80, "Name", "txtTRANS_CHR");
            b.AddComponentParameter(81, "Caption", T("Bill No."));
            b.AddComponentParameter(82, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_TRANS_NO_Change));
            b.AddComponentParameter(83, "Style", "width:100px|width:50px;text-align:center|width:90px;text-align:center;");
            b.AddComponentParameter(84, "Required", true);
            b.AddComponentParameter(85, "Paging", paging);
            b.AddComponentParameter(86, "Text", bindRow.TRANS_CHR);
            b.AddComponentParameter(87, "TextChanged", Bind<string>(v => bindRow.TRANS_CHR = v));
            b.AddComponentParameter(88, "Number", bindRow.TRANS_NO);
            b.AddComponentParameter(89, "NumberChanged", Bind<int>(v => bindRow.TRANS_NO = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(90, "td");
            b.AddAttribute(91, "class", "px-3");
            b.OpenComponent<ValbemexDate>(92);
            b.AddComponentParameter(93, "Type", inputType.date);
            b.AddComponentParameter(94, "Name", "txtTRANS_DATE");
            b.AddComponentParameter(95, "Caption", T("Date"));
            b.AddComponentParameter(96, "Style", "width:100px|width:140px");
            b.AddComponentParameter(97, "Required", true);
            // Changing the bill date raises DateChanged to dueDaysChanged, the same handler the
            // due-days field uses. A change to due-date logic therefore has to suit both triggers.
            b.AddComponentParameter(98, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
            b.AddComponentParameter(99, "Paging", paging);
            b.AddComponentParameter(100, "Value", bindRow.TRANS_DATE);
            b.AddComponentParameter(101, "ValueChanged", Bind<DateTime>(v => bindRow.TRANS_DATE = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(102, "table");
            b.OpenElement(103, "tr");
            b.OpenElement(104, "td");
            b.OpenComponent<ValbemexText>(105);
            b.AddComponentParameter(106, "Name", "txtSALE_REF_NO");
            b.AddComponentParameter(107, "Caption", T("Ref. No."));
            // The reference number input is capped at 25 characters.
            b.AddComponentParameter(108, "MaxLength", 25);
            b.AddComponentParameter(109, "Style", "width:100px|width:200px");
            b.AddComponentParameter(110, "Paging", paging);
            b.AddComponentParameter(111, "Value", bindRow.SALE_REF_NO);
            b.AddComponentParameter(112, "ValueChanged", Bind<string>(v => bindRow.SALE_REF_NO = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(113, "td");
            b.AddAttribute(114, "class", "px-3");
            // The sale-base radio offers recBaseTypes; the picked byte goes to bindRow.BASE_BY and
            // to baseTypeChanged.
            b.OpenComponent<ValbemexRadioB>(115);
            b.AddComponentParameter(116, "Name", "radBaseType");
            b.AddComponentParameter(117, "Caption", T("Sales"));
            b.AddComponentParameter(118, "Values", recBaseTypes);
            b.AddComponentParameter(119, "Style", "width:80px|width:320px");
            b.AddComponentParameter(120, "ItemChanged", EventCallback.Factory.Create<byte>(this, baseTypeChanged));
            b.AddComponentParameter(121, "Paging", paging);
            b.AddComponentParameter(122, "Value", bindRow.BASE_BY);
            b.AddComponentParameter(123, "ValueChanged", Bind<byte>(v => bindRow.BASE_BY = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(124, "table");
            b.OpenElement(125, "tr");
            b.OpenElement(126, "td");
            b.OpenComponent<ValbemexNum<short>>(127);
            b.AddComponentParameter(128, "Name", "txtDUE_DAYS");
            b.AddComponentParameter(129, "Caption", T("Due Days"));
            b.AddComponentParameter(130, "Style", "width:100px|width:90px");
            // Due days is a short whose ItemChanged passes an object to dueDaysChanged, whereas
            // the bill date passes a DateTime. The one handler name therefore serves both payload
            // types.
            b.AddComponentParameter(131, "ItemChanged", EventCallback.Factory.Create<object>(this, dueDaysChanged));
            b.AddComponentParameter(132, "Paging", paging);
            b.AddComponentParameter(133, "Value", bindRow.DUE_DAYS);
            b.AddComponentParameter(134, "ValueChanged", Bind<short>(v => bindRow.DUE_DAYS = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(135, "td");
            b.AddAttribute(136, "class", "px-3");
            b.OpenComponent<ValbemexDate>(137);
            b.AddComponentParameter(138, "Type", inputType.date);
            b.AddComponentParameter(139, "Name", "txtDueDate");
            b.AddComponentParameter(140, "Caption", T("Date"));
            b.AddComponentParameter(141, "Style", "width:80px|width:140px");
            b.AddComponentParameter(142, "Paging", paging);
            // The due date binds to the page field dueDate, not to bindRow. It has no Required
            // flag and no change callback of its own.
            b.AddComponentParameter(143, "Value", dueDate);
            b.AddComponentParameter(144, "ValueChanged", Bind<DateTime>(v => dueDate = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(145, "tr");
            b.OpenElement(146, "td");
            b.AddAttribute(147, "colspan", "2");
            b.OpenComponent<ValbemexText>(148);
            b.AddComponentParameter(149, "Caption", T("Remarks"));
            b.AddComponentParameter(150, "Name", "txtREMARKS");
            b.AddComponentParameter(151, "Style", "width:80px|width:410px");
            b.AddComponentParameter(152, "Paging", paging);
            b.AddComponentParameter(153, "Value", bindRow.REMARKS);
            b.AddComponentParameter(154, "ValueChanged", Bind<string>(v => bindRow.REMARKS = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // item details
            b.OpenElement(155, "tr");
            b.OpenElement(156, "th");
            b.AddAttribute(157, "colspan", "2");
            // Shows the bill's item lines from detailRows with detColumns, edited cell by cell.
            // Button cells go to cellButtonClick and each validated cell to cellValidated.
            // MinRowRequire is 1 here, against 0 for the add/less grid.
            b.OpenComponent<DataGridComponent<T_SAL_BILL_DET>>(158);
            b.AddComponentParameter(159, "Name", "detGrid");
            b.AddComponentParameter(160, "DataItems", detailRows);
            b.AddComponentParameter(161, "Columns", detColumns);
            // Height follows detailHeight in pixels; width fills the cell.
            b.AddComponentParameter(162, "Height", detailHeight.ToString() + "px");
            b.AddComponentParameter(163, "Width", "100%");
            b.AddComponentParameter(164, "CellButtonClick", EventCallback.Factory.Create<sColumnEventArg>(this, cellButtonClick));
            b.AddComponentParameter(165, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
            b.AddComponentParameter(166, "Searching", false);
            b.AddComponentParameter(167, "Ordering", false);
            b.AddComponentParameter(168, "FooterVisible", true);
            b.AddComponentParameter(169, "EditAt", rowEditAt.cell);
            // Unlike the toolbar, this grid's flags include add, edit, delete and print but not
            // search. Searching and Ordering are also switched off for it.
            b.AddComponentParameter(170, "GVStatus", GridViewStatus.gvsAdd | GridViewStatus.gvsEdit | GridViewStatus.gvsDelete
                                                     | GridViewStatus.gvsPrint);
            b.AddComponentParameter(171, "MinRowRequire", 1);
            b.AddComponentParameter(172, "Paging", paging);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();

            // transport, add/less and net amount
            b.OpenElement(173, "tr");
            b.OpenElement(174, "th");
            b.AddAttribute(175, "style", "vertical-align:top");
            // When lNotUseTransport is true, the transport combo is left out of the tree entirely.
            // The LR, driver, vehicle and e-bill tables below stay in the tree and are only
            // hidden, so their bindings to bindRow remain live.
            if (!lNotUseTransport)
            {
                b.OpenComponent<ValbemexCombo<short, AccList>>(176);
                b.AddComponentParameter(177, "Name", "cmbTRANSPORT_ID");
                b.AddComponentParameter(178, "DataSource", transportList);
                b.AddComponentParameter(179, "FieldValue", "ID");
                b.AddComponentParameter(180, "FieldText", "ACC_NAME");
                b.AddComponentParameter(181, "Caption", T("Transport"));
                b.AddComponentParameter(182, "Style", "width:110px|width:350px");
                b.AddComponentParameter(183, "Paging", paging);
                b.AddComponentParameter(184, "Value", bindRow.TRANSPORT_ID);
                b.AddComponentParameter(185, "ValueChanged", Bind<short>(v => bindRow.TRANSPORT_ID = v));
                b.CloseComponent();
            }

            b.OpenElement(186, "table");
            b.AddAttribute(187, "hidden", lNotUseTransport);
            b.OpenElement(188, "tr");
            b.OpenElement(189, "td");
            b.OpenComponent<ValbemexText>(190);
            // Captions mix a fixed prefix with a localized word, as in "LR " + T("No.") and "e-" +
            // T("Bill"); only the word after the prefix is looked up.
            b.AddComponentParameter(191, "Caption", "LR " + T("No."));
            b.AddComponentParameter(192, "Name", "txtTRANS_LR_NO");
            b.AddComponentParameter(193, "Style", "width:110px|width:150px");
            b.AddComponentParameter(194, "Paging", paging);
            b.AddComponentParameter(195, "Value", bindRow.TRANS_LR_NO);
            b.AddComponentParameter(196, "ValueChanged", Bind<string>(v => bindRow.TRANS_LR_NO = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexDate>(197);
            b.AddComponentParameter(198, "Type", inputType.date);
            b.AddComponentParameter(199, "Name", "txtTRANS_LR_DATE");
            b.AddComponentParameter(200, "Caption", "LR " + T("Date"));
            b.AddComponentParameter(201, "Style", "width:110px|width:150px");
            b.AddComponentParameter(202, "Paging", paging);
            b.AddComponentParameter(203, "Value", bindRow.TRANS_LR_DATE);
            b.AddComponentParameter(204, "ValueChanged", Bind<DateTime>(v => bindRow.TRANS_LR_DATE = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(205, "td");
            b.AddAttribute(206, "class", "px-3");
            b.OpenComponent<ValbemexText>(207);
            b.AddComponentParameter(208, "Caption", T("Driver"));
            b.AddComponentParameter(209, "Name", "txtDRIVER_NAME");
            b.AddComponentParameter(210, "Style", "width:110px|width:200px");
            b.AddComponentParameter(211, "Paging", paging);
            b.AddComponentParameter(212, "Value", bindRow.DRIVER_NAME);
            b.AddComponentParameter(213, "ValueChanged", Bind<string>(v => bindRow.DRIVER_NAME = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(214);
            b.AddComponentParameter(215, "Caption", T("Vehicle No."));
            b.AddComponentParameter(216, "Name", "txtVEHICLE_NO");
            b.AddComponentParameter(217, "Style", "width:110px|width:150px");
            b.AddComponentParameter(218, "Paging", paging);
            b.AddComponentParameter(219, "Value", bindRow.VEHICLE_NO);
            b.AddComponentParameter(220, "ValueChanged", Bind<string>(v => bindRow.VEHICLE_NO = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(221, "table");
            b.AddAttribute(222, "hidden", lNotUseTransport);
            b.OpenElement(223, "tr");
            b.OpenElement(224, "td");
            b.OpenComponent<ValbemexText>(225);
            b.AddComponentParameter(226, "Caption", "e-" + T("Bill"));
            b.AddComponentParameter(227, "Name", "txtE_BILL_NO");
            b.AddComponentParameter(228, "Style", "width:110px|width:150px");
            b.AddComponentParameter(229, "Paging", paging);
            b.AddComponentParameter(230, "Value", bindRow.E_BILL_NO);
            b.AddComponentParameter(231, "ValueChanged", Bind<string>(v => bindRow.E_BILL_NO = v));
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(232, "td");
            b.AddAttribute(233, "class", "px-3");
            b.OpenComponent<ValbemexDate>(234);
            b.AddComponentParameter(235, "Type", inputType.date);
            b.AddComponentParameter(236, "Name", "txtE_BILL_DATE");
            b.AddComponentParameter(237, "Caption", "e-" + T("Bill") + " " + T("Date"));
            b.AddComponentParameter(238, "Style", "width:110px|width:130px");
            b.AddComponentParameter(239, "Paging", paging);
            b.AddComponentParameter(240, "Value", bindRow.E_BILL_DATE);
            b.AddComponentParameter(241, "ValueChanged", Bind<DateTime>(v => bindRow.E_BILL_DATE = v));
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(242, "th");
            b.AddAttribute(243, "class", "p-0");
            b.AddAttribute(244, "style", "vertical-align:top");
            b.OpenElement(245, "table");
            b.OpenElement(246, "tr");
            b.OpenElement(247, "td");
            // Add/less lines come from alRows. The only flag is gvsEdit, so the rows shown are
            // those already in alRows, and each validated cell calls addLessCellValidated.
            b.OpenComponent<DataGridComponent<T_SAL_BILL_DET_AL>>(248);
            b.AddComponentParameter(249, "Name", "alGrid");
            b.AddComponentParameter(250, "DataItems", alRows);
            b.AddComponentParameter(251, "Columns", alColumns);
            b.AddComponentParameter(252, "Height", "140px");
            b.AddComponentParameter(253, "Width", "500px");
            b.AddComponentParameter(254, "Searching", false);
            b.AddComponentParameter(255, "Ordering", false);
            b.AddComponentParameter(256, "EditAt", rowEditAt.cell);
            b.AddComponentParameter(257, "GVStatus", GridViewStatus.gvsEdit);
            b.AddComponentParameter(258, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, addLessCellValidated));
            b.AddComponentParameter(259, "MinRowRequire", 0);
            b.AddComponentParameter(260, "Paging", paging);
            b.CloseComponent();
            b.CloseElement();
            b.OpenElement(261, "td");
            b.AddAttribute(262, "class", "p-2");
            b.OpenElement(263, "div");
            b.AddAttribute(264, "class", "border rounded");
            b.AddAttribute(265, "style", "width:180px;");
            b.OpenElement(266, "p");
            b.AddAttribute(267, "class", "px-1");
            b.AddAttribute(268, "style", "background-color:lightgray;");
            b.AddContent(269, T("Net Amount"));
            b.CloseElement();
            b.OpenElement(270, "p");
            // The net amount is display only. TOT_NET_AMT is formatted with "N2", two decimals
            // with group separators in the current culture, so 12345.6 becomes "12,345.60" under
            // en-US, and the result then goes through toLungNum. It updates on the first render
            // after TOT_NET_AMT changes.
            b.AddContent(271, bindRow.TOT_NET_AMT.ToString("N2").toLungNum());
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();

            // The order list dialog is present only while showOrderList is true. Its grid allows
            // several rows of orderList to be selected; OK goes to onOkClicked and closing to
            // onModelClose. Title and top position come from modelTitle and listTop, which the
            // challan dialog shares.
            if (showOrderList)
            {
                b.OpenComponent<ValbemexModelDialog>(272);
                b.AddComponentParameter(273, "Title", modelTitle);
                b.AddComponentParameter(274, "Left", 100);
                b.AddComponentParameter(275, "Top", listTop);
                b.AddComponentParameter(276, "Width", 950);
                b.AddComponentParameter(277, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onOkClicked));
                b.AddComponentParameter(278, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onModelClose));
                // ModelContent is an inline fragment with its own builder d, so its sequence
                // numbers start again at 0.
                b.AddComponentParameter(279, "ModelContent", (RenderFragment)(d =>
                {
                    d.OpenComponent<DataGridComponent<T_ORDR_DET_VIEW>>(0);
                    d.AddComponentParameter(1, "Name", "ordDetGrid");
                    d.AddComponentParameter(2, "DataItems", orderList);
                    d.AddComponentParameter(3, "Columns", orderDetColumns);
                    d.AddComponentParameter(4, "RowSelection", rowSelection.Multiple);
                    d.AddComponentParameter(5, "Height", "200px");
                    d.AddComponentParameter(6, "Width", "950px");
                    d.AddComponentParameter(7, "Searching", true);
                    d.AddComponentParameter(8, "Ordering", true);
                    d.AddComponentParameter(9, "FooterVisible", true);
                    d.AddComponentParameter(10, "Paging", new DGPaging { Enabled = false, PageSize = 0 });
                    d.CloseComponent();
                }));
                b.CloseComponent();
            }

            // Mirrors the order dialog using challanList, challanDetColumns and its own OK and
            // close handlers. If both flags are true, both dialogs render at the same Left and
            // Top.
            if (showChallanList)
            {
                b.OpenComponent<ValbemexModelDialog>(280);
                b.AddComponentParameter(281, "Title", modelTitle);
                b.AddComponentParameter(282, "Left", 100);
                b.AddComponentParameter(283, "Top", listTop);
                b.AddComponentParameter(284, "Width", 950);
                b.AddComponentParameter(285, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onChallanOkClicked));
                b.AddComponentParameter(286, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onChallanModelClose));
                b.AddComponentParameter(287, "ModelContent", (RenderFragment)(d =>
                {
                    d.OpenComponent<DataGridComponent<T_CHLN_DET_VIEW>>(0);
                    d.AddComponentParameter(1, "Name", "chlnDetGrid");
                    d.AddComponentParameter(2, "DataItems", challanList);
                    d.AddComponentParameter(3, "Columns", challanDetColumns);
                    d.AddComponentParameter(4, "RowSelection", rowSelection.Multiple);
                    d.AddComponentParameter(5, "Height", "200px");
                    d.AddComponentParameter(6, "Width", "950px");
                    d.AddComponentParameter(7, "Searching", true);
                    d.AddComponentParameter(8, "Ordering", true);
                    d.AddComponentParameter(9, "FooterVisible", true);
                    d.AddComponentParameter(10, "Paging", new DGPaging { Enabled = false, PageSize = 0 });
                    d.CloseComponent();
                }));
                b.CloseComponent();
            }
        }

        // Wraps the entry table in an EditForm whose Model is bindRow. EditForm builds its
        // EditContext from that object and creates a new one when bindRow is replaced by a
        // different object.
        void RenderEntry(RenderTreeBuilder b)
        {
            b.OpenComponent<EditForm>(0);
            b.AddComponentParameter(1, "Model", bindRow);
            // The child-content lambda ignores its EditContext argument and returns the
            // RenderEntryForm method group as the fragment to render.
            b.AddComponentParameter(2, "ChildContent", (RenderFragment<EditContext>)(context => RenderEntryForm));
            b.CloseComponent();
        }

        // Emits a modal-styled print panel straight into the page tree after the form.
        // display:block shows it without any script, and the panel exists only while print is
        // true.
        void RenderPrintDialog(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "modal");
            b.AddAttribute(2, "tabindex", "-1");
            b.AddAttribute(3, "style", "display:block;");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "modal-dialog");
            b.OpenElement(6, "div");
            b.AddAttribute(7, "class", "modal-content");
            b.AddAttribute(8, "style", "width:550px;");

            b.OpenElement(9, "div");
            b.AddAttribute(10, "class", "modal-header");
            b.AddAttribute(11, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
            b.OpenElement(12, "button");
            b.AddAttribute(13, "type", "button");
            b.AddAttribute(14, "class", "btn-close");
            b.AddAttribute(15, "data-bs-dismiss", "modal");
            // The close button and the Cancel button both set print to false. The callback
            // re-renders the page, and the panel drops out of the tree.
            b.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            b.AddAttribute(17, "aria-label", "Close");
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(18, "div");
            b.AddAttribute(19, "class", "p-3");
            // Print inputs collect several values. The book goes to printBookID, and the bill
            // prefix and start number to cPrintChr and nPrintFrom. The end number goes to
            // nPrintTo, and a free list of bill numbers to cPrintTrans, capped at 300 characters.
            b.OpenComponent<ValbemexCombo<short, AccList>>(20);
            b.AddComponentParameter(21, "Name", "cmbPrinthBook");
            b.AddComponentParameter(22, "DataSource", bookList);
            b.AddComponentParameter(23, "FieldValue", "ID");
            b.AddComponentParameter(24, "FieldText", "ACC_NAME");
            b.AddComponentParameter(25, "Caption", T("Book"));
            b.AddComponentParameter(26, "Style", "width:80px|width:400px");
            b.AddComponentParameter(27, "Value", printBookID);
            b.AddComponentParameter(28, "ValueChanged", Bind<short>(v => printBookID = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText_No>(29);
            b.AddComponentParameter(30, "Name", "txtPrintFrom");
            b.AddComponentParameter(31, "Caption", T("Bill") + " " + T("No."));
            b.AddComponentParameter(32, "Style", "width:80px|width:50px;text-align:center|width:90px;text-align:center;");
            b.AddComponentParameter(33, "Text", cPrintChr);
            b.AddComponentParameter(34, "TextChanged", Bind<string>(v => cPrintChr = v));
            b.AddComponentParameter(35, "Number", nPrintFrom);
            b.AddComponentParameter(36, "NumberChanged", Bind<int>(v => nPrintFrom = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexNum<int>>(37);
            b.AddComponentParameter(38, "Name", "txtPrintTo");
            b.AddComponentParameter(39, "Caption", T("To"));
            b.AddComponentParameter(40, "Style", "width:80px|width:140px");
            b.AddComponentParameter(41, "Value", nPrintTo);
            b.AddComponentParameter(42, "ValueChanged", Bind<int>(v => nPrintTo = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexText>(43);
            b.AddComponentParameter(44, "Caption", T("Print") + " " + T("Nos."));
            b.AddComponentParameter(45, "Name", "txtTrans_NOs");
            b.AddComponentParameter(46, "Style", "width:85px|width:400px");
            b.AddComponentParameter(47, "MaxLength", 300);
            b.AddComponentParameter(48, "Value", cPrintTrans);
            b.AddComponentParameter(49, "ValueChanged", Bind<string>(v => cPrintTrans = v));
            b.CloseComponent();
            b.CloseElement();

            // Style shared by the download, preview and print icon buttons; the Cancel button
            // repeats it with gray instead of black.
            const string iconStyle = "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;";
            b.OpenElement(50, "div");
            b.AddAttribute(51, "class", "modal-footer");
            // The copy count is a byte, so it holds 0 to 255.
            b.OpenComponent<ValbemexNum<byte>>(52);
            b.AddComponentParameter(53, "Name", "txtNoOfCopy");
            b.AddComponentParameter(54, "Caption", T("Copy"));
            b.AddComponentParameter(55, "Style", "width:60px|width:50px");
            b.AddComponentParameter(56, "Value", noOfCopy);
            b.AddComponentParameter(57, "ValueChanged", Bind<byte>(v => noOfCopy = v));
            b.CloseComponent();
            b.OpenComponent<ValbemexBtn>(58);
            b.AddComponentParameter(59, "Name", "btnDownload");
            // Each icon button calls PrintStart with its own code: download passes 0, print passes
            // 1 and preview passes 2.
            b.AddComponentParameter(60, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(0)));
            b.AddComponentParameter(61, "CssClass", "btn bi-download ps-4");
            b.AddComponentParameter(62, "Style", iconStyle);
            b.CloseComponent();
            b.OpenComponent<ValbemexBtn>(63);
            b.AddComponentParameter(64, "Name", "btnPreview");
            b.AddComponentParameter(65, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(2)));
            b.AddComponentParameter(66, "CssClass", "btn bi-file-earmark pe-2");
            b.AddComponentParameter(67, "Style", iconStyle);
            b.CloseComponent();
            b.OpenComponent<ValbemexBtn>(68);
            b.AddComponentParameter(69, "Name", "btnPrint");
            b.AddComponentParameter(70, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(1)));
            b.AddComponentParameter(71, "CssClass", "btn bi-printer ps-2");
            b.AddComponentParameter(72, "Style", iconStyle);
            b.CloseComponent();
            b.OpenComponent<ValbemexBtn>(73);
            b.AddComponentParameter(74, "Name", "btnCancel");
            b.AddComponentParameter(75, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            b.AddComponentParameter(76, "CssClass", "btn bi-x-square-fill");
            b.AddComponentParameter(77, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
            b.CloseComponent();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        // The form receives three fragments: the toolbar, the search panel and the entry form.
        // Which of them is visible is decided inside ValbemexForm.
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Width", "98%");
        // The slots receive the local functions as method groups, so ValbemexForm runs them during
        // its own render, and they read this page's fields at that moment.
        builder.AddComponentParameter(3, "Pagination", (RenderFragment)RenderToolbar);
        builder.AddComponentParameter(4, "SearchContent", (RenderFragment)RenderSearch);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderEntry);
        builder.CloseComponent();

        // The print panel is emitted at page level after ValbemexForm, outside the form's slots,
        // so it appears regardless of which slot the form is showing.
        if (print)
            RenderPrintDialog(builder);
    }
}
