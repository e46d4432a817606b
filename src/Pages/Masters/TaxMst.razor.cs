/*
 * Code-behind for the /taxmst page, which shows tax rows in a paged grid and adds, edits or
 * deletes them through a popup. On first render it loads the rows, builds three grid columns and
 * re-renders. Each click handler sets EntryStatus and bindRow. SaveData then writes with
 * UpdateAutoAsync and applies the same change to dataItems in memory instead of reloading. One of
 * the click handlers must run before SaveData, because the status and row it sets decide what is
 * written.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Blazor = Microsoft.AspNetCore.Components;
using Blazored.Toast.Services;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;
using zenlaFen.Model;
using valbemexCommon.Model;

using static System.String;

namespace zenlaFen.Pages.Masters
{
    [Blazor.Route("/taxmst")]
    public partial class TaxMst
    {
        [Inject] private IToastService tSrv { get; set; }        
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmnLst { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }

        private string title = "Tax Master";
        List<string> formControls = new List<string>();
        private M_TAX bindRow = new M_TAX();
        private M_TAX currRow = new M_TAX();
        private List<M_TAX> taxList = new List<M_TAX>();
        List<M_TAX> dataItems = new List<M_TAX>();
        /// <summary>
        /// PageName is set in OnInitialized; PageLastStatus is read into the success message.
        /// </summary>
        private DGPaging paging = new() { Enabled = true, PageSize = 15 };
        List<DGColumn> columns = new List<DGColumn>();
        /// <summary>
        /// None means no entry is open; the click handlers set it, and SaveData and CloseModel read
        /// it.
        /// </summary>
        private AEDVStatus EntryStatus = AEDVStatus.None;

        private int CurrPage { get; set; }

        protected override void OnInitialized()
        {
            paging.PageName = "taxmst";
            title = localizer["Tax Master"];
            base.OnInitialized();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Loading here means the first render shows an empty grid; the StateHasChanged
                // below is what shows the loaded rows and columns.
                await ListData();

                columns.AddRange(new DGColumn[] {
                    new DGColumn(){Name="NAME", Caption=localizer["Name"], Width="200px"},
                    new DGColumn(){Name="APL_FROM", Caption=localizer["Start"], Width="120px", InputType= inputType.Date, Format="dd-MM-yyyy", CellAlignment = CellAlignment.Center},
                    new DGColumn(){Name="APL_TO", Caption=localizer["End"], Width="120px", InputType= inputType.Date, Format="dd-MM-yyyy", CellAlignment = CellAlignment.Center}
                });

                StateHasChanged();
            }
        }

        private async Task ListData()
        {
            // taxList comes from a direct query sorted by NAME and dataItems from the inventory
            // service; SaveData keeps only dataItems in step with changes.
            taxList = await _db.GetDataAsync<M_TAX>($"SELECT * FROM @YEAR.M_TAX ORDER BY NAME");

            dataItems = await _dbInvtLst.GetTaxList();
        }

        private void PageChange(int[] aPage)
        {
            // Only the first element is used; an empty array would throw here.
            CurrPage = aPage[0];
            StateHasChanged();
        }

        private void AddClick()
        {
            EntryStatus = AEDVStatus.New;
            // A fresh object keeps an earlier edited grid row from being reused for the insert.
            bindRow = new M_TAX();
        }

        private void EditClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Edit;
            // bindRow is the grid's own row object, so edits in the popup show in the grid before
            // Save; CloseModel puts the snapshot back if the popup is cancelled.
            bindRow = (M_TAX)e.Row;
            currRow = new M_TAX();
            // currRow holds the values before editing, passed to UpdateAutoAsync and restored by
            // CloseModel on cancel.
            _db.CopyClassValue<M_TAX>(currRow, bindRow);
        }

        private void DeleteClick(sRowEventArg e)
        {
            EntryStatus = AEDVStatus.Delete;
            // No snapshot is taken for delete, so currRow keeps whatever it last held.
            bindRow = (M_TAX)e.Row;
        }

        private async Task SaveData()
        {
            try
            {
                await _db.UpdateAutoAsync<M_TAX>("@YEAR.[M_TAX]", EntryStatus, bindRow, currRow);

                if (EntryStatus == AEDVStatus.New)
                {
                    // After an insert the new ID is read back, the newest row of this name (not the
                    // table's last ID, which another user's add may have taken), so the row added
                    // to the grid can later be matched by ID for edit or delete.
                    bindRow.ID = await _db.ExecScalerAsync<short>("SELECT MAX(ID) FROM @YEAR.[M_TAX] WHERE ISNULL(NAME,'') = ISNULL(@NAME,'')", bindRow);

                    dataItems.Add(bindRow);
                }
                else if (EntryStatus == AEDVStatus.Edit)
                {
                    // bindRow is normally this same list object, so the assignment below leaves
                    // the entry in place.
                    currRow = dataItems.FirstOrDefault(u => u.ID == bindRow.ID);
                    if (currRow != null)
                    {
                        int foundIndex = dataItems.IndexOf(currRow);
                        dataItems[foundIndex] = bindRow;
                    }
                }
                else if (EntryStatus == AEDVStatus.Delete)
                {
                    currRow = dataItems.FirstOrDefault(u => u.ID == bindRow.ID);
                    // If no row has this ID, the list is left as is and the success message still
                    // shows.
                    if (currRow != null)
                        dataItems.Remove(currRow);
                }

                // The message joins the title, the localized PageLastStatus and a localized
                // suffix.
                tSrv.ShowSuccess($"{title} {localizer[$"{paging.PageLastStatus}"]} {localizer["Successfully..."]}");
                CloseModel();
            }
            catch (Exception ex)
            {
                // CloseModel is skipped, so EntryStatus stays set and Save can be tried again.
                tSrv.ShowError($"{title} {ex.Message}");
            }

            StateHasChanged();
        }

        private void CloseModel()
        {
            // After a successful edit, currRow is the row found in the list, usually bindRow
            // itself, so this copy changes nothing.
            if (EntryStatus == AEDVStatus.Edit) _db.CopyClassValue(bindRow, currRow);
            EntryStatus = AEDVStatus.None;
        }
    }
}
