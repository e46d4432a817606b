/*
 * Builds the sale bill screen by hand. An outer SwfForm receives three fragments. The first is a
 * Pagination toolbar whose buttons call the component's Add, Edit, Delete, Print, Search, Save and
 * Cancel handlers. The second is a search panel that lists T_SAL_BILL rows. The third is an
 * EditForm over bindRow with the bill header, the T_SAL_BILL_DET detail grid and the
 * T_SAL_BILL_DET_AL grid. Nearly every input pairs a Value read from a component field with a
 * ValueChanged lambda that writes the new value straight back, so those fields are the screen's
 * shared state. The showOrderList, showChallanList and print flags decide whether the two picker
 * dialogs and the print panel appear on a given render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using swfAccount.Model;
using swfBlazor.Controls;
using swfCommon.Model;
using zenlaFen.Model;
using System;

namespace ZenlaFen.Pages.Transactions
{
    public partial class SaleMst : ComponentBase, IDisposable
    {
        /// <summary>
        /// Runs on every render, so each call rebuilds the whole tree from the current field
        /// values, and Blazor compares it with the previous tree. The sequence numbers are
        /// constants tied to each source position. They must stay the same from one render to the
        /// next and rise within each fragment. Gaps between them, such as the jump to 174, do no
        /// harm. Every Open call needs its matching Close call inside the same fragment, or the
        /// tree comes out wrong or the builder throws.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // SwfForm is the outer frame. The three RenderFragment attributes below are handed to
            // it as parameters, and SwfForm places each one in its own layout.
            builder.OpenComponent<SwfForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "98%");
            // The cast to RenderFragment is needed because AddAttribute takes object, and a bare
            // lambda has no type that converts to object, so the code would not compile without
            // it.
            builder.AddAttribute(3, "Pagination", (RenderFragment)(pager =>
            {
                pager.OpenComponent<Pagination<int>>(4);
                pager.AddComponentParameter(5, "DataItems", dataItems);
                pager.AddComponentParameter(6, "Paging", paging);
                pager.AddComponentParameter(7, "ShowInfo", false);
                pager.AddComponentParameter(8, "Loading", loading);
                // Each EventCallback is created with this as its receiver. After a handler runs,
                // Blazor therefore re-renders this component, and the tree picks up whatever the
                // handler changed. PageChange receives an int array from the pager.
                pager.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                pager.AddComponentParameter(10, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
                pager.AddComponentParameter(11, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
                pager.AddComponentParameter(12, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
                pager.AddComponentParameter(13, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
                pager.AddComponentParameter(14, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, onSearchClick));
                pager.AddComponentParameter(15, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
                pager.AddComponentParameter(16, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
                // The GridViewStatus values are combined with bitwise OR into a single value that
                // switches on Add, Edit, Delete, Print and Search for the toolbar.
                pager.AddComponentParameter(17, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.Print | GridViewStatus.Search);
                pager.CloseComponent();
            }));
            builder.AddAttribute(18, "SearchContent", (RenderFragment)(search =>
            {
                // The search panel is a three-row table. The first cell of row one has rowspan 3,
                // so the result grid runs down the left side. The right column stacks, from top to
                // bottom, the two search buttons, the range filters and the month buttons.
                search.OpenElement(19, "table");
                search.AddAttribute(20, "style", "table-layout:fixed");
                search.OpenElement(21, "tr");
                search.OpenElement(22, "td");
                search.AddAttribute(23, "rowspan", "3");
                // The grid lists searchViewRows with viewColumns and allows no edit actions.
                // Clicking a row raises onSearchRowClick with an sRowEventArg.
                search.OpenComponent<DataGridComponent<T_SAL_BILL>>(24);
                search.AddComponentParameter(25, "DataItems", searchViewRows);
                search.AddComponentParameter(26, "Columns", viewColumns);
                // screenHeight is an int turned into a CSS length. For example, 420 becomes
                // "420px".
                search.AddComponentParameter(27, "Height", screenHeight.ToString() + "px");
                search.AddComponentParameter(28, "GVStatus", GridViewStatus.None);
                search.AddComponentParameter(29, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
                search.AddComponentParameter(30, "OrderColumns", "2:asc");
                search.AddComponentParameter(31, "FooterVisible", true);
                // A new DGPaging object is built on every render, so the grid gets a fresh
                // instance each time instead of one kept on the component.
                search.AddComponentParameter(32, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
                search.CloseComponent();
                search.CloseElement();
                search.AddMarkupContent(33, "\r\n                ");
                search.OpenElement(34, "td");
                search.AddAttribute(35, "style", "align-content:center;");
                search.OpenElement(36, "button");
                search.AddAttribute(37, "class", "btn btn-primary");
                search.AddAttribute(38, "type", "button");
                // The search button only calls SearchClick. By that point the filter inputs below
                // have already written their values into searchChr, searchFromNo, searchToNo,
                // searchFromDate, searchToDate and srchBookID through their ValueChanged lambdas,
                // so those fields are current when the handler runs.
                search.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
                search.AddMarkupContent(40, "<i class=\"bi bi-search\"></i>");
                search.CloseElement();
                search.AddMarkupContent(41, "\r\n                    ");
                search.OpenElement(42, "button");
                search.AddAttribute(43, "class", "btn btn-secondary");
                search.AddAttribute(44, "type", "button");
                // Any reset of the filters is done in SearchClearClick. The next render then shows
                // the reset values, because every filter reads its Value from those same fields.
                search.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
                search.AddMarkupContent(46, "<i class=\"bi bi-eraser\"></i>");
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
                search.AddMarkupContent(47, "\r\n            ");
                search.OpenElement(48, "tr");
                search.OpenElement(49, "td");
                search.OpenElement(50, "div");
                search.AddAttribute(51, "class", "container");
                search.AddAttribute(52, "style", "width:550px;");
                // This one control edits three search fields: the text prefix searchChr and the
                // number range searchFromNo to searchToNo. Each part has its own Changed callback,
                // so each field is updated on its own when its part changes.
                search.OpenComponent<SwfText_From_ToNo>(53);
                search.AddComponentParameter(54, "Name", "txtsearchNo");
                search.AddComponentParameter(55, "Caption", "Entry");
                search.AddComponentParameter(56, "ToCaption", "To");
                // Style packs several CSS width settings into one string separated by '|', for the
                // parts of this composite control.
                search.AddComponentParameter(57, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
                search.AddComponentParameter(58, "Text", searchChr);
                search.AddComponentParameter(59, "TextChanged", EventCallback.Factory.Create<string>(this, value => searchChr = value));
                search.AddComponentParameter(60, "Number", searchFromNo);
                search.AddComponentParameter(61, "NumberChanged", EventCallback.Factory.Create<int>(this, value => searchFromNo = value));
                search.AddComponentParameter(62, "Number2", searchToNo);
                search.AddComponentParameter(63, "Number2Changed", EventCallback.Factory.Create<int>(this, value => searchToNo = value));
                search.CloseComponent();
                // AddMarkupContent inserts raw HTML. Here it is a 20px spacer div between the
                // number range and the date range.
                search.AddMarkupContent(64, "\r\n                        <div style=\"height:20px;\"></div>\r\n                        ");
                // The date range binds searchFromDate and searchToDate. Both are DateTime, a value
                // type, so neither can be null. A field the user has not touched keeps whatever
                // value the component last gave it.
                search.OpenComponent<SwfDate_From_To>(65);
                search.AddComponentParameter(66, "Type", inputType.date);
                search.AddComponentParameter(67, "Name", "txtSearchDate");
                search.AddComponentParameter(68, "Caption", "Date");
                search.AddComponentParameter(69, "ToCaption", "To");
                search.AddComponentParameter(70, "Style", "width:60px|width:135px|width:40px|width:135px");
                search.AddComponentParameter(71, "Value", searchFromDate);
                search.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchFromDate = value));
                search.AddComponentParameter(73, "ToValue", searchToDate);
                search.AddComponentParameter(74, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => searchToDate = value));
                search.CloseComponent();
                search.AddMarkupContent(75, "\r\n                        <div style=\"height:20px;\"></div>\r\n                        ");
                // The book filter lists bookList entries by ACC_NAME and stores the chosen ID as a
                // short in srchBookID. The same bookList also feeds the bill's own book combo and
                // the print panel's book combo, and each of those writes to a different field.
                search.OpenComponent<SwfCombo<short, AccList>>(76);
                search.AddComponentParameter(77, "Name", "cmbSearchBook");
                search.AddComponentParameter(78, "DataSource", bookList);
                search.AddComponentParameter(79, "FieldValue", "ID");
                search.AddComponentParameter(80, "FieldText", "ACC_NAME");
                search.AddComponentParameter(81, "Caption", localizer["Book"].Value);
                search.AddComponentParameter(82, "Style", "width:80px|width:400px");
                search.AddComponentParameter(83, "Value", srchBookID);
                search.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<short>(this, value => srchBookID = value));
                search.CloseComponent();
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
                search.AddMarkupContent(85, "\r\n            ");
                search.OpenElement(86, "tr");
                search.OpenElement(87, "td");
                search.OpenElement(88, "div");
                search.AddAttribute(89, "class", "container");
                search.AddAttribute(90, "style", "width:550px;");
                // The months are laid out from April to March. The first column is the value
                // passed to mnthClick and compared with srchMnth, and the second is the button
                // label. For example, the tenth row gives a button labelled Jan that passes "1".
                string[,] months = {
                    { "4", "Apr" }, { "5", "May" }, { "6", "Jun" }, { "7", "Jul" }, { "8", "Aug" }, { "9", "Sep" },
                    { "10", "Oct" }, { "11", "Nov" }, { "12", "Dec" }, { "1", "Jan" }, { "2", "Feb" }, { "3", "Mar" } };
                // GetLength(0) returns the number of rows, 12, so the loop draws one button per
                // month.
                for (int i = 0; i < months.GetLength(0); i++)
                {
                    // The value is copied into a local inside the loop so that each click lambda
                    // captures its own month. A for loop's i is a single variable shared by all
                    // iterations. A lambda capturing i would read 12 after the loop ends, and
                    // months[12, 0] would throw.
                    string month = months[i, 0];
                    // Whitespace goes only between buttons, never before the first one.
                    if (i > 0)
                        search.AddMarkupContent(91, "\r\n                        ");
                    // The same sequence numbers 92 to 97 repeat on every pass. With no keys,
                    // Blazor matches these buttons by position, which holds steady because the
                    // list always has twelve entries.
                    search.OpenElement(92, "button");
                    // The selected month is drawn filled and the others outlined. srchMnth is
                    // compared with Equals, so it must not be null when this renders. For example,
                    // with srchMnth set to "6", only the Jun button gets btn-primary.
                    search.AddAttribute(93, "class", "btn " + (srchMnth.Equals(month) ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
                    search.AddAttribute(94, "type", "button");
                    search.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(month)));
                    search.AddAttribute(96, "style", "width:80px;");
                    search.AddContent(97, months[i, 1]);
                    search.CloseElement();
                }
                // These four closes end the div, the cell, the third row and the search table, in
                // that order.
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
                search.CloseElement();
            }));
            // ChildContent holds the bill editor: an EditForm whose Model is bindRow, so the
            // EditContext it creates wraps that same object the inputs write into.
            builder.AddAttribute(174, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(175);
                content.AddComponentParameter(176, "Model", bindRow);
                // The child content is a RenderFragment<EditContext>, a lambda that takes the
                // form's EditContext and returns the fragment to draw. It is cast for the same
                // reason as the fragments above.
                content.AddAttribute(177, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Every row of the bill layout sits inside one thead, including the detail
                    // grid and the totals. The first row has two th cells. The left cell holds
                    // book, pay type with party, delivery and department. The right cell holds
                    // bill number and date, reference and sale basis, then due days, due date and
                    // remarks.
                    form.OpenElement(178, "table");
                    form.AddAttribute(179, "class", "table table-bordered");
                    form.AddAttribute(180, "style", "table-layout:fixed;");
                    form.OpenElement(181, "thead");
                    form.OpenElement(182, "tr");
                    form.OpenElement(183, "th");
                    form.OpenElement(184, "table");
                    form.OpenElement(185, "tr");
                    form.OpenElement(186, "td");
                    form.AddAttribute(187, "colspan", "2");
                    form.OpenComponent<SwfCombo<short, AccList>>(188);
                    form.AddComponentParameter(189, "Name", "cmbBookId");
                    form.AddComponentParameter(190, "DataSource", bookList);
                    form.AddComponentParameter(191, "FieldValue", "ID");
                    form.AddComponentParameter(192, "FieldText", "ACC_NAME");
                    form.AddComponentParameter(193, "Caption", localizer["Book"].Value);
                    form.AddComponentParameter(194, "Style", "width:80px|width:450px");
                    // The book combo raises two callbacks. ValueChanged stores the short ID in
                    // bindRow.BOOK_ID, and ItemChanged passes the selected item as an object to
                    // bookChanged.
                    form.AddComponentParameter(195, "ItemChanged", EventCallback.Factory.Create<object>(this, bookChanged));
                    form.AddComponentParameter(196, "Required", true);
                    // The same paging object is passed to the pager and to most controls in the
                    // form, so they all read one shared instance.
                    form.AddComponentParameter(197, "Paging", paging);
                    form.AddComponentParameter(198, "Value", bindRow.BOOK_ID);
                    form.AddComponentParameter(199, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.BOOK_ID = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(200, "\r\n                                ");
                    form.OpenElement(201, "tr");
                    form.OpenElement(202, "td");
                    // Pay type is keyed by a byte STD_ID from payTypeList and shown by STD_VALUE.
                    // It has no Caption, and its Style starts with an empty segment before the
                    // '|'.
                    form.OpenComponent<SwfCombo<byte, M_STD_LIST>>(203);
                    form.AddComponentParameter(204, "Name", "cmbPAY_TYPE");
                    form.AddComponentParameter(205, "DataSource", payTypeList);
                    form.AddComponentParameter(206, "FieldValue", "STD_ID");
                    form.AddComponentParameter(207, "FieldText", "STD_VALUE");
                    form.AddComponentParameter(208, "Style", "|width:100px;border-radius:0;");
                    form.AddComponentParameter(209, "ItemChanged", EventCallback.Factory.Create<object>(this, payTypeChanged));
                    form.AddComponentParameter(210, "Required", true);
                    form.AddComponentParameter(211, "Paging", paging);
                    form.AddComponentParameter(212, "Value", bindRow.PAY_TYPE);
                    form.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.PAY_TYPE = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(214, "\r\n                                    ");
                    form.OpenElement(215, "td");
                    // The party combo sits next to pay type in the same row. It writes its ID into
                    // bindRow.CUSTOMER_ID, and partyChanged receives the chosen item.
                    form.OpenComponent<SwfCombo<short, AccList>>(216);
                    form.AddComponentParameter(217, "Name", "cmbSupId");
                    form.AddComponentParameter(218, "DataSource", partyList);
                    form.AddComponentParameter(219, "FieldValue", "ID");
                    form.AddComponentParameter(220, "FieldText", "ACC_NAME");
                    form.AddComponentParameter(221, "Style", "|width:425px");
                    form.AddComponentParameter(222, "ItemChanged", EventCallback.Factory.Create<object>(this, partyChanged));
                    form.AddComponentParameter(223, "Required", true);
                    form.AddComponentParameter(224, "Paging", paging);
                    form.AddComponentParameter(225, "Value", bindRow.CUSTOMER_ID);
                    form.AddComponentParameter(226, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.CUSTOMER_ID = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(227, "\r\n                                ");
                    form.OpenElement(228, "tr");
                    form.OpenElement(229, "td");
                    form.AddAttribute(230, "colspan", "2");
                    form.OpenComponent<SwfCombo<short, AccList>>(231);
                    form.AddComponentParameter(232, "Name", "cmbDELIVERY_ID");
                    form.AddComponentParameter(233, "DataSource", deliveryList);
                    form.AddComponentParameter(234, "FieldValue", "ID");
                    form.AddComponentParameter(235, "FieldText", "ACC_NAME");
                    // Unlike the other captions, this one is the delivery field as it stands, not
                    // a localizer lookup.
                    form.AddComponentParameter(236, "Caption", delivery);
                    form.AddComponentParameter(237, "Style", "width:80px|width:450px");
                    form.AddComponentParameter(238, "ItemChanged", EventCallback.Factory.Create<object>(this, deliveryChanged));
                    form.AddComponentParameter(239, "Paging", paging);
                    form.AddComponentParameter(240, "Value", bindRow.DELIVERY_ID);
                    form.AddComponentParameter(241, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DELIVERY_ID = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(242, "\r\n                                ");
                    form.OpenElement(243, "tr");
                    form.OpenElement(244, "td");
                    form.AddAttribute(245, "colspan", "2");
                    // Department has no ItemChanged handler and is not marked Required, so
                    // choosing one only updates bindRow.DEPARTMENT_ID.
                    form.OpenComponent<SwfCombo<short, M_DEPARTMENT>>(246);
                    form.AddComponentParameter(247, "Name", "cmbDEPARTMENT_ID");
                    form.AddComponentParameter(248, "DataSource", deptList);
                    form.AddComponentParameter(249, "FieldValue", "ID");
                    form.AddComponentParameter(250, "FieldText", "DEPARTMENT");
                    form.AddComponentParameter(251, "Caption", localizer["Department"].Value);
                    form.AddComponentParameter(252, "Style", "width:80px|width:400px");
                    form.AddComponentParameter(253, "Paging", paging);
                    form.AddComponentParameter(254, "Value", bindRow.DEPARTMENT_ID);
                    form.AddComponentParameter(255, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DEPARTMENT_ID = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(256, "\r\n                        ");
                    form.OpenElement(257, "th");
                    form.OpenElement(258, "table");
                    form.OpenElement(259, "tr");
                    form.OpenElement(260, "td");
                    // The bill number control binds two bindRow fields: TRANS_CHR as text and
                    // TRANS_NO as an int. onChangeText also sends the raw ChangeEventArgs to
                    // txt_TRANS_NO_Change, separately from the TextChanged and NumberChanged
                    // write-backs.
                    form.OpenComponent<SwfText_No>(261);
                    form.AddComponentParameter(262, "Name", "txtTRANS_CHR");
                    form.AddComponentParameter(263, "Caption", localizer["Bill No."].Value);
                    form.AddComponentParameter(264, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_TRANS_NO_Change));
                    form.AddComponentParameter(265, "Style", "width:100px|width:50px;text-align:center|width:90px;text-align:center;");
                    form.AddComponentParameter(266, "Required", true);
                    form.AddComponentParameter(267, "Paging", paging);
                    form.AddComponentParameter(268, "Text", bindRow.TRANS_CHR);
                    form.AddComponentParameter(269, "TextChanged", EventCallback.Factory.Create<string>(this, value => bindRow.TRANS_CHR = value));
                    form.AddComponentParameter(270, "Number", bindRow.TRANS_NO);
                    form.AddComponentParameter(271, "NumberChanged", EventCallback.Factory.Create<int>(this, value => bindRow.TRANS_NO = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(272, "\r\n                                    ");
                    form.OpenElement(273, "td");
                    form.AddAttribute(274, "class", "px-3");
                    form.OpenComponent<SwfDate>(275);
                    form.AddComponentParameter(276, "Type", inputType.date);
                    form.AddComponentParameter(277, "Name", "txtTRANS_DATE");
                    form.AddComponentParameter(278, "Caption", localizer["Date"].Value);
                    form.AddComponentParameter(279, "Style", "width:100px|width:140px");
                    form.AddComponentParameter(280, "Required", true);
                    // The bill date's DateChanged and the due days input's ItemChanged both use
                    // dueDaysChanged, so a change to either one runs that handler again.
                    form.AddComponentParameter(281, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
                    form.AddComponentParameter(282, "Paging", paging);
                    form.AddComponentParameter(283, "Value", bindRow.TRANS_DATE);
                    form.AddComponentParameter(284, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TRANS_DATE = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(285, "\r\n                            ");
                    form.OpenElement(286, "table");
                    form.OpenElement(287, "tr");
                    form.OpenElement(288, "td");
                    form.OpenComponent<SwfText>(289);
                    form.AddComponentParameter(290, "Name", "txtSALE_REF_NO");
                    form.AddComponentParameter(291, "Caption", localizer["Ref. No."].Value);
                    // MaxLength is passed as a decimal literal. AddComponentParameter takes
                    // object, so the value's runtime type has to match the parameter's declared
                    // type, and the m suffix must stay.
                    form.AddComponentParameter(292, "MaxLength", 25m);
                    form.AddComponentParameter(293, "Style", "width:100px|width:200px");
                    form.AddComponentParameter(294, "Paging", paging);
                    form.AddComponentParameter(295, "Value", bindRow.SALE_REF_NO);
                    form.AddComponentParameter(296, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.SALE_REF_NO = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(297, "\r\n                                    ");
                    form.OpenElement(298, "td");
                    form.AddAttribute(299, "class", "px-3");
                    form.OpenComponent<SwfRadioB>(300);
                    form.AddComponentParameter(301, "Name", "radBaseType");
                    form.AddComponentParameter(302, "Caption", localizer["Sales"].Value);
                    form.AddComponentParameter(303, "Values", recBaseTypes);
                    form.AddComponentParameter(304, "Style", "width:80px|width:320px");
                    // recBaseTypes supplies the radio choices. The picked byte goes to
                    // bindRow.BASE_BY, and baseTypeChanged runs on the same change.
                    form.AddComponentParameter(305, "ItemChanged", EventCallback.Factory.Create<byte>(this, baseTypeChanged));
                    form.AddComponentParameter(306, "Paging", paging);
                    form.AddComponentParameter(307, "Value", bindRow.BASE_BY);
                    form.AddComponentParameter(308, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => bindRow.BASE_BY = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(309, "\r\n                            ");
                    form.OpenElement(310, "table");
                    form.OpenElement(311, "tr");
                    form.OpenElement(312, "td");
                    form.OpenComponent<SwfNum<short>>(313);
                    form.AddComponentParameter(314, "Name", "txtDUE_DAYS");
                    form.AddComponentParameter(315, "Caption", localizer["Due Days"].Value);
                    form.AddComponentParameter(316, "Style", "width:100px|width:90px");
                    form.AddComponentParameter(317, "ItemChanged", EventCallback.Factory.Create<object>(this, dueDaysChanged));
                    form.AddComponentParameter(318, "Paging", paging);
                    form.AddComponentParameter(319, "Value", bindRow.DUE_DAYS);
                    form.AddComponentParameter(320, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.DUE_DAYS = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(321, "\r\n                                    ");
                    form.OpenElement(322, "td");
                    form.AddAttribute(323, "class", "px-3");
                    form.OpenComponent<SwfDate>(324);
                    form.AddComponentParameter(325, "Type", inputType.date);
                    form.AddComponentParameter(326, "Name", "txtDueDate");
                    form.AddComponentParameter(327, "Caption", localizer["Date"].Value);
                    form.AddComponentParameter(328, "Style", "width:80px|width:140px");
                    form.AddComponentParameter(329, "Paging", paging);
                    // The due date is bound to the component field dueDate, not to a column of
                    // bindRow, so what is shown here lives only in this screen's state, and the
                    // user can also edit it directly.
                    form.AddComponentParameter(330, "Value", dueDate);
                    form.AddComponentParameter(331, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => dueDate = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(332, "\r\n                                ");
                    form.OpenElement(333, "tr");
                    form.OpenElement(334, "td");
                    form.AddAttribute(335, "colspan", "2");
                    form.OpenComponent<SwfText>(336);
                    form.AddComponentParameter(337, "Caption", localizer["Remarks"].Value);
                    form.AddComponentParameter(338, "Name", "txtREMARKS");
                    form.AddComponentParameter(339, "Style", "width:80px|width:410px");
                    form.AddComponentParameter(340, "Paging", paging);
                    form.AddComponentParameter(341, "Value", bindRow.REMARKS);
                    form.AddComponentParameter(342, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.REMARKS = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(343, "\r\n                    ");
                    form.OpenElement(344, "tr");
                    form.OpenElement(345, "th");
                    form.AddAttribute(346, "colspan", "2");
                    // The detail grid edits detailRows one cell at a time. cellButtonClick gets
                    // clicks on buttons inside cells, and cellValidated gets each cell change as
                    // an sColumnEventArg. MinRowRequire of 1 is handed to the grid. Searching and
                    // ordering are switched off here.
                    form.OpenComponent<DataGridComponent<T_SAL_BILL_DET>>(347);
                    form.AddComponentParameter(348, "Name", "detGrid");
                    form.AddComponentParameter(349, "DataItems", detailRows);
                    form.AddComponentParameter(350, "Columns", detColumns);
                    // detailHeight is an int turned into a CSS length. For example, 300 gives
                    // "300px".
                    form.AddComponentParameter(351, "Height", detailHeight.ToString() + "px");
                    form.AddComponentParameter(352, "Width", "100%");
                    form.AddComponentParameter(353, "CellButtonClick", EventCallback.Factory.Create<sColumnEventArg>(this, cellButtonClick));
                    form.AddComponentParameter(354, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                    form.AddComponentParameter(355, "Searching", false);
                    form.AddComponentParameter(356, "Ordering", false);
                    form.AddComponentParameter(357, "FooterVisible", true);
                    form.AddComponentParameter(358, "EditAt", rowEditAt.cell);
                    form.AddComponentParameter(359, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete | GridViewStatus.Print);
                    form.AddComponentParameter(360, "MinRowRequire", 1);
                    form.AddComponentParameter(361, "Paging", paging);
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(362, "\r\n                    ");
                    form.OpenElement(363, "tr");
                    form.OpenElement(364, "th");
                    form.AddAttribute(365, "style", "vertical-align:top");
                    // The lower-left cell holds the transport details: a transport combo, then LR
                    // number and date, driver and vehicle, then e-bill number and date. Each
                    // writes straight into its bindRow field with no extra handler.
                    form.OpenComponent<SwfCombo<short, AccList>>(366);
                    form.AddComponentParameter(367, "Name", "cmbTRANSPORT_ID");
                    form.AddComponentParameter(368, "DataSource", transportList);
                    form.AddComponentParameter(369, "FieldValue", "ID");
                    form.AddComponentParameter(370, "FieldText", "ACC_NAME");
                    form.AddComponentParameter(371, "Caption", localizer["Transport"].Value);
                    form.AddComponentParameter(372, "Style", "width:110px|width:350px");
                    form.AddComponentParameter(373, "Paging", paging);
                    form.AddComponentParameter(374, "Value", bindRow.TRANSPORT_ID);
                    form.AddComponentParameter(375, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.TRANSPORT_ID = value));
                    form.CloseComponent();
                    form.AddMarkupContent(376, "\r\n                            ");
                    form.OpenElement(377, "table");
                    form.OpenElement(378, "tr");
                    form.OpenElement(379, "td");
                    form.OpenComponent<SwfText>(380);
                    form.AddComponentParameter(381, "Caption", "LR " + localizer["No."].Value);
                    form.AddComponentParameter(382, "Name", "txtTRANS_LR_NO");
                    form.AddComponentParameter(383, "Style", "width:110px|width:150px");
                    form.AddComponentParameter(384, "Paging", paging);
                    form.AddComponentParameter(385, "Value", bindRow.TRANS_LR_NO);
                    form.AddComponentParameter(386, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.TRANS_LR_NO = value));
                    form.CloseComponent();
                    form.AddMarkupContent(387, "\r\n                                        ");
                    form.OpenComponent<SwfDate>(388);
                    form.AddComponentParameter(389, "Type", inputType.date);
                    form.AddComponentParameter(390, "Name", "txtTRANS_LR_DATE");
                    form.AddComponentParameter(391, "Caption", "LR " + localizer["Date"].Value);
                    form.AddComponentParameter(392, "Style", "width:110px|width:150px");
                    form.AddComponentParameter(393, "Paging", paging);
                    form.AddComponentParameter(394, "Value", bindRow.TRANS_LR_DATE);
                    form.AddComponentParameter(395, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TRANS_LR_DATE = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(396, "\r\n                                    ");
                    form.OpenElement(397, "td");
                    form.AddAttribute(398, "class", "px-3");
                    form.OpenComponent<SwfText>(399);
                    form.AddComponentParameter(400, "Caption", localizer["Driver"].Value);
                    form.AddComponentParameter(401, "Name", "txtDRIVER_NAME");
                    form.AddComponentParameter(402, "Style", "width:110px|width:200px");
                    form.AddComponentParameter(403, "Paging", paging);
                    form.AddComponentParameter(404, "Value", bindRow.DRIVER_NAME);
                    form.AddComponentParameter(405, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.DRIVER_NAME = value));
                    form.CloseComponent();
                    form.AddMarkupContent(406, "\r\n                                        ");
                    form.OpenComponent<SwfText>(407);
                    form.AddComponentParameter(408, "Caption", localizer["Vehicle No."].Value);
                    form.AddComponentParameter(409, "Name", "txtVEHICLE_NO");
                    form.AddComponentParameter(410, "Style", "width:110px|width:150px");
                    form.AddComponentParameter(411, "Paging", paging);
                    form.AddComponentParameter(412, "Value", bindRow.VEHICLE_NO);
                    form.AddComponentParameter(413, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.VEHICLE_NO = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(414, "\r\n                            ");
                    form.OpenElement(415, "table");
                    form.OpenElement(416, "tr");
                    form.OpenElement(417, "td");
                    form.OpenComponent<SwfText>(418);
                    form.AddComponentParameter(419, "Caption", "e-" + localizer["Bill"].Value);
                    form.AddComponentParameter(420, "Name", "txtE_BILL_NO");
                    form.AddComponentParameter(421, "Style", "width:110px|width:150px");
                    form.AddComponentParameter(422, "Paging", paging);
                    form.AddComponentParameter(423, "Value", bindRow.E_BILL_NO);
                    form.AddComponentParameter(424, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bindRow.E_BILL_NO = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(425, "\r\n                                    ");
                    form.OpenElement(426, "td");
                    form.AddAttribute(427, "class", "px-3");
                    form.OpenComponent<SwfDate>(428);
                    form.AddComponentParameter(429, "Type", inputType.date);
                    form.AddComponentParameter(430, "Name", "txtE_BILL_DATE");
                    form.AddComponentParameter(431, "Caption", "e-" + localizer["Bill"].Value + " " + localizer["Date"].Value);
                    form.AddComponentParameter(432, "Style", "width:110px|width:130px");
                    form.AddComponentParameter(433, "Paging", paging);
                    form.AddComponentParameter(434, "Value", bindRow.E_BILL_DATE);
                    form.AddComponentParameter(435, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.E_BILL_DATE = value));
                    form.CloseComponent();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.AddMarkupContent(436, "\r\n                        ");
                    form.OpenElement(437, "th");
                    form.AddAttribute(438, "class", "p-0");
                    form.AddAttribute(439, "style", "vertical-align:top");
                    form.OpenElement(440, "table");
                    form.OpenElement(441, "tr");
                    form.OpenElement(442, "td");
                    // The add/less grid allows only edits, with no adding or deleting of rows, and
                    // MinRowRequire is 0. Each edited cell goes to addLessCellValidated. Its size
                    // is fixed at 500 by 140 pixels.
                    form.OpenComponent<DataGridComponent<T_SAL_BILL_DET_AL>>(443);
                    form.AddComponentParameter(444, "Name", "alGrid");
                    form.AddComponentParameter(445, "DataItems", alRows);
                    form.AddComponentParameter(446, "Columns", alColumns);
                    form.AddComponentParameter(447, "Height", "140px");
                    form.AddComponentParameter(448, "Width", "500px");
                    form.AddComponentParameter(449, "Searching", false);
                    form.AddComponentParameter(450, "Ordering", false);
                    form.AddComponentParameter(451, "EditAt", rowEditAt.cell);
                    form.AddComponentParameter(452, "GVStatus", GridViewStatus.Edit);
                    form.AddComponentParameter(453, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, addLessCellValidated));
                    form.AddComponentParameter(454, "MinRowRequire", 0);
                    form.AddComponentParameter(455, "Paging", paging);
                    form.CloseComponent();
                    form.CloseElement();
                    form.AddMarkupContent(456, "\r\n                                    ");
                    form.OpenElement(457, "td");
                    form.AddAttribute(458, "class", "p-2");
                    form.OpenElement(459, "div");
                    form.AddAttribute(460, "class", "border rounded");
                    form.AddAttribute(461, "style", "width:180px;");
                    form.OpenElement(462, "p");
                    form.AddAttribute(463, "class", "px-1");
                    form.AddAttribute(464, "style", "background-color:lightgray;");
                    form.AddContent(465, localizer["Net Amount"].Value);
                    form.CloseElement();
                    form.AddMarkupContent(466, "\r\n                                            ");
                    form.OpenElement(467, "p");
                    // The net amount is formatted with N2, which uses the current culture's group
                    // separators and two decimals. For example, 12345.6 becomes "12,345.60" under
                    // an English culture. The text then passes through toLungNum before display.
                    // It only changes on a re-render after a handler updates bindRow.TOT_NET_AMT.
                    form.AddContent(468, bindRow.TOT_NET_AMT.ToString("N2").toLungNum());
                    form.CloseElement();
                    // These closes unwind, in order, the div, the cell, the row, the inner table,
                    // the th, the outer row, the thead and the outer table. After this, only the
                    // optional dialogs are added inside the form's fragment.
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    form.CloseElement();
                    // The order picker appears only while showOrderList is true. It and the
                    // challan picker are independent, so if both flags are set, both dialogs
                    // render. They share modelTitle and listTop, so each shows whatever title and
                    // top offset those fields hold at render time.
                    if (showOrderList)
                    {
                        form.OpenComponent<SwfModelDialog>(469);
                        form.AddComponentParameter(470, "Title", modelTitle);
                        form.AddComponentParameter(471, "Left", 100);
                        form.AddComponentParameter(472, "Top", listTop);
                        form.AddComponentParameter(473, "Width", 950);
                        // The dialog has no visibility flag of its own. It disappears only when
                        // showOrderList is false on a later render, so one of the handlers has to
                        // clear that flag.
                        form.AddComponentParameter(474, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onOkClicked));
                        form.AddComponentParameter(475, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onModelClose));
                        form.AddAttribute(476, "ModelContent", (RenderFragment)(dialog =>
                        {
                            dialog.OpenComponent<DataGridComponent<T_ORDR_DET_VIEW>>(477);
                            dialog.AddComponentParameter(478, "Name", "ordDetGrid");
                            dialog.AddComponentParameter(479, "DataItems", orderList);
                            dialog.AddComponentParameter(480, "Columns", orderDetColumns);
                            // Multiple row selection lets several order lines be picked in one
                            // pass. Paging is disabled, so every entry of orderList goes into the
                            // one grid.
                            dialog.AddComponentParameter(481, "RowSelection", rowSelection.multiple);
                            dialog.AddComponentParameter(482, "Height", "200px");
                            dialog.AddComponentParameter(483, "Width", "950px");
                            dialog.AddComponentParameter(484, "Searching", true);
                            dialog.AddComponentParameter(485, "Ordering", true);
                            dialog.AddComponentParameter(486, "FooterVisible", true);
                            dialog.AddComponentParameter(487, "Paging", new DGPaging() { Enabled = false, PageSize = 0 });
                            dialog.CloseComponent();
                        }));
                        form.CloseComponent();
                    }
                    if (showChallanList)
                    {
                        // The challan picker follows the same pattern as the order picker but uses
                        // its own sequence numbers, 488 to 506, so Blazor never mixes the two when
                        // one of them toggles. Its OK and close events go to onChallanOkClicked
                        // and onChallanModelClose.
                        form.OpenComponent<SwfModelDialog>(488);
                        form.AddComponentParameter(489, "Title", modelTitle);
                        form.AddComponentParameter(490, "Left", 100);
                        form.AddComponentParameter(491, "Top", listTop);
                        form.AddComponentParameter(492, "Width", 950);
                        form.AddComponentParameter(493, "onOkClicked", EventCallback.Factory.Create<sEventArgs>(this, onChallanOkClicked));
                        form.AddComponentParameter(494, "onModelClosed", EventCallback.Factory.Create<sEventArgs>(this, onChallanModelClose));
                        form.AddAttribute(495, "ModelContent", (RenderFragment)(dialog =>
                        {
                            dialog.OpenComponent<DataGridComponent<T_CHLN_DET_VIEW>>(496);
                            dialog.AddComponentParameter(497, "Name", "chlnDetGrid");
                            dialog.AddComponentParameter(498, "DataItems", challanList);
                            dialog.AddComponentParameter(499, "Columns", challanDetColumns);
                            dialog.AddComponentParameter(500, "RowSelection", rowSelection.multiple);
                            dialog.AddComponentParameter(501, "Height", "200px");
                            dialog.AddComponentParameter(502, "Width", "950px");
                            dialog.AddComponentParameter(503, "Searching", true);
                            dialog.AddComponentParameter(504, "Ordering", true);
                            dialog.AddComponentParameter(505, "FooterVisible", true);
                            dialog.AddComponentParameter(506, "Paging", new DGPaging() { Enabled = false, PageSize = 0 });
                            dialog.CloseComponent();
                        }));
                        form.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }));
            // The form component is closed before the print panel starts. The panel is therefore a
            // top-level sibling of the form, not part of any of its fragments.
            builder.CloseComponent();
            // The print panel is plain Bootstrap modal markup shown only by the print flag. The
            // inline display:block overrides the modal class's hidden default so it shows as soon
            // as it is in the tree. Setting print to false removes it again.
            if (print)
            {
                builder.OpenElement(507, "div");
                builder.AddAttribute(508, "class", "modal");
                builder.AddAttribute(509, "tabindex", "-1");
                builder.AddAttribute(510, "style", "display:block;");
                builder.OpenElement(511, "div");
                builder.AddAttribute(512, "class", "modal-dialog");
                builder.OpenElement(513, "div");
                builder.AddAttribute(514, "class", "modal-content");
                builder.AddAttribute(515, "style", "width:550px;");
                builder.OpenElement(516, "div");
                builder.AddAttribute(517, "class", "modal-header");
                builder.AddAttribute(518, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                builder.OpenElement(519, "button");
                builder.AddAttribute(520, "type", "button");
                builder.AddAttribute(521, "class", "btn-close");
                builder.AddAttribute(522, "data-bs-dismiss", "modal");
                // The header close button and the cancel button both just set print to false. The
                // re-render that follows drops the whole panel, while the print fields keep their
                // values for the next time it opens.
                builder.AddAttribute(523, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
                builder.AddAttribute(524, "aria-label", "Close");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(525, "\r\n                ");
                builder.OpenElement(526, "div");
                builder.AddAttribute(527, "class", "p-3");
                builder.OpenComponent<SwfCombo<short, AccList>>(528);
                builder.AddComponentParameter(529, "Name", "cmbPrinthBook");
                builder.AddComponentParameter(530, "DataSource", bookList);
                builder.AddComponentParameter(531, "FieldValue", "ID");
                builder.AddComponentParameter(532, "FieldText", "ACC_NAME");
                builder.AddComponentParameter(533, "Caption", localizer["Book"].Value);
                builder.AddComponentParameter(534, "Style", "width:80px|width:400px");
                builder.AddComponentParameter(535, "Value", printBookID);
                builder.AddComponentParameter(536, "ValueChanged", EventCallback.Factory.Create<short>(this, value => printBookID = value));
                builder.CloseComponent();
                builder.AddMarkupContent(537, "\r\n                    ");
                // The range start is the prefix cPrintChr plus the number nPrintFrom. The end,
                // nPrintTo, is a number only, so both ends share the one prefix.
                builder.OpenComponent<SwfText_No>(538);
                builder.AddComponentParameter(539, "Name", "txtPrintFrom");
                builder.AddComponentParameter(540, "Caption", localizer["Bill"].Value + " " + localizer["No."].Value);
                builder.AddComponentParameter(541, "Style", "width:80px|width:50px;text-align:center|width:90px;text-align:center;");
                builder.AddComponentParameter(542, "Text", cPrintChr);
                builder.AddComponentParameter(543, "TextChanged", EventCallback.Factory.Create<string>(this, value => cPrintChr = value));
                builder.AddComponentParameter(544, "Number", nPrintFrom);
                builder.AddComponentParameter(545, "NumberChanged", EventCallback.Factory.Create<int>(this, value => nPrintFrom = value));
                builder.CloseComponent();
                builder.AddMarkupContent(546, "\r\n                    ");
                builder.OpenComponent<SwfNum<int>>(547);
                builder.AddComponentParameter(548, "Name", "txtPrintTo");
                builder.AddComponentParameter(549, "Caption", localizer["To"].Value);
                builder.AddComponentParameter(550, "Style", "width:80px|width:140px");
                builder.AddComponentParameter(551, "Number", nPrintTo);
                builder.AddComponentParameter(552, "NumberChanged", EventCallback.Factory.Create<int>(this, value => nPrintTo = value));
                builder.CloseComponent();
                builder.AddMarkupContent(553, "\r\n                    ");
                builder.OpenComponent<SwfText>(554);
                builder.AddComponentParameter(555, "Caption", localizer["Print"].Value + " " + localizer["Nos."].Value);
                builder.AddComponentParameter(556, "Name", "txtTrans_NOs");
                builder.AddComponentParameter(557, "Style", "width:85px|width:400px");
                // cPrintTrans takes up to 300 characters of free text and, like the other
                // MaxLength values, is passed as a decimal literal.
                builder.AddComponentParameter(558, "MaxLength", 300m);
                builder.AddComponentParameter(559, "Value", cPrintTrans);
                builder.AddComponentParameter(560, "ValueChanged", EventCallback.Factory.Create<string>(this, value => cPrintTrans = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(561, "\r\n                ");
                builder.OpenElement(562, "div");
                builder.AddAttribute(563, "class", "modal-footer");
                // noOfCopy is a byte, so the copy count it holds stays between 0 and 255.
                builder.OpenComponent<SwfNum<byte>>(564);
                builder.AddComponentParameter(565, "Name", "txtNoOfCopy");
                builder.AddComponentParameter(566, "Caption", localizer["Copy"].Value);
                builder.AddComponentParameter(567, "Style", "width:60px|width:50px");
                builder.AddComponentParameter(568, "Number", noOfCopy);
                builder.AddComponentParameter(569, "NumberChanged", EventCallback.Factory.Create<byte>(this, value => noOfCopy = value));
                builder.CloseComponent();
                builder.AddMarkupContent(570, "\r\n                    ");
                builder.OpenComponent<SwfBtn>(571);
                builder.AddComponentParameter(572, "Name", "btnDownload");
                // All three output buttons call PrintStart with a mode number: download passes 0,
                // print passes 1 and preview passes 2. PrintStart reads the print fields above
                // from the component when it runs.
                builder.AddComponentParameter(573, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(0)));
                builder.AddComponentParameter(574, "CssClass", "btn bi-download ps-4");
                builder.AddComponentParameter(575, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                builder.CloseComponent();
                builder.AddMarkupContent(576, "\r\n                    ");
                builder.OpenComponent<SwfBtn>(577);
                builder.AddComponentParameter(578, "Name", "btnPreview");
                builder.AddComponentParameter(579, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(2)));
                builder.AddComponentParameter(580, "CssClass", "btn bi-file-earmark pe-2");
                builder.AddComponentParameter(581, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                builder.CloseComponent();
                builder.AddMarkupContent(582, "\r\n                    ");
                builder.OpenComponent<SwfBtn>(583);
                builder.AddComponentParameter(584, "Name", "btnPrint");
                builder.AddComponentParameter(585, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrintStart(1)));
                builder.AddComponentParameter(586, "CssClass", "btn bi-printer ps-2");
                builder.AddComponentParameter(587, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
                builder.CloseComponent();
                builder.AddMarkupContent(588, "\r\n                    ");
                builder.OpenComponent<SwfBtn>(589);
                builder.AddComponentParameter(590, "Name", "btnCancel");
                builder.AddComponentParameter(591, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
                builder.AddComponentParameter(592, "CssClass", "btn bi-x-square-fill");
                builder.AddComponentParameter(593, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }
}
