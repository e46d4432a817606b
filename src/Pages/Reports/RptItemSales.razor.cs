/*
 * Renders an item sales report page: a filter bar of book, customer, payment type, view, item
 * category, item and grouping controls above a grid of RPT_ITEM_SALES rows. On first render it
 * localizes the captions, sizes the grid from the browser, fills the dropdown sources from the
 * account, inventory and common services, and defines the grid columns. LoadData runs a
 * stored-procedure query built from the selected filters, then sorts the rows and fills the group
 * map from the ticked group options. The view and group handlers call LoadData, and the shared
 * loading flag stops a load from starting while setup or another load is running.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Reports
{
    [Route("/itemsales")]
    public class RptItemSales : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime? js { get; set; }
        [Inject] IStringLocalizer<Resource>? localizer { get; set; }
        [Inject] Model.IInventory_Services?  _dbInvtLst { get; set; }
        [Inject] IAccount_Services? _dbAccLst { get; set; }
        [Inject] ICommon_Service? _dbCmn { get; set; }
        /// <summary>
        /// _db runs the report query in LoadData; the other injected services are used only to fill
        /// dropdown sources during first-render setup.
        /// </summary>
        [Inject] ISqlDB? _db { get; set; }

        //Local Variables
        private string reportTitle { get; set; } = "";
        private List<DGColumn> detColumns = new();                       //Grid Columns definition
        /// <summary>
        /// Rows bound to the grid. LoadData replaces this list with the query result, and replaces
        /// it again with a newly sorted list for each active group.
        /// </summary>
        List<RPT_ITEM_SALES> detailRows = new();
        /// <summary>
        /// Grid height in pixels. 450 is used until first-render setup reads the browser size and
        /// sets it to the first reported dimension minus 270.
        /// </summary>
        private int screenHeight = 450;
        private int screenWidth = 250;
        private List<AccList> bookList = new();
        private List<AccList> accList = new();
        private List<M_ITEM> itemList = new();
        private List<M_ITEM_GROUP> itemGrpList = new();

        /// <summary>
        /// Selected ids from the multi-select combos. LoadData joins each list with commas into the
        /// query text.
        /// </summary>
        private List<int> aItemIds = new();
        private List<int> aItemGrpIds = new();         //Multi-selection Item Group dropdown
        private List<short> aBookIds = new();
        private List<short> aAccIds = new();
        /// <summary>
        /// True while first-render setup or LoadData runs. LoadData and both change handlers return
        /// at once while it is set, so a click during a load is dropped rather than queued.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Group options from the Group checkbox list, two-way bound. LoadData reads each byte from
        /// 1 to 5 as one group field.
        /// </summary>
        private byte[] aGroupOn = Array.Empty<byte>();
        /// <summary>
        /// View choice from the radio list. With 2 the per-transaction columns are shown, with any
        /// other value they are hidden, and only 1 sets the query's summary argument to 1.
        /// </summary>
        private byte rptView = 2;
        /// <summary>
        /// Passed to the grid as GroupColumns. The key is the grouped column and the value is a
        /// comma list of fields; LoadData clears and rebuilds it on every run.
        /// </summary>
        private Dictionary<string, string> aGroup = new();
        private List<M_STD_LIST> payTypeList = new();
        /// <summary>
        /// Payment type sent as the first procedure argument. First-render setup sets it to 1 once
        /// the lists have loaded.
        /// </summary>
        private byte nPAY_TYPE;
        /// <summary>
        /// Both caption lists are replaced with localized text on first render. reportGroupBy then
        /// holds five captions, and their order (book, customer, area, item, item category) matches
        /// the group branches 1 to 5 in LoadData.
        /// </summary>
        private List<string> reportViewAs = new List<string> { "Summary", "Details" };
        private List<string> reportGroupBy = new List<string> { "X", "Date" };


        /// <summary>
        /// Builds the page as one ValbemexReport. Its FilterArea fragment holds a table row of four
        /// cells of filter controls, and its ReportArea fragment holds the grid. The integer in
        /// each call is the renderer's sequence number, which it uses to match elements between
        /// renders, so each number must stay unique and in order when controls are added or moved.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<ValbemexReport>(0);
            __builder.AddAttribute(1, "ReportTitle", (object?)reportTitle);
            __builder.AddAttribute(2, "PageTitle", (object?)pageTitle);
            __builder.AddAttribute(3, "Loading", (object?)loading);
            // The report's load action calls LoadData directly, so it is held back by the same
            // loading and empty-column checks.
            __builder.AddAttribute(4, "onLoadClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, new System.Action(LoadData)));
            __builder.AddAttribute(5, "FilterArea",
            (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(6, "table");
                __builder2.OpenElement(7, "tr");
                __builder2.OpenElement(8, "td");
                __builder2.OpenComponent<ValbemexCombo<short, AccList>>(9);
                // Multi-select combos get the id list with no change callback. LoadData reads
                // whatever the list holds at the moment it runs.
                __builder2.AddAttribute(10, "Values", (object?)aBookIds);
                __builder2.AddAttribute(11, "Name", (object?)"cmbBOOK_IDs");
                __builder2.AddAttribute(12, "DataSource", (object?)bookList);
                __builder2.AddAttribute(13, "FieldValue", (object?)"ID");
                __builder2.AddAttribute(14, "FieldText", (object?)"ACC_NAME");
                __builder2.AddAttribute(15, "Caption", (object?)(string)localizer!["Book"]);
                __builder2.AddAttribute(16, "Style", (object?)"width:90px|width:380px");
                __builder2.AddAttribute(17, "Multiselection", (object?)true);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(18, "\r\n                    ");
                __builder2.OpenComponent<ValbemexCombo<short, AccList>>(19);
                __builder2.AddAttribute(20, "Values", (object?)aAccIds);
                __builder2.AddAttribute(21, "Name", (object?)"cmbACC_IDs");
                __builder2.AddAttribute(22, "DataSource", (object?)accList);
                __builder2.AddAttribute(23, "FieldValue", (object?)"ID");
                __builder2.AddAttribute(24, "FieldText", (object?)"ACC_NAME");
                __builder2.AddAttribute(25, "Caption", (object?)(string)localizer!["Customer"]);
                __builder2.AddAttribute(26, "Style", (object?)"width:90px|width:380px");
                __builder2.AddAttribute(27, "Multiselection", (object?)true);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(28, "\r\n                ");
                __builder2.OpenElement(29, "td");
                __builder2.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(30);
                __builder2.AddAttribute(31, "Name", (object?)"cmbPAY_TYPE");
                __builder2.AddAttribute(32, "Caption", (object?)(string)localizer!["Type"]);
                __builder2.AddAttribute(33, "DataSource", (object?)payTypeList);
                __builder2.AddAttribute(34, "FieldValue", (object?)"STD_ID");
                __builder2.AddAttribute(35, "FieldText", (object?)"STD_VALUE");
                __builder2.AddAttribute(36, "Style", (object?)"width:60px|width:100px;border-radius:0;");
                __builder2.AddAttribute(37, "Value", (object?)nPAY_TYPE);
                // Two-way binding: a pick writes the new byte into nPAY_TYPE, which the next
                // LoadData sends to the procedure.
                __builder2.AddAttribute(38, "ValueChanged", (Microsoft.AspNetCore.Components.EventCallback<byte>)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value => nPAY_TYPE = __value, nPAY_TYPE)));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(39, "\r\n                    ");
                __builder2.OpenComponent<ValbemexRadioB>(40);
                __builder2.AddAttribute(41, "Name", (object?)"rptView");
                __builder2.AddAttribute(42, "Caption", (object?)(string)localizer!["View"]);
                __builder2.AddAttribute(43, "Values", (object?)reportViewAs);
                // ItemChanged reruns the column visibility and the query through RptViewChanged,
                // while ValueChanged below stores the choice in rptView.
                __builder2.AddAttribute(44, "ItemChanged", (Microsoft.AspNetCore.Components.EventCallback<byte>)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>((object)this, new System.Action(RptViewChanged)));
                __builder2.AddAttribute(45, "Style", (object?)"width:60px|width:230px");
                __builder2.AddAttribute(46, "Value", (object?)rptView);
                __builder2.AddAttribute(47, "ValueChanged", (Microsoft.AspNetCore.Components.EventCallback<byte>)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value => rptView = __value, rptView)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(48, "\r\n                ");
                __builder2.OpenElement(49, "td");
                __builder2.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(50);
                __builder2.AddAttribute(51, "Values", (object?)aItemGrpIds);
                __builder2.AddAttribute(52, "Name", (object?)"cmbITEM_GRP_IDs");
                __builder2.AddAttribute(53, "DataSource", (object?)itemGrpList);
                __builder2.AddAttribute(54, "FieldValue", (object?)"ID");
                __builder2.AddAttribute(55, "FieldText", (object?)"ITEM_GROUP");
                __builder2.AddAttribute(56, "Caption", (object?)(string)localizer!["Item Category"]);
                __builder2.AddAttribute(57, "Style", (object?)"width:100px|width:260px");
                __builder2.AddAttribute(58, "Multiselection", (object?)true);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(59, "\r\n                    ");
                __builder2.OpenComponent<ValbemexCombo<int, M_ITEM>>(60);
                __builder2.AddAttribute(61, "Values", (object?)aItemIds);
                __builder2.AddAttribute(62, "Name", (object?)"cmbITEM_IDs");
                __builder2.AddAttribute(63, "DataSource", (object?)itemList);
                __builder2.AddAttribute(64, "FieldValue", (object?)"ID");
                __builder2.AddAttribute(65, "FieldText", (object?)"ITEM_NAME");
                __builder2.AddAttribute(66, "Caption", (object?)(string)localizer!["Item"]);
                __builder2.AddAttribute(67, "Style", (object?)"width:60px|width:300px");
                __builder2.AddAttribute(68, "Multiselection", (object?)true);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(69, "\r\n                ");
                __builder2.OpenElement(70, "td");
                __builder2.OpenComponent<ValbemexRCheckB>(71);
                __builder2.AddAttribute(72, "Name", (object?)"rptGroup");
                __builder2.AddAttribute(73, "Caption", (object?)(string)localizer!["Group"]);
                __builder2.AddAttribute(74, "Values", (object?)reportGroupBy);
                // Any change to the group ticks reloads through RptGroupChanged, which rebuilds
                // the grouping from aGroupOn.
                __builder2.AddAttribute(75, "ItemChanged", (Microsoft.AspNetCore.Components.EventCallback<byte[]>)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<byte[]>((object)this, new System.Action(RptGroupChanged)));
                __builder2.AddAttribute(76, "Style", (object?)"width:70px|width:350px");
                __builder2.AddAttribute(77, "Value", (object?)aGroupOn);
                __builder2.AddAttribute(78, "ValueChanged", (Microsoft.AspNetCore.Components.EventCallback<global::System.Byte[]>)Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::System.Byte[]>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value => aGroupOn = __value, aGroupOn)));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(79, "ReportArea",
            (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<DataGridComponent<RPT_ITEM_SALES>>(80);
                __builder2.AddAttribute(81, "Name", (object?)"rptGrid");
                __builder2.AddAttribute(82, "DataItems", (object?)detailRows);
                __builder2.AddAttribute(83, "Columns", (object?)detColumns);
                // The height follows the browser size read on first render. The width is always
                // the full container.
                __builder2.AddAttribute(84, "Height", (object?)(screenHeight.ToString() + "px"));
                __builder2.AddAttribute(85, "Width", (object?)"100%");
                __builder2.AddAttribute(86, "Searching", (object?)false);
                __builder2.AddAttribute(87, "FooterVisible", (object?)true);
                // The grid receives the same dictionary instance that LoadData clears and refills,
                // so its grouping reflects the last completed load.
                __builder2.AddAttribute(88, "GroupColumns", (object?)aGroup);
                __builder2.AddAttribute(89, "GVStatus", GridViewStatus.GVS_VISIBLE);
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        /// <summary>
        /// LoadData sets this to the CMP_NAME value, a '|' and the report title. It stays null
        /// until the first load.
        /// </summary>
        private string? pageTitle { get; set; }

        /// <summary>
        /// Setup waits for the first render because it reads the browser size through JS interop,
        /// which can only be used once the component is live in the browser. loading stays true
        /// throughout setup, so LoadData and the handlers do nothing until it ends. The final
        /// StateHasChanged shows the filled lists and columns.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                //Assian Header Title
                reportTitle = localizer!["Item"] + " " + localizer!["Sales"] + " " + localizer!["Register"];
                reportViewAs = new List<string> { localizer!["Summary"], localizer!["Details"] };
                reportGroupBy = new List<string> { localizer!["Book"], localizer!["Customer"], localizer!["Area"], localizer!["Item"], localizer!["Item Category"] };
                loading = true;
                var r = await js!.InvokeAsync<int[]>("getBrowserDimension");
                // Example: if getBrowserDimension returns [900, 1600], screenHeight becomes 630
                // and screenWidth becomes 1580.
                screenHeight = r[0] - 270; screenWidth = r[1] - 20;
                //Load Book List
                bookList = await _dbAccLst?.GetAccList(AccTypes.Invoice, "", false)!;
                // The customer choices are receivable accounts followed by cash and bank accounts,
                // merged into one list.
                accList = await _dbAccLst?.GetAccList(AccTypes.Receivables, "", true)!;
                List<AccList> aCashBank = await _dbAccLst?.GetAccList(AccTypes.CashBank, "", true)!;
                accList.AddRange(aCashBank);

                itemList = await _dbInvtLst?.GetItemList()!;
                itemGrpList = await _dbInvtLst?.GetItemGroupList()!;
                // Payment types come from the standard list keyed SAL_PAY_TYPE. Its STD_ID values
                // are what nPAY_TYPE holds.
                payTypeList = await _dbCmn?.GetStdList("SAL_PAY_TYPE")!;
                //Assian Details Column
                detColumns.AddRange(new[] {
                    new DGColumn { Name = "BOOK", Width = "310px",Caption= localizer!["Book"], Visible=false},
                    new DGColumn { Name = "CUSTOMER", Width = "310px",Caption= localizer!["Customer"], FooterText="COUNT"},
                    new DGColumn { Name = "AREA_NAME",Width = "110px",Caption= localizer!["Area"]},

                    new DGColumn { Name = "ITEM_GROUP", Width = "200px",Caption= localizer!["Item Category"]},
                    new DGColumn { Name = "ITEM_NAME", Width = "270px",Caption= localizer!["Item"]},
                    new DGColumn { Name = "DET_QTY1", Width = "110px",Caption= localizer!["Qty."],InputType= inputType.NUMBER,Format="N2",FooterText="SUM"},
                    new DGColumn { Name = "DET_QTY2", Width = "110px",Caption= localizer!["Weight"],InputType= inputType.NUMBER,Format="N2",FooterText="SUM"},
                    new DGColumn { Name = "DET_AMOUNT", Width = "120px",Caption= localizer!["Amount"],InputType= inputType.NUMBER,Format="N2", FooterText="SUM"},
                    new DGColumn { Name = "DET_NET_AMOUNT", Width = "120px",Caption= localizer!["Sales"] + " " + localizer!["Amount"],InputType= inputType.NUMBER,Format="N2",FooterText="SUM"},
                    new DGColumn { Name = "TRANS_DATE", Width = "100px",Caption= localizer!["Date"], InputType= inputType.DATE,Format="dd-MM-yyyy" , CellAlignment = CellAlignment.HorizontalCenter},
                    new DGColumn { Name = "TRANS_CHR", Width = "50px",Caption= ".", CellAlignment = CellAlignment.HorizontalCenter},
                    new DGColumn { Name = "TRANS_NO", Width = "80px",Caption= localizer!["Bill"] + " " + localizer!["No."],InputType= inputType.GRID_BUTTON, ValueMember="REF_NO_LINK", CellAlignment = CellAlignment.HorizontalCenter},
                    new DGColumn { Name = "TOT_BILL_AMT", Width = "130px",Caption= localizer!["Bill"] + " " + localizer!["Amount"],CellAlignment=CellAlignment.HorizontalRight,InputType= inputType.NUMBER,Format="N2", FooterText="SUM"}});

                // The column Names above must match RPT_ITEM_SALES property names. BOOK starts
                // hidden, and no code here makes it visible again. SUM and COUNT name the footer
                // aggregate for each column.
                nPAY_TYPE = 1;
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Grouping is applied in LoadData after the query returns, so a group change fetches the
        /// rows again as well as regrouping them.
        /// </summary>
        void RptGroupChanged()
        {
            if (loading) return;
            // LoadData keeps its own loading flag (and skips while it is set).
            LoadData();
            // LoadData is async void and returns to this method at its first await. This re-render
            // therefore runs before the data arrives, and LoadData re-renders again when it
            // finishes.
            StateHasChanged();

        }
        /// <summary>
        /// A view change alters both the columns and the query. With rptView 2 the eight
        /// transaction-level columns are shown; with any other value they are hidden. It does
        /// nothing before setup has added the columns or while a load runs.
        /// </summary>
        void RptViewChanged()
        {
            if ((detColumns.Count < 1) | loading) return;

            var bIsTransaction = (rptView == 2);
            detColumns.GetColumn("ITEM_GROUP").Visible = bIsTransaction;
            detColumns.GetColumn("ITEM_NAME").Visible = bIsTransaction;
            detColumns.GetColumn("DET_QTY1").Visible = bIsTransaction;
            detColumns.GetColumn("DET_QTY2").Visible = bIsTransaction;
            detColumns.GetColumn("TRANS_DATE").Visible = bIsTransaction;
            detColumns.GetColumn("TRANS_CHR").Visible = bIsTransaction;
            detColumns.GetColumn("TRANS_NO").Visible = bIsTransaction;
            detColumns.GetColumn("TOT_BILL_AMT").Visible = bIsTransaction;
            LoadData();
            StateHasChanged();
        }
        /// <summary>
        /// Runs as async void, so callers regain control at its first await and cannot wait for it.
        /// It sets loading and re-renders before querying so the page shows progress. Visibility of
        /// the customer, area, item category and item columns is reset first, then hidden again for
        /// each active group, so a field that is grouped on is not also shown as a column.
        /// </summary>
        private async void LoadData()
        {
            if (detColumns.Count < 1 || loading)
                return;

            loading = true;
            StateHasChanged();

            // The old rows are cleared before the query, so if the query fails the grid stays
            // empty.
            detailRows.Clear();
            // Example: with CMP_NAME set to "Acme" and title "Item Sales Register", pageTitle
            // becomes "Acme|Item Sales Register".
            pageTitle = await Common.GetValue("CMP_NAME", js!) + "|"; pageTitle += reportTitle;

            aGroup.Clear();
            detColumns.GetColumn("CUSTOMER").Visible = true;
            detColumns.GetColumn("AREA_NAME").Visible = true;
            detColumns.GetColumn("ITEM_GROUP").Visible = (rptView == 2);
            detColumns.GetColumn("ITEM_NAME").Visible = (rptView == 2);
            try
            {
                // Procedure arguments in order: pay type, book ids, customer ids, item category
                // ids, item ids, and a summary flag that is 1 only when rptView is 1. Each id list
                // is comma-joined before toSql; for example, book ids [3, 7] become "3,7", and an
                // empty selection becomes an empty string.
                detailRows = await _db?.GetDataAsync<RPT_ITEM_SALES>($"EXEC @YEAR.RPT_ITEM_SALES {nPAY_TYPE}, {string.Join(',', aBookIds).toSql("C", true)}, {string.Join(',', aAccIds).toSql("C", true)}, {string.Join(',', aItemGrpIds).toSql("C", true)}, {string.Join(',', aItemIds).toSql("C", true)}, {(rptView == 1 ? 1 : 0)}", new { }, CommandType.Text)!;
            }
            catch (Exception ex)
            {
                // The flag is cleared and the page re-rendered before the alert, so a later load
                // can run after a failure.
                loading = false;
                StateHasChanged();
                await js!.InvokeVoidAsync("alert", ex.Message);
                return;
            }
            // Each group re-sorts the whole list with the stable OrderBy, so the last ticked group
            // becomes the main sort key and earlier ones break ties. Example: ticks [2, 3] sort by
            // CUSTOMER, then by AREA_NAME, which leaves customers in name order within each area.
            foreach (var x in aGroupOn)
            {
                // Book uses a separate if, so the else-if chain for 2 to 5 is still tested for the
                // same byte. A byte can match only one branch either way.
                if (x == 1) //Book
                {
                    aGroup.Add("BOOK", "BOOK");
                    detailRows = detailRows.OrderBy(x => x.BOOK).ToList();
                }
                if (x == 2) //Customer
                {
                    // Grouping by customer hides both the customer and area columns and names both
                    // fields in the group value.
                    aGroup.Add("CUSTOMER", "CUSTOMER,AREA_NAME");
                    detColumns.GetColumn("CUSTOMER").Visible = false;
                    detColumns.GetColumn("AREA_NAME").Visible = false;

                    detailRows = detailRows.OrderBy(x => x.CUSTOMER).ToList();
                }
                else if (x == 3) //Area
                {
                    // Grouping by area hides only the area column. The customer column stays
                    // visible unless customer grouping is also ticked.
                    aGroup.Add("AREA_NAME", "AREA_NAME");
                    detColumns.GetColumn("AREA_NAME").Visible = false;
                    detailRows = detailRows.OrderBy(x => x.AREA_NAME).ToList();
                }
                else if (x == 4) //Item
                {
                    // Grouping by item hides the item name column. The group value names ITEM_CODE
                    // and ITEM_NAME.
                    aGroup.Add("ITEM_NAME", "ITEM_CODE,ITEM_NAME");

                    detColumns.GetColumn("ITEM_NAME").Visible = false;
                    detailRows = detailRows.OrderBy(x => x.ITEM_NAME).ToList();
                }
                else if (x == 5) //Item Category
                {
                    aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
                    detColumns.GetColumn("ITEM_GROUP").Visible = false;
                    detailRows = detailRows.OrderBy(x => x.ITEM_GROUP).ToList();
                }
            }
            // loading is cleared only after sorting and grouping finish, so the grid renders once
            // with the final order and grouping.
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Empties the column, row, dropdown, selection and group collections when the component is
        /// removed. GC.SuppressFinalize then skips finalization for this instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            detColumns.Clear();
            detailRows.Clear();
            bookList.Clear();
            accList.Clear();
            itemList.Clear();
            itemGrpList.Clear();
            reportGroupBy.Clear();

            aItemIds.Clear();
            aItemGrpIds.Clear();
            payTypeList.Clear();
            aBookIds.Clear();
            aAccIds.Clear();
            aGroup.Clear();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// One row of the procedure result. The property names must match the result columns and
        /// the DGColumn Names. ID is not bound to any column.
        /// </summary>
        public class RPT_ITEM_SALES
        {
            public int ID { get; set; }
            public string BOOK { get; set; } = default!;
            public string CUSTOMER { get; set; } = default!;
            public string AREA_NAME { get; set; } = default!;
            public string ITEM_NAME { get; set; } = default!;
            public string ITEM_GROUP { get; set; } = default!;
            public decimal DET_QTY1 { get; set; }
            public decimal DET_QTY2 { get; set; }
            public decimal DET_AMOUNT { get; set; }
            public decimal DET_NET_AMOUNT { get; set; }
            public string TRANS_CHR { get; set; } = default!;
            /// <summary>
            /// Shown through a grid button column. The button's value comes from REF_NO_LINK, not
            /// from this number.
            /// </summary>
            public int TRANS_NO { get; set; }
            /// <summary>
            /// Displayed as dd-MM-yyyy and centred in the grid.
            /// </summary>
            public DateTime TRANS_DATE { get; set; } = default!;
            public decimal TOT_BILL_AMT { get; set; }
            /// <summary>
            /// ValueMember of the TRANS_NO button column, so the grid reads this field when the
            /// bill number button is used.
            /// </summary>
            public string REF_NO_LINK { get; set; } = default!;
        }
    }

}
