/*
 * A Blazor page at /itemmst for browsing and editing item master records along with each item's
 * opening-stock rows. Its whole UI is built in BuildRenderTree: a pager toolbar, a search grid,
 * input controls bound to bindRow, and an editable detail grid bound to detailRows, all sharing
 * the one paging object. On first render it sizes itself from the browser height, loads the lookup
 * lists and all item IDs, then shows the last ID through PageChange. Add and Edit take snapshots
 * into currRow and curr_det. SaveClick validates, builds update SQL from the new and old images
 * and runs it as one batch. CancelClick puts back the Edit snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.Toast.Services;
using zenlaFen.Model;
using valbemexCommon.Model;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace ZenlaFen.Pages.Masters
{
    [Route("/itemmst")]
    public class ItemMst : ComponentBase, IDisposable
    {
        [Inject] private IToastService tSrv { get; set; }
        [Inject] private Microsoft.JSInterop.IJSRuntime js { get; set; }
        [Inject] IStringLocalizer<Resource> localizer { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmnLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ISqlDB _db { get; set; }

        /// <summary>
        /// The initial text is replaced by the localized title in OnInitialized. The title is also
        /// the prefix of the success toast in SaveClick.
        /// </summary>
        private string title = "Item Master";
        /// <summary>
        /// Passed to the pager. It stays true until the first-render load finishes, and SaveClick
        /// and SearchClick also toggle it.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Default heights used only until OnAfterRenderAsync recalculates both from the browser
        /// height.
        /// </summary>
        private int screenHeight = 450;
        private int detailHeight = 170;
        /// <summary>
        /// Before-image of the record. EditClick fills it, SaveClick hands it to GetUpdateSql with
        /// bindRow, and CancelClick copies it back into bindRow.
        /// </summary>
        private M_ITEM currRow = new M_ITEM();
        /// <summary>
        /// The model that every input and the EditForm bind to. This field is never reassigned;
        /// AddClick, PageChange and CancelClick copy values into it, so the EditForm keeps the same
        /// Model object.
        /// </summary>
        private M_ITEM bindRow = new M_ITEM();
        /// <summary>
        /// Item IDs in the order the ID query returned them. The pager moves by 1-based position in
        /// this list, and SaveClick appends or removes IDs after a successful insert or delete.
        /// </summary>
        private List<int> dataItems = new List<int>();
        /// <summary>
        /// Handed only to the Active checkbox; nothing in this class adds to it.
        /// </summary>
        private List<string> formControls = new List<string>();
        /// <summary>
        /// Lookup lists are reassigned by LoadData. Grid columns that use them as DataSource must
        /// be built after LoadData, or they would hold the empty lists created here.
        /// </summary>
        private List<M_ITEM_GROUP> grpList = new List<M_ITEM_GROUP>();
        private List<M_ITEM_COMPANY> icompList = new List<M_ITEM_COMPANY>();
        private List<M_UOM> uomList = new List<M_UOM>();
        private List<M_TAX> taxList = new List<M_TAX>();
        /// <summary>
        /// Used only as the DataSource of the detail grid's DEPT_ID column.
        /// </summary>
        private List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
        private List<M_STD_LIST> sTypeList = new List<M_STD_LIST>();
        /// <summary>
        /// Rows of the search grid. SearchClick fetches them once and then reuses them for the life
        /// of the component.
        /// </summary>
        private List<M_ITEM> itemViewRows = new List<M_ITEM>();
        /// <summary>
        /// Opening-stock rows of the shown item. PageChange and CancelClick replace this list,
        /// AddClick clears it, and SaveClick filters it before writing.
        /// </summary>
        private List<M_ITEM_OPEN_STOCK> detailRows = new List<M_ITEM_OPEN_STOCK>();
        /// <summary>
        /// Snapshot of detailRows taken on Add or Edit. It is the old image passed to GetUpdateSql
        /// for the detail table and the list restored on cancel.
        /// </summary>
        private List<M_ITEM_OPEN_STOCK> curr_det = new List<M_ITEM_OPEN_STOCK>();
        private List<DGColumn> columns = new List<DGColumn>();
        private List<DGColumn> detColumns = new List<DGColumn>();
        /// <summary>
        /// PageSize 1 makes the pager step one record at a time. The same object goes to every
        /// input and the detail grid, and its PageStatus and PageLastStatus drive the save and
        /// cancel logic below.
        /// </summary>
        private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };

        #region Layout
        /// <summary>
        /// Sequence numbers passed to the builder are fixed literals that increase through the
        /// method. Blazor diffs renders by them, so a new control needs numbers of its own rather
        /// than reused or computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", bindRow);
            // The EditContext argument is not used. The lambda only returns the fragment that
            // renders the form.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<ValbemexForm>(3);
                form.AddComponentParameter(4, "Title", title);
                form.AddComponentParameter(5, "Width", "1130px");
                form.AddAttribute(6, "Pagination", (RenderFragment)(pager =>
                {
                    // The pager runs over the ID list, not over full rows. Its page-change
                    // callback passes an int array whose first element PageChange reads as a
                    // 1-based position.
                    pager.OpenComponent<Pagination<int>>(7);
                    pager.AddComponentParameter(8, "DataItems", dataItems);
                    pager.AddComponentParameter(9, "Paging", paging);
                    pager.AddComponentParameter(10, "ShowInfo", false);
                    pager.AddComponentParameter(11, "Loading", loading);
                    pager.AddComponentParameter(12, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                    pager.AddComponentParameter(13, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
                    pager.AddComponentParameter(14, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
                    pager.AddComponentParameter(15, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
                    pager.AddComponentParameter(16, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
                    pager.AddComponentParameter(17, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, SearchClick));
                    pager.AddComponentParameter(18, "GVStatus", GridViewStatus.All);
                    pager.CloseComponent();
                }));
                form.AddAttribute(19, "SearchContent", (RenderFragment)(search =>
                {
                    // Search grid shown in the form's search area. Clicking a row loads that item
                    // by ID through onSearchRowClick.
                    search.OpenComponent<DataGridComponent<M_ITEM>>(20);
                    search.AddComponentParameter(21, "DataItems", itemViewRows);
                    search.AddComponentParameter(22, "Columns", columns);
                    search.AddComponentParameter(23, "Height", screenHeight.ToString() + "px");
                    search.AddComponentParameter(24, "GVStatus", GridViewStatus.None);
                    search.AddComponentParameter(25, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
                    search.AddComponentParameter(26, "OrderColumns", "2:asc");
                    // A new DGPaging is created on each render with PageSize 0. It is separate
                    // from the page-level paging object.
                    search.AddComponentParameter(27, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
                    search.CloseComponent();
                }));
                form.AddAttribute(28, "ChildContent", (RenderFragment)(body =>
                {
                    // Layout is nested HTML tables. The Open and Close calls below must stay
                    // paired in this exact order, or later controls will land in the wrong cell.
                    body.OpenElement(29, "table");
                    body.OpenElement(30, "tr");
                    body.OpenElement(31, "td");
                    body.AddAttribute(32, "class", "p-2");
                    body.OpenElement(33, "table");
                    body.OpenElement(34, "tr");
                    body.OpenElement(35, "td");
                    body.AddAttribute(36, "colspan", "2");
                    body.OpenComponent<ValbemexText>(37);
                    body.AddComponentParameter(38, "Name", "txtITEM_NAME");
                    body.AddComponentParameter(39, "Caption", (string)localizer["Item Name"]);
                    body.AddComponentParameter(40, "MaxLength", 70m);
                    body.AddComponentParameter(41, "Required", true);
                    body.AddComponentParameter(42, "Paging", paging);
                    // Only the name field gets Disabled from paging.ReadOnly. The other controls
                    // receive just the Paging object.
                    body.AddComponentParameter(43, "Disabled", paging.ReadOnly);
                    // Every control's Style is two width settings joined by a pipe.
                    body.AddComponentParameter(44, "Style", "width:90px|width:350px");
                    body.AddComponentParameter(45, "Value", bindRow.ITEM_NAME);
                    body.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { bindRow.ITEM_NAME = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.CloseElement();
                    body.OpenElement(47, "tr");
                    body.OpenElement(48, "td");
                    // The code field is an int control. AddClick pre-fills it with the next code
                    // for a new item.
                    body.OpenComponent<ValbemexNum<int>>(49);
                    body.AddComponentParameter(50, "Name", "numITEM_CODE");
                    body.AddComponentParameter(51, "Caption", (string)localizer["Code"]);
                    body.AddComponentParameter(52, "Type", inputType.Decimal);
                    body.AddComponentParameter(53, "Paging", paging);
                    body.AddComponentParameter(54, "Style", "width:90px|width:110px");
                    body.AddComponentParameter(55, "Value", bindRow.ITEM_CODE);
                    body.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { bindRow.ITEM_CODE = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.OpenElement(57, "td");
                    body.AddAttribute(58, "class", "ps-2");
                    body.OpenComponent<ValbemexText>(59);
                    body.AddComponentParameter(60, "Name", "txtHSN_CODE");
                    body.AddComponentParameter(61, "Caption", "HSN " + (string)localizer["Code"]);
                    body.AddComponentParameter(62, "MaxLength", 20m);
                    body.AddComponentParameter(63, "Paging", paging);
                    body.AddComponentParameter(64, "Style", "width:80px|width:150px");
                    body.AddComponentParameter(65, "Value", bindRow.HSN_CODE);
                    body.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { bindRow.HSN_CODE = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();

                    body.OpenElement(67, "td");
                    body.AddAttribute(68, "class", "p-2");
                    // Item group combo. It binds GROUP_ID to the list's ID and displays
                    // ITEM_GROUP.
                    body.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(69);
                    body.AddComponentParameter(70, "Name", "cmbGrpId");
                    body.AddComponentParameter(71, "Caption", (string)localizer["Item Category"]);
                    body.AddComponentParameter(72, "DataSource", grpList);
                    body.AddComponentParameter(73, "FieldValue", "ID");
                    body.AddComponentParameter(74, "FieldText", "ITEM_GROUP");
                    body.AddComponentParameter(75, "Paging", paging);
                    body.AddComponentParameter(76, "Style", "width:110px|width:290px");
                    body.AddComponentParameter(77, "Value", bindRow.GROUP_ID);
                    body.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { bindRow.GROUP_ID = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexCombo<short, M_ITEM_COMPANY>>(79);
                    body.AddComponentParameter(80, "Name", "cmbITEM_COMP_ID");
                    body.AddComponentParameter(81, "Caption", (string)localizer["Company"]);
                    body.AddComponentParameter(82, "DataSource", icompList);
                    body.AddComponentParameter(83, "FieldValue", "ID");
                    body.AddComponentParameter(84, "FieldText", "COMP_NAME");
                    body.AddComponentParameter(85, "Paging", paging);
                    body.AddComponentParameter(86, "Style", "width:110px|width:290px");
                    body.AddComponentParameter(87, "Value", bindRow.ITEM_COMP_ID);
                    body.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.ITEM_COMP_ID = v; }));
                    body.CloseComponent();
                    body.CloseElement();

                    body.OpenElement(89, "td");
                    body.AddAttribute(90, "class", "p-2");
                    body.OpenComponent<ValbemexNum<decimal>>(91);
                    body.AddComponentParameter(92, "Name", "numBuyRate");
                    body.AddComponentParameter(93, "Caption", (string)localizer["Purchase Rate"]);
                    body.AddComponentParameter(94, "Type", inputType.Decimal);
                    body.AddComponentParameter(95, "Paging", paging);
                    body.AddComponentParameter(96, "Style", "width:110px|width:110px");
                    body.AddComponentParameter(97, "Format", "N2");
                    // Tax-inclusive purchase rate. SaveClick derives BUY_RATE from this value and
                    // the five tax percentages.
                    body.AddComponentParameter(98, "Value", bindRow.GST_BUY_RATE);
                    body.AddComponentParameter(99, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.GST_BUY_RATE = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(100);
                    body.AddComponentParameter(101, "Name", "numSaleRate");
                    body.AddComponentParameter(102, "Caption", (string)localizer["Sales Rate"]);
                    body.AddComponentParameter(103, "Type", inputType.Decimal);
                    body.AddComponentParameter(104, "Paging", paging);
                    body.AddComponentParameter(105, "Style", "width:110px|width:110px");
                    // Tax-inclusive sale rate, from which SaveClick derives SALE_RATE.
                    body.AddComponentParameter(106, "Value", bindRow.GST_SALE_RATE);
                    body.AddComponentParameter(107, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.GST_SALE_RATE = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.CloseElement();

                    body.OpenElement(108, "tr");
                    body.OpenElement(109, "td");
                    body.AddAttribute(110, "colspan", "3");
                    body.OpenElement(111, "table");
                    body.OpenElement(112, "tr");
                    body.OpenElement(113, "td");
                    body.AddAttribute(114, "class", "p-2");
                    body.OpenComponent<ValbemexCombo<short, M_UOM>>(115);
                    body.AddComponentParameter(116, "Name", "cmbUnitId");
                    body.AddComponentParameter(117, "Caption", (string)localizer["Unit"]);
                    body.AddComponentParameter(118, "DataSource", uomList);
                    body.AddComponentParameter(119, "FieldValue", "ID");
                    body.AddComponentParameter(120, "FieldText", "U_NAME");
                    body.AddComponentParameter(121, "Paging", paging);
                    body.AddComponentParameter(122, "Style", "width:110px|width:200px");
                    body.AddComponentParameter(123, "Value", bindRow.UNIT_ID);
                    body.AddComponentParameter(124, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.UNIT_ID = v; }));
                    body.CloseComponent();
                    // Supply-type combo filled from the standard list requested under SUPPLY_TYPE.
                    // It binds by STD_ID and shows STD_VALUE.
                    body.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(125);
                    body.AddComponentParameter(126, "Name", "cmbSUPPLY_TYPE");
                    body.AddComponentParameter(127, "Caption", (string)localizer["Type"]);
                    body.AddComponentParameter(128, "DataSource", sTypeList);
                    body.AddComponentParameter(129, "FieldValue", "STD_ID");
                    body.AddComponentParameter(130, "FieldText", "STD_VALUE");
                    body.AddComponentParameter(131, "Paging", paging);
                    body.AddComponentParameter(132, "Style", "width:110px|width:200px");
                    body.AddComponentParameter(133, "Value", bindRow.SUPPLY_TYPE);
                    body.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => { bindRow.SUPPLY_TYPE = v; }));
                    body.CloseComponent();
                    body.OpenElement(135, "div");
                    body.AddAttribute(136, "class", "col");
                    body.OpenComponent<ValbemexNum<decimal>>(137);
                    body.AddComponentParameter(138, "Name", "numMinQty");
                    body.AddComponentParameter(139, "Caption", (string)localizer["Min. Qty."]);
                    body.AddComponentParameter(140, "Type", inputType.Decimal);
                    body.AddComponentParameter(141, "Paging", paging);
                    body.AddComponentParameter(142, "Style", "width:110px|width:130px");
                    body.AddComponentParameter(143, "Value", bindRow.MIN_QTY);
                    body.AddComponentParameter(144, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.MIN_QTY = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.OpenElement(145, "div");
                    body.AddAttribute(146, "class", "col");
                    body.OpenComponent<ValbemexNum<decimal>>(147);
                    body.AddComponentParameter(148, "Name", "numMaxQty");
                    body.AddComponentParameter(149, "Caption", (string)localizer["Max. Qty."]);
                    body.AddComponentParameter(150, "Type", inputType.Decimal);
                    body.AddComponentParameter(151, "Paging", paging);
                    body.AddComponentParameter(152, "Style", "width:110px|width:130px");
                    body.AddComponentParameter(153, "Value", bindRow.MAX_QTY);
                    body.AddComponentParameter(154, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.MAX_QTY = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.CloseElement();

                    body.OpenElement(155, "td");
                    body.AddAttribute(156, "class", "p-2");
                    body.OpenComponent<ValbemexCombo<short, M_TAX>>(157);
                    body.AddComponentParameter(158, "Name", "cmbTAX_ID");
                    body.AddComponentParameter(159, "Caption", (string)localizer["Tax"]);
                    body.AddComponentParameter(160, "DataSource", taxList);
                    body.AddComponentParameter(161, "FieldValue", "ID");
                    body.AddComponentParameter(162, "FieldText", "NAME");
                    body.AddComponentParameter(163, "Paging", paging);
                    body.AddComponentParameter(164, "Style", "width:100px|width:150px");
                    // Two callbacks are wired here. ItemChanged passes the chosen M_TAX row to
                    // taxChanged, which copies its five percentages into the fields below, and
                    // ValueChanged stores the TAX_ID.
                    body.AddComponentParameter(165, "ItemChanged", EventCallback.Factory.Create<object>(this, taxChanged));
                    body.AddComponentParameter(166, "Value", bindRow.TAX_ID);
                    body.AddComponentParameter(167, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.TAX_ID = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(168);
                    body.AddComponentParameter(169, "Name", "numTaxPerOne");
                    // These percentage fields can also be typed directly after taxChanged fills
                    // them. All five feed the divisor SaveClick uses to strip tax from the rates.
                    body.AddComponentParameter(170, "Caption", (string)localizer["CGST %"]);
                    body.AddComponentParameter(171, "Type", inputType.Decimal);
                    body.AddComponentParameter(172, "Paging", paging);
                    body.AddComponentParameter(173, "Style", "width:100px|width:100px");
                    body.AddComponentParameter(174, "Value", bindRow.TAX1_PER);
                    body.AddComponentParameter(175, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX1_PER = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(176);
                    body.AddComponentParameter(177, "Name", "numTaxPerTwo");
                    body.AddComponentParameter(178, "Caption", (string)localizer["SGST %"]);
                    body.AddComponentParameter(179, "Type", inputType.Decimal);
                    body.AddComponentParameter(180, "Paging", paging);
                    body.AddComponentParameter(181, "Style", "width:100px|width:100px");
                    body.AddComponentParameter(182, "Value", bindRow.TAX2_PER);
                    body.AddComponentParameter(183, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX2_PER = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(184);
                    body.AddComponentParameter(185, "Name", "numTaxPerThree");
                    body.AddComponentParameter(186, "Caption", (string)localizer["IGST %"]);
                    body.AddComponentParameter(187, "Type", inputType.Decimal);
                    body.AddComponentParameter(188, "Paging", paging);
                    body.AddComponentParameter(189, "Style", "width:100px|width:100px");
                    body.AddComponentParameter(190, "Value", bindRow.TAX3_PER);
                    body.AddComponentParameter(191, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX3_PER = v; }));
                    body.CloseComponent();
                    body.CloseElement();

                    body.OpenElement(192, "td");
                    body.AddAttribute(193, "class", "p-2");
                    body.OpenComponent<ValbemexNum<decimal>>(194);
                    body.AddComponentParameter(195, "Name", "numTaxPerFour");
                    body.AddComponentParameter(196, "Caption", (string)localizer["VAT %"]);
                    body.AddComponentParameter(197, "Type", inputType.Decimal);
                    body.AddComponentParameter(198, "Paging", paging);
                    body.AddComponentParameter(199, "Style", "width:110px|width:100px");
                    body.AddComponentParameter(200, "Value", bindRow.TAX4_PER);
                    body.AddComponentParameter(201, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX4_PER = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(202);
                    body.AddComponentParameter(203, "Name", "numTaxPerFour");
                    body.AddComponentParameter(204, "Caption", (string)localizer["A.VAT %"]);
                    body.AddComponentParameter(205, "Type", inputType.Decimal);
                    body.AddComponentParameter(206, "Paging", paging);
                    body.AddComponentParameter(207, "Style", "width:110px|width:100px");
                    body.AddComponentParameter(208, "Value", bindRow.TAX5_PER);
                    body.AddComponentParameter(209, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX5_PER = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(210);
                    body.AddComponentParameter(211, "Name", "numADD_PER");
                    body.AddComponentParameter(212, "Caption", (string)localizer["Add"] + "+ (%)");
                    body.AddComponentParameter(213, "Type", inputType.Decimal);
                    body.AddComponentParameter(214, "Paging", paging);
                    body.AddComponentParameter(215, "Style", "width:110px|width:100px");
                    body.AddComponentParameter(216, "Value", bindRow.ADD_PER);
                    body.AddComponentParameter(217, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.ADD_PER = v; }));
                    body.CloseComponent();
                    body.OpenComponent<ValbemexNum<decimal>>(218);
                    body.AddComponentParameter(219, "Name", "numLESS_PER");
                    body.AddComponentParameter(220, "Caption", (string)localizer["Less"] + "- (%)");
                    body.AddComponentParameter(221, "Type", inputType.Decimal);
                    body.AddComponentParameter(222, "Paging", paging);
                    body.AddComponentParameter(223, "Style", "width:110px|width:100px");
                    body.AddComponentParameter(224, "Value", bindRow.LESS_PER);
                    body.AddComponentParameter(225, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.LESS_PER = v; }));
                    body.CloseComponent();
                    body.CloseElement();

                    body.OpenElement(226, "td");
                    body.AddAttribute(227, "class", "p-2");
                    body.OpenComponent<ValbemexNum<decimal>>(228);
                    body.AddComponentParameter(229, "Name", "numAUTO_QTY2");
                    body.AddComponentParameter(230, "Caption", (string)localizer["Weight"] + "/" + (string)localizer["Meter"]);
                    body.AddComponentParameter(231, "Type", inputType.Decimal);
                    body.AddComponentParameter(232, "Paging", paging);
                    body.AddComponentParameter(233, "Style", "width:110px|width:130px");
                    body.AddComponentParameter(234, "Value", bindRow.AUTO_QTY2);
                    body.AddComponentParameter(235, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.AUTO_QTY2 = v; }));
                    body.CloseComponent();
                    // Fixed-height spacer placed between the weight field and the Active checkbox.
                    body.AddMarkupContent(236, "<div style=\"height:84px;\"></div>");
                    body.OpenComponent<ValbemexChkB>(237);
                    body.AddComponentParameter(238, "Name", "chkIS_ACTIVE");
                    body.AddComponentParameter(239, "Caption", (string)localizer["Active"]);
                    body.AddComponentParameter(240, "FormControls", formControls);
                    body.AddComponentParameter(241, "Paging", paging);
                    body.AddComponentParameter(242, "Style", "width:110px|width:35px; height:38px;margin:0");
                    body.AddComponentParameter(243, "Value", bindRow.IS_ACTIVE);
                    body.AddComponentParameter(244, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { bindRow.IS_ACTIVE = v; }));
                    body.CloseComponent();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();
                    body.CloseElement();

                    // Grid editing the opening-stock rows in place. Its footer shows the SUM
                    // columns, and each edited cell goes through cellValidated.
                    body.OpenComponent<DataGridComponent<M_ITEM_OPEN_STOCK>>(245);
                    body.AddComponentParameter(246, "Name", "detGrid");
                    body.AddComponentParameter(247, "DataItems", detailRows);
                    body.AddComponentParameter(248, "Columns", detColumns);
                    body.AddComponentParameter(249, "Height", detailHeight.ToString() + "px");
                    body.AddComponentParameter(250, "Searching", false);
                    body.AddComponentParameter(251, "Ordering", false);
                    body.AddComponentParameter(252, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                    body.AddComponentParameter(253, "FooterVisible", true);
                    body.AddComponentParameter(254, "EditAt", rowEditAt.Grid);
                    body.AddComponentParameter(255, "GVStatus", GridViewStatus.All);
                    // An empty grid is allowed. In that case SaveClick adds one blank stock row
                    // before writing.
                    body.AddComponentParameter(256, "MinRowRequire", 0);
                    body.AddComponentParameter(257, "Paging", paging);
                    body.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }
        #endregion
        #region Events
        /// <summary>
        /// PageName has to be set before the first render because the pager and controls receive
        /// this paging object from the start.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "itemmst";
            title = localizer["Item Master"];
            base.OnInitialized();
        }
        /// <summary>
        /// The calls are awaited one after another. The ID query has no ORDER BY, so pager
        /// positions follow whatever order the database returns.
        /// </summary>
        private async Task LoadData()
        {
            grpList = await _dbInvtLst.GetItemGroupList(true);
            icompList = await _dbInvtLst.GetItemCompanyList();
            uomList = await _dbInvtLst.GetUOMList();
            taxList = await _dbInvtLst.GetTaxList();
            deptList = await _dbAccLst.GetDepartmentList(0, "");
            sTypeList = await _dbCmnLst.GetStdList("SUPPLY_TYPE", "", "");
            dataItems = await _db.GetDataAsync<int>("SELECT M.ID FROM @YEAR.M_ITEM M");
        }
        /// <summary>
        /// Runs its work only on the first render, since it needs the browser to measure height.
        /// LoadData has to finish before the column lists are built, because the columns capture
        /// the lookup lists it loads.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                loading = true;
                // Calls a script function that must exist in the page. Its first element is the
                // height. For example, 900 gives a search grid of 490px and a detail grid of
                // 350px.
                int[] arrHeight = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = arrHeight[0] - 410;
                detailHeight = arrHeight[0] - 550;
                await LoadData();
                columns.AddRange(new DGColumn[]{
                    new DGColumn{ Name = "ITEM_CODE",Width = "80px",Caption = localizer["Code"],InputType = inputType.Decimal},
                    new DGColumn{ Name = "ITEM_NAME",Width = "350px",Caption = localizer["Item Name"]},
                    new DGColumn{ Name = "ITEM_GROUP",Width = "300px",Caption = localizer["Item Category"]},
                    new DGColumn{ Name = "ITEM_COMPANY",Width = "300px",Caption = localizer["Company"]},
                    new DGColumn{ Name = "HSN_CODE",Width = "120px",Caption = localizer["HSN Code"]},
                });

                // lstDColumn is the same list object as detColumns, so this AddRange fills the
                // columns the detail grid uses.
                List<DGColumn> lstDColumn = detColumns;
                lstDColumn.AddRange(new DGColumn[] {
                    new DGColumn{ Name = "DEPT_ID",Caption = localizer["Stock Department"],Width = "250px",InputType = inputType.ComboBox,DataSource = deptList, ValueMember = "ID", DisplayMember = "DEPARTMENT" },
                    new DGColumn{ Name = "OPEN_QTY1",Caption = localizer["Piece"],Width = "80px",InputType = inputType.Decimal, Format = "N0",FooterText = "SUM"},
                    new DGColumn{ Name = "OPEN_QTY2",Caption = localizer["Weight"]+"/"+ localizer["Meter"],InputType = inputType.Decimal, Format = "N3",FooterText = "SUM"},
                    new DGColumn{ Name = "RATE",Caption = localizer["Rate"],InputType = inputType.Decimal, Format = "N2"},
                    new DGColumn{ Name = "RATE_ON",Caption = localizer["Rate On"],Width = "120px",InputType = inputType.ComboBox, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME"},
                    new DGColumn{ Name = "AMOUNT",Caption = localizer["Amount"],Width = "140px",InputType = inputType.Decimal, Format = "N2",FooterText = "SUM"},
                    new DGColumn{ Name = "ITEM_BATCH_NO",Width = "200px",Caption = localizer["Item"] +" "+ localizer["Batch"] +" "+ localizer["No."],MaxLength = 30},
                    new DGColumn{ Name = "MFG_DATE",Caption = localizer["Mfg.Date"],Width = "160px",InputType = inputType.Date, Format = "dd-MM-yyyy"},
                    new DGColumn{ Name = "EXP_DATE",Caption = localizer["Exp.Date"],Width = "160px",InputType = inputType.Date, Format = "dd-MM-yyyy"},
                    new DGColumn{ Name = "ITEM_COMP_ID",Caption = localizer["Item"] +" "+ localizer["Company"],Width = "250px",InputType = inputType.ComboBox,DataSource = icompList, ValueMember = "ID", DisplayMember = "COMP_NAME"}
                });

                // Opens the last ID in the list. With 5 IDs, the array becomes [5, lastId];
                // PageChange reads position 5 and takes dataItems[4]. The second element is not
                // read in this mode.
                if (dataItems.Count > 0)
                {
                    // PageChange is async void and is not awaited here. The record may therefore
                    // arrive after loading is cleared below, and PageChange calls StateHasChanged
                    // itself when it does.
                    PageChange(new int[] { dataItems.Count, dataItems[dataItems.Count - 1] });
                }
                loading = false;
                // Needed because changes made in OnAfterRenderAsync do not trigger a render by
                // themselves.
                StateHasChanged();
            }
        }
        #endregion
        #region Toolbar Buttons
        /// <summary>
        /// Starts a new record. It blanks bindRow so ID drops below 1, which SaveClick treats as
        /// needing a new ID. It snapshots and then clears the detail rows, and proposes the next
        /// code. For example, a highest ITEM_CODE of 41 makes the new item's code 42.
        /// </summary>
        private async void AddClick()
        {
            _db.CopyClassValue(bindRow, new M_ITEM());
            curr_det = _db.CopyClass(detailRows);
            detailRows.Clear();
            int? m = await _db.ExecScalerAsync<int?>("SELECT MAX(ITEM_CODE) FROM @YEAR.[M_ITEM]");
            // A null MAX, as from an empty table, depends on toInteger's handling before 1 is
            // added.
            bindRow.ITEM_CODE = m.toInteger() + 1;
            StateHasChanged();
        }
        /// <summary>
        /// Captures the record and its stock rows before editing starts. CancelClick restores them,
        /// and SaveClick compares against them.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass(detailRows);
        }
        /// <summary>
        /// Recomputes a stock row's AMOUNT when a quantity, rate or unit cell changes. The unit
        /// type of RATE_ON chooses the quantity that multiplies the rate. For example, U_TYPE_ID 2
        /// with OPEN_QTY2 12.5 and RATE 40 gives 500. Edits to other columns leave AMOUNT as it is.
        /// </summary>
        private void cellValidated(sColumnEventArg e)
        {
            M_ITEM_OPEN_STOCK row = e.Row as M_ITEM_OPEN_STOCK;
            if (row == null) { return; }
            switch (e.Column.Name)
            {
                case "OPEN_QTY1":
                case "OPEN_QTY2":
                case "OPEN_QTY3":
                case "RATE":
                case "RATE_ON":
                    // When the unit is not found, or its type is neither 2 nor 3, the piece count
                    // OPEN_QTY1 is the multiplier.
                    M_UOM u = uomList.Find(x => x.ID == row.RATE_ON);
                    if (u != null)
                    {
                        if (u.U_TYPE_ID == 2)
                        { row.AMOUNT = row.OPEN_QTY2 * row.RATE; }
                        else if (u.U_TYPE_ID == 3)
                        { row.AMOUNT = row.OPEN_QTY3 * row.RATE; }
                        else { row.AMOUNT = row.OPEN_QTY1 * row.RATE; }
                    }
                    else { row.AMOUNT = row.OPEN_QTY1 * row.RATE; }
                    break;
            }
        }
        /// <summary>
        /// Copies all five tax percentages from the selected tax row into the form. A null
        /// selection changes nothing.
        /// </summary>
        private void taxChanged(object row)
        {
            if (row == null) { return; }
            M_TAX d = row as M_TAX;
            bindRow.TAX1_PER = d.TAX1_PER;
            bindRow.TAX2_PER = d.TAX2_PER;
            bindRow.TAX3_PER = d.TAX3_PER;
            bindRow.TAX4_PER = d.TAX4_PER;
            bindRow.TAX5_PER = d.TAX5_PER;
        }
        /// <summary>
        /// Validates and saves the record in the current status (new, edit or delete). It reports
        /// the outcome as a toast and returns the page to view mode when the save succeeds. It is
        /// async void, so callers do not await it, and any exception is caught and shown below.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();
                // The duplicate-name check is skipped when the name is empty or the action is a
                // delete.
                if (!bindRow.ITEM_NAME.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // Excluding the current ID keeps an item from clashing with its own saved
                    // name. The name goes through toSql while the ID is embedded as a number, and
                    // a result above 0 means another item already uses the name.
                    int u = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM WHERE ID != {bindRow.ID} AND ITEM_NAME = {bindRow.ITEM_NAME.toSql()}");
                    if (u > 0)
                    {
                        error.Add("txtItemName", localizer["{0} {1} already exists!", localizer["Name"], $"'{bindRow.ITEM_NAME}'"]);
                    }
                }
                // Collected errors go to paging.IsValid, and writing goes ahead only when the
                // count it returns is zero.
                if (paging.IsValid(error).Count == 0)
                {
                    // A new record gets its ID before the stock rows are stamped with it. The call
                    // waits synchronously on the task's Result, and the value is cast to short.
                    if (bindRow.ID < 1)
                        bindRow.ID = (short)_db.GetNewIDAsync("M_ITEM", "ID").Result;

                    // Drops stock rows whose three quantities sum to zero. That includes a row of
                    // 3, -3 and 0, not just an empty row.
                    detailRows = detailRows.FindAll(x => x.OPEN_QTY1 + x.OPEN_QTY2 + x.OPEN_QTY3 != 0);
                    if (detailRows.Count < 1)
                    {
                        detailRows.Add(new M_ITEM_OPEN_STOCK());
                    }

                    StringBuilder sStock = new StringBuilder();

                    // Each kept row takes the item's ID and, if it has no company of its own, the
                    // header's company. One stock-balance procedure call is queued per row, keyed
                    // by item, company and batch number.
                    foreach (M_ITEM_OPEN_STOCK row in detailRows)
                    {
                        row.ITEM_ID = bindRow.ID;
                        if (row.ITEM_COMP_ID < 1)
                            row.ITEM_COMP_ID = bindRow.ITEM_COMP_ID;
                        sStock.AppendLine($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {bindRow.ID.toSql()}, {row.ITEM_COMP_ID.toSql()}, {row.ITEM_BATCH_NO.toSql()};");
                    }
                    // The rates are treated as tax-inclusive. With CGST 9 and SGST 9 the divisor
                    // is 118, so a GST_SALE_RATE of 590 gives SALE_RATE 500.00, rounded to 2
                    // places.
                    decimal vat = bindRow.TAX1_PER + bindRow.TAX2_PER + bindRow.TAX3_PER + bindRow.TAX4_PER + bindRow.TAX5_PER + 100;
                    bindRow.BUY_RATE = Math.Round((bindRow.GST_BUY_RATE / vat) * 100, 2);
                    bindRow.SALE_RATE = Math.Round((bindRow.GST_SALE_RATE / vat) * 100, 2);
                    // Batch order: item row, then opening-stock rows, then the balance procedures.
                    // The procedures therefore run after the rows they summarise are written. End
                    // returns error text, and an empty result means success.
                    _db.Beging();
                    // GetUpdateSql gets the status, the new image and the old image. For new
                    // records the old image is whatever currRow last held.
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ITEM]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ITEM_OPEN_STOCK]", paging.PageLastStatus, detailRows, curr_det));
                    string flag = sStock.ToString();
                    if (!flag.isEmpty())
                    {
                        _db.AddSql(flag);
                    }
                    // The same variable first holds the procedure text and then the batch result.
                    flag = await _db.End();
                    if (flag.isEmpty())
                    {
                        // Keeps the pager's ID list in step with the table. An edit does not
                        // change the list.
                        if (paging.PageLastStatus == AEDVStatus.New)
                        {
                            dataItems.Add(bindRow.ID);
                        }
                        else if (paging.PageLastStatus == AEDVStatus.Delete)
                        {
                            dataItems.Remove(bindRow.ID);
                        }
                        tSrv.ShowSuccess($"{title} {localizer[paging.PageLastStatus.toString()]} {localizer["Successfully..."]}");
                        paging.PageStatus = AEDVStatus.None;
                    }
                    else
                    {
                        tSrv.ShowError($"Item Master: {flag}");
                    }
                }
                else
                {
                    // Builds a numbered message, one error per line, such as "1. ..." followed by
                    // "2. ...".
                    int kk = 1; string sError = "";
                    foreach (KeyValuePair<string, string> kvp in error)
                    {
                        sError = $"{sError}{kk++}. {kvp.Value}{Environment.NewLine}";
                    }
                    tSrv.ShowError(sError);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception Ex)
            {
                tSrv.ShowError($"Item Master: {Ex.Message}");
                loading = false;
            }
        }
        /// <summary>
        /// Restores the snapshot only when leaving Edit. Cancelling after Add leaves the blank form
        /// and the cleared grid as they are, and in every case the status returns to None.
        /// </summary>
        private void CancelClick()
        {
            if (paging.PageStatus == AEDVStatus.Edit)
            {
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass(curr_det);
            }
            paging.PageStatus = AEDVStatus.None;
            StateHasChanged();
        }
        #endregion
        #region Search Click 
        /// <summary>
        /// Fetches the item list only while it is empty; later searches reuse the rows already
        /// loaded.
        /// </summary>
        private async void SearchClick()
        {
            if (itemViewRows.Count < 1)
            {
                loading = true;
                StateHasChanged();
                itemViewRows = await _dbInvtLst.GetItemList();
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Passes [0, 0, ID], which tells PageChange to load that ID directly instead of a pager
        /// position.
        /// </summary>
        private void onSearchRowClick(sRowEventArg e)
        {
            if (e.Row == null) { return; }
            PageChange([0, 0, (e.Row as M_ITEM).ID]);
        }
        #endregion
        #region Paging Code
        /// <summary>
        /// Loads one item and its stock rows into the form. A first element of 0 with at least
        /// three elements means the third element is the ID. Otherwise the first element is a
        /// 1-based position in dataItems. For example, [3] loads dataItems[2], and [0, 0, 17] loads
        /// ID 17. When no row is found, the form is blanked.
        /// </summary>
        private async void PageChange(int[] aPage)
        {
            if (dataItems == null) { return; }
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2)
            {
                nId = aPage[2];
            }
            else
            {
                nId = dataItems[aPage[0] - 1];
            }

            // The ID is an int formatted straight into the SQL text.
            string sSql = $"SELECT * FROM @YEAR.M_ITEM WHERE ID = {nId}";
            List<M_ITEM> Rows = await _db.GetDataAsync<M_ITEM>(sSql);
            _db.CopyClassValue(bindRow, Rows != null && Rows.Count > 0 ? Rows[0] : new M_ITEM());
            sSql = $"SELECT * FROM @YEAR.M_ITEM_OPEN_STOCK WHERE ITEM_ID = {nId}";
            // Replaces the detailRows list object; the grid picks up the new list on the re-render
            // below.
            detailRows = await _db.GetDataAsync<M_ITEM_OPEN_STOCK>(sSql);
            StateHasChanged();
        }
        #endregion

        /// <summary>
        /// Called by Blazor when the component is removed. It empties every list the component
        /// holds.
        /// </summary>
        void IDisposable.Dispose()
        {
            grpList.Clear();
            uomList.Clear();
            itemViewRows.Clear();
            taxList.Clear();
            dataItems.Clear();
            formControls.Clear();
            icompList.Clear();
            deptList.Clear();
            itemViewRows.Clear();
            detailRows.Clear();
            curr_det.Clear();
            columns.Clear();
            detColumns.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
