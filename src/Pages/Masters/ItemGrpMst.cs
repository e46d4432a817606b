/*
 * Serves a Blazor page at /itemgroupmst that lists item categories and lets the user add, edit or
 * delete them, with all markup built by hand in BuildRenderTree as a paged grid plus a modal entry
 * form. After the first render, ListData loads the grid rows and the two lookup lists. The grid's
 * add, edit and delete events set EntryStatus and editRow, and a non-None EntryStatus makes the
 * modal appear. SaveData validates, writes through ISqlDB, updates dataItems in memory instead of
 * reloading, and ends by calling CloseModel, which hides the modal and restores the parent-group
 * list.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using valbemexBlazor;
using valbemexBlazor.Controls;
using zenlaFen.Model;
using System.Data.Common;

namespace zenlaFen.Pages.Masters
{
    [Route("/itemgroupmst")]
    public class ItemGrpMst : ComponentBase
    {
        [Inject] private IToastService tSrv { get; set; } = default!;
        [Inject] private IInventory_Services _dbInvtLst { get; set; } = default!;
        [Inject] private valbemexCommon.Model.ICommon_Service _dbCmnLst { get; set; } = default!;
        [Inject] private ISqlDB _db { get; set; } = default!;
        [Inject] IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; }

        private bool loading = true;
        private string title = "Item Category";
        /// <summary>
        /// The same list instance is passed to every input and to both footer buttons, so they all
        /// share one collection.
        /// </summary>
        private List<string> formControls = new List<string>();
        /// <summary>
        /// Copy of the row as it was before editing, filled by EditClick and written back by
        /// CloseModel on cancel; SaveData also reuses it to hold the row found in dataItems.
        /// </summary>
        private M_ITEM_GROUP itemGrpRow = new M_ITEM_GROUP();
        /// <summary>
        /// Data source of the parent-group combo. It normally points at the same list object as
        /// allItemGrpList, and during an edit it is swapped for a filtered copy.
        /// </summary>
        private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        private List<M_ITEM_GROUP> allItemGrpList = new List<M_ITEM_GROUP>();
        private List<valbemexCommon.Model.M_STD_LIST> itemUseList = new List<valbemexCommon.Model.M_STD_LIST>();
        /// <summary>
        /// Shared by the pager and the grid, and changed in place by SaveData, so the grid shows
        /// saves without a reload.
        /// </summary>
        private List<M_ITEM_GROUP> dataItems = new List<M_ITEM_GROUP>();
        /// <summary>
        /// Fifteen rows per page. The same object also serves SaveData for validation and for the
        /// last status used in the success message.
        /// </summary>
        private DGPaging paging = new DGPaging() { Enabled = true, PageSize = 15, UserCan = GridViewStatus.canUpdate | GridViewStatus.canView | GridViewStatus.canAdd | GridViewStatus.canExcel };
        private List<DGColumn> columns = new List<DGColumn>();
        /// <summary>
        /// Set from the pager's callback and passed to the grid as CurrentPageNo, which keeps the
        /// two in step.
        /// </summary>
        private int CurrPage { get; set; }

        private M_ITEM_GROUP editRow = new M_ITEM_GROUP();
        /// <summary>
        /// None keeps the modal hidden. Add, Edit and Delete show it, and Delete also locks every
        /// input.
        /// </summary>
        private AEDVStatus EntryStatus;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diff can match each call site across
            // renders; keep each one constant for its position and do not compute them.
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "855px");
            builder.AddComponentParameter(3, "Pagination", (RenderFragment)(pagerBuilder =>
            {
                pagerBuilder.OpenComponent<Pagination<M_ITEM_GROUP>>(4);
                pagerBuilder.AddComponentParameter(5, "DataItems", dataItems);
                pagerBuilder.AddComponentParameter(6, "Paging", paging);
                pagerBuilder.AddComponentParameter(7, "ShowInfo", false);
                pagerBuilder.AddComponentParameter(8, "GVStatus", GridViewStatus.canExcel);
                pagerBuilder.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                pagerBuilder.CloseComponent();
            }));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<DataGridComponent<M_ITEM_GROUP>>(11);
                contentBuilder.AddComponentParameter(12, "DataItems", dataItems);
                contentBuilder.AddComponentParameter(13, "Columns", columns);
                // The grid gets update, view and add rights, while the pager gets only Excel. Both
                // are given the same dataItems and paging objects.
                contentBuilder.AddComponentParameter(14, "GVStatus", GridViewStatus.canUpdate | GridViewStatus.canView | GridViewStatus.canAdd);
                contentBuilder.AddComponentParameter(15, "OrderColumns", "2:asc");
                contentBuilder.AddComponentParameter(16, "GridPaging", paging);
                contentBuilder.AddComponentParameter(17, "CurrentPageNo", CurrPage);
                contentBuilder.AddComponentParameter(18, "onAddClick", EventCallback.Factory.Create<sRowEventArg>(this, AddClick));
                contentBuilder.AddComponentParameter(19, "onEditClick", EventCallback.Factory.Create<sRowEventArg>(this, EditClick));
                contentBuilder.AddComponentParameter(20, "onDeleteClick", EventCallback.Factory.Create<sRowEventArg>(this, DeleteClick));
                contentBuilder.CloseComponent();
                // The whole modal is emitted only while an entry is in progress, so setting
                // EntryStatus to None is enough to close it.
                if (EntryStatus != AEDVStatus.None)
                {
                    contentBuilder.OpenElement(21, "div");
                    contentBuilder.AddAttribute(22, "class", "modal");
                    contentBuilder.AddAttribute(23, "tabindex", "-1");
                    contentBuilder.AddAttribute(24, "style", "display:block;");
                    contentBuilder.OpenElement(25, "div");
                    contentBuilder.AddAttribute(26, "class", "modal-dialog");
                    contentBuilder.OpenElement(27, "div");
                    contentBuilder.AddAttribute(28, "class", "modal-content");
                    contentBuilder.AddAttribute(29, "style", "width:450px;");
                    contentBuilder.OpenElement(30, "div");
                    contentBuilder.AddAttribute(31, "class", "modal-header");
                    contentBuilder.AddAttribute(32, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                    contentBuilder.OpenElement(33, "h5");
                    contentBuilder.AddAttribute(34, "class", "modal-title");
                    contentBuilder.AddContent(35, title);
                    contentBuilder.CloseElement();
                    contentBuilder.OpenElement(37, "button");
                    contentBuilder.AddAttribute(38, "type", "button");
                    contentBuilder.AddAttribute(39, "class", "btn-close");
                    contentBuilder.AddAttribute(40, "data-bs-dismiss", "modal");
                    // The header close button and the footer cancel button both call CloseModel,
                    // so either one undoes unsaved edits in the same way.
                    contentBuilder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    contentBuilder.AddAttribute(42, "aria-label", "Close");
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenComponent<EditForm>(44);
                    // Each input's ValueChanged writes straight into editRow. In Edit mode editRow
                    // is the grid's own row, so typed changes show in the grid before saving.
                    contentBuilder.AddComponentParameter(45, "Model", editRow);
                    contentBuilder.AddComponentParameter(46, "style", "margin:10px");
                    contentBuilder.AddComponentParameter(47, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                    {
                        formBuilder.OpenComponent<ValbemexText>(48);
                        formBuilder.AddComponentParameter(49, "Name", "txtGROUP_CODE");
                        formBuilder.AddComponentParameter(50, "Caption", localizer["Code"].Value);
                        formBuilder.AddComponentParameter(51, "Style", "width:125px|width:100px");
                        formBuilder.AddComponentParameter(52, "MaxLength", 10);
                        formBuilder.AddComponentParameter(53, "FormControls", formControls);
                        formBuilder.AddComponentParameter(54, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(55, "Value", editRow.GROUP_CODE);
                        formBuilder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { editRow.GROUP_CODE = value; }));
                        formBuilder.CloseComponent();

                        formBuilder.OpenComponent<ValbemexText>(58);
                        formBuilder.AddComponentParameter(59, "Name", "txtITEM_GROUP");
                        formBuilder.AddComponentParameter(60, "Caption", localizer["Item Category"].Value);
                        formBuilder.AddComponentParameter(61, "Style", "width:125px|width:300px");
                        formBuilder.AddComponentParameter(62, "MaxLength", 70);
                        formBuilder.AddComponentParameter(63, "Required", true);
                        formBuilder.AddComponentParameter(64, "FormControls", formControls);
                        formBuilder.AddComponentParameter(65, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(66, "Value", editRow.ITEM_GROUP);
                        formBuilder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { editRow.ITEM_GROUP = value; }));
                        formBuilder.CloseComponent();

                        // The parent-group combo lists itemGrpList by ID and name. During an edit
                        // that list leaves out the row being edited, so a category cannot pick
                        // itself as its parent.
                        formBuilder.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(69);
                        formBuilder.AddComponentParameter(70, "Name", "cmbpGrpId");
                        formBuilder.AddComponentParameter(71, "DataSource", itemGrpList);
                        formBuilder.AddComponentParameter(72, "FieldValue", "ID");
                        formBuilder.AddComponentParameter(73, "FieldText", "ITEM_GROUP");
                        formBuilder.AddComponentParameter(74, "Caption", localizer["Parent Group"].Value);
                        formBuilder.AddComponentParameter(75, "Style", "width:125px|width:300px");
                        formBuilder.AddComponentParameter(76, "FormControls", formControls);
                        // ItemChanged keeps the parent's display name in step, while ValueChanged
                        // below stores only the ID.
                        formBuilder.AddComponentParameter(77, "ItemChanged", EventCallback.Factory.Create<object>(this, itemGroupChanged));
                        formBuilder.AddComponentParameter(78, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(79, "Value", editRow.P_ITEM_GROUP_ID);
                        formBuilder.AddComponentParameter(80, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { editRow.P_ITEM_GROUP_ID = value; }));
                        formBuilder.CloseComponent();

                        formBuilder.OpenComponent<ValbemexNum<int>>(82);
                        formBuilder.AddComponentParameter(83, "Name", "txtHSN_CODE");
                        formBuilder.AddComponentParameter(84, "Caption", "HSN " + localizer["Code"].Value);
                        formBuilder.AddComponentParameter(85, "MaxLength", 20);
                        formBuilder.AddComponentParameter(86, "Style", "width:125px|width:150px");
                        formBuilder.AddComponentParameter(87, "FormControls", formControls);
                        formBuilder.AddComponentParameter(88, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(89, "Value", editRow.HSN_CODE);
                        formBuilder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { editRow.HSN_CODE = value; }));
                        formBuilder.CloseComponent();

                        // Use As is stored as a byte taken from STD_ID of the ITEM_USE_AS standard
                        // list, with STD_VALUE shown as the text.
                        formBuilder.OpenComponent<ValbemexCombo<byte, valbemexCommon.Model.M_STD_LIST>>(92);
                        formBuilder.AddComponentParameter(93, "Name", "cmbUSE_AS");
                        formBuilder.AddComponentParameter(94, "DataSource", itemUseList);
                        formBuilder.AddComponentParameter(95, "FieldValue", "STD_ID");
                        formBuilder.AddComponentParameter(96, "FieldText", "STD_VALUE");
                        formBuilder.AddComponentParameter(97, "Caption", localizer["Use As"].Value);
                        formBuilder.AddComponentParameter(98, "Style", "width:125px|width:200px");
                        formBuilder.AddComponentParameter(99, "FormControls", formControls);
                        formBuilder.AddComponentParameter(100, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(101, "Value", editRow.USE_AS);
                        formBuilder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<byte>(this, (byte value) => { editRow.USE_AS = value; }));
                        formBuilder.CloseComponent();

                        formBuilder.OpenComponent<ValbemexChkB>(104);
                        formBuilder.AddComponentParameter(105, "Name", "chkIS_ACTIVE");
                        formBuilder.AddComponentParameter(106, "Caption", localizer["Active"].Value);
                        formBuilder.AddComponentParameter(107, "Style", "width:125px|width:35px; height:38px;margin:0");
                        formBuilder.AddComponentParameter(108, "FormControls", formControls);
                        formBuilder.AddComponentParameter(109, "Disabled", EntryStatus == AEDVStatus.Delete);
                        formBuilder.AddComponentParameter(110, "Value", editRow.IS_ACTIVE);
                        formBuilder.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { editRow.IS_ACTIVE = value; }));
                        formBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();

                    contentBuilder.OpenElement(113, "div");
                    contentBuilder.AddAttribute(114, "class", "modal-footer");
                    // The footer text is red for a delete confirmation and yellow otherwise. The
                    // AskDelete prompt appears only in Delete mode.
                    contentBuilder.AddAttribute(115, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);" + (EntryStatus == AEDVStatus.Delete ? "color:red" : "color:yellow"));
                    if (EntryStatus == AEDVStatus.Delete)
                    {
                        contentBuilder.OpenElement(116, "strong");
                        contentBuilder.AddContent(117, localizer["AskDelete"].Value);
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.OpenComponent<ValbemexBtn>(118);
                    contentBuilder.AddComponentParameter(119, "Name", "btnSave");
                    // Save runs SaveData for every mode, including the delete confirmation.
                    contentBuilder.AddComponentParameter(120, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveData));
                    contentBuilder.AddComponentParameter(121, "FormControls", formControls);
                    contentBuilder.AddComponentParameter(122, "CssClass", "btn bi-check-square-fill");
                    contentBuilder.AddComponentParameter(123, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;");
                    contentBuilder.CloseComponent();
                    contentBuilder.OpenComponent<ValbemexBtn>(125);
                    contentBuilder.AddComponentParameter(126, "Name", "btnCancel");
                    contentBuilder.AddComponentParameter(127, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    contentBuilder.AddComponentParameter(128, "FormControls", formControls);
                    contentBuilder.AddComponentParameter(129, "CssClass", "btn bi-x-square-fill");
                    contentBuilder.AddComponentParameter(130, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;");
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Runs before the first render, so the grid and modal title are already localized when
            // first drawn.
            paging.PageName = "itemgroupmst";
            title = localizer["Item Category"];
            base.OnInitialized();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Data is loaded only once, after the first render. A second StateHasChanged is then
            // needed so the grid shows the rows and columns added here.
            if (firstRender)
            {
                await ListData();
                // Column names must match M_ITEM_GROUP property names. P_ITEM_GROUP and
                // USE_AS_NAME are display texts, not the stored IDs.
                columns.AddRange(new[] {
                              new DGColumn{Name="GROUP_CODE",Caption=localizer["Code"],Width="80px"}
                            , new DGColumn{Name = "ITEM_GROUP", Caption = localizer["Item Category"], Width = "300px"}
                            , new DGColumn{Name = "P_ITEM_GROUP", Caption = localizer["Parent Group"], Width = "200px"}
                            , new DGColumn{Name = "HSN_CODE", Caption = "HSN CODE", Width = "100px"}
                            , new DGColumn{Name = "USE_AS_NAME", Caption = localizer["Use As"], Width = "100px"}
                            , new DGColumn{Name = "IS_ACTIVE", Caption = localizer["Active"], Width = "75px",InputType=inputType.checkbox,CellAlignment=CellAlignment.Center}
                });
                loading = false;
                StateHasChanged();
            }
        }
        private async Task ListData()
        {
            // Lookup for the Use As combo, read from the common service under the ITEM_USE_AS key.
            itemUseList = await _dbCmnLst.GetStdList("ITEM_USE_AS", "", "");
            // Every category, sorted by name, feeds the parent combo. The grid rows come
            // separately from the inventory service below.
            List<M_ITEM_GROUP> itemGrpLst = await _db.GetDataAsync<M_ITEM_GROUP>("SELECT * FROM @YEAR.M_ITEM_GROUP ORDER BY ITEM_GROUP");
            // Both fields point at one list. EditClick replaces only itemGrpList with a filtered
            // copy, so allItemGrpList stays complete for restoring.
            itemGrpList = allItemGrpList = itemGrpLst;


            dataItems = await _dbInvtLst.GetItemGroupList(false);
        }
        /// <summary>
        /// The pager's array carries the new page number in its first element, which is passed on
        /// to the grid through CurrPage.
        /// </summary>
        private void PageChange(int[] aPage) { CurrPage = aPage[0]; StateHasChanged(); }
        private void AddClick()
        {
            EntryStatus = AEDVStatus.Add;
            // A fresh row starts empty, and the parent combo keeps the full list because nothing
            // is excluded when adding.
            editRow = new M_ITEM_GROUP();
        }

        private void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            // The row object is the grid's own instance, not a copy, so form edits change the grid
            // row directly.
            editRow = (M_ITEM_GROUP)e.Row;
            // FindAll builds a new list without the edited row, leaving allItemGrpList untouched.
            // For example, editing ID 5 gives a combo holding every category except ID 5.
            itemGrpList = allItemGrpList.FindAll(x => x.ID != editRow.ID);
            itemGrpRow = new M_ITEM_GROUP();
            // Snapshot taken before any field changes, for the restore in CloseModel.
            _db.CopyClassValue(itemGrpRow, editRow);
        }
        private void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // No snapshot is taken for a delete, because all inputs are disabled and the row
            // cannot change.
            editRow = (M_ITEM_GROUP)e.Row;
        }
        private void itemGroupChanged(object row)
        {
            // A null selection means the parent was cleared, so both the name and the ID are reset
            // to an empty name and 0.
            if (row == null)
            {
                editRow.P_ITEM_GROUP = "";
                editRow.P_ITEM_GROUP_ID = 0;
            }
            else if (!AllExtension.equals(editRow.P_ITEM_GROUP.toString(), ((M_ITEM_GROUP)row).ITEM_GROUP)) editRow.P_ITEM_GROUP = ((M_ITEM_GROUP)row).ITEM_GROUP;
        }
        private async Task SaveData()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();
                // Required and duplicate checks run for every status except Delete, going by
                // paging.PageLastStatus rather than EntryStatus.
                if (this.paging.PageLastStatus != AEDVStatus.Delete)
                {
                    if (editRow.ITEM_GROUP.isEmpty())
                    {
                        error.Add("txtName", localizer["{0} is required!!", localizer["Name"]]);
                    }
                    else
                    {
                        // Any other row (ID differs) with the same code returns its ID above 0 and
                        // counts as a duplicate. For example, saving ID 5 with code A1 while ID 7
                        // already has A1 returns 7 and adds the error, while a row never clashes
                        // with itself.
                        if (await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM_GROUP WHERE ID != {editRow.ID} AND GROUP_CODE = {editRow.GROUP_CODE.toSql()}") > 0)
                        {
                            error.Add("txtGROUP_CODE", localizer["{0} {1} already exists!", localizer["Code"], "'" + editRow.GROUP_CODE + "'"]);
                        }
                        if (await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM_GROUP WHERE ID != {editRow.ID} AND ITEM_GROUP = {editRow.ITEM_GROUP.toSql()}") > 0)
                        {
                            error.Add("txtITEM_GROUP", localizer["{0} {1} already exists!", localizer["Item Category"], "'" + editRow.ITEM_GROUP + "'"]);
                        }
                    }
                }
                // The collected errors go through paging.IsValid, and the save goes ahead only
                // when its result is empty.
                if (paging.IsValid(error).Count == 0)
                {
                    // The current row and the pre-edit snapshot are both passed to the generic
                    // writer together with the entry status.
                    await _db.UpdateAutoAsync("@YEAR.[M_ITEM_GROUP]", EntryStatus, editRow, itemGrpRow);
                    if (EntryStatus == AEDVStatus.Add)
                    {
                        // After an add, the new ID is read back as the ID of the category with this
                        // name (not the table's last ID, which another user's add may have taken).
                        // The result is read as a short, so the ID has to fit in a 16-bit range.
                        editRow.ID = await _db.ExecScalerAsync<short>("SELECT MAX(ID) FROM @YEAR.[M_ITEM_GROUP] WHERE ITEM_GROUP = @ITEM_GROUP", editRow);
                        // The new row is appended to the grid's list in memory, so no reload is
                        // needed.
                        dataItems.Add(editRow);
                    }
                    else if (EntryStatus == AEDVStatus.Edit)
                    {
                        // editRow came from the grid, so this lookup normally finds that same
                        // object and the index assignment puts it back in place. The CloseModel
                        // call below then copies it onto itself, so the saved values are not
                        // rolled back to the snapshot.
                        itemGrpRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                        if (itemGrpRow != null)
                        {
                            int index = dataItems.IndexOf(itemGrpRow);
                            dataItems[index] = editRow;
                        }
                    }
                    else if (EntryStatus == AEDVStatus.Delete)
                    {
                        // The row is removed only if a row with this ID is still in the grid list.
                        // If none is found, the list is left as it is.
                        itemGrpRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                        if (itemGrpRow != null)
                        {
                            dataItems.Remove(itemGrpRow);
                        }
                    }
                    // The message joins the page title, the localized text of the last status, and
                    // a localized success phrase.
                    tSrv.ShowSuccess($"{title} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                    // Closing here clears EntryStatus and restores the full parent list after a
                    // successful save.
                    CloseModel();
                }
                else
                {
                    // Errors are numbered in dictionary order, one per line. For example, two
                    // duplicates give "1. Code 'A1' already exists!" and "2. ..." on the next
                    // line.
                    int j = 1; string strError = "";
                    foreach (var item in error) strError += $"{j++}. {item.Value}{System.Environment.NewLine}";
                    tSrv.ShowError(strError);
                }
                loading = false;
            }
            catch (Exception ex)
            {
                // Any failure in validation or writing is shown as a toast with the page prefix,
                // and the modal stays open.
                tSrv.ShowError("Item Group Master: " + ex.Message);
            }
            // Re-render after both the success and failure paths, because the grid list or status
            // may have changed.
            StateHasChanged();
        }
        private void CloseModel()
        {
            if (EntryStatus == AEDVStatus.Edit)
            {
                // A cancelled edit gets every field back from the snapshot, because editRow is the
                // same object the grid holds.
                _db.CopyClassValue(editRow, itemGrpRow);
            }
            // Resetting the status removes the modal from the next render.
            EntryStatus = AEDVStatus.None;
            // Puts the combo back on the complete list that EditClick had filtered.
            itemGrpList = allItemGrpList;
        }
    }
}
