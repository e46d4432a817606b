/*
 * Shows item company records in a paged grid at /itemcompany and lets the user add, edit or delete
 * them in a modal dialog. The whole list is loaded once after the first render. A grid click sets
 * EntryStatus and editRow, and any status other than None makes BuildRenderTree draw the dialog
 * bound to editRow. SaveData writes through _db.UpdateAutoAsync and then patches dataItems in
 * place instead of reloading. CloseModel clears the status, and companyRow carries the pre-edit
 * copy between EditClick, SaveData and CloseModel.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Masters;

/// <summary>
/// The component is a plain class with a hand-written render tree rather than Razor markup, so all
/// layout, binding and event wiring live in BuildRenderTree.
/// </summary>
[Route("/itemcompany")]
public class ItemCompany : ComponentBase
{
    /// <summary>
    /// The js
    /// </summary>
    [Inject]
    private IJSRuntime js { get; set; } = default!;
    /// <summary>
    /// The t SRV
    /// </summary>
    [Inject]
    private IToastService tSrv { get; set; } = default!;
    /// <summary>
    /// The database invt LST
    /// </summary>
    [Inject]
    private IInventory_Services _dbInvtLst { get; set; } = default!;
    /// <summary>
    /// The database CMN LST
    /// </summary>
    [Inject]
    private ICommon_Service _dbCmnLst { get; set; } = default!;
    /// <summary>
    /// The database
    /// </summary>
    [Inject]
    private ISqlDB _db { get; set; } = default!;
    /// <summary>
    /// The localizer
    /// </summary>
    [Inject]
    private IStringLocalizer<Resource> localizer { get; set; } = default!;

    /// <summary>
    /// The title
    /// </summary>
    private string title = "Item Company";

    /// <summary>
    /// The form controls
    /// </summary>
    private List<string> formControls = new();
    /// <summary>
    /// The item grp row
    /// </summary>
    private M_ITEM_COMPANY companyRow = new();
    /// <summary>
    /// The entry status
    /// </summary>
    private AEDVStatus EntryStatus;
    /// <summary>
    /// The data items
    /// </summary>
    private List<M_ITEM_COMPANY> dataItems = new();
    /// <summary>
    /// The paging
    /// </summary>
    private DGPaging paging = new() { Enabled = true, PageSize = 15 };
    /// <summary>
    /// The columns
    /// </summary>
    private List<DGColumn> columns = new();
    /// <summary>
    /// The edit row
    /// </summary>
    private M_ITEM_COMPANY editRow = new();

    /// <summary>
    /// Gets or sets the curr page.
    /// </summary>
    private int CurrPage { get; set; }

    /// <summary>
    /// Builds the page layout: grid with paging and the entry dialog.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each builder call takes a literal sequence number that Blazor uses to diff renders, so
        // numbers must stay fixed per call site and rise in source order. A new call needs its own
        // number rather than a reused one.
        builder.OpenComponent<ValbemexForm>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Width", "835px");
        // The pager and the grid get the same dataItems list and paging object, so both work over
        // one page setup of 15 rows.
        builder.AddAttribute(3, "Pagination", (RenderFragment)(pager =>
        {
            pager.OpenComponent<Pagination<M_ITEM_COMPANY>>(4);
            pager.AddComponentParameter(5, "DataItems", dataItems);
            pager.AddComponentParameter(6, "Paging", paging);
            pager.AddComponentParameter(7, "ShowInfo", false);
            pager.AddComponentParameter(8, "GVStatus", GridViewStatus.Pagination);
            // The pager reports the page through PageChange, which stores it in CurrPage, and the
            // grid receives it below as CurrentPageNo.
            pager.AddComponentParameter(9, "onPageChange", EventCallback.Factory.Create<int[]>(this, PageChange));
            pager.CloseComponent();
        }));
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<DataGridComponent<M_ITEM_COMPANY>>(11);
            content.AddComponentParameter(12, "DataItems", dataItems);
            content.AddComponentParameter(13, "Columns", columns);
            content.AddComponentParameter(14, "GVStatus", GridViewStatus.AddEditDelete);
            content.AddComponentParameter(15, "OrderColumns", "2:asc");
            content.AddComponentParameter(16, "GridPaging", paging);
            // CurrPage holds its default until the pager first reports a page change.
            content.AddComponentParameter(17, "CurrentPageNo", CurrPage);
            // The three grid callbacks only set EntryStatus and editRow, and that status is what
            // opens the dialog on the next render.
            content.AddComponentParameter(18, "onAddClick", EventCallback.Factory.Create<sRowEventArg>(this, AddClick));
            content.AddComponentParameter(19, "onEditClick", EventCallback.Factory.Create<sRowEventArg>(this, EditClick));
            content.AddComponentParameter(20, "onDeleteClick", EventCallback.Factory.Create<sRowEventArg>(this, DeleteClick));
            content.CloseComponent();

            // The dialog is not a script-driven modal: it exists in the render tree only while
            // EntryStatus is not None, and the inline display:block keeps it visible. Closing it
            // means setting None and rendering again.
            if (EntryStatus != AEDVStatus.None)
            {
                // The value is computed once per render and used three times: it disables all four
                // inputs, turns the footer text red and adds the delete question.
                bool isDelete = EntryStatus == AEDVStatus.Delete;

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
                content.AddMarkupContent(36, "\r\n");
                content.OpenElement(37, "button");
                content.AddAttribute(38, "type", "button");
                content.AddAttribute(39, "class", "btn-close");
                content.AddAttribute(40, "data-bs-dismiss", "modal");
                // The header close button calls the same CloseModel as the cancel button, so
                // either one reverts an unsaved edit.
                content.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                content.AddAttribute(42, "aria-label", "Close");
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(43, "\r\n");

                // The form model is editRow itself. During an edit this is the row the grid shows,
                // so every keystroke reaches the grid row at once.
                content.OpenComponent<EditForm>(44);
                content.AddComponentParameter(45, "Model", editRow);
                content.AddAttribute(46, "style", "margin:10px");
                // The EditContext argument is not used. Each input binds to editRow directly
                // through a Value and ValueChanged pair.
                content.AddAttribute(47, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // A short input matches COMP_CODE. On add it already holds the number AddClick
                    // got from GetMaxNoAsync.
                    form.OpenComponent<ValbemexNum<short>>(48);
                    form.AddComponentParameter(49, "Name", "numITEM_CODE");
                    form.AddComponentParameter(50, "Caption", (string)localizer["Code"]);
                    form.AddComponentParameter(51, "Type", inputType.Number);
                    form.AddComponentParameter(52, "Style", "width:100px|width:80px");
                    form.AddComponentParameter(53, "FormControls", formControls);
                    form.AddComponentParameter(54, "Disabled", isDelete);
                    form.AddComponentParameter(55, "Value", editRow.COMP_CODE);
                    // Each ValueChanged lambda writes one property of editRow. Because the
                    // callback is created with this as receiver, the page re-renders after each
                    // change.
                    form.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<short>(this, value => editRow.COMP_CODE = value));
                    form.CloseComponent();
                    form.AddMarkupContent(57, "\r\n");

                    // The name txtCOMP_NAME is the same string AddClick passes to setFocus, so
                    // renaming one means renaming the other.
                    form.OpenComponent<ValbemexText>(58);
                    form.AddComponentParameter(59, "Name", "txtCOMP_NAME");
                    form.AddComponentParameter(60, "Caption", (string)localizer["Name"]);
                    form.AddComponentParameter(61, "Style", "width:100px|width:300px");
                    form.AddComponentParameter(62, "FormControls", formControls);
                    form.AddComponentParameter(63, "Disabled", isDelete);
                    form.AddComponentParameter(64, "Value", editRow.COMP_NAME);
                    form.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.COMP_NAME = value));
                    form.CloseComponent();
                    form.AddMarkupContent(66, "\r\n");

                    form.OpenComponent<ValbemexText>(67);
                    form.AddComponentParameter(68, "Name", "txtADDRESS");
                    form.AddComponentParameter(69, "Caption", (string)localizer["Address"]);
                    form.AddComponentParameter(70, "Style", "width:100px|width:300px");
                    form.AddComponentParameter(71, "FormControls", formControls);
                    form.AddComponentParameter(72, "Disabled", isDelete);
                    form.AddComponentParameter(73, "Value", editRow.ADDRESS);
                    form.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editRow.ADDRESS = value));
                    form.CloseComponent();
                    form.AddMarkupContent(75, "\r\n");

                    form.OpenComponent<ValbemexChkB>(76);
                    form.AddComponentParameter(77, "Name", "chkIS_ACTIVE");
                    form.AddComponentParameter(78, "Caption", (string)localizer["Active"]);
                    form.AddComponentParameter(79, "Style", "width:100px|width:35px; height:38px;margin:0");
                    form.AddComponentParameter(80, "FormControls", formControls);
                    form.AddComponentParameter(81, "Disabled", isDelete);
                    form.AddComponentParameter(82, "Value", editRow.IS_ACTIVE);
                    form.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => editRow.IS_ACTIVE = value));
                    form.CloseComponent();
                }));
                content.CloseComponent();
                content.AddMarkupContent(84, "\r\n");

                content.OpenElement(85, "div");
                content.AddAttribute(86, "class", "modal-footer");
                // The footer style is the shared gradient with a text colour appended: red for
                // delete, yellow for add and edit.
                content.AddAttribute(87, "style", "margin:0px; height:45px; background-image:linear-gradient(to top, #66a3ff 20%, #e6f0ff 85%);" + (isDelete ? "color:red" : "color:yellow"));
                if (isDelete)
                {
                    // Only delete shows the localized AskDelete question next to the buttons.
                    content.OpenElement(88, "strong");
                    content.AddContent(89, (string)localizer["AskDelete"]);
                    content.CloseElement();
                }
                content.OpenComponent<ValbemexBtn>(90);
                content.AddComponentParameter(91, "Name", "btnSave");
                // One save button serves add, edit and delete, and SaveData picks the action from
                // EntryStatus. Wrapping it as Func<Task> lets the callback await it before
                // re-rendering.
                content.AddComponentParameter(92, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SaveData)));
                content.AddComponentParameter(93, "FormControls", formControls);
                content.AddComponentParameter(94, "CssClass", "btn bi-check-square-fill");
                content.AddComponentParameter(95, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: green;");
                content.CloseComponent();
                content.AddMarkupContent(96, "\r\n");
                content.OpenComponent<ValbemexBtn>(97);
                content.AddComponentParameter(98, "Name", "btnCancel");
                content.AddComponentParameter(99, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModel));
                content.AddComponentParameter(100, "FormControls", formControls);
                content.AddComponentParameter(101, "CssClass", "btn bi-x-square-fill");
                content.AddComponentParameter(102, "Style", "padding:unset; height:44px; margin-top:-15px; font-size: 2.0rem; color: red;");
                content.CloseComponent();
                content.CloseElement();

                // These three closes end modal-content, modal-dialog and the outer modal div in
                // reverse order of opening. The footer div was closed just above.
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Ons the initialized.
    /// </summary>
    protected override void OnInitialized()
    {
        // The page name is set before the first render, so the pager and grid see it on the paging
        // object they share.
        paging.PageName = $"itemcompany";
        // The title is rebuilt from two localized words joined by a space and replaces the default
        // text. It appears in the dialog header and the success toast.
        title = localizer["Item"]+" "+ localizer["Company"];
        base.OnInitialized();
    }

    /// <summary>
    /// Ons the after render asynchronous.
    /// </summary>
    /// <param name="firstRender">if set to <c>true</c> [first render].</param>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Without this guard the four columns would be appended again on every render. Loading
        // here means the first render shows an empty grid with no columns.
        if (firstRender)
        {
            await ListData();
            // Column names match M_ITEM_COMPANY property names, and captions use the same
            // localizer keys as the dialog labels.
            columns.AddRange(new DGColumn[] {
            new() { Name = "COMP_CODE", Caption = localizer["Code"], Width = "80px", CellAlignment = CellAlignment.Center },
            new() { Name = "COMP_NAME", Caption = localizer["Name"], Width = "250px" },
            new() { Name = "ADDRESS", Caption = localizer["Address"], Width = "300px" },
            new() { Name = "IS_ACTIVE", Caption = localizer["Active"], Width = "75px", InputType = inputType.Check,CellAlignment = CellAlignment.Center }
            });
            // Changes made in OnAfterRenderAsync do not trigger a render by themselves. This call
            // makes the grid show the loaded rows and columns.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Lists the data.
    /// </summary>
    private async Task ListData()
    {
        // The call replaces the list object. The grid and pager only see the new one on the
        // following render, and later saves edit this list rather than reloading it.
        dataItems = await _dbInvtLst.GetItemCompanyList();
    }

    /// <summary>
    /// Pages the change.
    /// </summary>
    /// <param name="aPage">a page.</param>
    private void PageChange(int[] aPage)
    {
        // Only the first element of the array is read. Other values the pager sends are ignored.
        CurrPage = aPage[0];
        StateHasChanged();
    }
    /// <summary>
    /// Adds the click.
    /// </summary>
    private async void AddClick()
    {
        // The status is set before the first await, so the dialog can already render with a zero
        // code. The StateHasChanged call below then shows the fetched number.
        EntryStatus = AEDVStatus.Add;
        editRow = new();
        // The number comes from GetMaxNoAsync over COMP_CODE in the M_ITEM_COMPANY table and is
        // cast to short to fit the field.
        var ret = await _db.GetMaxNoAsync("@YEAR.M_ITEM_COMPANY", "COMP_CODE", ""); 
        editRow.COMP_CODE = (short)ret;
        StateHasChanged();
        // Focus jumps past the code field, which is already filled, to the name box once the
        // dialog is on screen.
        await js.InvokeVoidAsync("setFocus", "txtCOMP_NAME");
    }
    /// <summary>
    /// Edits the click.
    /// </summary>
    /// <param name="e">The e.</param>
    private void EditClick(sRowEventArg e)
    {
        // EditClick is synchronous, so the dialog appears on the render that follows the grid
        // callback.
        EntryStatus = AEDVStatus.Edit;
        // editRow is the grid's own row object, not a copy. Values typed into the form are written
        // straight into the row the grid shows, even before Save, until a cancel puts them back.
        editRow = (M_ITEM_COMPANY)e.Row;
        // companyRow is handed to UpdateAutoAsync with editRow on save, so this call must run
        // whenever an edit starts.
        companyRow = new();
        // The arguments run target then source, so this fills companyRow from the row. CloseModel
        // makes the reverse call to restore it.
        _db.CopyClassValue(companyRow, editRow);
    }

    /// <summary>
    /// Deletes the click.
    /// </summary>
    /// <param name="e">The e.</param>
    private void DeleteClick(sRowEventArg e)
    {
        // Unlike edit, delete takes no snapshot into companyRow before saving.
        EntryStatus = AEDVStatus.Delete;
        // Only the row's ID matters later, since SaveData uses it to find and remove the list
        // entry.
        editRow = (M_ITEM_COMPANY)e.Row;
    }

    /// <summary>
    /// Saves the data.
    /// </summary>
    private async Task SaveData()
    {
        try
        {
            // The status, the current row and companyRow all go to UpdateAutoAsync. If it throws,
            // the catch below leaves dataItems untouched and the dialog open.
            await _db.UpdateAutoAsync($"@YEAR.[M_ITEM_COMPANY]", EntryStatus, editRow, companyRow);
            // The parameters @COMP_CODE and @COMP_NAME are taken from editRow. ISNULL on both
            // sides lets a row with no name match a null name.
            if (EntryStatus == AEDVStatus.Add)
            {
                // After an insert, the ID is read back (the newest row of this code and name, not
                // the table's last ID, which another user's add may have taken) and the row is
                // appended to the local list. The grid updates without reloading the whole list.
                editRow.ID = await _db.ExecScalerAsync<short>($"SELECT MAX(ID) FROM @YEAR.[M_ITEM_COMPANY] WHERE COMP_CODE = @COMP_CODE AND ISNULL(COMP_NAME,'') = ISNULL(@COMP_NAME,'')", editRow, CommandType.Text);
                // The new row object joins the list directly. The next AddClick creates a fresh
                // editRow, so later typing does not change this entry.
                dataItems.Add(editRow);
            }
            else if (EntryStatus == AEDVStatus.Edit)
            {
                // companyRow now points at the list entry, not the pre-edit copy. When CloseModel
                // runs below with status Edit, it copies that entry into editRow. If the entry is
                // editRow itself, nothing changes and the saved values stay.
                companyRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                if (companyRow != null)
                {
                    int i = dataItems.IndexOf(companyRow);
                    // Replacing by index keeps the row's position in the list.
                    dataItems[i] = editRow;
                }
            }
            else if (EntryStatus == AEDVStatus.Delete)
            {
                // The lookup is by ID, so it finds the list entry even if it is a different object
                // from editRow.
                companyRow = dataItems.FirstOrDefault(u => u.ID == editRow.ID);
                if (companyRow != null)
                {
                    dataItems.Remove(companyRow);
                }
            }
            // The message joins the title, the localized text for paging.PageLastStatus and the
            // localized "Successfully...".
            tSrv.ShowSuccess($"{title} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
            // The dialog closes only on success. On an error it stays open with the values
            // entered, so the user can fix them and save again.
            CloseModel();
        }
        catch (Exception ex)
        {
            // Unlike the success message, the error prefix is fixed text and not the localized
            // title.
            tSrv.ShowError($"Item Company: " + ex.Message);
        }
        // This runs after success and after failure, so a list change, a closed dialog or an
        // unchanged open dialog is all shown.
        StateHasChanged();
    }

    /// <summary>
    /// Closes the model.
    /// </summary>
    private void CloseModel()
    {
        // Setting None removes the dialog on the next render. A cancelled edit gets the grid row's
        // values back from the snapshot.
        if (EntryStatus == AEDVStatus.Edit) _db.CopyClassValue(editRow, companyRow);
        // After this line the status check in BuildRenderTree drops the dialog markup on the next
        // render.
        EntryStatus = AEDVStatus.None;
    }
}
