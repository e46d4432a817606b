/*
 * Shows a stock report page at /homepageINV. The top row has a grouping check box, an
 * item-category combo and a refresh button, and a searchable data grid of stock rows sits below
 * it. On the first render the page reads the browser size through JS interop, loads the category
 * list, builds the grid columns and then loads the rows. Rows always come from LoadData, which
 * runs again when the category changes and after the refresh button runs a stock-balance
 * procedure. The grouping check box only rebuilds the grid's group-column map and does not
 * re-query.
 */
using System.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor;
using valbemexBlazor.Controls;
using zenlaFen.Model;
using valbemexCommon.Resources;

namespace zenlaFen.Pages;

[Route("/homepageINV")]
public class HomePageINV : ComponentBase, IDisposable
{
    #region "Component Inject"  
    [Inject] private IJSRuntime js { set; get; }
    [Inject] private IStringLocalizer<Resource> localizer { get; set; }
    [Inject] private IInventory_Services _dbInvtLst { set; get; }
    [Inject] private ISqlDB _db { set; get; }
    #endregion "Component Inject"

    #region "Page Variabled"
    /// <summary>
    /// Grid height in pixels. The first render replaces it with the browser height minus 200.
    /// </summary>
    private int screenHeight = 450;
    private int screenWidth = 250;
    private string pageTitle { get; set; }
    private string reportTitle { get; set; } = "";

    /// <summary>
    /// Two-way bound selection of the grouping check box. groupChanged treats any element equal to
    /// 1 as "group by item category", so the initial { 1 } starts the grid grouped.
    /// </summary>
    private byte[] aGroupOn = new byte[] { 1 };
    private List<DGColumn> detColumns = new List<DGColumn>();
    private List<RPT_ITEM_STOCK> detailRows = new List<RPT_ITEM_STOCK>();

    private List<M_ITEM_GROUP> grpList = new List<M_ITEM_GROUP>();
    /// <summary>
    /// Captions for the grouping check box. This literal shows only until the first render swaps in
    /// the localized caption.
    /// </summary>
    private List<string> grpFields = new List<string> { "Category" };
    /// <summary>
    /// Group-column map passed to the grid. It starts with ITEM_GROUP to match the initial
    /// aGroupOn, and groupChanged rebuilds it.
    /// </summary>
    private Dictionary<string, string> aGroup = new Dictionary<string, string> { { "ITEM_GROUP", "ITEM_GROUP" } };
    private bool loading;
    /// <summary>
    /// Selected category ID, bound to the combo. The default of 0 means LoadData applies no
    /// category filter.
    /// </summary>
    private int itemGrpID;

    /// <summary>
    /// Row shape the query results are mapped into. Only ITEM_CODE, ITEM_NAME, ITEM_GROUP,
    /// GST_SALE_RATE and BAL_QTY1 are defined as grid columns.
    /// </summary>
    public class RPT_ITEM_STOCK
    {
        public Int16 ID { get; set; }
        public string ITEM_CODE { get; set; }
        public string ITEM_NAME { get; set; }
        public string ITEM_GROUP { get; set; }
        public string DEPARTMENT { get; set; }
        public decimal GST_BUY_RATE { get; set; }
        public decimal GST_SALE_RATE { get; set; }
        public decimal BAL_QTY1 { get; set; }
        public decimal BAL_QTY2 { get; set; }
        public decimal BAL_QTY3 { get; set; }
    }
    #endregion "Page Variabled"

    #region "Page Layout"
    /// <summary>
    /// Builds the markup by hand: a right-floated 550px table with three cells, then the grid, all
    /// inside one outer div that is closed last. Each sequence number must stay fixed for its call
    /// site so Blazor can diff renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "width:550px;float:right;");
        builder.OpenElement(2, "table");
        builder.OpenElement(3, "tr");

        // Grouping
        builder.OpenElement(4, "td");
        builder.OpenComponent<ValbemexRCheckB>(5);
        builder.AddComponentParameter(6, "Name", "radGROUP");
        builder.AddComponentParameter(7, "Caption", (string)localizer["Group"]);
        builder.AddComponentParameter(8, "Values", grpFields);
        builder.AddComponentParameter(9, "Style", "width:50px|width:160px");
        builder.AddComponentParameter(10, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, groupChanged));
        builder.AddComponentParameter(11, "Value", aGroupOn);
        // Keeps aGroupOn in step with the check box, and groupChanged reads aGroupOn to rebuild
        // the grouping.
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => { aGroupOn = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(13, "<td width=\"10px\"></td>");

        // Item Category
        builder.OpenElement(14, "td");
        builder.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(15);
        builder.AddComponentParameter(16, "Name", "cmbGROUP_IDs");
        builder.AddComponentParameter(17, "DataSource", grpList);
        builder.AddComponentParameter(18, "FieldValue", "ID");
        builder.AddComponentParameter(19, "FieldText", "ITEM_GROUP");
        builder.AddComponentParameter(20, "Caption", (string)localizer["Type"]);
        builder.AddComponentParameter(21, "Style", "width:50px|width:185px");
        // The reload reads itemGrpID, which the ValueChanged callback below keeps in step with the
        // combo.
        builder.AddComponentParameter(22, "ItemChanged", EventCallback.Factory.Create<object>(this, onItemGroupChanged));
        builder.AddComponentParameter(23, "Value", itemGrpID);
        builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { itemGrpID = value; }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(25, "<td width=\"10px\"></td>");

        // Update Stock
        builder.OpenElement(26, "td");
        builder.OpenComponent<ValbemexBtn>(27);
        builder.AddComponentParameter(28, "Caption", "");
        builder.AddComponentParameter(29, "CssClass", "btn btn-info bi-arrow-repeat");
        builder.AddComponentParameter(30, "Style", "width:60px;");
        builder.AddComponentParameter(31, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, Update_Clicked));
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the tr and then the table. The outer div stays open so the grid renders inside
        // it.
        builder.CloseElement();
        builder.CloseElement();

        // Stock Grid
        builder.OpenComponent<DataGridComponent<RPT_ITEM_STOCK>>(33);
        builder.AddComponentParameter(34, "Name", "rptGridStk");
        builder.AddComponentParameter(35, "DataItems", detailRows);
        builder.AddComponentParameter(36, "Columns", detColumns);
        // For example, a browser height of 900 gives a 700px grid.
        builder.AddComponentParameter(37, "Height", screenHeight.ToString() + "px");
        builder.AddComponentParameter(38, "Width", "100%");
        builder.AddComponentParameter(39, "Searching", true);
        builder.AddComponentParameter(40, "DataLoading", loading ? "Data Loading..." : "");
        builder.AddComponentParameter(41, "FooterVisible", false);
        builder.AddComponentParameter(42, "GroupColumns", aGroup);
        builder.AddComponentParameter(43, "GVStatus", default(GridViewStatus));
        builder.CloseComponent();

        builder.CloseElement();
    }
    #endregion "Page Layout"

    #region "Init and Load"
    /// <summary>
    /// All setup runs once, after the first render, because it needs JS interop for the browser
    /// size. The StateHasChanged at the end re-renders with the new sizes, categories, columns and
    /// captions.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Item"] + " " + localizer["Stock"];

            grpFields = new List<string> { localizer["Item Category"] };

            loading = true;
            // Dimension
            int[] dim = await js.InvokeAsync<int[]>("getBrowserDimension");
            // dim[0] is used as the height and dim[1] as the width.
            screenHeight = dim[0] - 200;
            screenWidth = dim[1] - 20;

            grpList = await _dbInvtLst.GetItemGroupList(true);
            // Details Table Column
            #region "Column"
            detColumns.AddRange(new DGColumn[] {
                new DGColumn() { Name = "ITEM_CODE", Width = "70px", Caption = localizer["Code"], InputType = inputType.text, Format = "###0", CellAlignment = CellAlignment.Center },
                new DGColumn() { Name = "ITEM_NAME", Width = "270px", Caption = localizer["Item"], FooterText="COUNT" },
                new DGColumn() { Name = "ITEM_GROUP", Visible=false, Width = "250px", Caption = localizer["Item Category"] },
                new DGColumn() { Name = "GST_SALE_RATE", Width = "100px", Caption = localizer["Rate"], InputType = inputType.text, Format = "N2" },
                new DGColumn() { Name = "BAL_QTY1", Width = "70px", Caption = localizer["Stock"], InputType = inputType.text, Format = "N0" }
            });
            #endregion "Column"

            // LoadData is async void, so this call returns at its first await and the rows arrive
            // later. LoadData sets loading and calls StateHasChanged itself when its query
            // finishes.
            LoadData();
            loading = false;
            this.StateHasChanged();
        }
    }
    #endregion "Init and Load"

    #region "Form Event"

    private void onItemGroupChanged()
    {
        LoadData();
    }
    private void groupChanged()
    {
        // Rebuilds the map from scratch, so clearing the check box leaves no group columns.
        aGroup.Clear();
        // Item Category
        if (Array.IndexOf(aGroupOn, (byte)1) >= 0)
        {
            aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
        }
        StateHasChanged();
    }
    /// <summary>
    /// Replaces detailRows with a fresh query result and sets loading before and after,
    /// re-rendering each time. Because it is async void, callers cannot await it.
    /// </summary>
    private async void LoadData()
    {
        loading = true;
        StateHasChanged();
        #region "Details Data"
        detailRows.Clear();
        string sql = "";

        string whr = "";
        // For example, itemGrpID 5 adds " AND I.GROUP_ID IN (5) ". With 0 nothing is added, and
        // every item whose group has USE_AS 1 is listed.
        if (itemGrpID > 0)
        {
            whr += $" AND I.GROUP_ID IN ({itemGrpID}) ";
        }
        // The LEFT JOINs keep items that have no stock-detail rows. An item with several
        // stock-detail rows appears once per row. Results are ordered by category, then item name.
        sql = $"SELECT I.ITEM_CODE, I.ITEM_NAME, IG.ITEM_GROUP, I.GST_BUY_RATE, I.GST_SALE_RATE,  ISD.BAL_QTY1, ISD.BAL_QTY2, ISD.BAL_QTY3, D.DEPARTMENT " +
              $" FROM @YEAR.M_ITEM I  JOIN @YEAR.M_ITEM_GROUP IG ON I.GROUP_ID = IG.ID  LEFT JOIN @YEAR.M_ITEM_STK_DET ISD ON I.ID = ISD.ITEM_ID  LEFT JOIN @YEAR.M_DEPARTMENT D ON ISD.DEPT_ID = D.ID " +
              $" WHERE IG.USE_AS IN (1) {whr} ORDER BY IG.ITEM_GROUP, I.ITEM_NAME";

        // Assigns a new list, so the grid gets a new DataItems instance on the next render.
        detailRows = await _db.GetDataAsync<RPT_ITEM_STOCK>(sql, new { }, CommandType.Text);
        #endregion "Details Data"

        loading = false;
        StateHasChanged();
    }
    private async void Update_Clicked()
    {
        // Runs the stock-balance procedure with three null arguments before reloading, so the
        // reload reads whatever the procedure wrote.
        await _db.UpdateSqlAsync("EXEC @YEAR.[UPDATE_ITEM_STK_BAL] null, null, null", null, CommandType.Text);
        LoadData();
    }
    #endregion "Form Event"

    #region "Page Event"
    /// <summary>
    /// Empties the page's lists and the group map when the component is disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        detailRows.Clear();
        detColumns.Clear();
        grpList.Clear();
        grpFields.Clear();
        aGroup.Clear();
        GC.SuppressFinalize(this);
    }
    #endregion "Page Event"
}
