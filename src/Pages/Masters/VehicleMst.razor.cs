/*
 * Shows a paged grid of vehicle records and a modal form to add, edit or delete one, and keeps the
 * grid's in-memory list in step with each save. After the first render it loads the vehicle types,
 * the transport and driver accounts and the vehicle rows, then builds the grid columns and
 * re-renders. A grid click sets EntryStatus and editRow, which makes the modal render. The Save
 * button passes editRow and vehicleRow to UpdateAutoAsync and then patches dataItems, while Cancel
 * or the close button returns to View and, after an edit, copies vehicleRow back into editRow.
 * EntryStatus, editRow and vehicleRow are shared by every handler, so a grid click must come
 * before SaveData or CloseModel for them to hold the intended row.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;

namespace zenlaFen.Pages.Masters;

/// <summary>
/// Served at /vehiclemst; OnInitialized gives the pager the same name as its PageName.
/// </summary>
[Route("/vehiclemst")]
public class VehicleMst : ComponentBase
{
    /// <summary>
    /// Lays out a form titled by title and 850px wide, with the pager in its Pagination slot and
    /// the grid plus the entry modal in its ChildContent. The pager and the grid get the same
    /// dataItems list and the same paging object. A page change goes from the pager through
    /// PageChange into CurrPage, which is then passed to the grid. The modal exists in the tree
    /// only while EntryStatus is not View.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<valbemexBlazor.Controls.ValbemexForm>(0);
        __builder.AddComponentParameter(1, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(title)); __builder.AddComponentParameter(2, "Width", "850px"); __builder.AddAttribute(3, "Pagination", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
        __builder2.OpenComponent<valbemexBlazor.Controls.Pagination<zenlaFen.Model.M_VEHICLE>>(4);
        // The pager hides its info text and reports page changes as an int array, which PageChange
        // reduces to its first entry.
        __builder2.AddComponentParameter(5, "DataItems", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.M_VEHICLE>>(dataItems)); __builder2.AddComponentParameter(6, "Paging", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.DGPaging>(paging)); __builder2.AddComponentParameter(7, "ShowInfo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false)); __builder2.AddComponentParameter(8, "GVStatus", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(valbemexBlazor.Controls.GridViewStatus.single_click_Expedit)); __builder2.AddComponentParameter(9, "onPageChange", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int32[]>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32[]>((object)this, PageChange)));
        __builder2.CloseComponent();
        })); __builder.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
        __builder2.OpenComponent<valbemexBlazor.Controls.DataGridComponent<zenlaFen.Model.M_VEHICLE>>(11);
        // The grid's add, edit and delete callbacks go to AddClick, EditClick and DeleteClick.
        // Because each callback is created with this component as its receiver, the component
        // re-renders after the handler runs, and that re-render shows the modal. The columns list
        // stays empty until the first-render load fills it.
        __builder2.AddComponentParameter(12, "DataItems", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.M_VEHICLE>>(dataItems)); __builder2.AddComponentParameter(13, "Columns", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>(columns)); __builder2.AddComponentParameter(14, "GVStatus", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(valbemexBlazor.Controls.GridViewStatus.single_click_Expedit)); __builder2.AddComponentParameter(15, "OrderColumns", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("2:asc")); __builder2.AddComponentParameter(16, "GridPaging", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.DGPaging>(paging)); __builder2.AddComponentParameter(17, "CurrentPageNo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(CurrPage)); __builder2.AddComponentParameter(18, "onAddClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<valbemexBlazor.Controls.sRowEventArg>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>((object)this, AddClick))); __builder2.AddComponentParameter(19, "onEditClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<valbemexBlazor.Controls.sRowEventArg>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>((object)this, EditClick))); __builder2.AddComponentParameter(20, "onDeleteClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<valbemexBlazor.Controls.sRowEventArg>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<valbemexBlazor.Controls.sRowEventArg>((object)this, DeleteClick)));
        __builder2.CloseComponent();
        // The modal is shown by plain markup with display:block rather than by a script call, so
        // setting EntryStatus back to View is enough to remove it.
        if (EntryStatus != valbemexBlazor.Controls.AEDVStatus.View) {
        __builder2.OpenElement(21, "div");
        __builder2.AddAttribute(22, "class", "modal"); __builder2.AddAttribute(23, "tabindex", "-1"); __builder2.AddAttribute(24, "style", "display:block;");
        __builder2.OpenElement(25, "div");
        __builder2.AddAttribute(26, "class", "modal-dialog");
        __builder2.OpenElement(27, "div");
        __builder2.AddAttribute(28, "class", "modal-content"); __builder2.AddAttribute(29, "style", "width:450px;");
        __builder2.OpenElement(30, "div");
        __builder2.AddAttribute(31, "class", "modal-header"); __builder2.AddAttribute(32, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
        __builder2.OpenElement(33, "h5");
        __builder2.AddAttribute(34, "class", "modal-title");
        __builder2.AddContent(35, title);
        __builder2.CloseElement();
        __builder2.AddMarkupContent(36, "\r\n                            ");
        __builder2.OpenElement(37, "button");
        // The header's close button calls CloseModel, the same handler as the footer's Cancel
        // button, so both ways of leaving behave the same.
        __builder2.AddAttribute(38, "type", "button"); __builder2.AddAttribute(39, "class", "btn-close"); __builder2.AddAttribute(40, "data-bs-dismiss", "modal"); __builder2.AddAttribute(41, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CloseModel)); __builder2.AddAttribute(42, "aria-label", "Close");
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(43, "\r\n                        ");
        __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(44);
        // The form is bound to whichever object editRow holds at render time. Every field below
        // writes its new value straight into an editRow property through ValueChanged, so editRow
        // already holds the typed values when Save is pressed.
        __builder2.AddComponentParameter(45, "Model", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(editRow)); __builder2.AddComponentParameter(46, "style", "margin:10px");
        __builder2.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(48);
        // Every input has Disabled bound to EntryStatus == Delete. In the delete dialog the row's
        // values are shown read-only, and in Add and Edit they can be changed.
        __builder3.AddComponentParameter(49, "Name", "txtVEHICLE_NAME"); __builder3.AddComponentParameter(50, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Vehicle"])); __builder3.AddComponentParameter(51, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:200px")); __builder3.AddComponentParameter(52, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder3.AddComponentParameter(53, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(54, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editRow.VEHICLE_NAME)); __builder3.AddComponentParameter(55, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.VEHICLE_NAME = __value, editRow.VEHICLE_NAME))));
        __builder3.CloseComponent();
        __builder3.AddMarkupContent(56, "\r\n                            ");
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexText>(57);
        __builder3.AddComponentParameter(58, "Name", "txtVEHICLE_NO"); __builder3.AddComponentParameter(59, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Vehicle No."])); __builder3.AddComponentParameter(60, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:200px")); __builder3.AddComponentParameter(61, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder3.AddComponentParameter(62, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(63, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(editRow.VEHICLE_NO)); __builder3.AddComponentParameter(64, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.VEHICLE_NO = __value, editRow.VEHICLE_NO))));
        __builder3.CloseComponent();
        __builder3.AddMarkupContent(65, "\r\n                            ");
        // The type combo lists vtypeList, stores the chosen STD_ID as a byte in VEHICLE_TYPE and
        // shows STD_VALUE as its text.
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Byte, valbemexCommon.Model.M_STD_LIST>>(66);
        __builder3.AddComponentParameter(67, "Name", "cmbVEHICLE_TYPE"); __builder3.AddComponentParameter(68, "DataSource", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexCommon.Model.M_STD_LIST>>(vtypeList)); __builder3.AddComponentParameter(69, "FieldValue", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("STD_ID")); __builder3.AddComponentParameter(70, "FieldText", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("STD_VALUE")); __builder3.AddComponentParameter(71, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Type"])); __builder3.AddComponentParameter(72, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:200px")); __builder3.AddComponentParameter(73, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder3.AddComponentParameter(74, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(75, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Byte>(editRow.VEHICLE_TYPE)); __builder3.AddComponentParameter(76, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Byte>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.VEHICLE_TYPE = __value, editRow.VEHICLE_TYPE))));
        __builder3.CloseComponent();
        __builder3.AddMarkupContent(77, "\r\n                            ");
        // The transport and driver combos both list accounts, store the account ID as an Int16 and
        // show ACC_NAME. These two inputs are given no formControls list, while the text boxes,
        // the check box and the buttons are.
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int16, valbemexAccount.Model.AccList>>(78);
        __builder3.AddComponentParameter(79, "Name", "cmbTRANSPORT_ID"); __builder3.AddComponentParameter(80, "DataSource", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>(transportList)); __builder3.AddComponentParameter(81, "FieldValue", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("ID")); __builder3.AddComponentParameter(82, "FieldText", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("ACC_NAME")); __builder3.AddComponentParameter(83, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Transport"])); __builder3.AddComponentParameter(84, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:300px")); __builder3.AddComponentParameter(85, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(86, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int16>(editRow.TRANSPORT_ID)); __builder3.AddComponentParameter(87, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int16>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int16>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.TRANSPORT_ID = __value, editRow.TRANSPORT_ID))));
        __builder3.CloseComponent();
        __builder3.AddMarkupContent(88, "\r\n                            ");
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int16, valbemexAccount.Model.AccList>>(89);
        __builder3.AddComponentParameter(90, "Name", "cmbDRIVER_ID"); __builder3.AddComponentParameter(91, "DataSource", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>(driverList)); __builder3.AddComponentParameter(92, "FieldValue", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("ID")); __builder3.AddComponentParameter(93, "FieldText", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("ACC_NAME")); __builder3.AddComponentParameter(94, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Driver"])); __builder3.AddComponentParameter(95, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:300px")); __builder3.AddComponentParameter(96, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(97, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int16>(editRow.DRIVER_ID)); __builder3.AddComponentParameter(98, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Int16>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int16>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.DRIVER_ID = __value, editRow.DRIVER_ID))));
        __builder3.CloseComponent();
        __builder3.AddMarkupContent(99, "\r\n                            ");
        // The check box binds IS_ACTIVE as a bool in the same two-way way as the text boxes.
        __builder3.OpenComponent<valbemexBlazor.Controls.ValbemexChkB>(100);
        __builder3.AddComponentParameter(101, "Name", "chkIS_ACTIVE"); __builder3.AddComponentParameter(102, "Caption", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(this.localizer["Active"])); __builder3.AddComponentParameter(103, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("width:100px|width:35px; height:38px;margin:0")); __builder3.AddComponentParameter(104, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder3.AddComponentParameter(105, "Disabled", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete)); __builder3.AddComponentParameter(106, "Value", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(editRow.IS_ACTIVE)); __builder3.AddComponentParameter(107, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => editRow.IS_ACTIVE = __value, editRow.IS_ACTIVE))));
        __builder3.CloseComponent();
        })); __builder2.CloseComponent();
        __builder2.AddMarkupContent(108, "\r\n                        ");
        __builder2.OpenElement(109, "div");
        // The footer text is red in Delete mode and yellow otherwise. The color rule is appended
        // to the fixed gradient style by string concatenation.
        __builder2.AddAttribute(110, "class", "modal-footer"); __builder2.AddAttribute(111, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);" + (EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete ? "color:red" : "color:yellow"));
        // Only in Delete mode does a bold, localized AskDelete prompt appear before the buttons,
        // since the same Save button confirms the delete.
        if (EntryStatus == valbemexBlazor.Controls.AEDVStatus.Delete) {
        __builder2.OpenElement(112, "strong");
        __builder2.AddContent(113, localizer["AskDelete"]);
        __builder2.CloseElement();
        }
        __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(114);
        // Save always calls SaveData. Which of add, update or delete it performs is decided there
        // by EntryStatus, not by the button.
        __builder2.AddComponentParameter(115, "Name", "btnSave"); __builder2.AddComponentParameter(116, "onClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, SaveData))); __builder2.AddComponentParameter(117, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder2.AddComponentParameter(118, "CssClass", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("btn bi-check-square-fill")); __builder2.AddComponentParameter(119, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;"));
        __builder2.CloseComponent();
        __builder2.AddMarkupContent(120, "\r\n                            ");
        __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexBtn>(121);
        // Cancel calls CloseModel, which undoes an edit from the snapshot and hides the modal
        // without writing anything.
        __builder2.AddComponentParameter(122, "Name", "btnCancel"); __builder2.AddComponentParameter(123, "onClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, CloseModel))); __builder2.AddComponentParameter(124, "FormControls", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(formControls)); __builder2.AddComponentParameter(125, "CssClass", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("btn bi-x-square-fill")); __builder2.AddComponentParameter(126, "Style", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;"));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.CloseElement();
        }
        })); __builder.CloseComponent();
    }
    /// <summary>
    /// Toast service used by SaveData for its success and error messages.
    /// </summary>
    [Inject] IToastService tSrv { get; set; }
    /// <summary>
    /// Source of the vehicle rows loaded into dataItems.
    /// </summary>
    [Inject] IInventory_Services _dbInvtLst { get; set; }
    /// <summary>
    /// Supplies both the transport and the driver account lists, picked by AccTypes.
    /// </summary>
    [Inject] IAccount_Services _dbAccLst { get; set; }
    /// <summary>
    /// Supplies the vehicle-type list for the type combo.
    /// </summary>
    [Inject] ICommon_Service _dbCmnLst { get; set; }
    /// <summary>
    /// Used for the save, for reading back a new row's key and for the CopyClassValue snapshot
    /// copies between editRow and vehicleRow.
    /// </summary>
    [Inject] ISqlDB _db { get; set; }
    /// <summary>
    /// Gives the localized title, field captions, column headers and toast text.
    /// </summary>
    [Inject]
    IStringLocalizer<Resource> localizer { get; set; }
    /// <summary>
    /// Page number last reported by the pager and passed to the grid as CurrentPageNo. It is 0
    /// until the pager reports a page.
    /// </summary>
    int CurrPage { get; set; }

    /// <summary>
    /// The default is replaced with the localized text in OnInitialized. It then serves as the form
    /// title, the modal header and the prefix of every toast.
    /// </summary>
    string title = "Vehicle";
    /// <summary>
    /// One list instance is shared by all inputs and buttons that are handed it.
    /// </summary>
    List<string> formControls = new();
    /// <summary>
    /// vehicleRow is the second row passed to UpdateAutoAsync and the source that CloseModel
    /// restores from. dataItems backs both grid and pager, and SaveData changes it in place instead
    /// of reloading it.
    /// </summary>
    M_VEHICLE vehicleRow = new(); List<M_VEHICLE> dataItems = new();
    /// <summary>
    /// Filled in ListData. It stays empty until the first render has finished, so the combos start
    /// with no choices.
    /// </summary>
    List<M_STD_LIST> vtypeList= new();
    List<AccList> transportList = new();
    List<AccList> driverList = new();
    /// <summary>
    /// Pages of 15 rows are enabled. PageName is set in OnInitialized, and PageLastStatus is read
    /// to build the success toast.
    /// </summary>
    DGPaging paging = new() { Enabled = true, PageSize = 15 }; List<DGColumn> columns = new();
    /// <summary>
    /// View means no modal. Add, Edit and Delete each show the modal, and Delete also disables its
    /// inputs.
    /// </summary>
    AEDVStatus EntryStatus = AEDVStatus.View;
    /// <summary>
    /// The row bound to the modal form and sent as the new values on save.
    /// </summary>
    M_VEHICLE editRow = new();
    /// <summary>
    /// Runs before the first render, so the pager name and the localized title are in place when
    /// the page is first drawn.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "vehiclemst";
        title = localizer["Vehicle"];
        base.OnInitialized();
    }
    /// <summary>
    /// Loading here instead of in an init method means the first render shows an empty grid, and
    /// the data appears on the render that follows.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The lists are loaded before the columns are added, so both are ready by the time of
            // the one explicit re-render below.
            await ListData();
            columns.AddRange(new[]
             {
                new DGColumn() { Name = "VEHICLE_NAME", Caption=localizer["Vehicle"], Width="150px"},
                new DGColumn() { Name = "VEHICLE_NO", Caption=localizer["Vehicle No."], Width="130px"},
                new DGColumn() { Name = "TRANSPORT_NAME", Caption=localizer["Transport"], Width="200px"},
                new DGColumn() { Name = "DRIVER_NAME", Caption=localizer["Driver"], Width="200px"},
                 new DGColumn() { Name = "IS_ACTIVE", Caption=localizer["Active"], Width="65px", InputType=valbemexBlazor.Controls.inputType.Checked, CellAlignment=valbemexBlazor.Controls.CellAlignment.MiddleCenter},
            });
            // Changes made after a render do not trigger a new render by themselves, so without
            // this call the grid would stay empty until some other event.
            StateHasChanged();
        }
    }
    /// <summary>
    /// The four loads are awaited one after another, and dataItems is assigned last. Each
    /// assignment replaces the list object, so the grid receives the new list on the next render.
    /// </summary>
    private async Task ListData()
    {
        // Vehicle types come from the common standard list under the "VEHICLE_TYPE" key.
        vtypeList = await _dbCmnLst.GetStdList("VEHICLE_TYPE", "", "");
        // Transport and driver lists are both account lists, told apart only by the AccTypes value
        // passed in.
        transportList = await _dbAccLst.GetAccList(AccTypes.TRANSPORT,"",false);
        driverList = await _dbAccLst.GetAccList(AccTypes.DRIVER, "", false);
        dataItems = await _dbInvtLst.GetVehicleList();
    }
    /// <summary>
    /// Only aPage[0] is read; any other entries of the array are ignored.
    /// </summary>
    void PageChange(int[] aPage)
    {
        CurrPage = aPage[0];
        // A re-render passes the new CurrPage to the grid so it shows the chosen page.
        StateHasChanged();
    }
    /// <summary>
    /// Starts a new entry. The next render opens the modal with a blank form bound to a fresh
    /// M_VEHICLE.
    /// </summary>
    void AddClick()
    {
        // Setting Add before replacing editRow is harmless, since nothing renders until the
        // handler returns.
        EntryStatus = AEDVStatus.Add;
        // vehicleRow is not reset here, so in Add mode it still holds whatever the last edit or
        // save left in it.
        editRow = new();
    }
    /// <summary>
    /// Opens the modal on the clicked row and keeps a copy of its values so that CloseModel can
    /// undo any typing on cancel.
    /// </summary>
    void EditClick(sRowEventArg e)
    {
        EntryStatus = AEDVStatus.Edit;
        // The grid's row is cast, not copied, so the form edits the same object the grid shows.
        editRow = (M_VEHICLE)e.Row;
        // Runs after editRow is set to the clicked row, because this call reads editRow.
        // vehicleRow and editRow are both passed to UpdateAutoAsync in SaveData.
        vehicleRow = new();
        _db.CopyClassValue<M_VEHICLE>(vehicleRow, editRow);
    }
    /// <summary>
    /// Opens the modal on the clicked row with all inputs disabled, and Save then deletes it.
    /// </summary>
    void DeleteClick(sRowEventArg e)
    {
        // No copy into vehicleRow is made for delete, so SaveData receives whatever it holds at
        // that moment.
        EntryStatus = AEDVStatus.Delete;
        // As with edit, the form is bound to the grid's own row object.
        editRow = (M_VEHICLE)e.Row;
    }
    /// <summary>
    /// Writes the change, mirrors it in dataItems, shows a toast and closes the modal. On any
    /// exception only the error toast is shown and the modal stays open.
    /// </summary>
    async Task SaveData()
    {
        try
        {
            // EntryStatus selects the operation, editRow carries the new values and vehicleRow is
            // passed as the second row. The table name begins with the @YEAR token.
            await _db.UpdateAutoAsync<M_VEHICLE>("@YEAR.[M_VEHICLE]", EntryStatus, editRow, vehicleRow);
            if (EntryStatus == AEDVStatus.Add)
            {
                // The new key is read back, the newest row of this name and number (not the
                // table's last ID, which another user's add may have taken), so the row can be
                // edited or deleted at once.
                editRow.ID = await _db.ExecScalerAsync<short>("SELECT MAX(ID) FROM @YEAR.[M_VEHICLE] WHERE ISNULL(VEHICLE_NAME,'') = ISNULL(@VEHICLE_NAME,'') AND ISNULL(VEHICLE_NO,'') = ISNULL(@VEHICLE_NO,'')", editRow);
                // The bound object itself is appended. The next AddClick gives editRow a new
                // object, so this row is not reused by a later add.
                dataItems.Add(editRow);
            }
            else if (EntryStatus == AEDVStatus.Edit)
            {
                // vehicleRow is reassigned here to the list's row with the same ID, so after an
                // edit it no longer holds what EditClick copied into it.
                vehicleRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                // The replacement keeps the row's position. For example, if ID 7 sits at index 3,
                // dataItems[3] becomes editRow. If no row has that ID, the list is left as it is.
                if (vehicleRow != null) { int indx = dataItems.IndexOf(vehicleRow); dataItems[indx] = editRow;}
            }
            else if (EntryStatus == AEDVStatus.Delete)
            {
                vehicleRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                // The row is found by ID and then removed by reference. If no row matches, the
                // list is unchanged, yet the success toast is still shown.
                if (vehicleRow != null) { dataItems.Remove(vehicleRow); }
            }
            // The middle word is the localized text for paging.PageLastStatus. Concatenating it
            // with a string turns it into a string key for the localizer.
            tSrv.ShowSuccess(title + " " + localizer[paging.PageLastStatus + ""] + " " + localizer["Successfully..."]);
            // Reached only when every step above succeeded. EntryStatus still holds the mode here,
            // so CloseModel acts on the same mode the save used.
            CloseModel();
        }
        catch (Exception e)
        {
            // The exception text follows the title. Because CloseModel is skipped, the modal stays
            // open with editRow as typed, so the user can retry or cancel.
            tSrv.ShowError(title + ": " + e.Message);
        }
        // Runs after both the success path and the error path, so the grid and the modal reflect
        // the result either way.
        StateHasChanged();
    }
    /// <summary>
    /// Shared by Cancel, the header close button and a successful save.
    /// </summary>
    void CloseModel()
    {
        // A cancelled edit gets the grid row's values back from the snapshot. editRow stays until
        // the next Add, Edit or Delete click replaces it.
        if (EntryStatus == AEDVStatus.Edit) _db.CopyClassValue(editRow, vehicleRow);
        // Returning to View removes the modal on the next render, which the click callback or the
        // call at the end of SaveData triggers.
        EntryStatus = AEDVStatus.View;
    }
}
