/*
 * Runs a Blazor page for the item master, showing one item record at a time with its opening-stock
 * rows, and lets the user browse, search, add, edit, delete and save them. Every input in the
 * render tree reads from and writes to bindRow, and the lower grid edits detailRows. The
 * Pagination component turns toolbar clicks into calls to AddClick, EditClick, SaveClick,
 * CancelClick, SearchClick and PageChange. On the first render the lookup lists and the list of
 * item IDs are loaded, the grid columns are built, and the last ID in that list is shown. Before
 * an edit, the item and its rows are copied into currRow and curr_det so they can be restored on
 * cancel. SaveClick sends the item, its opening-stock rows and the stock-balance procedure calls
 * as one batch between _db.Beging and _db.End.
 */
#pragma warning disable 1591, 108

namespace zenlaFen.Pages.Masters
{
    #region Imports
    using Blazored.Toast.Services;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using Microsoft.Extensions.Localization;
    using valbemexAccount.Model;
    using valbemexBlazor;
    using valbemexBlazor.Controls;
    using valbemexCommon.Model;
    using valbemexCommon.Resources;
    using zenlaFen.Model;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    #endregion
    /// <summary>
    /// The page is served at /itemmst, and OnInitialized gives paging.PageName the same text.
    /// </summary>
    [Route("/itemmst")]
    public class ItemMst : ComponentBase, IDisposable
    {
        [Inject] private IToastService tSrv { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// Supplies the inventory lookups (groups, item companies, units, taxes) and the full item
        /// list used by the search grid.
        /// </summary>
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmnLst { get; set; }
        /// <summary>
        /// Supplies only the department list, which fills the Stock Department combo column of the
        /// detail grid.
        /// </summary>
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        /// <summary>
        /// Handles raw SQL reads, scalar queries, new-ID allocation, copying of rows, and the
        /// batched write used by SaveClick.
        /// </summary>
        [Inject] private ISqlDB _db { get; set; }
        /// <summary>
        /// Replaced by the localized title in OnInitialized, so this literal is only a default.
        /// </summary>
        string title = "Item Master";
        /// <summary>
        /// Passed to Pagination as Loading. It stays true until the first-render load finishes and
        /// is set again around a save or a search fetch.
        /// </summary>
        bool loading = true;
        /// <summary>
        /// True when no item companies exist. It hides the company combo, leaves out the batch,
        /// date and company columns of the detail grid, and picks which stock-balance call form
        /// SaveClick writes. It starts true, so the first render, which runs before LoadData, never
        /// shows those parts.
        /// </summary>
        bool lNotUseExpire = true;
        /// <summary>
        /// Default grid heights in pixels, replaced on the first render with values taken from the
        /// browser size.
        /// </summary>
        int screenHeight = 450;
        int detailHeight = 170;
        /// <summary>
        /// Snapshot of the item taken by EditClick. CancelClick copies it back, and SaveClick
        /// passes it to GetUpdateSql as the row before the change.
        /// </summary>
        M_ITEM currRow = new M_ITEM();
        /// <summary>
        /// The single model object of the EditForm. Other methods copy values into it with
        /// CopyClassValue instead of replacing it, so the form and all inputs keep pointing at this
        /// instance.
        /// </summary>
        M_ITEM bindRow = new M_ITEM();
        /// <summary>
        /// Item IDs in the order the query returns them. Page number n of the pager maps to
        /// dataItems[n - 1].
        /// </summary>
        List<int> dataItems = new List<int>();
        /// <summary>
        /// Passed only to the Active checkbox.
        /// </summary>
        List<string> formControls = new List<string>();
        List<M_ITEM_GROUP> grpList = new List<M_ITEM_GROUP>();
        List<M_ITEM_COMPANY> icompList = new List<M_ITEM_COMPANY>();
        List<M_UOM> uomList = new List<M_UOM>();
        List<M_TAX> taxList = new List<M_TAX>();
        List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
        /// <summary>
        /// Filled from the standard-list card SUPPLY_TYPE and used by the Type combo, which binds
        /// STD_ID to SUPPLY_TYPE.
        /// </summary>
        List<M_STD_LIST> sTypeList = new List<M_STD_LIST>();
        /// <summary>
        /// Rows of the search grid. They are fetched lazily by SearchClick, the first time only.
        /// </summary>
        List<M_ITEM> itemViewRows = new List<M_ITEM>();
        /// <summary>
        /// Opening-stock rows of the item on screen. They are loaded by PageChange, edited in the
        /// detail grid and filtered in SaveClick.
        /// </summary>
        List<M_ITEM_OPEN_STOCK> detailRows = new List<M_ITEM_OPEN_STOCK>();
        /// <summary>
        /// Copy of detailRows taken on add or edit. CancelClick restores it after an edit, and
        /// GetUpdateSql uses it as the previous rows.
        /// </summary>
        List<M_ITEM_OPEN_STOCK> curr_det = new List<M_ITEM_OPEN_STOCK>();
        List<DGColumn> columns = new List<DGColumn>();
        List<DGColumn> detColumns = new List<DGColumn>();
        /// <summary>
        /// Pager state shared by the Pagination component, every input and the detail grid.
        /// PageSize 1 means one item per page. SaveClick reads PageLastStatus to know whether the
        /// user added, edited or deleted.
        /// </summary>
        DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };
        #region Methods

        /// <summary>
        /// Builds the whole page by hand. Each sequence number must stay fixed for its call site so
        /// Blazor can diff renders. Gaps between the numbers do no harm; only their order and
        /// stability matter.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", bindRow);
            // The EditContext argument is not used. Every control binds to bindRow directly
            // through Value and ValueChanged.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                // ValbemexForm takes three slots: Pagination for the toolbar and pager,
                // SearchContent for the item search grid, and ChildContent for the edit area.
                formBuilder.OpenComponent<ValbemexForm>(3);
                formBuilder.AddComponentParameter(4, "Title", title);
                formBuilder.AddComponentParameter(5, "Width", "1150px");
                formBuilder.AddAttribute(6, "Pagination", (RenderFragment)(b =>
                {
                    b.OpenComponent<Pagination<int>>(7);
                    b.AddComponentParameter(8, "DataItems", dataItems);
                    b.AddComponentParameter(9, "Paging", paging);
                    b.AddComponentParameter(10, "ShowInfo", false);
                    b.AddComponentParameter(11, "Loading", loading);
                    // The pager reports an int array. PageChange reads its first element as a
                    // 1-based page number, unless that element is 0 and an ID follows.
                    b.AddComponentParameter(12, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                    b.AddComponentParameter(13, "onAddClick", EventCallback.Factory.Create<sEventArgs>(this, AddClick));
                    b.AddComponentParameter(14, "onEditClick", EventCallback.Factory.Create<sEventArgs>(this, EditClick));
                    b.AddComponentParameter(15, "onSaveClick", EventCallback.Factory.Create<sEventArgs>(this, SaveClick));
                    b.AddComponentParameter(16, "onCancelClick", EventCallback.Factory.Create<sEventArgs>(this, CancelClick));
                    b.AddComponentParameter(17, "onSearchClick", EventCallback.Factory.Create<sEventArgs>(this, SearchClick));
                    b.AddComponentParameter(18, "GVStatus", GridViewStatus.All);
                    b.CloseComponent();
                }));
                formBuilder.AddAttribute(19, "SearchContent", (RenderFragment)(b =>
                {
                    // The search grid lists itemViewRows. Clicking a row loads that item through
                    // onSearchRowClick. This grid gets its own DGPaging instead of the shared
                    // paging object.
                    b.OpenComponent<DataGridComponent<M_ITEM>>(20);
                    b.AddComponentParameter(21, "DataItems", itemViewRows);
                    b.AddComponentParameter(22, "Columns", columns);
                    b.AddComponentParameter(23, "Height", screenHeight.ToString() + "px");
                    b.AddComponentParameter(24, "GVStatus", GridViewStatus.None);
                    b.AddComponentParameter(25, "onRowClick", EventCallback.Factory.Create<sRowEventArg>(this, onSearchRowClick));
                    b.AddComponentParameter(26, "OrderColumns", "2:asc");
                    b.AddComponentParameter(27, "Paging", new DGPaging() { Enabled = true, PageSize = 0 });
                    b.CloseComponent();
                }));
                formBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(b =>
                {
                    // Layout: an outer table whose first row holds four cells (name, code and HSN;
                    // category and company; purchase and sales rate), then a second row spanning
                    // three columns that holds a nested table of four more cells.
                    b.OpenElement(29, "table");
                    b.OpenElement(30, "tr");
                    b.OpenElement(31, "td");
                    b.AddAttribute(32, "class", "p-2");
                    b.OpenElement(33, "table");
                    b.OpenElement(34, "tr");
                    b.OpenElement(35, "td");
                    b.AddAttribute(36, "colspan", "2");
                    b.OpenComponent<ValbemexText>(37);
                    b.AddComponentParameter(38, "Name", "txtITEM_NAME");
                    // The indexer returns a LocalizedString. The cast gives its translated text,
                    // or the key itself when no translation exists.
                    b.AddComponentParameter(39, "Caption", (string)localizer["Item Name"]);
                    b.AddComponentParameter(40, "MaxLength", 70);
                    b.AddComponentParameter(41, "Required", true);
                    b.AddComponentParameter(42, "Paging", paging);
                    // Only this input also gets Disabled from paging.ReadOnly. The other inputs
                    // receive paging and nothing more.
                    b.AddComponentParameter(43, "Disabled", paging.ReadOnly);
                    b.AddComponentParameter(44, "Style", "width:100px|width:350px");
                    b.AddComponentParameter(45, "Value", bindRow.ITEM_NAME);
                    // Each ValueChanged writes straight into bindRow. Value is read again on every
                    // render, so the stored value is what shows next time.
                    b.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { bindRow.ITEM_NAME = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.CloseElement();
                    b.OpenElement(48, "tr");
                    b.OpenElement(49, "td");
                    // ITEM_CODE is proposed by AddClick as the highest existing code plus one, but
                    // the user can still overwrite it here.
                    b.OpenComponent<ValbemexNum<int>>(50);
                    b.AddComponentParameter(51, "Name", "numITEM_CODE");
                    b.AddComponentParameter(52, "Caption", (string)localizer["Code"]);
                    b.AddComponentParameter(53, "Type", inputType.numeric);
                    b.AddComponentParameter(54, "Paging", paging);
                    b.AddComponentParameter(55, "Style", "width:100px|width:110px");
                    b.AddComponentParameter(56, "Value", bindRow.ITEM_CODE);
                    b.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { bindRow.ITEM_CODE = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.OpenElement(59, "td");
                    b.AddAttribute(60, "class", "ps-2");
                    b.OpenComponent<ValbemexText>(61);
                    b.AddComponentParameter(62, "Name", "txtHSN_CODE");
                    b.AddComponentParameter(63, "Caption", "HSN " + (string)localizer["Code"]);
                    b.AddComponentParameter(64, "MaxLength", 20);
                    b.AddComponentParameter(65, "Paging", paging);
                    b.AddComponentParameter(66, "Style", "width:100px|width:130px");
                    b.AddComponentParameter(67, "Value", bindRow.HSN_CODE);
                    b.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, v => { bindRow.HSN_CODE = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();

                    b.OpenElement(70, "td");
                    b.AddAttribute(71, "class", "p-2");
                    b.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(72);
                    b.AddComponentParameter(73, "Name", "cmbGrpId");
                    b.AddComponentParameter(74, "Caption", (string)localizer["Item Category"]);
                    b.AddComponentParameter(75, "DataSource", grpList);
                    b.AddComponentParameter(76, "FieldValue", "ID");
                    b.AddComponentParameter(77, "FieldText", "ITEM_GROUP");
                    b.AddComponentParameter(78, "Paging", paging);
                    b.AddComponentParameter(79, "Style", "width:120px|width:290px");
                    b.AddComponentParameter(80, "Value", bindRow.GROUP_ID);
                    b.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<int>(this, v => { bindRow.GROUP_ID = v; }));
                    b.CloseComponent();
                    // The company combo appears only when at least one item company was loaded,
                    // that is, when lNotUseExpire is false.
                    if (!lNotUseExpire)
                    {
                        b.OpenComponent<ValbemexCombo<short, M_ITEM_COMPANY>>(82);
                        b.AddComponentParameter(83, "Name", "cmbITEM_COMP_ID");
                        b.AddComponentParameter(84, "Caption", (string)localizer["Company"]);
                        b.AddComponentParameter(85, "DataSource", icompList);
                        b.AddComponentParameter(86, "FieldValue", "ID");
                        b.AddComponentParameter(87, "FieldText", "COMP_NAME");
                        b.AddComponentParameter(88, "Paging", paging);
                        b.AddComponentParameter(89, "Style", "width:120px|width:290px");
                        b.AddComponentParameter(90, "Value", bindRow.ITEM_COMP_ID);
                        b.AddComponentParameter(91, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.ITEM_COMP_ID = v; }));
                        b.CloseComponent();
                    }
                    b.CloseElement();

                    b.OpenElement(93, "td");
                    b.AddAttribute(94, "class", "p-2");
                    b.OpenComponent<ValbemexNum<decimal>>(95);
                    b.AddComponentParameter(96, "Name", "numBuyRate");
                    b.AddComponentParameter(97, "Caption", (string)localizer["Purchase Rate"]);
                    b.AddComponentParameter(98, "Type", inputType.numeric);
                    b.AddComponentParameter(99, "Paging", paging);
                    b.AddComponentParameter(100, "Style", "width:120px|width:110px");
                    b.AddComponentParameter(101, "Format", "N2");
                    // Purchase Rate binds GST_BUY_RATE, the rate entered with tax included.
                    // SaveClick derives BUY_RATE from it by taking the tax percentages out.
                    b.AddComponentParameter(102, "Value", bindRow.GST_BUY_RATE);
                    b.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.GST_BUY_RATE = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(105);
                    b.AddComponentParameter(106, "Name", "numSaleRate");
                    b.AddComponentParameter(107, "Caption", (string)localizer["Sales Rate"]);
                    b.AddComponentParameter(108, "Type", inputType.numeric);
                    b.AddComponentParameter(109, "Paging", paging);
                    b.AddComponentParameter(110, "Style", "width:120px|width:110px");
                    // Sales Rate binds GST_SALE_RATE, from which SaveClick derives SALE_RATE the
                    // same way as the purchase rate.
                    b.AddComponentParameter(111, "Value", bindRow.GST_SALE_RATE);
                    b.AddComponentParameter(112, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.GST_SALE_RATE = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.CloseElement();

                    b.OpenElement(114, "tr");
                    b.OpenElement(115, "td");
                    b.AddAttribute(116, "colspan", "3");
                    b.OpenElement(117, "table");
                    b.OpenElement(118, "tr");
                    b.OpenElement(119, "td");
                    b.AddAttribute(120, "class", "p-2");
                    b.OpenComponent<ValbemexCombo<short, M_UOM>>(121);
                    b.AddComponentParameter(122, "Name", "cmbUnitId");
                    b.AddComponentParameter(123, "Caption", (string)localizer["Unit"]);
                    b.AddComponentParameter(124, "DataSource", uomList);
                    b.AddComponentParameter(125, "FieldValue", "ID");
                    b.AddComponentParameter(126, "FieldText", "U_NAME");
                    b.AddComponentParameter(127, "Paging", paging);
                    b.AddComponentParameter(128, "Style", "width:110px|width:200px");
                    b.AddComponentParameter(129, "Value", bindRow.UNIT_ID);
                    b.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.UNIT_ID = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(132);
                    b.AddComponentParameter(133, "Name", "cmbSUPPLY_TYPE");
                    b.AddComponentParameter(134, "Caption", (string)localizer["Type"]);
                    b.AddComponentParameter(135, "DataSource", sTypeList);
                    b.AddComponentParameter(136, "FieldValue", "STD_ID");
                    b.AddComponentParameter(137, "FieldText", "STD_VALUE");
                    b.AddComponentParameter(138, "Paging", paging);
                    b.AddComponentParameter(139, "Style", "width:110px|width:200px");
                    b.AddComponentParameter(140, "Value", bindRow.SUPPLY_TYPE);
                    b.AddComponentParameter(141, "ValueChanged", EventCallback.Factory.Create<byte>(this, v => { bindRow.SUPPLY_TYPE = v; }));
                    b.CloseComponent();
                    b.OpenElement(143, "div");
                    b.AddAttribute(144, "class", "col");
                    b.OpenComponent<ValbemexNum<decimal>>(145);
                    b.AddComponentParameter(146, "Name", "numMinQty");
                    b.AddComponentParameter(147, "Caption", (string)localizer["Min. Qty."]);
                    b.AddComponentParameter(148, "Type", inputType.numeric);
                    b.AddComponentParameter(149, "Paging", paging);
                    b.AddComponentParameter(150, "Style", "width:110px|width:130px");
                    b.AddComponentParameter(151, "Value", bindRow.MIN_QTY);
                    b.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.MIN_QTY = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.OpenElement(154, "div");
                    b.AddAttribute(155, "class", "col");
                    b.OpenComponent<ValbemexNum<decimal>>(156);
                    b.AddComponentParameter(157, "Name", "numMaxQty");
                    b.AddComponentParameter(158, "Caption", (string)localizer["Max. Qty."]);
                    b.AddComponentParameter(159, "Type", inputType.numeric);
                    b.AddComponentParameter(160, "Paging", paging);
                    b.AddComponentParameter(161, "Style", "width:110px|width:130px");
                    b.AddComponentParameter(162, "Value", bindRow.MAX_QTY);
                    b.AddComponentParameter(163, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.MAX_QTY = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.CloseElement();

                    b.OpenElement(165, "td");
                    b.AddAttribute(166, "class", "p-2");
                    b.OpenComponent<ValbemexCombo<short, M_TAX>>(167);
                    b.AddComponentParameter(168, "Name", "cmbTAX_ID");
                    b.AddComponentParameter(169, "Caption", (string)localizer["Tax"]);
                    b.AddComponentParameter(170, "DataSource", taxList);
                    b.AddComponentParameter(171, "FieldValue", "ID");
                    b.AddComponentParameter(172, "FieldText", "NAME");
                    b.AddComponentParameter(173, "Paging", paging);
                    b.AddComponentParameter(174, "Style", "width:100px|width:150px");
                    // Picking a tax calls taxChanged with the selected M_TAX, which copies its
                    // five percentages into the fields below. Those fields stay editable
                    // afterwards.
                    b.AddComponentParameter(175, "ItemChanged", EventCallback.Factory.Create<object>(this, taxChanged));
                    b.AddComponentParameter(176, "Value", bindRow.TAX_ID);
                    b.AddComponentParameter(177, "ValueChanged", EventCallback.Factory.Create<short>(this, v => { bindRow.TAX_ID = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(179);
                    b.AddComponentParameter(180, "Name", "numTaxPerOne");
                    b.AddComponentParameter(181, "Caption", (string)localizer["CGST %"]);
                    b.AddComponentParameter(182, "Type", inputType.numeric);
                    b.AddComponentParameter(183, "Paging", paging);
                    b.AddComponentParameter(184, "Style", "width:100px|width:100px");
                    // TAX1_PER through TAX5_PER are the five percentages that SaveClick adds to
                    // 100 to get the divisor for the net rates.
                    b.AddComponentParameter(185, "Value", bindRow.TAX1_PER);
                    b.AddComponentParameter(186, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX1_PER = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(188);
                    b.AddComponentParameter(189, "Name", "numTaxPerTwo");
                    b.AddComponentParameter(190, "Caption", (string)localizer["SGST %"]);
                    b.AddComponentParameter(191, "Type", inputType.numeric);
                    b.AddComponentParameter(192, "Paging", paging);
                    b.AddComponentParameter(193, "Style", "width:100px|width:100px");
                    b.AddComponentParameter(194, "Value", bindRow.TAX2_PER);
                    b.AddComponentParameter(195, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX2_PER = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(197);
                    b.AddComponentParameter(198, "Name", "numTaxPerThree");
                    b.AddComponentParameter(199, "Caption", (string)localizer["IGST %"]);
                    b.AddComponentParameter(200, "Type", inputType.numeric);
                    b.AddComponentParameter(201, "Paging", paging);
                    b.AddComponentParameter(202, "Style", "width:100px|width:100px");
                    b.AddComponentParameter(203, "Value", bindRow.TAX3_PER);
                    b.AddComponentParameter(204, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX3_PER = v; }));
                    b.CloseComponent();
                    b.CloseElement();

                    b.OpenElement(206, "td");
                    b.AddAttribute(207, "class", "p-2");
                    b.OpenComponent<ValbemexNum<decimal>>(208);
                    b.AddComponentParameter(209, "Name", "numTaxPerFour");
                    b.AddComponentParameter(210, "Caption", (string)localizer["VAT %"]);
                    b.AddComponentParameter(211, "Type", inputType.numeric);
                    b.AddComponentParameter(212, "Paging", paging);
                    b.AddComponentParameter(213, "Style", "width:110px|width:100px");
                    b.AddComponentParameter(214, "Value", bindRow.TAX4_PER);
                    b.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX4_PER = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(217);
                    b.AddComponentParameter(218, "Name", "numTaxPerFour");
                    b.AddComponentParameter(219, "Caption", (string)localizer["A.VAT %"]);
                    b.AddComponentParameter(220, "Type", inputType.numeric);
                    b.AddComponentParameter(221, "Paging", paging);
                    b.AddComponentParameter(222, "Style", "width:110px|width:100px");
                    b.AddComponentParameter(223, "Value", bindRow.TAX5_PER);
                    b.AddComponentParameter(224, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.TAX5_PER = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(226);
                    b.AddComponentParameter(227, "Name", "numADD_PER");
                    b.AddComponentParameter(228, "Caption", (string)localizer["Add"] + "+ (%)");
                    b.AddComponentParameter(229, "Type", inputType.numeric);
                    b.AddComponentParameter(230, "Paging", paging);
                    b.AddComponentParameter(231, "Style", "width:110px|width:100px");
                    b.AddComponentParameter(232, "Value", bindRow.ADD_PER);
                    b.AddComponentParameter(233, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.ADD_PER = v; }));
                    b.CloseComponent();
                    b.OpenComponent<ValbemexNum<decimal>>(235);
                    b.AddComponentParameter(236, "Name", "numLESS_PER");
                    b.AddComponentParameter(237, "Caption", (string)localizer["Less"] + "- (%)");
                    b.AddComponentParameter(238, "Type", inputType.numeric);
                    b.AddComponentParameter(239, "Paging", paging);
                    b.AddComponentParameter(240, "Style", "width:110px|width:100px");
                    b.AddComponentParameter(241, "Value", bindRow.LESS_PER);
                    b.AddComponentParameter(242, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.LESS_PER = v; }));
                    b.CloseComponent();
                    b.CloseElement();

                    b.OpenElement(244, "td");
                    b.AddAttribute(245, "class", "p-2");
                    b.OpenComponent<ValbemexNum<decimal>>(246);
                    b.AddComponentParameter(247, "Name", "numAUTO_QTY2");
                    b.AddComponentParameter(248, "Caption", (string)localizer["Weight"] + "/" + (string)localizer["Meter"]);
                    b.AddComponentParameter(249, "Type", inputType.numeric);
                    b.AddComponentParameter(250, "Paging", paging);
                    b.AddComponentParameter(251, "Style", "width:110px|width:130px");
                    b.AddComponentParameter(252, "Value", bindRow.AUTO_QTY2);
                    b.AddComponentParameter(253, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => { bindRow.AUTO_QTY2 = v; }));
                    b.CloseComponent();
                    // Empty spacer of fixed height that pushes the Active checkbox down.
                    b.AddMarkupContent(254, "<div style=\"height:84px;\"></div>");
                    b.OpenComponent<ValbemexChkB>(255);
                    b.AddComponentParameter(256, "Name", "chkIS_ACTIVE");
                    b.AddComponentParameter(257, "Caption", (string)localizer["Active"]);
                    b.AddComponentParameter(258, "FormControls", formControls);
                    b.AddComponentParameter(259, "Paging", paging);
                    b.AddComponentParameter(260, "Style", "width:110px|width:35px; height:38px;margin:0");
                    b.AddComponentParameter(261, "Value", bindRow.IS_ACTIVE);
                    b.AddComponentParameter(262, "ValueChanged", EventCallback.Factory.Create<bool>(this, v => { bindRow.IS_ACTIVE = v; }));
                    b.CloseComponent();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();

                    // The detail grid edits opening stock cell by cell. Each cell edit calls
                    // cellValidated to recompute AMOUNT, and the footer shows sums. MinRowRequire
                    // 0 lets the grid be empty, and SaveClick then adds one blank row itself.
                    b.OpenComponent<DataGridComponent<M_ITEM_OPEN_STOCK>>(264);
                    b.AddComponentParameter(265, "Name", "detGrid");
                    b.AddComponentParameter(266, "DataItems", detailRows);
                    b.AddComponentParameter(267, "Columns", detColumns);
                    b.AddComponentParameter(268, "Height", detailHeight.ToString() + "px");
                    b.AddComponentParameter(269, "Searching", false);
                    b.AddComponentParameter(270, "Ordering", false);
                    b.AddComponentParameter(271, "CellValidated", EventCallback.Factory.Create<sColumnEventArg>(this, cellValidated));
                    b.AddComponentParameter(272, "FooterVisible", true);
                    b.AddComponentParameter(273, "EditAt", rowEditAt.Cell);
                    b.AddComponentParameter(274, "GVStatus", GridViewStatus.All);
                    b.AddComponentParameter(275, "MinRowRequire", 0);
                    b.AddComponentParameter(276, "Paging", paging);
                    b.CloseComponent();
                }));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs before the first render, so the pager name and the localized title are set before
        /// the form is drawn.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "itemmst";
            title = localizer["Item Master"];
            base.OnInitialized();
        }

        /// <summary>
        /// Loads all lookup lists one after another, then the ID list for paging. It must finish
        /// before the detail columns are built, because those columns point at deptList, uomList
        /// and icompList.
        /// </summary>
        private async Task LoadData()
        {
            grpList = await _dbInvtLst.GetItemGroupList(lOnlyActive: true);
            icompList = await _dbInvtLst.GetItemCompanyList();
            uomList = await _dbInvtLst.GetUOMList();
            taxList = await _dbInvtLst.GetTaxList();
            deptList = await _dbAccLst.GetDepartmentList(0);
            sTypeList = await _dbCmnLst.GetStdList(lCardName: "SUPPLY_TYPE");
            // Example: an empty company list gives Count 0, so lNotUseExpire becomes true and all
            // company and batch inputs are hidden.
            lNotUseExpire = icompList.Count < 1;
            // Gets every item ID with no ORDER BY, so the page order is whatever order the
            // database returns.
            dataItems = await _db.GetDataAsync<int>("SELECT M.ID FROM @YEAR.M_ITEM M");
        }

        /// <summary>
        /// JS interop is only available after rendering, so the browser size and all data are
        /// fetched here, once, on the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                loading = true;
                int[] aS = await js.InvokeAsync<int[]>("getBrowserDimension");
                // The first element of the JS result sets both heights. Example: 900 gives a
                // search grid of 490px and a detail grid of 350px.
                screenHeight = aS[0] - 410;
                detailHeight = aS[0] - 550;
                await LoadData();

                // Columns are added to the existing lists, not replaced, so the grids already
                // handed these lists see the new columns.
                columns.AddRange(new[]
                {
                    new DGColumn() { Name = "ITEM_CODE", Width = "80px", Caption = localizer["Code"], InputType = inputType.numeric },
                    new DGColumn() { Name = "ITEM_NAME", Width = "350px", Caption = localizer["Item Name"] },
                    new DGColumn() { Name = "ITEM_GROUP", Width = "300px", Caption = localizer["Item Category"] },
                    new DGColumn() { Name = "ITEM_COMPANY", Width = "300px", Caption = localizer["Company"] },
                    new DGColumn() { Name = "HSN_CODE", Width = "120px", Caption = localizer["HSN Code"] }
                });

                // Built after LoadData on purpose: the combo columns take deptList and uomList as
                // their data sources, and those lists only hold data once it has been loaded.
                detColumns.AddRange(new[]
                {
                    new DGColumn() { Name = "DEPT_ID", Caption = localizer["Stock Department"], Width = "250px", InputType = inputType.combo, DataSource=deptList, ValueMember="ID", DisplayMember="DEPARTMENT" },
                    new DGColumn() { Name = "OPEN_QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.numeric,Format="N0", FooterText="SUM" },
                    new DGColumn() { Name = "OPEN_QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.numeric,Format="N3", FooterText="SUM" },
                    new DGColumn() { Name = "RATE", Caption = localizer["Rate"], InputType = inputType.numeric,Format="N2" },
                    new DGColumn() { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType = inputType.combo, DataSource=uomList, ValueMember="ID", DisplayMember="U_NAME" },
                    new DGColumn() { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.numeric,Format="N2",FooterText="SUM" }
                });
                // Batch number, manufacturing and expiry dates, and item company become detail
                // columns only when item companies exist.
                if (!lNotUseExpire)
                {
                    detColumns.AddRange(new[]
                    {
                        new DGColumn() { Name = "ITEM_BATCH_NO", Width = "200px", Caption = localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."], MaxLength=30 },
                    new DGColumn() { Name = "MFG_DATE", Caption = localizer["Mfg.Date"], Width = "160px", InputType = inputType.tdate, Format="dd-MM-yyyy" },
                    new DGColumn() { Name = "EXP_DATE", Caption = localizer["Exp.Date"], Width = "160px", InputType = inputType.tdate, Format="dd-MM-yyyy" },
                    new DGColumn() { Name = "ITEM_COMP_ID", Caption = localizer["Item"] + " "  + localizer["Company"], Width = "250px", InputType = inputType.combo,DataSource=icompList,ValueMember="ID", DisplayMember="COMP_NAME" }
                    });
                }
                if (dataItems.Count > 0)
                {
                    // A first element above zero makes PageChange treat it as a page number.
                    // Example: IDs [3, 7, 9] give {3, 9}, so page 3 maps to dataItems[2] and item
                    // 9 is shown.
                    int[] pageArr = { dataItems.Count, dataItems[dataItems.Count - 1] };
                    PageChange(pageArr);
                }
                loading = false;
                // Needed because finishing OnAfterRenderAsync does not trigger another render by
                // itself.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Starts a new item. bindRow is blanked by copying in a fresh M_ITEM, and the rows shown
        /// so far go into curr_det. ITEM_CODE is set to the highest existing code plus one, so a
        /// maximum of 41 proposes 42. If the blank row's ID is below 1, SaveClick allocates a new
        /// ID.
        /// </summary>
        private async void AddClick()
        {
            _db.CopyClassValue<M_ITEM>(bindRow, new M_ITEM());
            curr_det = _db.CopyClass<M_ITEM_OPEN_STOCK>(detailRows);
            detailRows.Clear();
            int? nMax = await _db.ExecScalerAsync<int?>("SELECT MAX(ITEM_CODE) FROM @YEAR.[M_ITEM]");
            bindRow.ITEM_CODE = nMax.toInteger() + 1;
            StateHasChanged();
        }

        /// <summary>
        /// Snapshots the item and its rows before editing, for CancelClick to restore and for
        /// SaveClick to pass to GetUpdateSql as the old values.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue<M_ITEM>(currRow, bindRow);
            curr_det = _db.CopyClass<M_ITEM_OPEN_STOCK>(detailRows);
        }

        /// <summary>
        /// Recomputes a stock row's AMOUNT after a quantity, rate or Rate On cell changes. Edits to
        /// other columns leave AMOUNT alone.
        /// </summary>
        private void cellValidated(sColumnEventArg e)
        {
            if (!(e.Row is M_ITEM_OPEN_STOCK row)) { return; }
            if (e.Column.Name == "OPEN_QTY1" || e.Column.Name == "OPEN_QTY2" || e.Column.Name == "OPEN_QTY3" || e.Column.Name == "RATE" || e.Column.Name == "RATE_ON")
            {
                // The unit type of the row's Rate On unit picks the quantity to multiply. Type 2
                // uses OPEN_QTY2, type 3 uses OPEN_QTY3, and any other type, or an unknown unit,
                // uses OPEN_QTY1. Example: type 2, OPEN_QTY2 2.5 and RATE 100 give AMOUNT 250.
                var uom = uomList.Find(x => x.ID == row.RATE_ON);
                if (uom != null)
                {
                    if (uom.U_TYPE_ID == 2)
                    {
                        row.AMOUNT = (row.OPEN_QTY2 * row.RATE);
                    }
                    else if (uom.U_TYPE_ID == 3)
                    {
                        row.AMOUNT = (row.OPEN_QTY3 * row.RATE);
                    }
                    else
                    {
                        row.AMOUNT = (row.OPEN_QTY1 * row.RATE);
                    }
                }
                else
                {
                    row.AMOUNT = (row.OPEN_QTY1 * row.RATE);
                }

            }
        }

        /// <summary>
        /// Receives the M_TAX selected in the tax combo and copies its five percentages into
        /// bindRow. A null selection leaves the current percentages as they are.
        /// </summary>
        private void taxChanged(object row)
        {
            if (row == null) { return; }
            M_TAX o = row as M_TAX;
            bindRow.TAX1_PER = o.TAX1_PER;
            bindRow.TAX2_PER = o.TAX2_PER;
            bindRow.TAX3_PER = o.TAX3_PER;
            bindRow.TAX4_PER = o.TAX4_PER;
            bindRow.TAX5_PER = o.TAX5_PER;
        }

        /// <summary>
        /// Validates, prepares and writes the current item in one batch. A duplicate-name check
        /// runs unless the action was a delete. The header gets a new ID if needed, zero-quantity
        /// rows are dropped, one stock-balance call is queued per remaining row, net rates are
        /// derived, and the batch runs. On success it updates the pager list and reloads the item.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();
                // The name check is skipped for a blank name and for deletes, since deleting an
                // item should not fail on its own name.
                if (!bindRow.ITEM_NAME!.isEmpty() && paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // Looks for another item, excluding this ID, with the same name. Any ID above
                    // 0 counts as a duplicate and is recorded under the key txtItemName.
                    int nCt = await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM WHERE ID != {bindRow.ID} AND ITEM_NAME = {bindRow.ITEM_NAME.toSql()}");
                    if (nCt > 0)
                    { error.Add("txtItemName", string.Format(localizer["{0} {1} already exists!"], localizer["Name"], "'" + bindRow.ITEM_NAME + "'")); }
                }

                // The batch is built and run only when the list returned by paging.IsValid for
                // these errors is empty.
                if (paging.IsValid(error).Count == 0)
                {
                    if (bindRow.ID < 1)
                    {
                        // The new ID is cast to short before it is stored in bindRow.ID.
                        bindRow.ID = (short)await _db.GetNewIDAsync("M_ITEM", "ID");
                    }

                    // Keeps only rows whose three quantities add up to a non-zero total. Example:
                    // 0, 0, 0 is dropped, and so is 5, -5, 0, because its sum is zero.
                    detailRows = detailRows.FindAll(x => ((decimal)x.OPEN_QTY1 + x.OPEN_QTY2 + x.OPEN_QTY3) != 0);
                    if (detailRows.Count < 1)
                    { detailRows.Add(new M_ITEM_OPEN_STOCK()); }
                    StringBuilder builder = new StringBuilder();
                    foreach (var item in detailRows)
                    {
                        // Every row is tied to the header's ID here, which for a new item is the
                        // ID just allocated.
                        item.ITEM_ID = bindRow.ID;
                        if (lNotUseExpire)
                        {
                            // In this mode every row adds the same call with company 0 and a null
                            // batch, so three rows produce three identical lines.
                            builder.AppendLine($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {bindRow.ID.toSql("N")}, 0, null;");
                        }
                        else
                        {
                            // A row with no company of its own takes the company chosen on the
                            // item header.
                            if (item.ITEM_COMP_ID < 1)
                            {
                                item.ITEM_COMP_ID = bindRow.ITEM_COMP_ID;
                            }

                            builder.AppendLine(
                            $"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {bindRow.ID.toSql("N")}, {item.ITEM_COMP_ID.toSql("N")}, {item.ITEM_BATCH_NO.toSql()};");
                        }


                    }

                    // The divisor is 100 plus all five percentages. Example: CGST 9 and SGST 9
                    // with the rest 0 give 118, so a GST_BUY_RATE of 118 becomes a BUY_RATE of
                    // 100.00.
                    decimal extra = bindRow.TAX1_PER + bindRow.TAX2_PER + bindRow.TAX3_PER + bindRow.TAX4_PER + bindRow.TAX5_PER + 100;

                    bindRow.BUY_RATE = Math.Round((bindRow.GST_BUY_RATE / extra) * 100, 2);
                    bindRow.SALE_RATE = Math.Round((bindRow.GST_SALE_RATE / extra) * 100, 2);
                    // Beging opens a batch, AddSql queues statements into it, and End runs them
                    // and returns a message that is empty when the batch succeeded.
                    _db.Beging();
                    // PageLastStatus and the before-image currRow are passed so the generated
                    // statement matches the action taken.
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ITEM]", paging.PageLastStatus, bindRow, currRow));

                    // The rows are handed over with curr_det as their previous state, in the same
                    // way as the header.
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[M_ITEM_OPEN_STOCK]", paging.PageLastStatus, detailRows, curr_det));

                    string sStkBal = builder.ToString();
                    // The stock-balance calls are queued last, after the item and its rows have
                    // been written.
                    if (!sStkBal.isEmpty())
                    { _db.AddSql(sStkBal); }


                    string sMsg = await _db.End();

                    if (sMsg.isEmpty())
                    {
                        // Keeps the pager list in step: a new ID is appended at the end, and a
                        // deleted ID is removed.
                        if (paging.PageLastStatus == AEDVStatus.Add)
                        { dataItems.Add(bindRow.ID); }
                        else if (paging.PageLastStatus == AEDVStatus.Delete)
                        { dataItems.Remove(bindRow.ID); }
                        // The status enum is turned into text and localized, so the message names
                        // the action that was completed.
                        tSrv.ShowSuccess($"{localizer["Item"]} {localizer[paging.PageLastStatus.toString()]} {localizer["Successfully..."]}");
                        // The saved item is read back, so the next edit knows the keys its new
                        // opening-stock rows were given.
                        PageChange(new[] { 0, 0, bindRow.ID });
                        paging.PageStatus = AEDVStatus.None;
                    }
                    else
                    {
                        tSrv.ShowError("Item Master: " + sMsg);
                    }
                }
                else
                {
                    // Joins the errors into a numbered list, one per line, such as "1. ..." then
                    // "2. ...".
                    int n = 1;
                    string sErr = "";
                    foreach (var item in error)
                    { sErr += n++ + ". " + item.Value + Environment.NewLine; }
                    tSrv.ShowError(sErr);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any exception raised while building or running the save is shown as an error
                // toast, and loading is cleared.
                tSrv.ShowError("Item Master: " + ex.Message);
                loading = false;
            }
        }

        /// <summary>
        /// Only an edit needs restoring, the item from currRow and its rows from curr_det. An add
        /// is abandoned by leaving status None.
        /// </summary>
        private void CancelClick()
        {
            if (paging.PageStatus == AEDVStatus.Edit)
            {
                // Copies values into the existing bindRow object so the form keeps its model.
                // detailRows gets a fresh copy, which leaves curr_det untouched for a later
                // cancel.
                _db.CopyClassValue<M_ITEM>(bindRow, currRow);
                detailRows = _db.CopyClass<M_ITEM_OPEN_STOCK>(curr_det);
            }
            paging.PageStatus = AEDVStatus.None;
            StateHasChanged();
        }

        /// <summary>
        /// Fetches the item list for the search grid only while it is empty, so later searches
        /// reuse the first result.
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
        /// Passes {0, 0, ID}, the form PageChange reads as a direct item ID rather than a page
        /// number.
        /// </summary>
        private void onSearchRowClick(sRowEventArg e)
        {
            if (e.Row == null) { return; }
            PageChange(new[] { 0, 0, ((M_ITEM)e.Row).ID });
        }

        /// <summary>
        /// Loads one item and its opening-stock rows into the form. Two input shapes are accepted.
        /// A first element of 0 with a third element present means that third element is the ID.
        /// Any other array treats the first element as a 1-based page number. Example: {2} with IDs
        /// [3, 7, 9] loads item 7.
        /// </summary>
        async void PageChange(int[] aPage)
        {
            if (dataItems == null) { return; }
            int Id = 0;
            if (aPage[0] == 0 && aPage.Length > 2)
            {
                Id = aPage[2];
            }
            else
            {
                Id = dataItems[aPage[0] - 1];
            }

            string sSql = $"SELECT * FROM @YEAR.M_ITEM WHERE ID = {Id}";
            List<M_ITEM> arr = await _db.GetDataAsync<M_ITEM>(sSql);
            // An ID that matches no row blanks the form by copying in a new M_ITEM. Copying into
            // bindRow, rather than replacing it, keeps the EditForm model the same object.
            _db.CopyClassValue<M_ITEM>(bindRow, arr != null && arr.Count > 0 ? arr[0] : new M_ITEM());

            sSql = $"SELECT * FROM @YEAR.M_ITEM_OPEN_STOCK WHERE ITEM_ID = {Id}";
            // detailRows is replaced with the rows just read, so the grid shows exactly the stored
            // opening stock for this item.
            detailRows = await _db.GetDataAsync<M_ITEM_OPEN_STOCK>(sSql);
            StateHasChanged();

        }

        /// <summary>
        /// Empties the page's lists and grid column lists when the component is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            #region Dispose page
            grpList.Clear(); uomList.Clear(); itemViewRows.Clear(); taxList.Clear();
            dataItems.Clear(); formControls.Clear(); icompList.Clear(); deptList.Clear();
            itemViewRows.Clear(); detailRows.Clear(); curr_det.Clear(); columns.Clear(); detColumns.Clear();
            GC.SuppressFinalize(this);
            #endregion Dispose page
        }
        #endregion
    }
}
