namespace zenlaFen.Pages.Transactions;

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

using System.Data;

/// <summary>
/// Routable credit-note component; the whole UI is emitted from BuildRenderTree rather than markup,
/// and it implements IDisposable so its lists are emptied when the page is torn down.
/// </summary>
[Route("/creditnote")]
public class CreditNote : ComponentBase, IDisposable
{
    /// <summary>
    /// Every call carries a fixed sequence number so the Blazor diff can match frames between
    /// renders; when adding markup, give new calls numbers that do not shift the existing ones
    /// inside the same fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Title comes from the title field, which OnInitialized replaces with the localized
        // caption before the first render.
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddAttribute(1, "Title", title);
        builder.AddAttribute(2, "Width", "98%");
        // The toolbar fragment wires every page action; the same DGPaging instance is also handed
        // to most edit controls and grids below, so they all receive the object whose PageStatus
        // and PageLastStatus this page reads.
        builder.AddAttribute(3, "Pagination", (RenderFragment)(b2 =>
        {
            b2.OpenComponent<Pagination<int>>(4);
            // dataItems is the list of entry IDs the pager walks through; PageChange turns a pager
            // position back into one of these IDs.
            b2.AddAttribute(5, "DataItems", dataItems);
            b2.AddAttribute(6, "Paging", paging);
            b2.AddAttribute(7, "ShowInfo", false);
            b2.AddAttribute(8, "Loading", loading);
            // PageChange receives an int array whose first element is a 1-based position in
            // dataItems, or 0 with the entry ID in the third element.
            b2.AddAttribute(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            b2.AddAttribute(10, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
            b2.AddAttribute(11, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
            b2.AddAttribute(12, "onDeleteClick", EventCallback.Factory.Create<sEventArgs>(this, DeleteClick));
            b2.AddAttribute(13, "onPrintClick", EventCallback.Factory.Create<sEventArgs>(this, PrintClick));
            // The toolbar search action goes to onSearchClick, which only runs a search on the
            // first open; the search button in the panel goes straight to SearchClick.
            b2.AddAttribute(14, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, onSearchClick));
            b2.AddAttribute(15, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
            b2.AddAttribute(16, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
            b2.AddAttribute(17, "GVStatus", GridViewStatus.All);
            b2.CloseComponent();
        }));
        // The search panel is a table whose first cell holds the result grid spanning three rows,
        // beside the search and clear buttons, the criteria controls and the month buttons.
        builder.AddAttribute(18, "SearchContent", (RenderFragment)(b2 =>
        {
            b2.OpenElement(19, "table");
            b2.AddAttribute(20, "style", "table-layout:fixed");
            b2.OpenElement(21, "tr");
            b2.OpenElement(22, "td");
            b2.AddAttribute(23, "rowspan", "3");
            // The result grid shows searchViewRows using viewColumns, which stay empty until the
            // first render builds them; clicking a row opens that entry through onSearchRowClick.
            b2.OpenComponent<DataGridComponent<T_PUR_BILL>>(24);
            b2.AddAttribute(25, "DataItems", searchViewRows);
            b2.AddAttribute(26, "Columns", viewColumns);
            // screenHeight starts at 450 and is recalculated from the browser height on first
            // render.
            b2.AddAttribute(27, "Height", screenHeight + "px");
            b2.AddAttribute(28, "GVStatus", GridViewStatus.None);
            b2.AddAttribute(29, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
            b2.AddAttribute(30, "OrderColumns", "2:asc");
            b2.AddAttribute(31, "FooterVisible", true);
            b2.AddAttribute(32, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
            b2.CloseComponent();
            b2.CloseElement();
            b2.OpenElement(34, "td");
            b2.AddAttribute(35, "style", "align-content:center;");
            b2.OpenElement(36, "button");
            b2.AddAttribute(37, "class", "btn btn-primary");
            b2.AddAttribute(38, "type", "button");
            b2.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
            b2.AddMarkupContent(40, "<i class=\"bi bi-search\"></i>");
            b2.CloseElement();
            b2.OpenElement(42, "button");
            b2.AddAttribute(43, "class", "btn btn-secondary");
            b2.AddAttribute(44, "type", "button");
            b2.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClearClick));
            b2.AddMarkupContent(46, "<i class=\"bi bi-eraser\"></i>");
            b2.CloseElement();
            b2.CloseElement();
            b2.CloseElement();

            b2.OpenElement(48, "tr");
            b2.OpenElement(49, "td");
            b2.OpenElement(50, "div");
            b2.AddAttribute(51, "class", "container");
            b2.AddAttribute(52, "style", "width:550px;");
            // The prefix and number range write straight into searchChr, searchFromNo and
            // searchToNo; nothing is queried until SearchClick runs.
            b2.OpenComponent<ValbemexText_From_ToNo>(53);
            b2.AddAttribute(54, "Name", "txtsearchNo");
            b2.AddAttribute(55, "Caption", "Entry");
            b2.AddAttribute(56, "ToCaption", "To");
            b2.AddAttribute(57, "Style", "width:60px|width:50px|width:110px|width:40px|width:110px");
            b2.AddAttribute(58, "Text", searchChr);
            b2.AddAttribute(59, "TextChanged", EventCallback.Factory.Create<string>(this, v => searchChr = v));
            b2.AddAttribute(60, "Number", searchFromNo);
            b2.AddAttribute(61, "NumberChanged", EventCallback.Factory.Create<int>(this, v => searchFromNo = v));
            b2.AddAttribute(62, "Number2", searchToNo);
            b2.AddAttribute(63, "Number2Changed", EventCallback.Factory.Create<int>(this, v => searchToNo = v));
            b2.CloseComponent();
            b2.AddMarkupContent(64, "<div style=\"height:20px;\"></div>");
            // Both dates start at their default value; SearchClick adds a date filter only when
            // the from-date year is 2001 or later.
            b2.OpenComponent<ValbemexDate_From_To>(65);
            b2.AddAttribute(66, "Type", inputType.Date);
            b2.AddAttribute(67, "Name", "txtSearchDate");
            b2.AddAttribute(68, "Caption", "Date");
            b2.AddAttribute(69, "ToCaption", "To");
            b2.AddAttribute(70, "Style", "width:60px|width:135px|width:40px|width:135px");
            b2.AddAttribute(71, "Value", searchFromDate);
            b2.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchFromDate = v));
            b2.AddAttribute(73, "ToValue", searchToDate);
            b2.AddAttribute(74, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, v => searchToDate = v));
            b2.CloseComponent();
            b2.AddMarkupContent(75, "<div style=\"height:20px;\"></div>");
            // srchBookID stays 0 until a book is picked, and 0 means SearchClick adds no book
            // filter.
            b2.OpenComponent<ValbemexCombo<short, AccList>>(76);
            b2.AddAttribute(77, "Name", "cmbSearchBook");
            b2.AddAttribute(78, "DataSource", bookList);
            b2.AddAttribute(79, "FieldValue", "ID");
            b2.AddAttribute(80, "FieldText", "ACC_NAME");
            b2.AddAttribute(81, "Caption", (string)_localization["Book"]);
            b2.AddAttribute(82, "Style", "width:80px|width:400px");
            b2.AddAttribute(83, "Value", srchBookID);
            b2.AddAttribute(84, "ValueChanged", EventCallback.Factory.Create<short>(this, v => srchBookID = v));
            b2.CloseComponent();
            b2.CloseElement();
            b2.CloseElement();
            b2.CloseElement();

            b2.OpenElement(86, "tr");
            b2.OpenElement(87, "td");
            b2.OpenElement(88, "div");
            b2.AddAttribute(89, "class", "container");
            b2.AddAttribute(90, "style", "width:550px;");
            // The months run April to March to follow the financial year; each call uses six
            // sequence numbers from seq, and the seven-step spacing keeps them apart, so the last
            // call at 168 ends at 173 and ChildContent can start at 174.
            AddMonthButton(b2, 91, "4", "Apr");
            AddMonthButton(b2, 98, "5", "May");
            AddMonthButton(b2, 105, "6", "Jun");
            AddMonthButton(b2, 112, "7", "Jul");
            AddMonthButton(b2, 119, "8", "Aug");
            AddMonthButton(b2, 126, "9", "Sep");
            AddMonthButton(b2, 133, "10", "Oct");
            AddMonthButton(b2, 140, "11", "Nov");
            AddMonthButton(b2, 147, "12", "Dec");
            AddMonthButton(b2, 154, "1", "Jan");
            AddMonthButton(b2, 161, "2", "Feb");
            AddMonthButton(b2, 168, "3", "Mar");
            b2.CloseElement();
            b2.CloseElement();
            b2.CloseElement();
            b2.CloseElement();
        }));
        // The edit area is an EditForm over bindRow; every field below writes its value straight
        // back into bindRow through its ValueChanged callback.
        builder.AddAttribute(174, "ChildContent", (RenderFragment)(b2 =>
        {
            b2.OpenComponent<EditForm>(175);
            b2.AddAttribute(176, "Model", bindRow);
            b2.AddAttribute(177, "ChildContent", (RenderFragment<EditContext>)(context => b3 =>
            {
                b3.OpenElement(178, "table");
                b3.AddAttribute(179, "class", "table table-bordered");
                b3.AddAttribute(180, "style", "table-layout:fixed;");
                b3.OpenElement(181, "thead");
                b3.OpenElement(182, "tr");
                b3.OpenElement(183, "th");
                // Besides storing BOOK_ID, picking a book raises bookChanged, which requests a
                // fresh entry number, shows or hides the tax columns and reapplies the pay-type
                // default supplier.
                b3.OpenComponent<ValbemexCombo<short, AccList>>(184);
                b3.AddAttribute(185, "Name", "cmbBookId");
                b3.AddAttribute(186, "DataSource", bookList);
                b3.AddAttribute(187, "FieldValue", "ID");
                b3.AddAttribute(188, "FieldText", "ACC_NAME");
                b3.AddAttribute(189, "Caption", (string)_localization["Book"]);
                b3.AddAttribute(190, "Style", "width:80px|width:450px");
                b3.AddAttribute(191, "ItemChanged", EventCallback.Factory.Create<object>(this, bookChanged));
                b3.AddAttribute(192, "Required", true);
                b3.AddAttribute(193, "Paging", paging);
                b3.AddAttribute(194, "Value", bindRow.BOOK_ID);
                b3.AddAttribute(195, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.BOOK_ID = v));
                b3.CloseComponent();
                b3.OpenElement(197, "table");
                b3.OpenElement(198, "tr");
                b3.OpenElement(199, "td");
                // Changing the pay type raises payTypeChanged, which may replace the selected
                // supplier with a default account taken from the app settings.
                b3.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(200);
                b3.AddAttribute(201, "Name", "cmbPAY_TYPE");
                b3.AddAttribute(202, "DataSource", payTypeList);
                b3.AddAttribute(203, "FieldValue", "STD_ID");
                b3.AddAttribute(204, "FieldText", "STD_VALUE");
                b3.AddAttribute(205, "Style", "|width:100px;border-radius:0;");
                b3.AddAttribute(206, "ItemChanged", EventCallback.Factory.Create<object>(this, payTypeChanged));
                b3.AddAttribute(207, "Required", true);
                b3.AddAttribute(208, "Paging", paging);
                b3.AddAttribute(209, "Value", bindRow.PAY_TYPE);
                b3.AddAttribute(210, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => bindRow.PAY_TYPE = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.OpenElement(212, "td");
                // The supplier list is partyList; picking one raises partyChanged, which decides
                // whether cellValidated uses TAX3 or TAX1/TAX2 for new item lines.
                b3.OpenComponent<ValbemexCombo<short, AccList>>(213);
                b3.AddAttribute(214, "Name", "cmbSUPPLIER_ID");
                b3.AddAttribute(215, "DataSource", partyList);
                b3.AddAttribute(216, "FieldValue", "ID");
                b3.AddAttribute(217, "FieldText", "ACC_NAME");
                b3.AddAttribute(218, "Style", "|width:425px;");
                b3.AddAttribute(219, "ItemChanged", EventCallback.Factory.Create<object>(this, partyChanged));
                b3.AddAttribute(220, "Required", true);
                b3.AddAttribute(221, "Paging", paging);
                b3.AddAttribute(222, "Value", bindRow.SUPPLIER_ID);
                b3.AddAttribute(223, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.SUPPLIER_ID = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                // The caption is the delivery field, which LoadData replaces with the DELIVERY_AS
                // setting when that setting has a value.
                b3.OpenComponent<ValbemexCombo<short, AccList>>(225);
                b3.AddAttribute(226, "Name", "cmbDELIVERY_ID");
                b3.AddAttribute(227, "DataSource", deliveryList);
                b3.AddAttribute(228, "FieldValue", "ID");
                b3.AddAttribute(229, "FieldText", "ACC_NAME");
                b3.AddAttribute(230, "Caption", delivery);
                b3.AddAttribute(231, "Style", "width:80px|width:450px");
                b3.AddAttribute(232, "ItemChanged", EventCallback.Factory.Create<object>(this, deliveryChanged));
                b3.AddAttribute(233, "Paging", paging);
                b3.AddAttribute(234, "Value", bindRow.DELIVERY_ID);
                b3.AddAttribute(235, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.DELIVERY_ID = v));
                b3.CloseComponent();
                b3.OpenComponent<ValbemexText>(237);
                b3.AddAttribute(238, "Caption", (string)_localization["Remarks"]);
                b3.AddAttribute(239, "Name", "txtRemarks");
                b3.AddAttribute(240, "Style", "width:80px|width:410px");
                b3.AddAttribute(241, "Paging", paging);
                b3.AddAttribute(242, "Value", bindRow.REMARKS);
                b3.AddAttribute(243, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.REMARKS = v));
                b3.CloseComponent();
                b3.CloseElement();

                b3.OpenElement(245, "th");
                b3.OpenElement(246, "table");
                b3.OpenElement(247, "tr");
                b3.OpenElement(248, "td");
                b3.AddAttribute(249, "colspan", "2");
                // Typing in the number control raises txt_TRANS_NO_Change, which only asks the
                // database for a number while the page is in Add status.
                b3.OpenComponent<ValbemexText_No>(250);
                b3.AddAttribute(251, "Name", "txtTRANS_CHR");
                b3.AddAttribute(252, "Caption", (string)_localization["Credit Note"] + " " + (string)_localization["No."]);
                b3.AddAttribute(253, "onChangeText", EventCallback.Factory.Create<ChangeEventArgs>(this, txt_TRANS_NO_Change));
                b3.AddAttribute(254, "Style", "width:110px|width:50px;text-align:center|width:90px;text-align:center;");
                b3.AddAttribute(255, "Required", true);
                b3.AddAttribute(256, "Paging", paging);
                b3.AddAttribute(257, "Text", bindRow.TRANS_CHR);
                b3.AddAttribute(258, "TextChanged", EventCallback.Factory.Create<string>(this, v => bindRow.TRANS_CHR = v));
                b3.AddAttribute(259, "Number", bindRow.TRANS_NO);
                b3.AddAttribute(260, "NumberChanged", EventCallback.Factory.Create<int>(this, v => bindRow.TRANS_NO = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.OpenElement(262, "tr");
                b3.OpenElement(263, "td");
                b3.AddAttribute(264, "colspan", "2");
                // DateChanged recomputes dueDate from the new date and DUE_DAYS.
                b3.OpenComponent<ValbemexDate>(265);
                b3.AddAttribute(266, "Type", inputType.Date);
                b3.AddAttribute(267, "Name", "txtTRANS_DATE");
                b3.AddAttribute(268, "Caption", (string)_localization["Date"]);
                b3.AddAttribute(269, "Style", "width:110px|width:140px");
                b3.AddAttribute(270, "Required", true);
                b3.AddAttribute(271, "DateChanged", EventCallback.Factory.Create<DateTime>(this, dueDaysChanged));
                b3.AddAttribute(272, "Paging", paging);
                b3.AddAttribute(273, "Value", bindRow.TRANS_DATE);
                b3.AddAttribute(274, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => bindRow.TRANS_DATE = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.OpenElement(276, "tr");
                b3.OpenElement(277, "td");
                b3.AddAttribute(278, "colspan", "2");
                b3.OpenComponent<ValbemexText>(279);
                b3.AddAttribute(280, "Name", "txtPUR_REF_NO");
                b3.AddAttribute(281, "Caption", (string)_localization["Ref. No."]);
                b3.AddAttribute(282, "MaxLength", 25);
                b3.AddAttribute(283, "Style", "width:110px|width:250px");
                b3.AddAttribute(284, "Paging", paging);
                b3.AddAttribute(285, "Value", bindRow.PUR_REF_NO);
                b3.AddAttribute(286, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.PUR_REF_NO = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.AddMarkupContent(287, "<div style=\"height:35px;\"></div>");
                b3.CloseElement();
                b3.CloseElement();

                b3.OpenElement(289, "tr");
                b3.OpenElement(290, "th");
                b3.AddAttribute(291, "colspan", "2");
                // The detail grid edits whole rows and needs at least one row; each validated cell
                // goes to cellValidated, which drives all line and header amount calculations.
                b3.OpenComponent<DataGridComponent<T_PUR_BILL_DET>>(292);
                b3.AddAttribute(293, "Name", "detGrid");
                b3.AddAttribute(294, "DataItems", detailRows);
                b3.AddAttribute(295, "Columns", detColumns);
                b3.AddAttribute(296, "Height", detailHeight + "px");
                b3.AddAttribute(297, "Width", "100%");
                b3.AddAttribute(298, "CellButtonClick", EventCallback.Factory.Create<sColumnEventArg>(this, cellButtonClick));
                b3.AddAttribute(299, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                b3.AddAttribute(300, "Searching", false);
                b3.AddAttribute(301, "Ordering", false);
                b3.AddAttribute(302, "FooterVisible", true);
                b3.AddAttribute(303, "EditAt", rowEditAt.Row);
                b3.AddAttribute(304, "GVStatus", GridViewStatus.All);
                b3.AddAttribute(305, "MinRowRequire", 1);
                b3.AddAttribute(306, "Paging", paging);
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();

                b3.OpenElement(308, "tr");
                b3.OpenElement(309, "th");
                b3.AddAttribute(310, "style", "vertical-align:top");
                b3.OpenComponent<ValbemexCombo<short, AccList>>(311);
                b3.AddAttribute(312, "Name", "cmbTRANSPORT_ID");
                b3.AddAttribute(313, "DataSource", transportList);
                b3.AddAttribute(314, "FieldValue", "ID");
                b3.AddAttribute(315, "FieldText", "ACC_NAME");
                b3.AddAttribute(316, "Caption", (string)_localization["Transport"]);
                b3.AddAttribute(317, "Style", "width:110px|width:350px");
                b3.AddAttribute(318, "Paging", paging);
                b3.AddAttribute(319, "Value", bindRow.TRANSPORT_ID);
                b3.AddAttribute(320, "ValueChanged", EventCallback.Factory.Create<short>(this, v => bindRow.TRANSPORT_ID = v));
                b3.CloseComponent();
                b3.OpenElement(322, "table");
                b3.OpenElement(323, "tr");
                b3.OpenElement(324, "td");
                b3.OpenComponent<ValbemexText>(325);
                b3.AddAttribute(326, "Caption", "LR " + (string)_localization["No."]);
                b3.AddAttribute(327, "Name", "txtTRANS_LR_NO");
                b3.AddAttribute(328, "Style", "width:110px|width:150px");
                b3.AddAttribute(329, "Paging", paging);
                b3.AddAttribute(330, "Value", bindRow.TRANS_LR_NO);
                b3.AddAttribute(331, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.TRANS_LR_NO = v));
                b3.CloseComponent();
                b3.OpenComponent<ValbemexDate>(333);
                b3.AddAttribute(334, "Type", inputType.Date);
                b3.AddAttribute(335, "Name", "txtTRANS_LR_DATE");
                b3.AddAttribute(336, "Caption", "LR " + (string)_localization["Date"]);
                b3.AddAttribute(337, "Style", "width:110px|width:150px");
                b3.AddAttribute(338, "Paging", paging);
                b3.AddAttribute(339, "Value", bindRow.TRANS_LR_DATE);
                b3.AddAttribute(340, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => bindRow.TRANS_LR_DATE = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.OpenElement(342, "td");
                b3.AddAttribute(343, "class", "px-3");
                b3.OpenComponent<ValbemexText>(344);
                b3.AddAttribute(345, "Caption", (string)_localization["Driver"]);
                b3.AddAttribute(346, "Name", "txtDRIVER_NAME");
                b3.AddAttribute(347, "Style", "width:110px|width:200px");
                b3.AddAttribute(348, "Paging", paging);
                b3.AddAttribute(349, "Value", bindRow.DRIVER_NAME);
                b3.AddAttribute(350, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.DRIVER_NAME = v));
                b3.CloseComponent();
                b3.OpenComponent<ValbemexText>(352);
                b3.AddAttribute(353, "Caption", (string)_localization["Vehicle No."]);
                b3.AddAttribute(354, "Name", "txtVEHICLE_NO");
                b3.AddAttribute(355, "Style", "width:110px|width:150px");
                b3.AddAttribute(356, "Paging", paging);
                b3.AddAttribute(357, "Value", bindRow.VEHICLE_NO);
                b3.AddAttribute(358, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.VEHICLE_NO = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.OpenElement(360, "tr");
                b3.OpenElement(361, "td");
                b3.OpenComponent<ValbemexText>(362);
                b3.AddAttribute(363, "Caption", "e-" + (string)_localization["Bill"]);
                b3.AddAttribute(364, "Name", "txtE_BILL_NO");
                b3.AddAttribute(365, "Style", "width:110px|width:150px");
                b3.AddAttribute(366, "Paging", paging);
                b3.AddAttribute(367, "Value", bindRow.E_BILL_NO);
                b3.AddAttribute(368, "ValueChanged", EventCallback.Factory.Create<string>(this, v => bindRow.E_BILL_NO = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.OpenElement(370, "td");
                b3.AddAttribute(371, "class", "px-3");
                b3.OpenComponent<ValbemexDate>(372);
                b3.AddAttribute(373, "Type", inputType.Date);
                b3.AddAttribute(374, "Name", "txtE_BILL_DATE");
                b3.AddAttribute(375, "Caption", "e-" + (string)_localization["Bill"] + " " + (string)_localization["Date"]);
                b3.AddAttribute(376, "Style", "width:110px|width:130px");
                b3.AddAttribute(377, "Paging", paging);
                b3.AddAttribute(378, "Value", bindRow.E_BILL_DATE);
                b3.AddAttribute(379, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, v => bindRow.E_BILL_DATE = v));
                b3.CloseComponent();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();

                b3.OpenElement(381, "th");
                b3.AddAttribute(382, "class", "p-0");
                b3.AddAttribute(383, "style", "vertical-align:top");
                b3.OpenElement(384, "table");
                b3.OpenElement(385, "tr");
                b3.OpenElement(386, "td");
                // The AL grid edits single cells, may be empty, and sends each validated cell to
                // addLessCellValidated to refresh the net amount.
                b3.OpenComponent<DataGridComponent<T_PUR_BILL_DET_AL>>(387);
                b3.AddAttribute(388, "Name", "alGrid");
                b3.AddAttribute(389, "DataItems", alRows);
                b3.AddAttribute(390, "Columns", alColumns);
                b3.AddAttribute(391, "Height", "140px");
                b3.AddAttribute(392, "Width", "500px");
                b3.AddAttribute(393, "Searching", false);
                b3.AddAttribute(394, "Ordering", false);
                b3.AddAttribute(395, "EditAt", rowEditAt.Cell);
                b3.AddAttribute(396, "GVStatus", GridViewStatus.Edit);
                b3.AddAttribute(397, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, addLessCellValidated));
                b3.AddAttribute(398, "MinRowRequire", 0);
                b3.AddAttribute(399, "Paging", paging);
                b3.CloseComponent();
                b3.CloseElement();
                b3.OpenElement(401, "td");
                b3.AddAttribute(402, "class", "p-2");
                b3.OpenElement(403, "div");
                b3.AddAttribute(404, "class", "border rounded");
                b3.AddAttribute(405, "style", "width:180px;");
                b3.OpenElement(406, "p");
                b3.AddAttribute(407, "class", "px-1");
                b3.AddAttribute(408, "style", "background-color:lightgray;");
                b3.AddContent(409, (string)_localization["Net Amount"]);
                b3.CloseElement();
                b3.OpenElement(411, "p");
                // TOT_NET_AMT is recomputed by calcNetAmtWithAddLess while editing and again by
                // SaveClick, so this box follows those results on the next render.
                b3.AddContent(412, bindRow.TOT_NET_AMT.ToString("N2").toLungNum());
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
                b3.CloseElement();
            }));
            b2.CloseComponent();
        }));
        builder.CloseComponent();

        // The print dialog is rendered outside the form only while print is true; PrintClick sets
        // it, and the close and cancel buttons clear it.
        if (print)
        {
            builder.OpenElement(413, "div");
            builder.AddAttribute(414, "class", "modal");
            builder.AddAttribute(415, "tabindex", "-1");
            builder.AddAttribute(416, "style", "display:block;");
            builder.OpenElement(417, "div");
            builder.AddAttribute(418, "class", "modal-dialog");
            builder.OpenElement(419, "div");
            builder.AddAttribute(420, "class", "modal-content");
            builder.AddAttribute(421, "style", "width:550px;");
            builder.OpenElement(422, "div");
            builder.AddAttribute(423, "class", "modal-header");
            builder.AddAttribute(424, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
            builder.OpenElement(425, "button");
            builder.AddAttribute(426, "type", "button");
            builder.AddAttribute(427, "class", "btn-close");
            builder.AddAttribute(428, "data-bs-dismiss", "modal");
            builder.AddAttribute(429, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddAttribute(430, "aria-label", "Close");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(432, "div");
            builder.AddAttribute(433, "class", "p-3");
            builder.OpenComponent<ValbemexCombo<short, AccList>>(434);
            builder.AddAttribute(435, "Name", "cmbPrinthBook");
            builder.AddAttribute(436, "DataSource", bookList);
            builder.AddAttribute(437, "FieldValue", "ID");
            builder.AddAttribute(438, "FieldText", "ACC_NAME");
            builder.AddAttribute(439, "Caption", (string)_localization["Book"]);
            builder.AddAttribute(440, "Style", "width:80px|width:400px");
            // printBookID, cPrintChr, nPrintFrom and nPrintTo are prefilled by PrintClick from the
            // entry on screen and can be changed here before PrintStart reads them.
            builder.AddAttribute(441, "Value", printBookID);
            builder.AddAttribute(442, "ValueChanged", EventCallback.Factory.Create<short>(this, v => printBookID = v));
            builder.CloseComponent();
            builder.OpenComponent<ValbemexText_No>(444);
            builder.AddAttribute(445, "Name", "txtPrintFrom");
            builder.AddAttribute(446, "Caption", (string)_localization["Bill"] + " " + (string)_localization["No."]);
            builder.AddAttribute(447, "Style", "width:80px|width:50px;text-align:center|width:90px;text-align:center;");
            builder.AddAttribute(448, "Text", cPrintChr);
            builder.AddAttribute(449, "TextChanged", EventCallback.Factory.Create<string>(this, v => cPrintChr = v));
            builder.AddAttribute(450, "Number", nPrintFrom);
            builder.AddAttribute(451, "NumberChanged", EventCallback.Factory.Create<int>(this, v => nPrintFrom = v));
            builder.CloseComponent();
            builder.OpenComponent<ValbemexNum<int>>(453);
            builder.AddAttribute(454, "Name", "txtPrintTo");
            builder.AddAttribute(455, "Caption", (string)_localization["To"]);
            builder.AddAttribute(456, "Style", "width:80px|width:140px");
            builder.AddAttribute(457, "Value", nPrintTo);
            builder.AddAttribute(458, "ValueChanged", EventCallback.Factory.Create<int>(this, v => nPrintTo = v));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(460, "div");
            builder.AddAttribute(461, "class", "modal-footer");
            builder.OpenComponent<ValbemexBtn>(462);
            builder.AddAttribute(463, "Name", "btnSave");
            // The confirm button runs PrintStart with the book, prefix and number range chosen in
            // the dialog.
            builder.AddAttribute(464, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintStart));
            builder.AddAttribute(465, "CssClass", "btn bi-check-square-fill");
            builder.AddAttribute(466, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: black;");
            builder.CloseComponent();
            builder.OpenComponent<ValbemexBtn>(468);
            builder.AddAttribute(469, "Name", "btnCancel");
            builder.AddAttribute(470, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => print = false));
            builder.AddAttribute(471, "CssClass", "btn bi-x-square-fill");
            builder.AddAttribute(472, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: gray;");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Emits one month button using sequence numbers seq to seq+5; callers space the calls seven
    /// apart so the ranges never overlap.
    /// </summary>
    private void AddMonthButton(RenderTreeBuilder builder, int seq, string mnth, string caption)
    {
        builder.OpenElement(seq, "button");
        // The button appears selected only when srchMnth holds exactly the same month string, for
        // example "4" for April; SearchClearClick sets srchMnth to empty, which unselects every
        // button.
        builder.AddAttribute(seq + 1, "class", "btn " + (srchMnth.Equals(mnth) ? "btn-primary" : "btn-outline-primary") + " p-2 m-1");
        builder.AddAttribute(seq + 2, "type", "button");
        // The lambda captures this call's mnth, so each button passes its own month to mnthClick.
        builder.AddAttribute(seq + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => mnthClick(mnth)));
        builder.AddAttribute(seq + 4, "style", "width:80px;");
        builder.AddContent(seq + 5, caption);
        builder.CloseElement();
    }

    /// <summary>
    /// Bound from the EntryID query-string value; when it is positive the first render adds it to
    /// dataItems and opens that entry.
    /// </summary>
    [SupplyParameterFromQuery]
    public int EntryID { get; set; }
    /// <summary>
    /// PageName must be set here because LoadData later uses it as the key for the tax setup query
    /// and for the default app settings.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "creditnote";
        title = _localization["Credit Note"];
        delivery = _localization["Delivery"];
        base.OnInitialized();
    }

    /// <summary>
    /// Loads every lookup list the page needs; it runs once from the first render, and the grid
    /// columns built afterwards take some of these lists as their data sources.
    /// </summary>
    private async Task LoadData()
    {
        bookList = await _dbAccLst.GetAccList(AccTypes.Book, "", true);//Book
        allPartyList = await _dbAccLst.GetAccList(AccTypes.SundryDebtors, "", true);//Sundry
        var pList = await _dbAccLst.GetAccList(AccTypes.SundryCreditors, "", true);//Sundry Creditor
        // The party list joins Sundry Debtors and Sundry Creditors accounts, so either kind can be
        // chosen as the supplier.
        allPartyList.AddRange(pList);
        // partyList is assigned the same list object as allPartyList, so both names refer to one
        // list until partyList is reassigned.
        partyList = allPartyList;
        deliveryList = await _dbAccLst.GetAccList(AccTypes.Delivery, "", true);//Delivery
        payTypeList = await _dbCmn.GetStdList("SAL_PAY_TYPE");
        transportList = await _dbAccLst.GetAccList(AccTypes.Transport, "", true);//Transport

        itemGrpList = await _dbInvtLst.GetItemGroupList(true);
        icompList = await _dbInvtLst.GetItemCompanyList();
        // itemList and allItemList start as the same list; the ITEM_GRP_ID branch of cellValidated
        // later points itemList at a filtered copy while allItemList keeps every item.
        itemList = allItemList = await _dbInvtLst.GetItemList(0, true);
        uomList = await _dbInvtLst.GetUOMList();

        // The tax setup rows are ordered by INDEX_NO, and that order decides the order of the tax
        // columns built on first render and of the AL rows created by AddClick.
        taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql() + " ORDER BY INDEX_NO;");
        appSetting = await _dbCmn.GetDefValues(paging.PageName);
        var aCol = appSetting.Find(x => x.NAME == "DELIVERY_AS");
        // A non-empty DELIVERY_AS setting renames the delivery caption and adds Creditors accounts
        // to the delivery list.
        if (aCol != null && !aCol.VALUE.isEmpty())
        {
            delivery = aCol.VALUE;
            var dList = await _dbAccLst.GetAccList(AccTypes.Creditors, "", true);//Creditor
            deliveryList.AddRange(dList);
        }
        // Only the value "1" turns the option on; any other value turns it off, and a missing
        // setting leaves the field default of true. For example, VALUE "0" sets autoAmtRound to
        // false.
        aCol = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
        if (aCol != null)
        {
            autoAmtRound = aCol.VALUE.toString() == "1";
        }
        aCol = appSetting.Find(x => x.NAME == "AUTO_TAX_CALC");
        if (aCol != null)
        {
            autoCalcTax = aCol.VALUE.toString() == "1";
        }
    }

    /// <summary>
    /// All setup runs on the first render only, since this is the point where JS interop is used;
    /// later renders skip the whole block.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            loading = true;
            int[] aH = await _js.InvokeAsync<int[]>("getBrowserDimension");
            // Heights follow the first value returned by getBrowserDimension: 900 gives a
            // screenHeight of 350 and a detailHeight of 220, while 700 gives a detailHeight of 20,
            // which the check below raises to 70.
            screenHeight = aH[0] - 550;
            detailHeight = aH[0] - 680;
            if(detailHeight < 70)
            {
                detailHeight = 70;
            }
            // S_DATE becomes fyFromDate, whose year mnthClick uses as the start of the financial
            // year; STATE_ID becomes nCmpStateId, which partyChanged compares with the supplier's
            // state.
            var dt = await Common.GetValue("S_DATE", _js);
            fyFromDate = dt.toDateTime();
            var stid = await Common.GetValue("STATE_ID",_js);
            nCmpStateId = stid.toInteger();
            // LoadData must finish before the columns are built, because the item and Rate On
            // columns take itemList and uomList as data sources and the tax columns come from
            // taxSetup.
            await LoadData();
            // Column names come from nameof on T_PUR_BILL so they match the properties the search
            // query fills; the COUNT and SUM footers are computed over the visible rows.
            viewColumns.AddRange(
                [
                new() { Name = nameof(T_PUR_BILL.TRANS_CHR), Caption = _localization["Bill Chr."], Width = "50px", CellAlignment = CellAlignment.Center },
                new() { Name = nameof(T_PUR_BILL.TRANS_NO), Caption = _localization["Bill No."],Width = "90px", InputType = inputType.Number,  Format = "N0", CellAlignment = CellAlignment.Center , FooterText = "COUNT"},
                new() { Name = nameof(T_PUR_BILL.TRANS_DATE), Caption = _localization["Date"], Width = "100px",  InputType = inputType.Date,  Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
                new() { Name = nameof(T_PUR_BILL.BOOK_NAME), Caption = _localization["Book"], Width = "240px" },
                new() { Name = nameof(T_PUR_BILL.SUPPLIER_NAME), Caption = _localization["Supplier"], Width = "330px" },
                new() { Name = nameof(T_PUR_BILL.TOT_QTY1), Caption = _localization["Piece"],Width = "80px", InputType = inputType.Number,  Format = "N0", FooterText = "SUM"},
                new() { Name = nameof(T_PUR_BILL.TOT_QTY2), Caption = _localization["Weight"]+"/"+_localization["Meter"],Width = "140px", InputType = inputType.Number,  Format = "N3", FooterText = "SUM"},
                new() { Name = nameof(T_PUR_BILL.AVG_RATE), Caption = _localization["Rate"], InputType = inputType.Number,  Format = "N2"},
                new() { Name = nameof(T_PUR_BILL.TOT_NET_AMT), Caption = _localization["Total"]+" "+_localization["Amount"],Width = "140px", InputType = inputType.Number,  Format = "N2" , CellAlignment = CellAlignment.Right, FooterText = "SUM"},
                new() { Name = nameof(T_PUR_BILL.DUE_DAYS), Caption = _localization["Due Days"], Width = "70px", InputType = inputType.Number,  Format = "N0", CellAlignment = CellAlignment.Center },
                new() { Name = nameof(T_PUR_BILL.PUR_REF_NO), Caption = _localization["Ref. No."], Width = "150px" , CellAlignment = CellAlignment.Center },
                ]);
            // The order and challan columns start hidden, and baseTypeChanged shows one of them
            // depending on BASE_BY. The item column holds a reference to the itemList of this
            // moment as its data source.
            detColumns.AddRange(
                [
                new() { Name = nameof(T_PUR_BILL_DET.SR_NO), Caption = _localization["Sr."], Width = "40px", AllowEdit = false, CellAlignment = CellAlignment.Center },
                new() { Name = nameof(T_PUR_BILL_DET.PUR_ORDR_NO), Width = "150px" , Caption = _localization["Order"], Visible = false, InputType = inputType.Label },
                new() { Name = nameof(T_PUR_BILL_DET.PUR_CHLN_NO), Width = "150px" , Caption = _localization["Challan"], Visible = false, InputType = inputType.Label },
                new() { Name = nameof(T_PUR_BILL_DET.ITEM_ID), Caption = _localization["Item Name"], InputType = inputType.Combobox, DataSource = itemList,  ValueMember = nameof(M_ITEM.ID), DisplayMember = nameof(M_ITEM.ITEM_NAME), Width = "350px" , Required = true},
                new() { Name = nameof(T_PUR_BILL_DET.QTY1), Caption = _localization["Piece"],Width = "80px", InputType = inputType.Number,  Format = "N0", FooterText = "SUM"},
                new() { Name = nameof(T_PUR_BILL_DET.QTY2), Caption = _localization["Weight"]+"/"+_localization["Meter"], InputType = inputType.Number,   Format = "N3", FooterText = "SUM"},
                new() { Name = nameof(T_PUR_BILL_DET.RATE), Caption = _localization["Rate"], InputType = inputType.Number,   Format = "N2"},
                new() { Name = nameof(T_PUR_BILL_DET.RATE_ON), Caption = _localization["Rate On"], Width = "120px", InputType = inputType.Combobox, DataSource = uomList,  ValueMember = nameof(M_UOM.ID), DisplayMember = nameof(M_UOM.U_NAME)},
                new() { Name = nameof(T_PUR_BILL_DET.AMOUNT), Caption = _localization["Amount"], Width = "140px", InputType = inputType.Number,  Format = "N2", FooterText = "SUM"},
                ]);
            //Tax setup Amount Part
            var dList = taxSetup.FindAll(x=> x.SHOW_IN == "D").DistinctBy(x=> x.DB_FIELD_NAME).ToList();
            // Each distinct DB_FIELD_NAME among the "D" setup rows gives a percent column and an
            // amount column; for example, DB_FIELD_NAME TAX1 yields TAX1_PER and TAX1_AMT, which
            // match the detail properties cellValidated handles. The NET_AMOUNT column is added
            // only when at least one such row exists.
            if (dList.Count > 0)
            {
                foreach (var item in dList)
                {
                    detColumns.Add(new() { Name = item.DB_FIELD_NAME + "_PER", Caption = _localization[item.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.Number,  Format = "N2" });
                    detColumns.Add(new() { Name = item.DB_FIELD_NAME + "_AMT", Caption = _localization[item.AL_CAPTION] + " ("+ item.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Number,  Format = "N2", FooterText = "SUM" });
                }
                detColumns.Add(new() { Name = nameof(T_PUR_BILL_DET.NET_AMOUNT), Caption = _localization["Net Amount"], Width = "140px", InputType = inputType.Number,  Format = "N2", FooterText = "SUM" });
            }
            // dList is a separate list produced by ToList, so clearing it leaves taxSetup intact.
            dList.Clear();

            alColumns.AddRange(
                [
                new() { Name = nameof(T_PUR_BILL_DET_AL.AL_CAPTION), Caption = _localization["Caption"], Width = "150px"},
                new() { Name = nameof(T_PUR_BILL_DET_AL.AL_TYPE), Caption = "+/-", Width = "35px"},
                new() { Name = nameof(T_PUR_BILL_DET_AL.AL_PER), Caption = "%", Width = "50px"},
                new() { Name = nameof(T_PUR_BILL_DET_AL.AL_AMT), Caption = _localization["Amount"] , Width = "150px"},
                ]);

            // A positive EntryID is appended to dataItems, so the load below opens that entry.
            if (EntryID > 0)
            {
                dataItems.Add(EntryID);
            }

            // The array {Count, last ID} makes PageChange read position Count, which is the last
            // ID; with dataItems [57] it sends {1, 57} and PageChange loads dataItems[0], which is
            // 57.
            if (dataItems.Count > 0)
            {
                var IDs = new int[] { dataItems.Count, dataItems[^1] };
                PageChange(IDs);
            }
            // loading is cleared only after the columns and first entry are requested, so the
            // pager shows loading during setup.
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Starts a new entry: bindRow is reset from a fresh T_PUR_BILL, the detail and AL snapshots
    /// are taken, and the lists are cleared before defaults are filled in.
    /// </summary>
    private void AddClick()
    {
        _db.CopyClassValue(bindRow, new T_PUR_BILL());

        // SaveClick passes curr_det and curr_al to GetUpdateSql beside the live lists, so these
        // must be taken from the rows shown before the add begins.
        curr_det = _db.CopyClass(detailRows);
        curr_al = _db.CopyClass(alRows);

        detailRows.Clear();
        alRows.Clear();

        // The book is taken from currRow, which only EditClick fills, so it is the book of the
        // last entry opened for editing; when that is below 1 the first book in bookList is used.
        bindRow.BOOK_ID = currRow.BOOK_ID;
        if (bookList.Count > 0 && bindRow.BOOK_ID < 1)
        {
            bindRow.BOOK_ID = bookList[0].ID;
        }
        // Must run after BOOK_ID is set, because the number query filters on book and prefix; it
        // is async void, so AddClick continues before the number arrives.
        txt_TRANS_NO_Change(null);
        bindRow.TRANS_DATE = DateTime.Now.Date;

        //Default Values Set
        bindRow.BASE_BY = 1;
        // The pay type's list row is passed to payTypeChanged, which returns at once when no list
        // row has STD_ID 3; otherwise, outside None and View status, it resets SUPPLIER_ID, and
        // for this pay type it leaves it at 0.
        bindRow.PAY_TYPE = 3;//Credit
        var aItem = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
        payTypeChanged(aItem);

        // The DUE_DAYS setting is converted to an integer and narrowed to short.
        var aCol = appSetting.Find(x => x.NAME == "DUE_DAYS");
        if (aCol != null)
        {
            bindRow.DUE_DAYS = (short)aCol.VALUE.toInteger();
        }
        // One AL row is created per "M" setup row, numbered from 1; AL_TYPE keeps the first
        // character of the setup's AL_TYPE, which calcNetAmtWithAddLess compares with '-' to
        // decide the sign.
        short nSrNo = 1;
        var aRow = taxSetup.FindAll(x => x.SHOW_IN == "M");
        foreach (var item in aRow)
        {
            T_PUR_BILL_DET_AL row = new() { AL_ACC_ID = item.AL_ACC_ID, AL_CAPTION = item.AL_CAPTION, AL_PER = item.AL_PER, AL_AMT = item.AL_AMT, AL_TYPE = item.AL_TYPE.toString().ToCharArray()[0], SR_NO = nSrNo++ };
            alRows.Add(row);
        }
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Starts editing the entry on screen: bindRow is copied into currRow and the detail and AL
    /// lists are copied into curr_det and curr_al; SaveClick and CancelClick rely on these
    /// snapshots.
    /// </summary>
    private void EditClick()
    {
        _db.CopyClassValue(currRow, bindRow);
        curr_det = _db.CopyClass(detailRows);
        curr_al = _db.CopyClass(alRows);

        // AL rows are matched to the "M" setup rows by caption: a match takes the setup's current
        // AL_ACC_ID, and a setup row with no matching row is appended; nSrNo counts only the
        // appended rows, starting at 1.
        short nSrNo = 1;
        foreach (var item in taxSetup.FindAll(x => x.SHOW_IN == "M"))
        {
            var aRow = alRows.Find(x => x.AL_CAPTION == item.AL_CAPTION);
            if (aRow != null)
            {
                if (aRow.AL_ACC_ID != item.AL_ACC_ID)
                {
                    aRow.AL_ACC_ID = item.AL_ACC_ID;
                }
            }
            else
            {
                T_PUR_BILL_DET_AL row = new() { AL_ACC_ID = item.AL_ACC_ID, AL_CAPTION = item.AL_CAPTION, AL_PER = item.AL_PER, AL_AMT = item.AL_AMT, AL_TYPE = item.AL_TYPE.toString().ToCharArray()[0], SR_NO = nSrNo++ };
                alRows.Add(row);
            }
        }
    }

    /// <summary>
    /// Reacts to a new book by requesting a new entry number and showing the tax columns only when
    /// the book's TAX_TYPE is 1.
    /// </summary>
    private void bookChanged()
    {
        //New Generate No.
        txt_TRANS_NO_Change(null);
        var aRow = bookList.Find(x => x.ID == bindRow.BOOK_ID);
        var showTax = aRow != null && aRow.TAX_TYPE == 1;

        var aDList = taxSetup.FindAll(x => x.SHOW_IN == "D");//Set Visibility tax field
        if(aDList.Count > 0)
        {
            int nCount = 0; 
            foreach (var item in aDList)
            {
                // Setup rows whose DB_FIELD_NAME contains ADD or LESS keep their columns as they
                // are and are only counted.
                if(item.DB_FIELD_NAME.Contains("ADD") || item.DB_FIELD_NAME.Contains("LESS"))
                {
                    nCount++;
                    continue;
                }
                var col = detColumns.GetColumn(item.DB_FIELD_NAME + "_PER");
                col.Visible = showTax;
                col = detColumns.GetColumn(item.DB_FIELD_NAME + "_AMT");
                col.Visible = showTax;
            }
            // NET_AMOUNT visibility follows the tax setting only when no ADD or LESS field rows
            // exist, so those columns and the net stay shown together whatever the book.
            if(nCount == 0)
            {
                detColumns.GetColumn("NET_AMOUNT").Visible = showTax;
            }
        }
        //Pay Type
        payTypeChanged(bindRow);
        StateHasChanged();
    }
    /// <summary>
    /// Outside Add status nothing happens, so editing a saved entry never renumbers it. The number
    /// comes from GetMaxNoAsync over entries with the same VOU_TYPE, book and prefix where IS_OPEN
    /// is 0; ISNULL makes a null prefix and an empty prefix match each other.
    /// </summary>
    private async void txt_TRANS_NO_Change(ChangeEventArgs? arg)
    {
        //New Generate No.
        if (paging.PageStatus == AEDVStatus.Add)
        {
            string sWhere = $"VOU_TYPE = {cVouType.toSql()} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", nameof(T_PUR_BILL.TRANS_NO), sWhere);

            // The method is async void, so this render request is what shows the number after the
            // query returns.
            StateHasChanged();
        }
    }
    /// <summary>
    /// dueDate is TRANS_DATE moved forward by DUE_DAYS; PageChange and the date control call it,
    /// and a DUE_DAYS change alone does not.
    /// </summary>
    private void dueDaysChanged()
    {
        dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }
    /// <summary>
    /// A null row leaves equalState at its previous value; this happens when PageChange finds no
    /// account for the supplier ID.
    /// </summary>
    private void partyChanged(object? row)
    {
        if (row == null) return;
        // cellValidated takes TAX3 only for a party from another state.
        equalState = nCmpStateId == ((AccList)row).STATE_ID;
    }

    private void deliveryChanged(object ? row)
    {
    }

    /// <summary>
    /// Prefills the dialog with the current entry's book, prefix and number as both ends of the
    /// range, then opens it.
    /// </summary>
    private void PrintClick()
    {
        if(bindRow != null)
        {
            printBookID = bindRow.BOOK_ID;
            cPrintChr = bindRow.TRANS_CHR;
            nPrintFrom = bindRow.TRANS_NO;
            nPrintTo = bindRow.TRANS_NO;

        }
        print = true;
    }

    private async void PrintStart()
    {
        // The SQL batch appends each matching ID and a comma to @X and returns it as one string,
        // so IDs 12 and 15 come back as "12,15," and TrimEnd removes the final comma.
        var IDs = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_PUR_BILL S  WHERE ISNULL(S.TRANS_CHR,'') = " + cPrintChr.toSql("C", false) + " "
                        + $" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql()} "
                        + $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};"
                        + " SELECT @X;";
        var cId = _db.ExecScaler<string>(IDs).TrimEnd(',');
        if (!cId.isEmpty())
        {
            tSrv.ShowInfo(_localization["Settings Not Found!"]);
            print = false;
            StateHasChanged();
        }
        else
        {
            tSrv.ShowInfo(_localization["Data Not Found!"]);
        }
    }

    /// <summary>
    /// In None or View status the full party list is restored and the supplier is left as it is; in
    /// any other status SUPPLIER_ID is reset to 0 and refilled from a default only for pay types 1
    /// and 2.
    /// </summary>
    private void payTypeChanged(object? row)
    {
        if (row == null) return;
        if(paging.PageStatus == AEDVStatus.None || paging.PageStatus == AEDVStatus.View)
        {
            if(partyList.Count != allPartyList.Count)
            {
                partyList = allPartyList;
                StateHasChanged();
            }
            return;
        }
        bindRow.SUPPLIER_ID = 0;
        // Pay type 1 takes the CASH_ACC_ID setting and pay type 2 the BANK_ACC_ID setting; when
        // the setting is missing the first account in partyList is used, and when that list is
        // empty the supplier stays 0.
        if(bindRow.PAY_TYPE == 1)
        {
            var cash = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
            if (cash != null)
            {
                bindRow.SUPPLIER_ID = (short)cash.VALUE.toInteger();
            }else if (partyList.Count > 0)
            {
                bindRow.SUPPLIER_ID = partyList[0].ID;
            }
        }else if(bindRow.PAY_TYPE == 2)
        {
            var cashBank = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
            if (cashBank != null)
            {
                bindRow.SUPPLIER_ID = (short)cashBank.VALUE.toInteger();
            }
            else if (partyList.Count > 0)
            {
                bindRow.SUPPLIER_ID = partyList[0].ID;
            }
        }
        StateHasChanged();
    }

    /// <summary>
    /// BASE_BY 2 shows the order column and BASE_BY 3 the challan column; any other value hides
    /// both.
    /// </summary>
    private void baseTypeChanged(byte val)
    {
        detColumns.GetColumn(nameof(T_PUR_BILL_DET.PUR_ORDR_NO)).Visible = bindRow.BASE_BY == 2;
        detColumns.GetColumn(nameof(T_PUR_BILL_DET.PUR_CHLN_NO)).Visible = bindRow.BASE_BY == 3;
        StateHasChanged();
    }

    private async void cellButtonClick(sColumnEventArg e)
    {
        var bBaseField = e.Column.Name.Equals(nameof(T_PUR_BILL_DET.PUR_ORDR_NO));
    }

    /// <summary>
    /// Recomputes a detail line after one of its cells is validated; rows of any other type are
    /// ignored, and the case chosen depends on the column name.
    /// </summary>
    private void cellValidated(sColumnEventArg e)
    {
        if (e.Row is not T_PUR_BILL_DET row) return;
        switch (e.Column.Name)
        {
            case nameof(T_PUR_BILL_DET.ITEM_GRP_ID):
                // itemList becomes the items of the chosen group and the item column's data source
                // is switched to it; allItemList keeps the full set, so choosing another group
                // filters again from every item.
                itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                detColumns.GetColumn(nameof(T_PUR_BILL_DET.ITEM_ID)).DataSource = itemList;
                break;
            case nameof(T_PUR_BILL_DET.ITEM_ID):
                // RATE_ON defaults to 1 before the lookup, so setTotalValue has a unit to look up
                // even when the item is not found.
                if (row.RATE_ON < 1) row.RATE_ON = 1;
                var aItem = itemList.Find(x => x.ID == row.ITEM_ID);
                if (aItem != null)
                {
                    // The previous item's amounts go, so a percent the new item lacks leaves none.
                    row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                    if (row.ITEM_GRP_ID < 1) row.ITEM_GRP_ID = aItem.GROUP_ID;                    
                    // An existing rate is kept; BUY_RATE is used only when the line has no rate
                    // yet, while RATE_ON always switches to the item's UNIT_ID.
                    if (row.RATE == 0) row.RATE = aItem.BUY_RATE;
                    row.RATE_ON = aItem.UNIT_ID;

                    // With BASE_BY 3 all item tax percents are copied as they are. Otherwise TAX3
                    // and TAX1/TAX2 are used as alternatives: for a party from another state a
                    // positive TAX3 replaces TAX1 and TAX2.
                    if (bindRow.BASE_BY == 3)
                    {
                        row.TAX1_PER = aItem.TAX1_PER;
                        row.TAX2_PER = aItem.TAX2_PER;
                        row.TAX3_PER = aItem.TAX3_PER;
                        row.TAX4_PER = aItem.TAX4_PER;
                        row.TAX5_PER = aItem.TAX5_PER;
                        row.LESS_PER = aItem.LESS_PER;
                        row.ADD_PER = aItem.ADD_PER;
                    }
                    else
                    {
                        row.TAX1_PER = 0;
                        row.TAX2_PER = 0;
                        row.TAX3_PER = 0;
                        // Trace: with equalState false and an item TAX3_PER of 18, the line gets
                        // TAX3_PER 18 and TAX1 and TAX2 stay 0; when the item's TAX3_PER is 0,
                        // TAX1 and TAX2 are used even for a party from another state.
                        if (!equalState && aItem.TAX3_PER > 0)
                        {
                            tSrv.ShowInfo("Client from other state.");
                            row.TAX3_PER = aItem.TAX3_PER;
                        }else
                        {
                            row.TAX1_PER = aItem.TAX1_PER;
                            row.TAX2_PER = aItem.TAX2_PER;
                        }
                        row.TAX4_PER = aItem.TAX4_PER;
                        row.TAX5_PER = aItem.TAX5_PER;
                        row.LESS_PER = aItem.LESS_PER;
                        row.ADD_PER = aItem.ADD_PER;
                    }
                }
                // Totals and the stock lookup run even when the item was not found in itemList.
                setTotalValue(row);
                showItemStock(row.ITEM_ID);
                break;

            case nameof(T_PUR_BILL_DET.RATE_ON):
            case nameof(T_PUR_BILL_DET.ADD_PER):
            case nameof(T_PUR_BILL_DET.RATE):
            case nameof(T_PUR_BILL_DET.QTY1):
            case nameof(T_PUR_BILL_DET.QTY2):
            case nameof(T_PUR_BILL_DET.QTY3):
            case nameof(T_PUR_BILL_DET.LESS_PER):
            case nameof(T_PUR_BILL_DET.TAX1_PER):
            case nameof(T_PUR_BILL_DET.TAX2_PER):
            case nameof(T_PUR_BILL_DET.TAX3_PER):
            case nameof(T_PUR_BILL_DET.TAX4_PER):
            case nameof(T_PUR_BILL_DET.TAX5_PER):
                // ADD_AMT or LESS_AMT is recalculated here, unrounded, from the current AMOUNT;
                // setTotalValue then recomputes AMOUNT and, when autoCalcTax is on, rounds this
                // amount again from the new AMOUNT.
                if(e.Column.Name.Equals(nameof(T_PUR_BILL_DET.ADD_PER))){
                    row.ADD_AMT = (row.ADD_PER * row.AMOUNT) / 100;
                }
                else if (e.Column.Name.Equals(nameof(T_PUR_BILL_DET.LESS_PER))){
                    row.LESS_AMT = (row.LESS_PER * row.AMOUNT) / 100;
                }
                // A zero percent clears its amount. A non-zero percent keeps an existing amount
                // unless autoCalcTax is on, so with auto tax off, changing TAX1_PER from 5 to 12
                // leaves the old TAX1_AMT in place.
                if (row.ADD_PER == 0)
                {
                    row.ADD_AMT = 0;
                }
                if (row.LESS_PER == 0)
                {
                    row.LESS_AMT = 0;
                }
                if (row.TAX1_PER == 0)
                {
                    row.TAX1_AMT = 0;
                }
                if (row.TAX2_PER == 0)
                {
                    row.TAX2_AMT = 0;
                }
                if (row.TAX3_PER == 0)
                {
                    row.TAX3_AMT = 0;
                }
                if (row.TAX4_PER == 0)
                {
                    row.TAX4_AMT = 0;
                }
                if (row.TAX5_PER == 0)
                {
                    row.TAX5_AMT = 0;
                }
                setTotalValue(row);
                break;
            // A typed amount is kept only while its percent is 0 or autoCalcTax is off; with
            // TAX1_PER at 5 and auto tax on, a typed TAX1_AMT is replaced by 5 percent of the line
            // base.
            case nameof(T_PUR_BILL_DET.ADD_AMT):
            case nameof(T_PUR_BILL_DET.LESS_AMT):
            case nameof(T_PUR_BILL_DET.TAX1_AMT):
            case nameof(T_PUR_BILL_DET.TAX2_AMT):
            case nameof(T_PUR_BILL_DET.TAX3_AMT):
            case nameof(T_PUR_BILL_DET.TAX4_AMT):
            case nameof(T_PUR_BILL_DET.TAX5_AMT):
                setTotalValue(row);
                break;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Any edit to the type, percent or amount of an AL row refreshes the header net; other columns
    /// are ignored.
    /// </summary>
    private async void addLessCellValidated(sColumnEventArg e)
    {
        switch (e.Column.Name)
        {
            case nameof(T_PUR_BILL_DET_AL.AL_TYPE):
            case nameof(T_PUR_BILL_DET_AL.AL_PER):
            case nameof(T_PUR_BILL_DET_AL.AL_AMT):
                var aRow = e.Row as T_PUR_BILL_DET_AL;
                string sCptn = aRow.AL_CAPTION;
                // The notice does not undo the edit; calcNetAmtWithAddLess recomputes the
                // round-off row itself when autoAmtRound is on or its amount is 0.
                if ((autoAmtRound && sCptn.equals(_localization["Round Off"])) || sCptn.equals("Round Off"))
                {
                    tSrv.ShowInfo("Auto Round On, We cannot change!");
                }
                calcNetAmtWithAddLess();
                break;
        }
    }

    /// <summary>
    /// Computes a line's AMOUNT, its add and less amounts, its five tax amounts and NET_AMOUNT,
    /// then refreshes the header totals; every rounding uses AwayFromZero, so 0.125 becomes 0.13.
    /// </summary>
    private void setTotalValue(T_PUR_BILL_DET row)
    {
        var aUom = uomList.Find(x => x.ID == row.RATE_ON);
        if (aUom != null)
        {
            // The unit type picks the quantity: type 2 uses QTY2, type 3 uses QTY3 and any other
            // type uses QTY1, divided by P_UNIT_QTY when that is above 1. For example, QTY2 250
            // with P_UNIT_QTY 100 and RATE 40 gives 2.5 × 40 = 100.00.
            if (aUom.U_TYPE_ID == 2)//Weight
            {
                row.AMOUNT = Math.Round((row.QTY2 / (aUom.P_UNIT_QTY > 1 ? aUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
            }else if (aUom.U_TYPE_ID == 3)//Metr
            {
                row.AMOUNT = Math.Round((row.QTY3 / (aUom.P_UNIT_QTY > 1 ? aUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                row.AMOUNT = Math.Round((row.QTY1 / (aUom.P_UNIT_QTY > 1 ? aUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
            }
        }else
        {
            //Like Per KG, Per PCS...And Default PCS
            row.AMOUNT = Math.Round(row.QTY1 * row.RATE, 2, MidpointRounding.AwayFromZero);//Default PCS
        }
        // Each percent-based amount is recomputed only when its percent is non-zero and either
        // autoCalcTax is on or the amount is still 0, so with auto tax off a typed amount is kept.
        if (row.LESS_PER != 0 && (autoCalcTax || row.LESS_AMT == 0))
        {
            row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);
        }
        if (row.ADD_PER != 0 && (autoCalcTax || row.ADD_AMT == 0))
        {
            row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);
        }
        // Taxes are charged on AMOUNT plus ADD_AMT minus LESS_AMT. Trace: AMOUNT 1000 with
        // LESS_PER 2 gives LESS_AMT 20 and a base of 980; TAX1_PER 9 and TAX2_PER 9 each give
        // 88.20, so NET_AMOUNT is 1156.40.
        var nFirstAmt = (row.AMOUNT + row.ADD_AMT - row.LESS_AMT);
        if (row.TAX1_PER != 0 && (autoCalcTax || row.TAX1_AMT == 0))
        {
            row.TAX1_AMT = Math.Round((row.TAX1_PER * nFirstAmt) / 100, 2, MidpointRounding.AwayFromZero);
        }
        if (row.TAX2_PER != 0 && (autoCalcTax || row.TAX2_AMT == 0))
        {
            row.TAX2_AMT = Math.Round((row.TAX2_PER * nFirstAmt) / 100, 2, MidpointRounding.AwayFromZero);
        }
        if (row.TAX3_PER != 0 && (autoCalcTax || row.TAX3_AMT == 0))
        {
            row.TAX3_AMT = Math.Round((row.TAX3_PER * nFirstAmt) / 100, 2, MidpointRounding.AwayFromZero);
        }
        if (row.TAX4_PER != 0 && (autoCalcTax || row.TAX4_AMT == 0))
        {
            row.TAX4_AMT = Math.Round((row.TAX4_PER * nFirstAmt) / 100, 2, MidpointRounding.AwayFromZero);
        }
        if (row.TAX5_PER != 0 && (autoCalcTax || row.TAX5_AMT == 0))
        {
            row.TAX5_AMT = Math.Round((row.TAX5_PER * nFirstAmt) / 100, 2, MidpointRounding.AwayFromZero);
        }
        row.NET_AMOUNT = nFirstAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);

        //Add Less Process
        calcNetAmtWithAddLess();
        StateHasChanged();
    }

    /// <summary>
    /// Rebuilds the header totals from the detail lines and the AL rows, then applies whole-number
    /// round-off through the round-off row when one exists.
    /// </summary>
    private void calcNetAmtWithAddLess()
    {
        decimal nAdd = 0;
        foreach (var item in alRows)
        {
            // The round-off row is matched by the localized caption only when autoAmtRound is on,
            // and by the literal "Round Off" in every case.
            if(autoAmtRound && item.AL_CAPTION.equals(_localization["Round Off"]))
            {
                continue;
            }
            if (item.AL_CAPTION.equals("Round Off"))
            {
                continue;
            }
            // A row with a percent takes AL_PER percent of the current detail amount total, unless
            // auto tax is off and it already has an amount. That only applies when its base field
            // is empty or TOT_AMT.
            if (item.AL_PER != 0 && (autoCalcTax || item.AL_AMT == 0))
            {
                // Percent rows are based on the sum of detail AMOUNT values, not line nets; rows
                // whose AL_BASE_FIELD names any other field keep their AL_AMT as it is.
                if (item.AL_BASE_FIELD.isEmpty() || item.AL_BASE_FIELD == nameof(T_PUR_BILL.TOT_AMT))
                {
                    item.AL_AMT = Math.Round((detailRows.Sum(x => x.AMOUNT) * item.AL_PER) / 100, 2, MidpointRounding.AwayFromZero);
                }
            }
            // A row whose AL_TYPE is '-' subtracts its amount; any other type adds it.
            nAdd += item.AL_TYPE == '-' ? -item.AL_AMT : item.AL_AMT;
        }

        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
        bindRow.TOT_NET_AMT = detailRows.Sum(x=> x.NET_AMOUNT) + nAdd;
        var roundAl = alRows.Find(x=> x.AL_CAPTION.equals(_localization["Round Off"]) || x.AL_CAPTION.equals("Round Off"));
        if (roundAl != null)
        {
            // Trace: a net of 1156.40 rounds to 1156, so nCorr is 0.40, the row becomes '-' 0.40
            // and the net 1156.00; a net of 1156.60 rounds to 1157, so nCorr is -0.40, the row
            // becomes '+' 0.40 and the net 1157.00.
            if (autoAmtRound || roundAl.AL_AMT == 0)
            {
                var nCorr = bindRow.TOT_NET_AMT - Math.Round(bindRow.TOT_NET_AMT, 0, MidpointRounding.AwayFromZero);
                roundAl.AL_TYPE = nCorr < 0 ? '+' : '-';
                roundAl.AL_AMT = Math.Abs(nCorr);
                bindRow.TOT_NET_AMT -= nCorr;
            }
        }
        StateHasChanged();
    }
    /// <summary>
    /// Shows the item's stock balance in the item column footer, using BAL_QTY1 and falling back to
    /// BAL_QTY2 when that is null.
    /// </summary>
    private async void showItemStock(int itemID)
    {
        var aSQL = $"SELECT ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}";
        decimal? itemStock = await _db.ExecScalerAsync<decimal?>(aSQL);
        // Trim('0') strips zero characters from both ends of the text, so 150.000 shows as 150.;
        // no render is requested after the await, so the footer updates on the page's next render.
        detColumns.GetColumn(nameof(T_PUR_BILL_DET.ITEM_ID)).FooterText = "  >>  " + _localization["Stock"] + " : " + itemStock.toString().Trim('0');
    }

    /// <summary>
    /// Saves, updates or deletes the entry according to PageLastStatus. It validates first, then
    /// assigns IDs and totals, and finally sends every write in one _db batch whose error text
    /// decides the message.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;
            //Validate Process
            Dictionary<string, string>? error = new();
            // Validation is skipped for a delete, so a delete goes straight to the batch with
            // whatever rows are on screen.
            if (paging.PageLastStatus != AEDVStatus.Delete)
            {
                //check Transaction Number with Book
                if (!bindRow.TRANS_NO.isEmpty())
                {
                    // Looks for another entry with the same VOU_TYPE, book, prefix and number; the
                    // bill's own ID is excluded, so saving an edit does not find itself.
                    int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_PUR_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql()} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N")} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0");
                    // While adding, the user can accept a fresh number from GetMaxNoAsync instead
                    // of the taken one; declining leaves nFind set, so the duplicate error is
                    // added.
                    if (nFind > 0 && paging.PageLastStatus == AEDVStatus.Add)
                    {
                        var confirmed = await _js.InvokeAsync<bool>("confirm", "Are you sure?");
                        if (confirmed)
                        {
                            string sWhere = $"VOU_TYPE = {cVouType.toSql()} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", nameof(T_PUR_BILL.TRANS_NO), sWhere);
                            nFind = 0;
                        }
                    }
                    if (nFind > 0)
                    {
                        // The error is keyed by the control name txtTRANS_CHR, and paging.IsValid
                        // receives the same dictionary to add its own errors.
                        error.Add("txtTRANS_CHR", _localization["{0} {1} already exist!", _localization["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO.ToString()]);

                    }
                }
                // Lines without an item are dropped before validation, so blank grid rows are
                // never saved.
                detailRows.RemoveAll(x => x.ITEM_ID == 0);
                error = paging.IsValid(error);
            }
            if (error.Count == 0)
            {
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // New IDs are drawn one at a time from the TRANS_ID sequence: the header first
                    // when it has none, then any detail or AL row without an ID.
                    if (bindRow.ID < 1)
                    {
                        bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                    }
                    //------------------------------
                    short nSrNo = 1;
                    foreach (var detail in detailRows)
                    {
                        // Detail lines are renumbered from 1 in grid order on every save.
                        detail.SR_NO = nSrNo++;
                        if (detail.PUR_BILL_ID < 1)
                        {
                            detail.PUR_BILL_ID = bindRow.ID;
                        }
                        if (detail.ID < 1)
                        {
                            detail.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        }
                    }
                    foreach (var detailAl in alRows)
                    {
                        if (detailAl.PUR_BILL_ID < 1)
                        {
                            detailAl.PUR_BILL_ID = bindRow.ID;
                        }
                        if (detailAl.ID < 1)
                        {
                            detailAl.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        }
                    }
                    bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                    bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                    bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
                    // AVG_RATE is the plain mean of the line rates, not weighted by quantity:
                    // rates 10 and 30 give 20 whatever the quantities.
                    bindRow.AVG_RATE = detailRows.Average(x => x.RATE);
                    bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
                    bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
                    bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
                    bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
                    bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
                    bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
                    bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
                    bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
                    // nAdd starts as the sum of line nets plus the signed AL rows, leaving out
                    // round-off rows under the same caption rules as calcNetAmtWithAddLess.
                    var nAdd = detailRows.Sum(x => x.NET_AMOUNT) + alRows.Where(x => !((autoAmtRound && x.AL_CAPTION.equals(_localization["Round Off"])) || x.AL_CAPTION.equals("Round Off"))).Sum(x => x.AL_TYPE == '-' ? -x.AL_AMT : x.AL_AMT);

                    // At save, the net becomes the sum of the line nets and the non-round-off
                    // add/less rows, rounded to a whole number. Only the first row captioned
                    // exactly "Round Off" gets the difference.
                    if(alRows.Count > 0)
                    {
                        // Trace: nAdd 2345.50 rounds away from zero to 2346, so nCorr is -0.50,
                        // the row becomes '+' 0.50 and nAdd becomes 2346.00.
                        var nCorr = nAdd - Math.Round(nAdd, 0, MidpointRounding.AwayFromZero);
                        var al1 = alRows.FindAll(x=> x.AL_CAPTION == "Round Off");
                        if(al1.Count > 0)
                        {
                            al1[0].AL_TYPE = nCorr < 0 ? '+' : '-';
                            al1[0].AL_AMT = Math.Abs(nCorr);
                            nAdd -= nCorr;
                        }

                        foreach (var item in al1)
                        {
                            if (item.PUR_BILL_ID < 1)
                            {
                                item.PUR_BILL_ID = bindRow.ID;
                            }
                        }
                    }
                    bindRow.TOT_NET_AMT = nAdd;

                }
                // Order detail IDs are collected only when BASE_BY is 2; otherwise any non-zero
                // challan detail ID is collected, giving lists such as "101,102" after the last
                // comma is trimmed.
                var sOrdrItmIDs = "";
                var sChlnItmIDs = "";
                foreach (var item in detailRows)
                {
                    if(bindRow.BASE_BY == 2 && item.PUR_ORDR_DET_ID != 0)
                    {
                        sOrdrItmIDs += item.PUR_ORDR_DET_ID + ",";
                    }else if (item.PUR_CHLN_DET_ID != 0)
                    {
                        sChlnItmIDs += item.PUR_CHLN_DET_ID + ",";
                    }
                }
                sOrdrItmIDs = sOrdrItmIDs.TrimEnd([',', ' ']);
                sChlnItmIDs = sChlnItmIDs.TrimEnd([',', ' ']);

                //---------------------------
                //Stock Update
                List<string> sSqlLst = [];

                // For a delete, every line's item, company and batch gets a stock rebalance; for
                // an edit, only snapshot lines that still exist with the same item, company and
                // batch do.
                if (paging.PageLastStatus == AEDVStatus.Delete)
                {
                    foreach (var item in detailRows)
                    {
                        sSqlLst.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {item.ITEM_ID}, {item.ITEM_COMP_ID}, {item.ITEM_BATCH_NO.toSql("C")}");
                    }
                }else if (paging.PageLastStatus == AEDVStatus.Edit)
                {
                    foreach (var item in curr_det)
                    {                        
                        if (detailRows.FindAll(x => x.ITEM_ID == item.ITEM_ID && x.ITEM_COMP_ID == item.ITEM_COMP_ID 
                                                    && x.ITEM_BATCH_NO.toString() == item.ITEM_BATCH_NO.toString()).Count > 0)
                        {
                            sSqlLst.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {item.ITEM_ID}, {item.ITEM_COMP_ID}, {item.ITEM_BATCH_NO.toSql("C")}");
                        }
                    }
                }
                //---------------------------
                bindRow.VOU_TYPE = cVouType;
                //begin trans
                _db.Beging();
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL]", paging.PageLastStatus, bindRow, currRow));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));
                _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL] {cVouType.toSql()}, {bindRow.ID}");

                // Only one of the two flag updates runs, with orders taking precedence; IS_ACTIVE
                // is set to 1 for a delete and to 0 otherwise.
                if (!sOrdrItmIDs.isEmpty())
                {
                    _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({sOrdrItmIDs})");
                }else if (!sChlnItmIDs.isEmpty())
                {
                    _db.AddSql($"UPDATE @YEAR.T_PUR_CHLN_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({sChlnItmIDs})");
                }
                _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql()}");

                //---------------------------
                if (sSqlLst.Count > 0)
                {
                    // The stock procedure calls are joined with semicolons into a single statement
                    // added last.
                    _db.AddSql(string.Join(";",sSqlLst));
                }
                //---------------------------
                var sErr = await _db.End();
                // End returns the error text, and an empty result means the batch succeeded.
                if (sErr.isEmpty())
                {
                    if(paging.PageLastStatus == AEDVStatus.Add)
                    {
                        // A newly saved entry joins dataItems so the pager can reach it, the stock
                        // footer is cleared, and the status is set to Add.
                        dataItems.Add(bindRow.ID);
                        detColumns.GetColumn(nameof(T_PUR_BILL_DET.ITEM_ID)).FooterText = "";
                        paging.PageStatus = AEDVStatus.Add;
                        tSrv.ShowSuccess($"{title} {_localization["No."]} \n{bindRow.TRANS_NO} {_localization["Entry Save Successfully."]}");
                    }else if(paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
                    {
                        dataItems.Remove(bindRow.ID);
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {_localization["No."]} \n{bindRow.TRANS_NO} {_localization["Entry Delete Successfully."]}");
                    }
                    else
                    {
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {_localization["No."]} \n{bindRow.TRANS_NO} {_localization["Entry Save Successfully."]}");
                    }
                }
                else
                {
                    tSrv.ShowError(sErr);
                }
            }
            else
            {
                // Errors are listed as numbered lines, such as "1. message" followed by "2.
                // message".
                var nCount = 1; string msg = "";
                foreach (var item in error)
                {
                    msg += nCount++ + ". " + item.Value + Environment.NewLine;
                }
                tSrv.ShowError(msg);
            }
            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            tSrv.ShowError(title + " : " + ex.Message);
            loading = false;
        }
    }

    private void DeleteClick()
    {

    }

    /// <summary>
    /// Cancelling an add reloads the last note in the list. Cancelling an edit copies the saved
    /// header back from currRow and the detail lists from their snapshots.
    /// </summary>
    private void CancelClick()
    {
        if(paging.PageLastStatus == AEDVStatus.Add)
        {
            if (dataItems.Count > 0)
            {
                // The array form {0, 0, id} makes PageChange take the ID directly from the third
                // element.
                var IDs = new int[] { 0, 0, dataItems[^1] };
                PageChange(IDs);
            }
        }
        else if (paging.PageLastStatus == AEDVStatus.Edit)
        {
            _db.CopyClassValue(bindRow, currRow);
            detailRows = _db.CopyClass(curr_det);
            alRows = _db.CopyClass(curr_al);
        }
        paging.PageStatus = AEDVStatus.None;
        StateHasChanged();
    }

    /// <summary>
    /// Only the first open, with no results and no date range set, searches for today's entries;
    /// later opens keep the previous results.
    /// </summary>
    private void onSearchClick()
    {
        if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
        {
            searchFromDate = searchToDate = DateTime.Now;
            SearchClick();
        }
    }

    /// <summary>
    /// Builds a WHERE clause from the search fields and loads matching unopened entries; loading is
    /// shown first so the grid can mark the wait.
    /// </summary>
    private async void SearchClick()
    {
        loading = true; StateHasChanged();
        var sWhere = " AND P.VOU_TYPE = " + cVouType.toSql();
        // An empty searchChr adds no prefix filter; any other value matches ISNULL(TRANS_CHR,'')
        // against it.
        if (!searchChr.isEmpty())
        {
            sWhere += " AND ISNULL(P.TRANS_CHR,'') = " + searchChr.toSql("C");
        }
        // The number range applies only when the from number is above 0, and searchToNo is used as
        // entered.
        if (searchFromNo > 0)
        {
            sWhere += $" AND P.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
        }
        if(srchBookID> 0)
        {
            sWhere += " AND P.BOOK_ID = " + srchBookID;
        }
        if (searchFromDate.Year >= 2001)
        {
            sWhere += " AND P.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D");
        }

        // SUPPLIER_NAME shows the delivery member's code and the delivery account's name when a
        // delivery account exists, and otherwise the supplier's code and name; each code and dash
        // part drops out when the code is null.
        var aSQL = @"SELECT P.[ID], P.[TRANS_DATE], P.[TRANS_CHR], P.[TRANS_NO], P.[DUE_DAYS], 
                    P.[TOT_QTY1], P.[TOT_QTY2], P.[TOT_QTY3],  P.[AVG_RATE], P.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, 
                    ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(S.ACC_CODE) + '-','') + S.ACC_NAME) SUPPLIER_NAME, P.[BOOK_ID], P.[SUPPLIER_ID] 
                    FROM @YEAR.T_PUR_BILL As P 
                    LEFT JOIN @YEAR.M_ACCOUNT As B ON P.[BOOK_ID] = B.[ID] 
                    LEFT JOIN @YEAR.M_ACCOUNT As S ON P.[SUPPLIER_ID] = S.[ID]
                    LEFT JOIN @YEAR.M_ACCOUNT As M ON P.[DELIVERY_ID] = M.[ID]
                    LEFT JOIN @YEAR.M_MEMBER As MBR ON P.[DELIVERY_ID] = MBR.[ID] 
                    WHERE P.IS_OPEN = 0 " + sWhere;

        searchViewRows = await _db.GetDataAsync<T_PUR_BILL>(aSQL);

        loading = false; StateHasChanged();
    }

    /// <summary>
    /// Selects a month of the financial year starting in fyFromDate's year Y: months 4 to 12 fall
    /// in Y and months 1 to 3 in Y+1, so "2" searches from the first to the last day of February in
    /// Y+1.
    /// </summary>
    private void mnthClick(string mnth)
    {
        srchMnth = mnth;
        int nAdd = 0;
        if (srchMnth.toInteger() < 4) nAdd = 1;//jan,feb and mar
        searchFromDate = ((fyFromDate.Year + nAdd) + "/" + srchMnth + "/01").toDateTime();
        searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
        SearchClick();
    }

    /// <summary>
    /// Resets the month, number range and dates to their empty values so the next search skips
    /// those filters; the prefix and book filters are kept and no search is run.
    /// </summary>
    private void SearchClearClick()
    {
        srchMnth = "";
        searchFromNo = searchToNo = 0;
        searchFromDate = searchToDate = "0001/01/01".toDateTime();

    }

    /// <summary>
    /// The clicked entry is added to dataItems when missing, so the pager can return to it later,
    /// and is then opened by ID.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
        if (e.Row is not T_PUR_BILL row) return;
        if (!dataItems.Contains(row.ID)) dataItems.Add(row.ID);
        var IDs = new int[] { 0, 0, row.ID };
        PageChange(IDs);
    }

    /// <summary>
    /// Loads one entry, its detail lines and its AL rows by ID into bindRow, detailRows and alRows;
    /// it returns without loading while the columns are not built or dataItems is empty.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        if (detColumns.Count < 1)
        {
            return;
        }
        if (dataItems == null || dataItems.Count < 1)
        {
            return;
        }
        int nId = 0;
        // A leading 0 with at least three elements means the third element is the ID; otherwise
        // the first element is a 1-based position, so {3} loads dataItems[2].
        if(aPage[0] == 0 && aPage.Length > 2)
        {
            nId = aPage[2];
        }
        else
        {
            nId = dataItems[aPage[0] - 1];
        }

        var aSQL = $"SELECT * FROM @YEAR.T_PUR_BILL WHERE ID = {nId}";
        
        var aRows = await _db.GetDataAsync<T_PUR_BILL>(aSQL);
        
        aSQL = $"SELECT * FROM @YEAR.T_PUR_BILL_DET WHERE PUR_BILL_ID = {nId}";
        
        detailRows = await _db.GetDataAsync<T_PUR_BILL_DET>(aSQL);

        aSQL = $"SELECT * FROM @YEAR.T_PUR_BILL_DET_AL WHERE PUR_BILL_ID = {nId}";
        
        alRows = await _db.GetDataAsync<T_PUR_BILL_DET_AL>(aSQL);

        // When no header row comes back, bindRow is reset to a blank T_PUR_BILL while the detail
        // and AL lists hold whatever the queries returned.
        if (aRows != null && aRows.Count > 0)
        {
            _db.CopyClassValue(bindRow, aRows[0]);
        }
        else
        {
            _db.CopyClassValue(bindRow, new T_PUR_BILL());
        }
        // The snapshots are not touched here; EditClick takes them when editing begins. The
        // supplier's state sets equalState for later tax choices.
        partyChanged(allPartyList.Find(x => x.ID == bindRow.SUPPLIER_ID));
        dueDaysChanged();
        StateHasChanged();
    }

    /// <summary>
    /// Empties the page's lists on disposal; partyList and allPartyList may share one list, and
    /// clearing it empties both.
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

    [Inject] private IJSRuntime _js { get; set; }
    [Inject] private IToastService tSrv { get; set; }
    [Inject] private IInventory_Services? _dbInvtLst { get; set; }
    [Inject] private ICommon_Service? _dbCmn { get; set; }
    [Inject] private IAccount_Services? _dbAccLst { get; set; }
    [Inject] private ISqlDB? _db { get; set; }

    [Inject] private IStringLocalizer<Resource>? _localization { get; set; }

    private int listTop;
    /// <summary>
    /// print controls whether the print dialog is rendered.
    /// </summary>
    private bool print;
    private int nPrintFrom;
    private int nPrintTo;
    private short printBookID;
    private int nCmpStateId;
    /// <summary>
    /// equalState is true when the selected party's state matches the company state; cellValidated
    /// reads it when picking TAX1/TAX2 or TAX3.
    /// </summary>
    private bool equalState;
    private DateTime dueDate;
    private int searchFromNo;
    private int searchToNo;
    /// <summary>
    /// The search dates start at their default year, below 2001, which SearchClick treats as no
    /// date filter.
    /// </summary>
    private DateTime searchFromDate;
    private DateTime searchToDate;
    /// <summary>
    /// fyFromDate holds the financial-year start read on first render; mnthClick uses only its
    /// year.
    /// </summary>
    private DateTime fyFromDate;
    private short srchBookID;

    private string title = "Credit Note";
    /// <summary>
    /// dataItems holds entry IDs in pager order; SaveClick, onSearchRowClick and the EntryID query
    /// value add to it.
    /// </summary>
    private List<int> dataItems = new();
    private string modelTitle = "";

    private bool loading = true;
    private int screenHeight = 450;
    private int detailHeight = 170;
    
    /// <summary>
    /// Both options can be switched off by the ROUND_TOT_NET_AMT and AUTO_TAX_CALC settings, since
    /// only "1" keeps them on.
    /// </summary>
    private bool autoAmtRound = true; //automatic Round off process
    private bool autoCalcTax = true;
    /// <summary>
    /// cVouType is the VOU_TYPE filter for every query on this page and is written into each saved
    /// header.
    /// </summary>
    private string cVouType = "CRNT";
    private string cPrintChr = "";

    /// <summary>
    /// currRow is the header snapshot taken by EditClick; SaveClick compares against it and
    /// CancelClick restores from it.
    /// </summary>
    private T_PUR_BILL currRow = new();
    /// <summary>
    /// bindRow is the header being shown and edited; the form fields, line calculations and
    /// SaveClick all work on this one object.
    /// </summary>
    private T_PUR_BILL bindRow = new();
    private List<T_PUR_BILL> itemViewRows = new();
    private List<T_PUR_BILL> searchViewRows = new();

    private List<T_PUR_BILL_DET> detailRows = new();
    /// <summary>
    /// curr_det and curr_al are the detail and AL snapshots taken by AddClick and EditClick.
    /// </summary>
    private List<T_PUR_BILL_DET> curr_det = new();
    private List<T_PUR_BILL_DET_AL> alRows = new();
    private List<T_PUR_BILL_DET_AL> curr_al = new();

    private List<AccList> bookList = new();
    private List<AccList> partyList = new();
    private List<AccList> allPartyList = new();
    private List<AccList> deliveryList = new();
    private List<M_STD_LIST> payTypeList = new();
    private List<AccList> transportList = new();

    private List<M_ITEM_GROUP> itemGrpList = new();
    private List<M_ITEM_COMPANY> icompList = new();
    private List<M_ITEM> itemList = new();
    private List<M_ITEM> allItemList = new();

    private List<M_UOM> uomList = new();
    private List<M_TAX_SETUP> taxSetup = new();
    private List<M_APP_SETTINGS> appSetting = new();

    /// <summary>
    /// paging is the single status object shared with the pager and edit controls; its PageName is
    /// set in OnInitialized.
    /// </summary>
    private DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };
    private List<DGColumn> detColumns = new();
    private List<DGColumn> viewColumns = new();
    private List<DGColumn> alColumns = new();

    /// <summary>
    /// srchMnth holds the selected month as text, "1" to "12", or empty when none is selected.
    /// </summary>
    private string srchMnth = "";
    private string searchChr = "";

    /// <summary>
    /// delivery is the caption of the delivery combo, localized in OnInitialized and possibly
    /// replaced from the DELIVERY_AS setting.
    /// </summary>
    private string delivery = "Delivery";
}
