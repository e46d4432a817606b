/*
 * Builds a sales summary report page in code rather than markup. The page has filter controls for
 * party books, a date range, item groups, items and a view mode, plus a grid for the results. On
 * the first render it loads localized captions, default dates read through JS interop, the window
 * size, the lookup lists and the grid columns, with the shared loading flag held on. LoadData then
 * checks the filters, runs the stored procedure and adjusts the grid columns to the chosen view.
 * onItemGroupChanged narrows the item list to the selected groups.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using valbemexCommon.Resources;
using valbemexAccount.Model;
using zenlaFen.Model;
using System.Data;
using valbemexCommon.Model;
using valbemexBlazor.Controls;

namespace zenlaFen.Pages.Reports
{
    [Route("/customerSalSum")]
    public class RptPartySalSummary : ComponentBase, IDisposable
    {
        #region "Injection"
        [Inject] private Microsoft.JSInterop.IJSRuntime js { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        [Inject] private valbemexBlazor.ISqlDB _db { get; set; }
        #endregion

        #region "Page Variables"
        private bool loading = false;
        private int screenHeight = 0, screenWidth = 0;
        private string pageTitle { get; set; }
        private string reportTitle { get; set; } = "";
        /// <summary>
        /// One-based view mode: LoadData sends it as VIEW_BY and reads the caption from
        /// reportViewAs[sumOf - 1], so values 1 to 5 line up with the five entries set on first
        /// render.
        /// </summary>
        private byte sumOf = 1;
        List<DGColumn> sumColumns = new();
        List<R_PUR_SUM_REG> detailRows = new List<R_PUR_SUM_REG>();
        List<AccList> bookList = new();
        List<M_ITEM> itemList = new();
        /// <summary>
        /// Holds the full item list so that the item filter can always be rebuilt from it; itemList
        /// is the view shown in the item combo.
        /// </summary>
        List<M_ITEM> allItemList = new();
        List<M_ITEM_GROUP> itemGrpList = new();
        /// <summary>
        /// Only a placeholder until the first render replaces it with five localized entries
        /// (Customer, Month, Item Group, Item, Area), which the branches in LoadData rely on.
        /// </summary>
        List<string> reportViewAs = new List<string>() { "Customer", "Item Group" };
        /// <summary>
        /// The selected IDs in these three lists are joined into comma-separated strings for the
        /// stored procedure parameters.
        /// </summary>
        List<short> aBookIds = new();
        List<int> aItemGrpIds = new();
        List<int> aItemIds = new();
        DateTime fromDate;
        DateTime toDate;
        /// <summary>
        /// Set by the reference capture in the report area, and used by LoadData to tell the grid
        /// that its column settings changed.
        /// </summary>
        DataGridComponent<R_PUR_SUM_REG> purSumReg;
        #endregion

        /// <summary>
        /// Sequence numbers 0 to 66 are fixed literals in source order, which Blazor uses to match
        /// frames between renders, so new parameters need new unique numbers rather than
        /// renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexReport>(0);
            builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            builder.AddComponentParameter(2, "PageTitle", pageTitle);
            builder.AddComponentParameter(3, "Loading", loading);
            // The Load button runs LoadData, an async void method wrapped as a plain Action, so
            // the callback does not await it.
            builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, (Action)LoadData));
            builder.AddComponentParameter(5, "FilterArea", (RenderFragment)(filter =>
            {
                filter.OpenElement(6, "table");
                filter.OpenElement(7, "tr");

                filter.OpenElement(8, "td");
                filter.OpenComponent<ValbemexCombo<short, AccList>>(9);
                filter.AddComponentParameter(10, "Values", aBookIds);
                filter.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
                filter.AddComponentParameter(12, "DataSource", bookList);
                filter.AddComponentParameter(13, "FieldValue", "ID");
                filter.AddComponentParameter(14, "FieldText", "ACC_NAME");
                filter.AddComponentParameter(15, "Caption", (string)localizer["Book"]);
                filter.AddComponentParameter(16, "Style", "width:80px|width:380px");
                filter.AddComponentParameter(17, "Multiselection", true);
                filter.CloseComponent();
                filter.OpenComponent<ValbemexDate_From_To>(18);
                filter.AddComponentParameter(19, "Type", inputType.Date);
                filter.AddComponentParameter(20, "Name", "txtInftDate");
                filter.AddComponentParameter(21, "Caption", (string)localizer["Date"]);
                filter.AddComponentParameter(22, "ToCaption", (string)localizer["To"]);
                filter.AddComponentParameter(23, "Style", "width:80px|width:130px|width:40px|width:130px");
                filter.AddComponentParameter(24, "Value", fromDate);
                filter.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
                filter.AddComponentParameter(26, "ToValue", toDate);
                filter.AddComponentParameter(27, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
                filter.CloseComponent();
                filter.CloseElement();

                filter.OpenElement(28, "td");
                filter.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(29);
                filter.AddComponentParameter(30, "Values", aItemGrpIds);
                filter.AddComponentParameter(31, "Name", "cmbITEM_GRP_IDs");
                filter.AddComponentParameter(32, "DataSource", itemGrpList);
                filter.AddComponentParameter(33, "FieldValue", "ID");
                filter.AddComponentParameter(34, "FieldText", "ITEM_GROUP");
                filter.AddComponentParameter(35, "Caption", (string)localizer["Item Category"]);
                // Changing the item group selection re-filters the item combo's data source.
                filter.AddComponentParameter(36, "ItemChanged", EventCallback.Factory.Create<object>(this, (Action)onItemGroupChanged));
                filter.AddComponentParameter(37, "Style", "width:100px|width:300px");
                filter.AddComponentParameter(38, "Multiselection", true);
                filter.CloseComponent();
                filter.OpenComponent<ValbemexCombo<int, M_ITEM>>(39);
                filter.AddComponentParameter(40, "Values", aItemIds);
                filter.AddComponentParameter(41, "Name", "cmbITEM_IDs");
                filter.AddComponentParameter(42, "DataSource", itemList);
                filter.AddComponentParameter(43, "FieldValue", "ID");
                filter.AddComponentParameter(44, "FieldText", "ITEM_NAME");
                filter.AddComponentParameter(45, "Caption", (string)localizer["Item"]);
                filter.AddComponentParameter(46, "Style", "width:100px|width:300px");
                filter.AddComponentParameter(47, "Multiselection", true);
                filter.CloseComponent();
                filter.CloseElement();

                filter.OpenElement(48, "td");
                filter.OpenComponent<ValbemexRadioB>(49);
                filter.AddComponentParameter(50, "Name", "redSUM_OF");
                filter.AddComponentParameter(51, "Caption", (string)localizer["View"]);
                filter.AddComponentParameter(52, "Values", reportViewAs);
                // Picking a view mode reloads the report at once, while the ValueChanged callback
                // below stores the picked value in sumOf.
                filter.AddComponentParameter(53, "ItemChanged", EventCallback.Factory.Create<byte>(this, (Action)LoadData));
                filter.AddComponentParameter(54, "Style", "width:70px|width:350px");
                filter.AddComponentParameter(55, "Value", sumOf);
                filter.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => sumOf = value));
                filter.CloseComponent();
                filter.CloseElement();

                filter.CloseElement();
                filter.CloseElement();
            }));
            builder.AddComponentParameter(57, "ReportArea", (RenderFragment)(report =>
            {
                report.OpenComponent<DataGridComponent<R_PUR_SUM_REG>>(58);
                report.AddComponentParameter(59, "Name", "rptGrid");
                report.AddComponentParameter(60, "DataItems", detailRows);
                report.AddComponentParameter(61, "Columns", sumColumns);
                // Height is 0px until the first render has measured the window.
                report.AddComponentParameter(62, "Height", screenHeight.ToString() + "px");
                report.AddComponentParameter(63, "Searching", false);
                report.AddComponentParameter(64, "FooterVisible", true);
                report.AddComponentParameter(65, "GVStatus", default(GridViewStatus));
                report.AddComponentReferenceCapture(66, value => purSumReg = (DataGridComponent<R_PUR_SUM_REG>)value);
                report.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// All setup waits for the first render because it uses JS interop, which is not available
        /// before the component has rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                reportTitle = localizer["Sales"] + " " + localizer["Summary"] + " " + localizer["Register"];
                reportViewAs = new() { localizer["Customer"], localizer["Month"], localizer["Item"] + " " + localizer["Group"], localizer["Item"], localizer["Area"] };

                fromDate = (await valbemexBlazor.Common.GetValue("S_DATE", js)).toDateTime();
                toDate = (await valbemexBlazor.Common.GetValue("E_DATE", js)).toDateTime();
                // Caps the end date at today, so an end date later than today shows the report
                // only up to today.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;

                // Keeps LoadData from running while setup is still going, since LoadData returns
                // early while loading is true.
                loading = true;
                int[] windowSize = await js.InvokeAsync<int[]>("getBrowserDimension");
                // Leaves room for the page chrome, for example a window height of 900 gives a
                // 580px grid.
                screenHeight = windowSize[0] - 320;
                screenWidth = windowSize[1] - 20;
                bookList = await _dbAccLst.GetAccList(AccTypes.Party);
                // Both fields point to the same list instance here, and onItemGroupChanged later
                // swaps itemList for a filtered copy.
                itemList = allItemList = await _dbInvtLst.GetItemList();
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);

                // Columns are added only once. LoadData treats an empty sumColumns as setup not
                // yet finished, and the Name values match the R_PUR_SUM_REG properties.
                sumColumns.AddRange(new DGColumn[] {
                    new DGColumn(){Name="ACC_NAME", Width= "360px", Caption=localizer["Customer"], FooterText="COUNT"},
                    new DGColumn(){Name="AREA_NAME", Width= "150px", Caption=localizer["Area"], CellAlignment=valbemexBlazor.Controls.CellAlignment.Center},
                    new DGColumn(){Name="QTY1", Width="100px", Caption=localizer["Piece"], CellAlignment=valbemexBlazor.Controls.CellAlignment.Center, FooterText="SUM"},
                    new DGColumn(){Name="QTY2", Width="120px", Caption=localizer["Weight"] + "/" + localizer["Litre"], CellAlignment=valbemexBlazor.Controls.CellAlignment.Right, InputType=inputType.Decimal, Format="N0", FooterText="SUM"},
                    new DGColumn(){Name="NET_AMT", Width="150px",Caption=localizer["Total"] + " " + localizer["Amount"], CellAlignment=valbemexBlazor.Controls.CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText="SUM"},
                    new DGColumn(){Name="AVG_RATE", Width="100px", Caption=localizer["Avg. Rate"], CellAlignment=valbemexBlazor.Controls.CellAlignment.Right, InputType=inputType.Decimal, Format="N2"},
                    new DGColumn(){Name="LAST_DATE", Width="100px", Caption=localizer["Last"] + " " + localizer["Purchase"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=valbemexBlazor.Controls.CellAlignment.Center},
                    new DGColumn(){Name="PUR_PER", Width="80px", Caption="%", CellAlignment=valbemexBlazor.Controls.CellAlignment.Right, InputType=inputType.Decimal, Format="N2", FooterText="SUM"}
                });
                loading = false;
                StateHasChanged();
            }
        }
        private async void LoadData()
        {
            // Ignores the call before setup finishes and while another load is still running.
            if (sumColumns.Count < 1 || loading) return;
            // At least one book or item group is needed, so selecting items alone is not enough.
            if (aBookIds.Count == 0 && aItemGrpIds.Count == 0)
            {
                await js.InvokeVoidAsync("alert", "Select Book or Item Group!");
                return;
            }

            loading = true;
            try
            {
            // Clears the old rows and re-renders so that stale data is not shown while the query
            // runs.
            detailRows.Clear();
            StateHasChanged();
            // Produces a title like "company|Sales Summary Register - (01-04-2024 - 31-03-2025)".
            pageTitle = await valbemexBlazor.Common.GetValue("CMP_NAME", js) + "|";
            pageTitle += reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";

            // Empty selections are sent as empty strings, and selections [3, 7] become "3,7". The
            // result is a new list that replaces detailRows, so the grid gets it on the next
            // render.
            detailRows = await _db.GetDataAsync<R_PUR_SUM_REG>("@YEAR.[GET_PARTY_SAL_SUM]", new 
            {
                FROM_DATE = fromDate,
                TO_DATE = toDate,
                VIEW_BY = sumOf,
                BOOK_IDs = string.Join(',', aBookIds),
                ITEM_GRP_IDs = string.Join(',', aItemGrpIds),
                ITEM_IDs = string.Join(',', aItemIds)
            }, CommandType.StoredProcedure);
            // Resets width and visibility first, because the previous view may have narrowed or
            // hidden these columns.
            sumColumns.GetColumn("ACC_NAME").Width = "360px";
            sumColumns.GetColumn("ACC_NAME").Visible = true;
            sumColumns.GetColumn("AREA_NAME").Visible = true;
            // The first column's caption follows the view, for example sumOf 3 gives
            // reportViewAs[2], the localized "Item Group".
            if (sumOf == 1)
            {
                sumColumns.GetColumn("ACC_NAME").Caption = reportViewAs[sumOf - 1];
            }
            else if (sumOf == 2) //Month wise
            {
                sumColumns.GetColumn("ACC_NAME").Caption = reportViewAs[sumOf - 1];
                sumColumns.GetColumn("ACC_NAME").Width = "150px";
                sumColumns.GetColumn("AREA_NAME").Visible = false;
            }
            else if (sumOf == 3) //Item Group
            {
                sumColumns.GetColumn("ACC_NAME").Caption = reportViewAs[sumOf - 1];
                sumColumns.GetColumn("AREA_NAME").Visible = false;
            }
            else if (sumOf == 4) //Item
            {
                sumColumns.GetColumn("ACC_NAME").Caption = reportViewAs[sumOf - 1];
                sumColumns.GetColumn("AREA_NAME").Visible = false;
            }
            else if (sumOf == 5) //Area
            {
                // In the Area view the name column is hidden and AREA_NAME stays visible, and the
                // caption is left as it was.
                sumColumns.GetColumn("ACC_NAME").Visible = false;
            }
            // Tells the grid to apply the caption, width and visibility changes made above.
            purSumReg.ColumnsChanges();
            }
            catch (Exception)
            {
                // Any failure in loading shows an alert without awaiting it, and the exception
                // itself is dropped.
                _ = js.InvokeVoidAsync("alert", "Load failed!");
            }
            finally
            {
                // Runs even after a failure, so that loading is cleared and the Load button works
                // again.
                loading = false;
                StateHasChanged();
            }
        }
        void onItemGroupChanged()
        {
            // Collects the selected group records, so an empty selection yields an empty list.
            var matched = itemGrpList.FindAll(x => aItemGrpIds.Contains(x.ID));
            if (matched != null && matched.Count > 0)
            {
                // Matches items to groups by the ITEM_GROUP text rather than by ID, so an item
                // stays if its group name equals that of any selected group.
                itemList = allItemList.FindAll(x => matched.Find(z => z.ITEM_GROUP == x.ITEM_GROUP) != null);
            }
            else
            {
                // With no groups selected the item combo again shows every item.
                itemList = allItemList;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Clears the lists when the page is disposed. itemList may still be the same instance as
        /// allItemList, in which case both end up empty.
        /// </summary>
        void IDisposable.Dispose()
        {
            sumColumns.Clear();
            detailRows.Clear();
            bookList.Clear();
            itemList.Clear();
            itemGrpList.Clear();
            reportViewAs.Clear();
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Row model for the stored procedure result. Its property names match the Name values in
        /// sumColumns, and CODE_NO has no column.
        /// </summary>
        class R_PUR_SUM_REG
        {
            public string CODE_NO { get; set; }
            public string ACC_NAME { get; set; }
            public string AREA_NAME { get; set; }
            /// <summary>
            /// Held as a short, so piece counts are limited to the range -32768 to 32767.
            /// </summary>
            public short QTY1 { get; set; }
            public decimal QTY2 { get; set; }
            public decimal NET_AMT { get; set; }
            public decimal AVG_RATE { get; set; }
            public DateTime LAST_DATE { get; set; }
            public decimal PUR_PER { get; set; }
        }
    }
}
