/*
 * Provides a master page that lists item categories in a paged grid and edits them in a modal
 * form. After the first render it loads the use-as choices, the full category list for the parent
 * combo and the grid rows, then builds the grid columns. The grid's add, edit and delete clicks
 * set EntryStatus and editRow, and that makes the modal appear. SaveData validates the row, writes
 * it through UpdateAutoAsync and changes dataItems in place instead of reloading. The render tree,
 * the click handlers, SaveData and CloseModel all share editRow, itemGrpRow and EntryStatus, so a
 * handler must set them before the next render.
 */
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

namespace ZenlaFen.Pages.Masters
{
    /// <summary>
    /// Served at /itemgroupmst; OnInitialized gives paging.PageName the same text.
    /// </summary>
    [Route("/itemgroupmst")]
    public class ItemGrpMst : ComponentBase
    {
        [Inject]
        private IToastService? tSrv { get; set; }
        [Inject]
        private IInventory_Services _dbInvtLst { get; set; } = default!;
        [Inject]
        private ICommon_Service _dbCmnLst { get; set; } = default!;
        /// <summary>
        /// Runs the raw SQL reads, the duplicate checks, the row write and the field copy used by
        /// EditClick.
        /// </summary>
        [Inject]
        private ISqlDB _db { get; set; } = default!;
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; } = default!;

        private bool loading = true;
        /// <summary>
        /// Replaced by the localized text in OnInitialized; shown as the form title, as the modal
        /// header and at the start of the success toast.
        /// </summary>
        private string title = "Item Category";
        /// <summary>
        /// One list handed to every text box, combo, check box and button on this page.
        /// </summary>
        private List<string> formControls = [];
        /// <summary>
        /// Holds a separate copy of the row taken in EditClick; CloseModel reads its parent fields
        /// back, and SaveData passes it to UpdateAutoAsync next to editRow.
        /// </summary>
        private M_ITEM_GROUP itemGrpRow = new();

        /// <summary>
        /// Source of the Parent Group combo; during an edit it is a filtered copy of allItemGrpList
        /// without the row being edited.
        /// </summary>
        private List<M_ITEM_GROUP> itemGrpList = [];
        /// <summary>
        /// Every category as loaded, kept so CloseModel can restore itemGrpList after an edit has
        /// narrowed it.
        /// </summary>
        private List<M_ITEM_GROUP> allItemGrpList = [];
        private List<M_STD_LIST> itemUseList = [];
        /// <summary>
        /// Rows shown by both the pager and the grid; SaveData adds, replaces and removes entries
        /// here directly.
        /// </summary>
        private List<M_ITEM_GROUP> dataItems = [];
        /// <summary>
        /// Pages of 15 rows; the same object goes to the pager and the grid, and SaveData uses its
        /// PageLastStatus and IsValid.
        /// </summary>
        private DGPaging paging = new()
        {
            Enabled = true,
            PageSize = 15,
            UserCan = GridViewStatus.gvsAll
        };
        /// <summary>
        /// Page number reported by the pager and passed back to the grid as CurrentPageNo.
        /// </summary>
        private int CurrPage { get; set; }
        /// <summary>
        /// Empty until the first render finishes, then filled once in OnAfterRenderAsync.
        /// </summary>
        private List<DGColumn> columns = [];
        /// <summary>
        /// Row bound to the modal form; on edit and delete it is the grid's own object, so typed
        /// values show in the grid even before saving.
        /// </summary>
        private M_ITEM_GROUP editRow = new();

        #region Layout
        /// <summary>
        /// The sequence numbers are fixed literals so the renderer can match frames between
        /// renders; when a branch such as the modal is left out, the frames around it keep the same
        /// numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "855px");
            builder.AddComponentParameter(3, "Pagination", new RenderFragment(pager =>
            {
                pager.OpenComponent<Pagination<M_ITEM_GROUP>>(4);
                pager.AddComponentParameter(5, "DataItems", dataItems);
                pager.AddComponentParameter(6, "Paging", paging);
                pager.AddComponentParameter(7, "ShowInfo", false);
                pager.AddComponentParameter(8, "GVStatus", GridViewStatus.gvsView);
                pager.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
                pager.CloseComponent();
            }));
            builder.AddComponentParameter(10, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<DataGridComponent<M_ITEM_GROUP>>(11);
                content.AddComponentParameter(12, "DataItems", dataItems);
                content.AddComponentParameter(13, "Columns", columns);
                content.AddComponentParameter(14, "GVStatus", GridViewStatus.gvsAdd | GridViewStatus.gvsEdit | GridViewStatus.gvsDelete);
                content.AddComponentParameter(15, "OrderColumns", "2:asc");
                content.AddComponentParameter(16, "GridPaging", paging);
                content.AddComponentParameter(17, "CurrentPageNo", CurrPage);
                content.AddComponentParameter(18, "onAddClick", EventCallback.Factory.Create<sRowEventArg>(this, AddClick));
                content.AddComponentParameter(19, "onEditClick", EventCallback.Factory.Create<sRowEventArg>(this, EditClick));
                content.AddComponentParameter(20, "onDeleteClick", EventCallback.Factory.Create<sRowEventArg>(this, DeleteClick));
                content.CloseComponent();

                // The modal is in the tree only while an add, edit or delete is in progress;
                // CloseModel removes it by setting Close.
                if (EntryStatus != AEDVStatus.Close)
                {
                    // Delete reuses the edit form with every field disabled, so the user sees what
                    // will be removed.
                    bool readOnly = EntryStatus == AEDVStatus.Delete;

                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "modal");
                    content.AddAttribute(23, "tabindex", "-1");
                    content.AddAttribute(24, "style", "display:block;");

                    content.OpenElement(25, "div");
                    content.AddAttribute(26, "class", "modal-dialog");

                    content.OpenElement(27, "div");
                    content.AddAttribute(28, "class", "modal-content");
                    content.AddAttribute(29, "style", "width:450px;");

                    content.OpenElement(30, "div");
                    content.AddAttribute(31, "class", "modal-header");
                    content.AddAttribute(32, "style", "height:40px; background-image:linear-gradient(to bottom, #66a3ff 20%, #e6f0ff 85%);");
                    content.OpenElement(33, "h5");
                    content.AddAttribute(34, "class", "modal-title");
                    content.AddContent(35, title);
                    content.CloseElement();
                    content.OpenElement(36, "button");
                    content.AddAttribute(37, "type", "button");
                    content.AddAttribute(38, "class", "btn-close");
                    content.AddAttribute(39, "data-bs-dismiss", "modal");
                    content.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    content.AddAttribute(41, "aria-label", "Close");
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenComponent<EditForm>(42);
                    content.AddComponentParameter(43, "Model", editRow);
                    content.AddAttribute(44, "style", "margin:10px");
                    // The lambdas read editRow when the fragment renders, so each click that swaps
                    // editRow shows the new row's values.
                    content.AddComponentParameter(45, "ChildContent", new RenderFragment<EditContext>(context => form =>
                    {
                        form.OpenComponent<ValbemexText>(46);
                        form.AddComponentParameter(47, "Name", "txtGROUP_CODE");
                        form.AddComponentParameter(48, "Caption", (string)localizer["Code"]);
                        form.AddComponentParameter(49, "Style", "width:125px|width:100px");
                        form.AddComponentParameter(50, "MaxLength", 10m);
                        form.AddComponentParameter(51, "FormControls", formControls);
                        form.AddComponentParameter(52, "Disabled", readOnly);
                        form.AddComponentParameter(53, "Value", editRow.GROUP_CODE);
                        form.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.GROUP_CODE = value));
                        form.CloseComponent();

                        form.OpenComponent<ValbemexText>(55);
                        form.AddComponentParameter(56, "Name", "txtITEM_GROUP");
                        form.AddComponentParameter(57, "Caption", (string)localizer["Item Category"]);
                        form.AddComponentParameter(58, "Style", "width:125px|width:300px");
                        form.AddComponentParameter(59, "MaxLength", 70m);
                        form.AddComponentParameter(60, "Required", true);
                        form.AddComponentParameter(61, "FormControls", formControls);
                        form.AddComponentParameter(62, "Disabled", readOnly);
                        form.AddComponentParameter(63, "Value", editRow.ITEM_GROUP);
                        form.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.ITEM_GROUP = value));
                        form.CloseComponent();

                        // Lists ID and ITEM_GROUP from itemGrpList; ValueChanged stores the chosen
                        // ID, while ItemChanged passes the whole row to itemGroupChanged to set
                        // the name.
                        form.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(65);
                        form.AddComponentParameter(66, "Name", "cmbpGrpId");
                        form.AddComponentParameter(67, "DataSource", itemGrpList);
                        form.AddComponentParameter(68, "FieldValue", "ID");
                        form.AddComponentParameter(69, "FieldText", "ITEM_GROUP");
                        form.AddComponentParameter(70, "Caption", (string)localizer["Parent Group"]);
                        form.AddComponentParameter(71, "Style", "width:125px|width:300px");
                        form.AddComponentParameter(72, "FormControls", formControls);
                        form.AddComponentParameter(73, "ItemChanged", EventCallback.Factory.Create<object>(this, itemGroupChanged));
                        form.AddComponentParameter(74, "Disabled", readOnly);
                        form.AddComponentParameter(75, "Value", editRow.P_ITEM_GROUP_ID);
                        form.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<int>(this, value => editRow.P_ITEM_GROUP_ID = value));
                        form.CloseComponent();

                        // Choices come from the ITEM_USE_AS standard list, and the stored byte is
                        // the chosen STD_ID.
                        form.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(77);
                        form.AddComponentParameter(78, "Name", "cmbUSE_AS");
                        form.AddComponentParameter(79, "DataSource", itemUseList);
                        form.AddComponentParameter(80, "FieldValue", "STD_ID");
                        form.AddComponentParameter(81, "FieldText", "STD_VALUE");
                        form.AddComponentParameter(82, "Caption", (string)localizer["Use As"]);
                        form.AddComponentParameter(83, "Style", "width:125px|width:200px");
                        form.AddComponentParameter(84, "FormControls", formControls);
                        form.AddComponentParameter(85, "Disabled", readOnly);
                        form.AddComponentParameter(86, "Value", editRow.USE_AS);
                        form.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => editRow.USE_AS = value));
                        form.CloseComponent();

                        form.OpenComponent<ValbemexChkB>(88);
                        form.AddComponentParameter(89, "Name", "chkIS_ACTIVE");
                        form.AddComponentParameter(90, "Caption", (string)localizer["Active"]);
                        form.AddComponentParameter(91, "Style", "width:125px|width:35px; height:38px;margin:0");
                        form.AddComponentParameter(92, "FormControls", formControls);
                        form.AddComponentParameter(93, "Disabled", readOnly);
                        form.AddComponentParameter(94, "Value", editRow.IS_ACTIVE);
                        form.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => editRow.IS_ACTIVE = value));
                        form.CloseComponent();
                    }));
                    content.CloseComponent();

                    content.OpenElement(96, "div");
                    content.AddAttribute(97, "class", "modal-footer");
                    // Red text and the AskDelete prompt mark a delete; yellow is used for add and
                    // edit.
                    content.AddAttribute(98, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);" + (readOnly ? "color:red" : "color:yellow"));
                    if (readOnly)
                    {
                        content.OpenElement(99, "strong");
                        content.AddContent(100, (string)localizer["AskDelete"]);
                        content.CloseElement();
                    }
                    content.OpenComponent<ValbemexBtn>(101);
                    content.AddComponentParameter(102, "Name", "btnSave");
                    // This one button performs the add, update or delete for all three modes.
                    content.AddComponentParameter(103, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveData));
                    content.AddComponentParameter(104, "FormControls", formControls);
                    content.AddComponentParameter(105, "CssClass", "btn bi-check-square-fill");
                    content.AddComponentParameter(106, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;");
                    content.CloseComponent();
                    content.OpenComponent<ValbemexBtn>(107);
                    content.AddComponentParameter(108, "Name", "btnCancel");
                    content.AddComponentParameter(109, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                    content.AddComponentParameter(110, "FormControls", formControls);
                    content.AddComponentParameter(111, "CssClass", "btn bi-x-square-fill");
                    content.AddComponentParameter(112, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;");
                    content.CloseComponent();
                    content.CloseElement();

                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
            }));
            builder.CloseComponent();
        }
        #endregion

        protected override void OnInitialized()
        {
            paging.PageName = "itemgroupmst";
            title = localizer["Item Category"];
            base.OnInitialized();
        }
        #region Bind First Data
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Loading happens after the first render so the page appears before the database calls
            // finish; the guard stops later renders from reloading the data and adding the columns
            // again.
            if (firstRender)
            {
                await ListData();
                // Column names come from nameof, so they match the row properties the grid reads;
                // the parent and use-as columns show the name fields, not the IDs.
                columns.AddRange(
                [
                    new DGColumn
                        {
                            Name = nameof(M_ITEM_GROUP.GROUP_CODE),
                            Caption = localizer["Code"],
                            Width = "80px"
                        },
                    new DGColumn
                        {
                            Name = nameof(M_ITEM_GROUP.ITEM_GROUP),
                            Caption = localizer["Item Category"],
                            Width = "300px"
                        },
                    new DGColumn
                        {
                            Name = nameof(M_ITEM_GROUP.P_ITEM_GROUP),
                            Caption = localizer["Parent Group"],
                            Width = "200px"
                        },
                    new DGColumn
                        {
                            Name = nameof(M_ITEM_GROUP.USE_AS_NAME),
                            Caption = localizer["Use As"],
                            Width = "100px"
                        },
                    new DGColumn
                        {
                            Name = nameof(M_ITEM_GROUP.IS_ACTIVE),
                            Caption = localizer["Active"],
                            Width = "75px",
                            InputType = inputType.Checkbox,
                            CellAlignment = CellAlignment.Center
                        }
                ]);
                loading = false;
                // Changes made after a render are not drawn on their own, so this call makes the
                // grid show the loaded rows and columns.
                StateHasChanged();
            }
        }
        private async Task ListData()
        {
            #region Bind UseAs List Data
            itemUseList = await _dbCmnLst.GetStdList("ITEM_USE_AS");
            #endregion
            #region Bind Item Group List Data
            List<M_ITEM_GROUP> tempItemGrp = await _db.GetDataAsync<M_ITEM_GROUP>(@$"SELECT * FROM @YEAR.M_ITEM_GROUP ORDER BY ITEM_GROUP");
            // Both fields refer to one list object; EditClick builds a new list with FindAll, so
            // filtering never changes the full list.
            itemGrpList = allItemGrpList = tempItemGrp;
            #endregion
            #region Bind Data Grid View
            // The grid rows come from a separate service call, not from the query above.
            tempItemGrp = await _dbInvtLst.GetItemGroupList();
            dataItems = tempItemGrp;
            #endregion
        }
        #endregion
        #region Show Title and Data Grid
        void PageChange(int[] aPage)
        {
            // Only the first element is used, as the page number.
            CurrPage = aPage[0];
            StateHasChanged();
        }
        void AddClick()
        {
            // Setting the status makes the next render show the modal; the new editRow starts with
            // the type's defaults, and the parent list stays unfiltered.
            EntryStatus = AEDVStatus.Add;
            editRow = new();
        }
        void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            editRow = (M_ITEM_GROUP)e.Row;
            // Dropping the edited row from the combo keeps a category from being chosen as its own
            // parent; for example, editing ID 5 leaves every category except ID 5.
            itemGrpList = allItemGrpList.FindAll(delegate (M_ITEM_GROUP x)
            {
                return !(x.ID == editRow.ID);
            });
            // A new object keeps this copy apart from editRow, which the form edits; CloseModel
            // reads its parent fields to undo a parent change that was not saved.
            itemGrpRow = new();
            _db.CopyClassValue(itemGrpRow, editRow);
        }
        void DeleteClick(sRowEventArg e)
        {
            // itemGrpRow is not refreshed here, so SaveData passes on whatever the last edit or
            // save left in it.
            EntryStatus = AEDVStatus.Delete;
            editRow = (M_ITEM_GROUP)e.Row;
        }
        #endregion
        #region Form Process
        /// <summary>
        /// Keeps the parent name in step with the parent ID, so the grid's Parent Group column
        /// shows the new name after a save.
        /// </summary>
        void itemGroupChanged(object? row)
        {
            // A cleared combo sets the name to empty and the ID to 0.
            if (row is null)
            {
                editRow.P_ITEM_GROUP = "";
                editRow.P_ITEM_GROUP_ID = 0;
            }
            else
            {
                // Only a different name is copied; picking the same parent again leaves the field
                // as it is.
                if (!editRow.P_ITEM_GROUP.toString().equals(((M_ITEM_GROUP)row).ITEM_GROUP))
                {
                    editRow.P_ITEM_GROUP = ((M_ITEM_GROUP)row).ITEM_GROUP;
                }
            }
        }
        /// <summary>
        /// Controls whether the modal is shown (any value but Close) and which branch SaveData
        /// takes after the write.
        /// </summary>
        private AEDVStatus EntryStatus;
        async Task SaveData()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = [];
                #region Validation
                // The checks are skipped when the pager's last status is Delete, so a delete goes
                // straight to the write.
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    if (editRow.ITEM_GROUP.isEmpty())
                    {
                        // Keys name the control that has the error; each key is added at most once
                        // per save, so Add never meets a duplicate key.
                        error.Add("txtName", localizer["{0} is required!!", localizer["Name"]]);
                    }
                    else
                    {
                        #region Check Double Entry
                        // Any row with another ID and the same code counts as a clash; for
                        // example, editing ID 7 with code A1 while ID 3 holds A1 returns 3, which
                        // is above 0 and adds the error.
                        if (await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM_GROUP WHERE ID != {editRow.ID} AND GROUP_CODE = {editRow.GROUP_CODE.toSql("C", true)}") > 0)
                        {
                            error.Add("txtGROUP_CODE", localizer["{0} {1} already exists!", localizer["Code"], "'" + editRow.GROUP_CODE + "'"]);
                        }
                        // The same test for the category name; both checks run, so both errors can
                        // show together.
                        if (await _db.ExecScalerAsync<int>($"SELECT ID FROM @YEAR.M_ITEM_GROUP WHERE ID != {editRow.ID} AND ITEM_GROUP = {editRow.ITEM_GROUP.toSql("C", true)}") > 0)
                        {
                            error.Add("txtITEM_GROUP", localizer["{0} {1} already exists!", localizer["Item Category"], "'" + editRow.ITEM_GROUP + "'"]);
                        }
                        #endregion
                    }
                }
                #endregion
                // Nothing is written unless IsValid returns an empty collection for the gathered
                // errors.
                if (paging.IsValid(error).Count == 0)
                {
                    // One call covers add, update and delete, chosen by EntryStatus; the grid list
                    // is then changed below instead of being reloaded.
                    await _db.UpdateAutoAsync("@YEAR.[M_ITEM_GROUP]", EntryStatus, editRow, itemGrpRow);
                    if (EntryStatus == AEDVStatus.Add)
                    {
                        // The ID of the category with this name, not the table's last ID, which
                        // another user's add may have taken. The new row needs this ID before it
                        // goes into the grid, so later edits and deletes can find it by ID.
                        editRow.ID = await _db.ExecScalerAsync<short>("SELECT MAX(ID) FROM @YEAR.[M_ITEM_GROUP] WHERE ITEM_GROUP = @ITEM_GROUP", editRow);
                        // The grid gets editRow itself, which is why AddClick always creates a new
                        // object for the next add.
                        dataItems.Add(editRow);
                    }
                    else if (EntryStatus == AEDVStatus.Edit)
                    {
                        // When the row is found, itemGrpRow now refers to the grid's row, so the
                        // CloseModel call below copies the saved parent fields onto themselves
                        // instead of reverting them.
                        itemGrpRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                        if (itemGrpRow is not null)
                        {
                            int index = dataItems.IndexOf(itemGrpRow);
                            // editRow is usually that same object already; the assignment also
                            // covers a grid entry that is a different instance with the same ID.
                            dataItems[index] = editRow;
                        }
                    }
                    else if (EntryStatus == AEDVStatus.Delete)
                    {
                        itemGrpRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                        if (itemGrpRow is not null)
                        {
                            // The match is by ID, so the grid row is removed even if editRow is
                            // another instance.
                            dataItems.Remove(itemGrpRow);
                        }
                    }
                    // The verb in the message is the localized name of paging.PageLastStatus, such
                    // as the text for Edit.
                    tSrv!.ShowSuccess($"{title} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                    CloseModel();
                }
                else
                {
                    // Numbers the errors from 1, so two errors give lines starting 1. and 2., each
                    // ending in a newline.
                    int i = 1;
                    string errText = "";
                    foreach (var x in error)
                    {
                        errText += $"{i++}. {x.Value}{Environment.NewLine}";
                    }
                    tSrv!.ShowError(errText);
                }
                loading = false;
            }
            catch (Exception ex)
            {
                // Any failure in the checks or the write shows as a toast with the page name in
                // front; CloseModel is skipped, so the form stays open with its values.
                tSrv!.ShowError("Item Group Master: " + ex.Message);
            }
            // Runs after success, after a validation failure and after an exception, so the grid,
            // the modal and the toasts match the new state.
            StateHasChanged();
        }
        #endregion
        void CloseModel()
        {
            // On edit the form may have changed the parent of the grid's own row, and copying back
            // from itemGrpRow undoes that on cancel; other fields typed into the form are not put
            // back.
            if (EntryStatus == AEDVStatus.Edit)
            {
                editRow.P_ITEM_GROUP = itemGrpRow.P_ITEM_GROUP;
                editRow.P_ITEM_GROUP_ID = itemGrpRow.P_ITEM_GROUP_ID;
            }
            EntryStatus = AEDVStatus.Close;
            // Ends the edit-time filtering, so the next add sees every category.
            itemGrpList = allItemGrpList;
        }
    }
}
