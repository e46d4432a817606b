/*
 * Blazor page that lists units of measurement in a paged grid and edits them in a modal dialog
 * built by hand in BuildRenderTree. After the first render, ListData loads the units, GST UQC
 * codes and unit types, and the grid columns are added. The grid's Add, Edit and Delete clicks set
 * EntryStatus and editRow, and any status other than None makes the modal render. For Edit, the
 * grid row object itself is the form model and uomRow holds its earlier values. SaveData checks
 * the in-memory list, writes through _db, updates dataItems to match and then calls CloseModel,
 * which sets EntryStatus back to None so the modal is no longer rendered.
 */
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Masters
{
    /// <summary>
    /// Reached at /uom. OnInitialized gives paging.PageName the same text, "uom".
    /// </summary>
    [Route("/uom")]
    public class UOMMst : ComponentBase
    {

        [Inject] private IToastService? tSrv { get; set; }
        [Inject] IInventory_Services _dbInvtLst { get; set; } = null!;
        [Inject] ICommon_Service _dbCmnLst { get; set; } = null!;
        [Inject] ISqlDB _db { get; set; } = null!;
        [Inject] IStringLocalizer<Resource> localizer { get; set; } = null!;

        /// <summary>
        /// Starts as an English literal and is replaced by the localized text in OnInitialized,
        /// before the first render uses it as the page and modal title.
        /// </summary>
        string title = "Unit of Measurement";
        /// <summary>
        /// The same list instance is passed to every input control and to both modal buttons.
        /// </summary>
        List<string> formControls = new();

        /// <summary>
        /// Holds the field values of the row being edited, as taken in EditClick. CloseModel copies
        /// them back on cancel, and UpdateAutoAsync receives it beside editRow.
        /// </summary>
        M_UOM uomRow = new();
        /// <summary>
        /// The list shown in the Parent Unit combo. EditClick points it at a filtered copy, and
        /// CloseModel points it back at allPUOMList.
        /// </summary>
        List<M_UOM> pUOMList = new();
        /// <summary>
        /// ListData assigns this and pUOMList from one call, so both refer to the same list object
        /// until EditClick reassigns pUOMList.
        /// </summary>
        List<M_UOM> allPUOMList = new();
        List<M_GST_UQC> itemUQCList = new();
        List<M_STD_LIST> uTypeList = new();

        /// <summary>
        /// Rows shown in the grid and pager. SaveData also searches it for duplicates and child
        /// units and adds or removes rows after a save, so it stays in step with the table without
        /// a reload.
        /// </summary>
        List<M_UOM> dataItems = new();
        /// <summary>
        /// One paging object is shared by the pager and the grid, so both use the same page size of
        /// 14.
        /// </summary>
        DGPaging paging = new() { Enabled = true, PageSize = 14 };
        /// <summary>
        /// Empty until the first render finishes, when OnAfterRenderAsync fills it.
        /// </summary>
        List<DGColumn> columns = new();

        /// <summary>
        /// Set by PageChange from the pager and passed to the grid as CurrentPageNo.
        /// </summary>
        int CurrPage { get; set; }

        /// <summary>
        /// Sequence numbers are fixed constants at each call, as Blazor's diffing needs to match
        /// frames between renders. The form controls use 48–130 and the modal resumes at 132, so
        /// each number names one call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page-navigation fragment passed to ValbemexForm. Its onPageChange raises PageChange
            // with an int array whose first item is the new page.
            RenderFragment pagination = pager =>
            {
                pager.OpenComponent<Pagination<M_UOM>>(4);
                pager.AddComponentParameter(5, "DataItems", dataItems);
                pager.AddComponentParameter(6, "Paging", paging);
                pager.AddComponentParameter(7, "ShowInfo", false);
                pager.AddComponentParameter(8, "GVStatus", GridViewStatus.View);
                pager.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                pager.CloseComponent();
            };

            // The EditContext argument is not used. Each control reads its Value from editRow and
            // writes back through ValueChanged, so typing changes editRow at once, which in Edit
            // mode is the grid's own row object.
            RenderFragment<EditContext> formContent = context => form =>
            {
                form.OpenComponent<ValbemexText>(48);
                form.AddComponentParameter(49, "Name", "txtU_CODE");
                form.AddComponentParameter(50, "Caption", localizer["Code"].Value);
                form.AddComponentParameter(51, "Style", "width:100px|width:100px");
                form.AddComponentParameter(52, "FormControls", formControls);
                // Every control that gets this check stays visible but read-only in Delete mode,
                // so the user sees the row that is about to be deleted.
                form.AddComponentParameter(53, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(54, "Value", editRow.U_CODE);
                form.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.U_CODE = value));
                form.CloseComponent();

                form.OpenComponent<ValbemexText>(57);
                form.AddComponentParameter(58, "Name", "txtU_NAME");
                form.AddComponentParameter(59, "Caption", localizer["Name"].Value);
                form.AddComponentParameter(60, "Style", "width:100px|width:200px");
                form.AddComponentParameter(61, "FormControls", formControls);
                form.AddComponentParameter(62, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(63, "Value", editRow.U_NAME);
                form.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.U_NAME = value));
                form.CloseComponent();

                // Two callbacks: ValueChanged stores the chosen STD_ID in U_TYPE_ID, and
                // ItemChanged passes the whole M_STD_LIST row to unitTypeChanged, which keeps
                // U_TYPE_NAME in step for the grid.
                form.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(66);
                form.AddComponentParameter(67, "Name", "cmbUType");
                form.AddComponentParameter(68, "DataSource", uTypeList);
                form.AddComponentParameter(69, "FieldValue", "STD_ID");
                form.AddComponentParameter(70, "FieldText", "STD_VALUE");
                form.AddComponentParameter(71, "Caption", localizer["Unit Type"].Value);
                form.AddComponentParameter(72, "Style", "width:100px|width:200px");
                form.AddComponentParameter(73, "FormControls", formControls);
                form.AddComponentParameter(74, "ItemChanged", EventCallback.Factory.Create<object>(this, unitTypeChanged));
                form.AddComponentParameter(75, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(76, "Value", editRow.U_TYPE_ID);
                form.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => editRow.U_TYPE_ID = value));
                form.CloseComponent();

                // Filled from pUOMList. While editing, that list leaves out the row being edited,
                // so a unit cannot be chosen as its own parent.
                form.OpenComponent<ValbemexCombo<short, M_UOM>>(79);
                form.AddComponentParameter(80, "Name", "cmbPUnitId");
                form.AddComponentParameter(81, "DataSource", pUOMList);
                form.AddComponentParameter(82, "FieldValue", "ID");
                form.AddComponentParameter(83, "FieldText", "U_NAME");
                form.AddComponentParameter(84, "Caption", localizer["Parent Unit"].Value);
                form.AddComponentParameter(85, "Style", "width:100px|width:200px");
                form.AddComponentParameter(86, "FormControls", formControls);
                form.AddComponentParameter(87, "ItemChanged", EventCallback.Factory.Create<object>(this, parentUnitChanged));
                form.AddComponentParameter(88, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(89, "Value", editRow.P_UNIT_ID);
                form.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<short>(this, value => editRow.P_UNIT_ID = value));
                form.CloseComponent();

                // Decimal input shown with four decimal places ("N4"), bound to P_UNIT_QTY.
                form.OpenComponent<ValbemexNum<decimal>>(92);
                form.AddComponentParameter(93, "Name", "txtP_UNIT_QTY");
                form.AddComponentParameter(94, "Caption", localizer["P.U.Qty"].Value);
                form.AddComponentParameter(95, "Style", "width:100px|width:130px");
                form.AddComponentParameter(96, "Format", "N4");
                form.AddComponentParameter(97, "FormControls", formControls);
                form.AddComponentParameter(98, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(99, "Value", editRow.P_UNIT_QTY);
                form.AddComponentParameter(100, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => editRow.P_UNIT_QTY = value));
                form.CloseComponent();

                form.OpenComponent<ValbemexCombo<byte, M_GST_UQC>>(102);
                form.AddComponentParameter(103, "Name", "cmbUQC_ID");
                form.AddComponentParameter(104, "DataSource", itemUQCList);
                form.AddComponentParameter(105, "FieldValue", "ID");
                form.AddComponentParameter(106, "FieldText", "CODE_NAME");
                form.AddComponentParameter(107, "Caption", localizer["UQC"].Value);
                form.AddComponentParameter(108, "Style", "width:125px|width:200px");
                form.AddComponentParameter(109, "FormControls", formControls);
                form.AddComponentParameter(110, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(111, "Value", editRow.UQC_ID);
                form.AddComponentParameter(112, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => editRow.UQC_ID = value));
                form.CloseComponent();

                // Byte-typed integer input for NO_OF_DECIMAL, so values are limited to the byte
                // range 0–255.
                form.OpenComponent<ValbemexNum<byte>>(114);
                form.AddComponentParameter(115, "Name", "numNO_OF_DECIMAL");
                form.AddComponentParameter(116, "Caption", localizer["No. of Decimal"].Value);
                form.AddComponentParameter(117, "Type", inputType.Integer);
                form.AddComponentParameter(118, "Paging", paging);
                form.AddComponentParameter(119, "Style", "width:150px|width:60px");
                form.AddComponentParameter(120, "Value", editRow.NO_OF_DECIMAL);
                form.AddComponentParameter(121, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => editRow.NO_OF_DECIMAL = value));
                form.CloseComponent();

                form.OpenComponent<ValbemexChkB>(123);
                form.AddComponentParameter(124, "Name", "chkIS_ACTIVE");
                form.AddComponentParameter(125, "Caption", localizer["Active"].Value);
                form.AddComponentParameter(126, "Style", "width:100px|width:35px; height:38px;margin:0");
                form.AddComponentParameter(127, "FormControls", formControls);
                form.AddComponentParameter(128, "Disabled", EntryStatus == AEDVStatus.Delete);
                form.AddComponentParameter(129, "Value", editRow.IS_ACTIVE);
                form.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => editRow.IS_ACTIVE = value));
                form.CloseComponent();
            };

            RenderFragment childContent = content =>
            {
                // The grid raises AddClick, EditClick and DeleteClick. Each handler only sets
                // state, and the next render shows the modal.
                content.OpenComponent<DataGridComponent<M_UOM>>(11);
                content.AddComponentParameter(12, "DataItems", dataItems);
                content.AddComponentParameter(13, "Columns", columns);
                content.AddComponentParameter(14, "GVStatus", GridViewStatus.Add | GridViewStatus.Edit | GridViewStatus.Delete);
                content.AddComponentParameter(15, "OrderColumns", "2:asc");
                content.AddComponentParameter(16, "GridPaging", paging);
                content.AddComponentParameter(17, "CurrentPageNo", CurrPage);
                content.AddComponentParameter(18, "onAddClick", EventCallback.Factory.Create<sRowEventArg>(this, AddClick));
                content.AddComponentParameter(19, "onEditClick", EventCallback.Factory.Create<sRowEventArg>(this, EditClick));
                content.AddComponentParameter(20, "onDeleteClick", EventCallback.Factory.Create<sRowEventArg>(this, DeleteClick));
                content.CloseComponent();

                // The modal exists in the render tree only while EntryStatus is Add, Edit or
                // Delete. CloseModel sets it back to None, which removes the whole block.
                if (EntryStatus != AEDVStatus.None)
                {
                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "modal");
                    content.AddAttribute(23, "tabindex", "-1");
                    content.AddAttribute(24, "style", "display:block;");
                    content.OpenElement(25, "div");
                    content.AddAttribute(26, "class", "modal-dialog");
                    content.OpenElement(27, "div");
                    content.AddAttribute(28, "class", "modal-content");
                    content.AddAttribute(29, "style", "width:350px;");

                    content.OpenElement(30, "div");
                    content.AddAttribute(31, "class", "modal-header");
                    content.AddAttribute(32, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                    content.OpenElement(33, "h5");
                    content.AddAttribute(34, "class", "modal-title");
                    content.AddContent(35, title);
                    content.CloseElement();
                    content.OpenElement(37, "button");
                    content.AddAttribute(38, "type", "button");
                    content.AddAttribute(39, "class", "btn-close");
                    content.AddAttribute(40, "data-bs-dismiss", "modal");
                    // The header close button calls CloseModel, just as Cancel does, so an edit is
                    // restored in both cases.
                    content.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    content.AddAttribute(42, "aria-label", "Close");
                    content.CloseElement();
                    content.CloseElement();

                    // The model is replaced on each Add, Edit or Delete. EditForm builds a new
                    // EditContext whenever its Model reference changes.
                    content.OpenComponent<EditForm>(44);
                    content.AddComponentParameter(45, "Model", editRow);
                    content.AddComponentParameter(46, "style", "margin:10px");
                    content.AddComponentParameter(47, "ChildContent", formContent);
                    content.CloseComponent();

                    content.OpenElement(132, "div");
                    content.AddAttribute(133, "class", "modal-footer");
                    // Appends "color:red" in Delete mode and "color:yellow" otherwise, so the
                    // footer text shows which action Save will perform.
                    content.AddAttribute(134, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);" + (EntryStatus == AEDVStatus.Delete ? "color:red" : "color:yellow"));
                    if (EntryStatus == AEDVStatus.Delete)
                    {
                        content.OpenElement(135, "strong");
                        content.AddContent(136, localizer["AskDelete"].Value);
                        content.CloseElement();
                    }
                    content.OpenComponent<ValbemexBtn>(137);
                    content.AddComponentParameter(138, "Name", "btnSave");
                    // One Save button serves all three modes. SaveData branches on EntryStatus.
                    content.AddComponentParameter(139, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveData));
                    content.AddComponentParameter(140, "FormControls", formControls);
                    content.AddComponentParameter(141, "CssClass", "btn bi-check-square-fill");
                    content.AddComponentParameter(142, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;");
                    content.CloseComponent();
                    content.OpenComponent<ValbemexBtn>(144);
                    content.AddComponentParameter(145, "Name", "btnCancel");
                    content.AddComponentParameter(146, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    content.AddComponentParameter(147, "FormControls", formControls);
                    content.AddComponentParameter(148, "CssClass", "btn bi-x-square-fill");
                    content.AddComponentParameter(149, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;");
                    content.CloseComponent();
                    content.CloseElement();

                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            };

            // Outer frame: the pager goes in the Pagination slot and the grid and modal go in
            // ChildContent.
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "835px");
            builder.AddComponentParameter(3, "Pagination", pagination);
            builder.AddComponentParameter(10, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs before the first render, so the localized title is already in place when
        /// BuildRenderTree first runs.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "uom";
            title = localizer["Unit of Measurement"];
            base.OnInitialized();
        }

        /// <summary>
        /// Loading happens after the first render, so the page first shows an empty grid with no
        /// columns.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                await ListData();

                // Guarded by firstRender. Running this again would append a second set of columns.
                columns.AddRange(new DGColumn[]
                {
                    new() { Name = "U_CODE",  Caption = localizer["Code"], Width = "100px", CellAlignment = CellAlignment.Left },
                    new() { Name = "U_NAME", Caption = localizer["Name"], Width = "200px", CellAlignment = CellAlignment.Left },
                    new() { Name = "U_TYPE_NAME",  Caption = localizer["Unit Type"], Width = "200px", CellAlignment = CellAlignment.Left },
                    new() { Name = "CODE_NAME",  Caption = localizer["UQC (GST)"], Width = "180px", CellAlignment = CellAlignment.Left },
                    new() { Name = "IS_ACTIVE", Caption = localizer["Active"], Width = "75px", InputType = inputType.CheckBox, CellAlignment = CellAlignment.Center},
                });
                // Needed because Blazor does not re-render after OnAfterRenderAsync by itself.
                // Without it, the loaded data and the new columns would not appear.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Each list is awaited in turn, and each new list replaces the field's old reference, so
        /// the next render passes the new lists to the combos and the grid.
        /// </summary>
        private async Task ListData()
        {
            // cmbPUnitId: Fill all unit in it
            pUOMList = allPUOMList = await _dbInvtLst.GetUOMList();

            // cmbUQC_ID      
            itemUQCList = await _dbInvtLst.GetUQCList();

            // Unit Type
            uTypeList = await _dbCmnLst.GetStdList("UNIT_TYPE");

            // A second GetUOMList call feeds the grid, apart from the combo's list variable, so
            // adding to dataItems does not itself change pUOMList.
            dataItems = await _dbInvtLst.GetUOMList();
        }

        /// <summary>
        /// Drives whether the modal renders, which controls are disabled, and which branch SaveData
        /// and CloseModel take.
        /// </summary>
        AEDVStatus EntryStatus = AEDVStatus.None;
        /// <summary>
        /// The row bound to the form. It is a new object in Add mode and the grid's own row object
        /// in Edit and Delete modes.
        /// </summary>
        M_UOM editRow = new();

        /// <summary>
        /// Takes the page from aPage[0]. An empty array would throw IndexOutOfRangeException.
        /// </summary>
        void PageChange(int[] aPage)
        {
            CurrPage = aPage[0];
            StateHasChanged();
        }

        /// <summary>
        /// Starts from a fresh M_UOM and takes no snapshot. pUOMList is still the full list, which
        /// CloseModel restored.
        /// </summary>
        void AddClick()
        {
            EntryStatus = AEDVStatus.Add;
            editRow = new M_UOM();
        }

        void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            // The grid row itself becomes the edit model, so typing in the form changes the listed
            // row at once. CloseModel puts back the snapshot values on cancel.
            editRow = (M_UOM)e.Row;
            // FindAll returns a new list, so allPUOMList keeps every unit. For example, with units
            // 1, 2 and 3, editing unit 2 offers only 1 and 3 as parents.
            pUOMList = allPUOMList.FindAll(x => x.ID != editRow.ID);
            _db.CopyClassValue(uomRow, editRow);
        }

        /// <summary>
        /// The grid row becomes editRow as in Edit, but no snapshot is taken and pUOMList is left
        /// as is. The form is disabled, so nothing is changed.
        /// </summary>
        void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            editRow = (M_UOM)e.Row;
        }

        /// <summary>
        /// A null row means the combo was cleared, so both the type name and the ID are reset to
        /// empty and 0. Otherwise the selected STD_VALUE is copied into U_TYPE_NAME so the grid's
        /// Unit Type column matches the new ID.
        /// </summary>
        void unitTypeChanged(object row)
        {
            if (row == null)
            {
                editRow.U_TYPE_NAME = "";
                editRow.U_TYPE_ID = 0;
                return;
            }
            else
            {
                if (editRow.U_TYPE_NAME.toString().equals(((M_STD_LIST)row).STD_VALUE) == false)                 
                    editRow.U_TYPE_NAME = ((M_STD_LIST)row).STD_VALUE;
            }
        }

        void parentUnitChanged(object row)
        {
        }

        /// <summary>
        /// The checks run on dataItems in memory before any database call. Each failed check shows
        /// an info toast and returns early, leaving the modal open and EntryStatus unchanged.
        /// </summary>
        async Task SaveData()
        {
            try
            {
                if (EntryStatus == AEDVStatus.Delete)
                {
                    // Refuses a delete while any listed unit names this one as its parent. For
                    // example, deleting ID 5 is blocked if some row has P_UNIT_ID 5.
                    M_UOM? row = dataItems.Find(x => x.P_UNIT_ID == editRow.ID);
                    if (row != null)
                    {
                        tSrv.ShowInfo("Unit already in use, You can't delete it!");
                        return;
                    }
                }
                else
                {
                    // The ID test excludes the row itself, which in Edit mode is already in
                    // dataItems. The == comparison on strings is exact and case-sensitive, so "Kg"
                    // and "KG" both pass.
                    M_UOM? row = dataItems.Find(x => (x.U_NAME == editRow.U_NAME && x.ID != editRow.ID));
                    if (row != null)
                    {
                        tSrv.ShowInfo("Unit Name '" + editRow.U_NAME + "' already exist!");
                        return;
                    }

                    // The same check as for the name, applied to U_CODE. The name is checked
                    // first, so when both repeat, only the name message is shown.
                    row = dataItems.Find(x => (x.U_CODE == editRow.U_CODE && x.ID != editRow.ID));
                    if (row != null)
                    {
                        tSrv.ShowInfo("Unit Code '" + editRow.U_CODE + "' already exist!");
                        return;
                    }
                }

                // The database write comes before any change to dataItems. If it throws, the catch
                // shows the error and the list and modal stay as they were.
                await _db.UpdateAutoAsync("@YEAR.[M_UOM]", EntryStatus, editRow, uomRow);

                // If add.
                if (EntryStatus == AEDVStatus.Add)
                {
                    // The new key is read back after the insert, as the ID of the unit with this
                    // code (not the table's last ID, which another user's add may have taken), and
                    // stored on editRow before it joins dataItems. Later edits, deletes and parent
                    // checks match on ID, so they depend on this value.
                    editRow.ID = await _db.ExecScalerAsync<short>("SELECT MAX(ID) FROM @YEAR.[M_UOM] WHERE ISNULL(U_CODE,'') = ISNULL(@U_CODE,'')", editRow, CommandType.Text);
                    // The row is added only after its ID is set, so later edits, deletes and
                    // parent checks can find it by ID.
                    dataItems.Add(editRow);
                }
                // If Edit - Reaffect local class
                else if (EntryStatus == AEDVStatus.Edit)
                {
                    // Nothing to patch: editRow is the grid's own row object and already holds the
                    // saved values.
                    StateHasChanged();
                }
                // If delete
                else if (EntryStatus == AEDVStatus.Delete)
                {
                    // Looks up the listed object by ID and removes it, which reassigns uomRow to
                    // that object. If no row matches, the list is left unchanged.
                    uomRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID)!;
                    if (uomRow != null)
                        dataItems.Remove(uomRow);
                }

                // The message is built from three localized parts, the middle one keyed by
                // paging.PageLastStatus.
                tSrv.ShowSuccess($"{localizer["Unit of Measurement"]} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                // Runs only after a successful save, so the modal closes and pUOMList goes back to
                // the full list.
                CloseModel();
            }
            catch (Exception ex)
            {
                // The exception text is shown in an error toast. The modal and EntryStatus are
                // left as they were, so the user can retry or cancel.
                tSrv.ShowError("Unit of Measurement: " + ex.Message); 
            }
            // Re-renders after either success or error. The early validation returns skip this
            // line.
            StateHasChanged();
        }

        /// <summary>
        /// Called by the header close button, by the Cancel button and after a successful SaveData.
        /// </summary>
        void CloseModel()
        {
            // Restore original value if cancel clicked.
            if (EntryStatus == AEDVStatus.Edit)
            {
                // All fields of the shared row object are put back from the snapshot on cancel.
                _db.CopyClassValue(editRow, uomRow);
            }
            // Restore full PUOMList
            pUOMList = allPUOMList;

            // Setting None removes the modal on the next render and enables the form controls for
            // the next Add or Edit.
            EntryStatus = AEDVStatus.None;
        }

    }
}
