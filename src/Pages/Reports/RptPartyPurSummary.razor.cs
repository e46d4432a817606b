/*
 * Purchase summary report page that runs a stored procedure for the chosen books, item groups,
 * items, date range and view, and shows the rows in a grid. On first render it loads localized
 * captions, the default date range, the grid height and the book, item and item-group lists, then
 * builds the grid columns. The filter controls write the selections straight into fields, and
 * LoadData sends those fields to the database. The view choice (sumOf) sets the caption, width and
 * visibility of the key columns after each load. Choosing item groups narrows the items offered,
 * through onItemGroupChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;

namespace zenlaFen.Pages.Reports
{
    [Route("/supplierPurSum")]
    public class RptPartyPurSummary : ComponentBase, IDisposable
    {
        /// <summary>
        /// One result row; its property names are the same names the grid columns in sumColumns
        /// use.
        /// </summary>
        private class R_PUR_SUM_REG
        {
            /// <summary>
            /// No column in sumColumns shows this value.
            /// </summary>
            public string CODE_NO { get; set; }
            /// <summary>
            /// Shown under the caption of the chosen view (supplier, month, item group or item), so
            /// it labels whatever each row stands for.
            /// </summary>
            public string ACC_NAME { get; set; }
            public string AREA_NAME { get; set; }
            public short QTY1 { get; set; }
            public decimal QTY2 { get; set; }
            public decimal NET_AMT { get; set; }
            public decimal AVG_RATE { get; set; }
            public DateTime LAST_DATE { get; set; }
            public decimal PUR_PER { get; set; }
        }

        /// <summary>
        /// True while first-render setup or a load is running; LoadData returns at once while it is
        /// set, so a second click during a load does nothing.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Browser height minus 320, used as the grid height in pixels.
        /// </summary>
        private int screenHeight;
        private int screenWidth;
        /// <summary>
        /// Bound two-way to the date range control and sent to the procedure as the period.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// Empty until the first render fills it with the localized title.
        /// </summary>
        private string reportTitle { get; set; } = "";
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Report shell: the filters go in FilterArea, the grid goes in ReportArea, and the
            // load button calls LoadData.
            __builder.OpenComponent<ValbemexReport>(0);
            __builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            __builder.AddComponentParameter(2, "PageTitle", pageTitle);
            __builder.AddComponentParameter(3, "Loading", loading);
            __builder.AddComponentParameter(4, "onLoadClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadData));
            __builder.AddAttribute(5, "FilterArea", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(6, "table");
                __builder2.OpenElement(7, "tr");
                __builder2.OpenElement(8, "td");
                // Multi-select book combo; the chosen account IDs land in aBookIds, with options
                // from bookList.
                __builder2.OpenComponent<ValbemexCombo<short, AccList>>(9);
                __builder2.AddComponentParameter(10, "Values", aBookIds);
                __builder2.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
                __builder2.AddComponentParameter(12, "DataSource", bookList);
                __builder2.AddComponentParameter(13, "FieldValue", "ID");
                __builder2.AddComponentParameter(14, "FieldText", "ACC_NAME");
                __builder2.AddComponentParameter(15, "Caption", (string)localizer["Book"]);
                __builder2.AddComponentParameter(16, "Style", "width:80px|width:380px");
                __builder2.AddComponentParameter(17, "Multiselection", true);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(18, "\r\n                    ");
                // Date range control; its two change callbacks write back into fromDate and
                // toDate.
                __builder2.OpenComponent<ValbemexDate_From_To>(19);
                __builder2.AddComponentParameter(20, "Type", inputType.Date);
                __builder2.AddComponentParameter(21, "Name", "txtInftDate");
                __builder2.AddComponentParameter(22, "Caption", (string)localizer["Date"]);
                __builder2.AddComponentParameter(23, "ToCaption", (string)localizer["To"]);
                __builder2.AddComponentParameter(24, "Style", "width:80px|width:130px|width:40px|width:130px");
                __builder2.AddComponentParameter(25, "Value", fromDate);
                __builder2.AddComponentParameter(26, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => fromDate = __value, fromDate)));
                __builder2.AddComponentParameter(27, "ToValue", toDate);
                __builder2.AddComponentParameter(28, "ToValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => toDate = __value, toDate)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(29, "\r\n                ");
                __builder2.OpenElement(30, "td");
                // Item group combo; each change runs onItemGroupChanged, which narrows the item
                // combo below.
                __builder2.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(31);
                __builder2.AddComponentParameter(32, "Values", aItemGrpIds);
                __builder2.AddComponentParameter(33, "Name", "cmbITEM_GRP_IDs");
                __builder2.AddComponentParameter(34, "DataSource", itemGrpList);
                __builder2.AddComponentParameter(35, "FieldValue", "ID");
                __builder2.AddComponentParameter(36, "FieldText", "ITEM_GROUP");
                __builder2.AddComponentParameter(37, "Caption", (string)localizer["Item Category"]);
                __builder2.AddComponentParameter(38, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Object>(this, onItemGroupChanged));
                __builder2.AddComponentParameter(39, "Style", "width:100px|width:300px");
                __builder2.AddComponentParameter(40, "Multiselection", true);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(41, "\r\n                    ");
                // Options come from itemList, which onItemGroupChanged replaces whenever the
                // chosen groups change.
                __builder2.OpenComponent<ValbemexCombo<int, M_ITEM>>(42);
                __builder2.AddComponentParameter(43, "Values", aItemIds);
                __builder2.AddComponentParameter(44, "Name", "cmbITEM_IDs");
                __builder2.AddComponentParameter(45, "DataSource", itemList);
                __builder2.AddComponentParameter(46, "FieldValue", "ID");
                __builder2.AddComponentParameter(47, "FieldText", "ITEM_NAME");
                __builder2.AddComponentParameter(48, "Caption", (string)localizer["Item"]);
                __builder2.AddComponentParameter(49, "Style", "width:100px|width:300px");
                __builder2.AddComponentParameter(50, "Multiselection", true);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(51, "\r\n                ");
                __builder2.OpenElement(52, "td");
                // View selector: ValueChanged stores the choice in sumOf (1 to 5, in reportViewAs
                // order) and ItemChanged reloads the report at once.
                __builder2.OpenComponent<ValbemexRadioB>(53);
                __builder2.AddComponentParameter(54, "Name", "redSUM_OF");
                __builder2.AddComponentParameter(55, "Caption", (string)localizer["View"]);
                __builder2.AddComponentParameter(56, "Values", reportViewAs);
                __builder2.AddComponentParameter(57, "ItemChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>(this, LoadData));
                __builder2.AddComponentParameter(58, "Style", "width:70px|width:350px");
                __builder2.AddComponentParameter(59, "Value", sumOf);
                __builder2.AddComponentParameter(60, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => sumOf = __value, sumOf)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(61, "ReportArea", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<DataGridComponent<R_PUR_SUM_REG>>(62);
                __builder2.AddComponentParameter(63, "Name", "rptGrid");
                __builder2.AddComponentParameter(64, "DataItems", detailRows);
                __builder2.AddComponentParameter(65, "Columns", sumColumns);
                // Stays 0px until the first render has measured the browser.
                __builder2.AddComponentParameter(66, "Height", screenHeight.ToString() + "px");
                __builder2.AddComponentParameter(67, "Searching", false);
                __builder2.AddComponentParameter(68, "FooterVisible", true);
                __builder2.AddComponentParameter(69, "GVStatus", GridViewStatus.View);
                // Captured so LoadData can tell the grid to re-read its columns after changing
                // them.
                __builder2.AddComponentReferenceCapture(70, __value => purSumReg = (DataGridComponent<R_PUR_SUM_REG>)__value);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        private string pageTitle { get; set; }
        /// <summary>
        /// Setup calls JavaScript, which needs a rendered component, so it runs after the first
        /// render and ends with StateHasChanged to show what was loaded.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                reportTitle = (string)localizer["Purchase"] + " " + (string)localizer["Summary"] + " " + (string)localizer["Register"];

                // The order matters: LoadData picks the caption as reportViewAs[sumOf - 1], so
                // entries 1 to 5 must follow the radio values Supplier, Month, Item Group, Item,
                // Area.
                reportViewAs = new List<string>() { localizer["Supplier"], localizer["Month"], localizer["Item"] + " " + localizer["Group"], localizer["Item"], localizer["Area"] };
                fromDate = (await Common.GetValue("S_DATE", js, "")).toDateTime();
                toDate = (await Common.GetValue("E_DATE", js, "")).toDateTime();
                // If the stored period ends after today, the default range stops at today.
                if (toDate > DateTime.Now.Date)
                    toDate = DateTime.Now.Date;

                loading = true;
                // Element 0 is read as height and element 1 as width; a height of 900 gives a
                // 580px grid.
                int[] screenWH = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = screenWH[0] - 320;
                screenWidth = screenWH[1] - 20;

                // Books offered are cash and bank accounts.
                bookList = await _dbAccLst.GetAccList(AccTypes.Cash_Bank, "", false);
                var irFl = await _dbInvtLst.GetItemList(0, true, "");
                // allItemList keeps the full list so that clearing the group selection can restore
                // it.
                allItemList = itemList = irFl;
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);

                // Column names match R_PUR_SUM_REG properties; the footer counts the name column
                // and sums pieces, weight, amount and percent, while average rate and last date
                // get no footer.
                sumColumns.AddRange(
                [
                    new DGColumn() { Name = "ACC_NAME", Width = "360px", Caption = localizer["Supplier"], FooterText="COUNT" },
                    new DGColumn() { Name = "AREA_NAME", Width = "150px", Caption = localizer["Area"], CellAlignment = CellAlignment.CenterLeft },
                    new DGColumn() { Name = "QTY1", Width = "100px", Caption = localizer["Piece"],CellAlignment = CellAlignment.CenterLeft, FooterText="SUM" },
                    new DGColumn() { Name = "QTY2", Width = "120px", Caption = localizer["Weight"]+"/"+localizer["Litre"], CellAlignment = CellAlignment.CenterRight, InputType = inputType.Number,Format="N0", FooterText="SUM" },
                    new DGColumn() { Name = "NET_AMT", Width = "150px", Caption = localizer["Total"] + " " + localizer["Amount"], CellAlignment = CellAlignment.CenterRight,InputType = inputType.Number,Format="N2", FooterText="SUM" },
                    new DGColumn() { Name = "AVG_RATE", Width = "100px", Caption = localizer["Avg. Rate"], CellAlignment = CellAlignment.CenterRight,InputType = inputType.Number,Format="N2" },
                    new DGColumn() { Name = "LAST_DATE", Width = "100px", Caption = localizer["Last"]+" "+localizer["Purchase"],InputType = inputType.Date,Format="dd-MM-yyyy", CellAlignment = CellAlignment.CenterLeft },
                    new DGColumn() { Name = "PUR_PER", Width = "80px", Caption = "%", CellAlignment = CellAlignment.CenterRight,InputType = inputType.Number,Format="N2", FooterText="SUM" },
                ]);

                // From here sumColumns is filled, so LoadData stops returning early.
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Starts at 1, the supplier view.
        /// </summary>
        byte sumOf = 1;
        List<DGColumn> sumColumns = new();
        List<R_PUR_SUM_REG> detailRows = new();
        List<AccList> bookList = new();
        List<M_ITEM> itemList = new();
        List<M_ITEM> allItemList = new();
        List<M_ITEM_GROUP> itemGrpList = new();
        /// <summary>
        /// Placeholder captions; the first render replaces them with five localized entries.
        /// </summary>
        List<string> reportViewAs = new() { "Supplier", "Item Group" };
        List<short> aBookIds = new();
        List<int> aItemGrpIds = new();
        List<int> aItemIds = new();
        /// <summary>
        /// Checks the guards, clears the grid, builds the print title, fetches rows, then adapts
        /// the key columns to the view.
        /// </summary>
        private async void LoadData()
        {
            // An empty column list means setup has not finished yet.
            if (sumColumns.Count < 1 || loading)
                return;
            // At least one book or item group must be chosen; choosing only items is not enough.
            if (aBookIds.Count == 0 && aItemGrpIds.Count == 0) { await js.InvokeVoidAsync("alert", "Select Book or Item Group!"); return; }
            loading = true;
            // Clearing and re-rendering empties the grid while the query runs.
            detailRows.Clear();
            StateHasChanged();

            // Company name, a "|" separator, then the title and the date range in dd-MM-yyyy form.
            pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
            pageTitle += $"{reportTitle} - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";

            try
            {
                // Selections go as comma lists: book IDs {3, 7} become "3,7", and an empty
                // selection becomes an empty string.
                detailRows = await _db.GetDataAsync<R_PUR_SUM_REG>("@YEAR.[GET_PARTY_PUR_SUM]",
                                    new { fromDate, toDate, sumOf, bookIDs = string.Join<Int16>(',', aBookIds), itemGrpIDs = string.Join<Int32>(',', aItemGrpIds), itemIDs = string.Join<Int32>(',', aItemIds) }, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // The loading state is cleared and rendered before the error message appears, so
                // the page does not stay stuck in loading.
                loading = false;
                StateHasChanged();
                await js.InvokeVoidAsync("alert", ex.Message);
                return;
            }

            // The supplier layout is restored first, so a column hidden or narrowed for an earlier
            // view does not carry over.
            AllExtension.GetColumn(sumColumns, "ACC_NAME").Width = "360px";
            AllExtension.GetColumn(sumColumns, "ACC_NAME").Visible = true;
            AllExtension.GetColumn(sumColumns, "AREA_NAME").Visible = true;
            if (sumOf == 1)//Supplier
            {
                // sumOf 1 gives index 0; likewise sumOf 3 gives index 2, the localized "Item
                // Group".
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Caption = reportViewAs[sumOf - 1];
            }
            else if (sumOf == 2)//Month
            {
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Caption = reportViewAs[sumOf - 1];
                // Month labels are short, so the key column is narrowed, and area means nothing
                // per month.
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Width = "150px";
                AllExtension.GetColumn(sumColumns, "AREA_NAME").Visible = false;
            }
            else if (sumOf == 3)//Item Group
            {
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Caption = reportViewAs[sumOf - 1];
                AllExtension.GetColumn(sumColumns, "AREA_NAME").Visible = false;
            }
            else if (sumOf == 4)//Item
            {
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Caption = reportViewAs[sumOf - 1];
                AllExtension.GetColumn(sumColumns, "AREA_NAME").Visible = false;
            }
            else if (sumOf == 5)//Area
            {
                // In the area view the key column is hidden and AREA_NAME alone labels each row.
                AllExtension.GetColumn(sumColumns, "ACC_NAME").Visible = false;
            }

            // Column caption, width and visibility changes show only after this call.
            purSumReg.ColumnsChanges();
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Keeps the items whose ITEM_GROUP text equals that of a chosen group, so the match is by
        /// group name, not ID; with no group chosen the full list returns.
        /// </summary>
        private void onItemGroupChanged()
        {
            List<M_ITEM_GROUP> aGrp = itemGrpList.FindAll(x => aItemGrpIds.Contains(x.ID));
            // FindAll returns an empty list rather than null when nothing matches, so the Count
            // check is what picks the branch.
            if (aGrp != null && aGrp.Count > 0)
            {
                itemList = allItemList.FindAll(x => aGrp.Find(z => z.ITEM_GROUP == x.ITEM_GROUP) != null);
            }
            else
                itemList = allItemList;

            StateHasChanged();
        }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        /// <summary>
        /// Runs the report's stored procedure in LoadData.
        /// </summary>
        [Inject] private ISqlDB _db { get; set; }
        DataGridComponent<R_PUR_SUM_REG> purSumReg;
        /// <summary>
        /// Empties the lists the component holds when the page is torn down.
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
    }
}
