/*
 * A Blazor page for a stock register report, with the render tree built in code instead of markup.
 * The first render loads the lookup lists, sets the default date range, sizes the grid from the
 * browser window and defines the grid columns, then runs the first load. Filter controls write
 * into the date fields, the id lists and the two byte arrays. LoadData joins the id lists into
 * comma-separated strings for a stored procedure and fills the grid rows. groupChanged and
 * checkChanged keep the grid's grouping, sort order and column visibility in step with the two
 * checkbox selections.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Reports;
[Route("/stockregister")]
public class RptStockRegister : ComponentBase, IDisposable
{
    #region"Initialization"
    [Inject] private IJSRuntime js { get; set; } = default!;
    [Inject] private IStringLocalizer<Resource> localizer { get; set; } = default!;
    [Inject] private IAccount_Services _dbAccLst { get; set; } = default!;
    [Inject] private IInventory_Services _dbInvtLst { get; set; } = default!;
    [Inject] private ISqlDB _db { get; set; } = default!;
    /// <summary>
    /// Defaults used until OnAfterRenderAsync measures the browser; the height becomes the grid's
    /// pixel height.
    /// </summary>
    private int screenHeight = 450; private int screenWidth = 250;
    private string pageTitle { get; set; } = default!;
    private string reportTitle { get; set; } = "";
    /// <summary>
    /// Positions of the boxes ticked in the Group and View checkbox controls: 1 is Department and 2
    /// is Category in the group list, and 1 is Actual in the view list.
    /// </summary>
    private byte[] aGroupOn = Array.Empty<byte>();
    private byte[] aCheckedOn = Array.Empty<byte>();

    private List<DGColumn> detColumns = new List<DGColumn>();
    private List<RPT_ITEM_STOCK> detailRows = new List<RPT_ITEM_STOCK>();
    private List<M_ITEM_GROUP> grpList = new List<M_ITEM_GROUP>();
    private List<M_ITEM_COMPANY> itemCmpList = new List<M_ITEM_COMPANY>();
    private List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
    private List<int> aItemGrpIds { get; set; } = new List<int>();
    private List<short> aItemCmpIds { get; set; } = new List<short>();
    private List<short> aDeptIds { get; set; } = new List<short>();
    /// <summary>
    /// Placeholder captions; the first render replaces both lists with localized text in the same
    /// order, so the byte positions stay valid.
    /// </summary>
    private List<string> grpFields = new List<string> { "Department", "Category" };
    private List<string> chkFields = new List<string> { "Actual" };
    /// <summary>
    /// Grid grouping map handed to the grid as GroupColumns; groupChanged rebuilds it, with field
    /// names as both keys and values.
    /// </summary>
    private Dictionary<string, string> aGroup = new Dictionary<string, string>();

    private bool loading;
    private DateTime fromDate, toDate;

    /// <summary>
    /// The sequence numbers passed to each builder call are fixed literals, which Blazor needs in
    /// order to diff renders; they restart at 0 inside each fragment method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddAttribute(1, "ReportTitle", reportTitle);
        builder.AddAttribute(2, "PageTitle", pageTitle);
        builder.AddAttribute(3, "Loading", loading);
        // The report host's load button calls LoadData, so every reload goes through the same path
        // as the first one.
        builder.AddAttribute(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
        builder.AddAttribute(5, "FilterArea", (RenderFragment)BuildFilterArea);
        builder.AddAttribute(6, "ReportArea", (RenderFragment)BuildReportArea);
        builder.CloseComponent();
    }

    private void BuildFilterArea(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.OpenElement(1, "tr");

        builder.OpenElement(2, "td");
        builder.OpenComponent<ValbemexDate_From_To>(3);
        builder.AddAttribute(4, "Type", inputType.date);
        builder.AddAttribute(5, "Name", "txtInftDate");
        builder.AddAttribute(6, "Caption", localizer["Date"].Value);
        builder.AddAttribute(7, "ToCaption", localizer["To"].Value);
        // Pipe-separated widths, which appear to map to the caption and input parts of the control
        // in order.
        builder.AddAttribute(8, "Style", "width:80px|width:130px|width:40px|width:130px");
        builder.AddAttribute(9, "Value", fromDate);
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
        builder.AddAttribute(11, "ToValue", toDate);
        builder.AddAttribute(12, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
        builder.CloseComponent();

        builder.OpenComponent<ValbemexRCheckB>(13);
        builder.AddAttribute(14, "Name", "radGROUP");
        builder.AddAttribute(15, "Caption", localizer["Group"].Value);
        builder.AddAttribute(16, "Values", grpFields);
        builder.AddAttribute(17, "Style", "width:80px|width:300px");
        // ItemChanged runs groupChanged so regrouping happens as soon as a box is ticked, without
        // a reload.
        builder.AddAttribute(18, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, groupChanged));
        builder.AddAttribute(19, "Value", aGroupOn);
        builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => aGroupOn = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(21, "td");
        builder.OpenComponent<ValbemexRCheckB>(22);
        builder.AddAttribute(23, "Name", "radGROUP");
        builder.AddAttribute(24, "Caption", localizer["View"].Value);
        builder.AddAttribute(25, "Values", chkFields);
        builder.AddAttribute(26, "Style", "width:100px|width:180px");
        builder.AddAttribute(27, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, checkChanged));
        builder.AddAttribute(28, "Value", aCheckedOn);
        builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => aCheckedOn = value));
        builder.CloseComponent();

        // The combos receive the id lists themselves through Values, and LoadData reads those same
        // lists when it builds the query parameters.
        builder.OpenComponent<ValbemexCombo<short, M_DEPARTMENT>>(30);
        builder.AddAttribute(31, "Values", aDeptIds);
        builder.AddAttribute(32, "Name", "cmbDEPT_IDs");
        builder.AddAttribute(33, "DataSource", deptList);
        builder.AddAttribute(34, "FieldValue", "ID");
        builder.AddAttribute(35, "FieldText", "DEPARTMENT");
        builder.AddAttribute(36, "Caption", localizer["Department"].Value);
        builder.AddAttribute(37, "Style", "width:100px|width:180px");
        builder.AddAttribute(38, "Multiselection", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(39, "td");
        builder.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(40);
        builder.AddAttribute(41, "Values", aItemGrpIds);
        builder.AddAttribute(42, "Name", "cmbGROUP_IDs");
        builder.AddAttribute(43, "DataSource", grpList);
        builder.AddAttribute(44, "FieldValue", "ID");
        builder.AddAttribute(45, "FieldText", "ITEM_GROUP");
        builder.AddAttribute(46, "Caption", localizer["Category"].Value);
        builder.AddAttribute(47, "Style", "width:90px|width:320px");
        builder.AddAttribute(48, "Multiselection", true);
        builder.CloseComponent();

        builder.OpenComponent<ValbemexCombo<short, M_ITEM_COMPANY>>(49);
        builder.AddAttribute(50, "Values", aItemCmpIds);
        builder.AddAttribute(51, "Name", "cmbITEM_CMP_IDs");
        builder.AddAttribute(52, "DataSource", itemCmpList);
        builder.AddAttribute(53, "FieldValue", "ID");
        builder.AddAttribute(54, "FieldText", "COMP_NAME");
        builder.AddAttribute(55, "Caption", localizer["Company"].Value);
        builder.AddAttribute(56, "Style", "width:90px|width:320px");
        builder.AddAttribute(57, "Multiselection", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildReportArea(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataGridComponent<RPT_ITEM_STOCK>>(0);
        builder.AddAttribute(1, "Name", "rptGrid");
        builder.AddAttribute(2, "DataItems", detailRows);
        builder.AddAttribute(3, "Columns", detColumns);
        builder.AddAttribute(4, "Height", screenHeight.ToString() + "px");
        builder.AddAttribute(5, "Width", "100%");
        builder.AddAttribute(6, "Searching", false);
        builder.AddAttribute(7, "FooterVisible", true);
        builder.AddAttribute(8, "GroupColumns", aGroup);
        // Passes a default GridViewStatus, so no saved grid state is supplied.
        builder.AddAttribute(9, "GVStatus", default(GridViewStatus));
        builder.CloseComponent();
    }

    /// <summary>
    /// Setup runs only on the first render, because JS interop calls such as reading stored values
    /// and the browser size need a rendered page.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = localizer["Stock"] + " " + localizer["Register"];

            grpFields = new List<string> { localizer["Department"], localizer["Item Category"]};
            chkFields = new List<string> { localizer["Actual"] };

            var year = await Common.GetValue("S_DATE", js, "");
            fromDate = year.toDateTime();
            // If today is later than the start date, the range ends today. Otherwise it ends one
            // day before the start's anniversary, so a start on the first of a month ends on the
            // last day of the month before, one year on.
            toDate = (DateTime.Now.Date > fromDate.toDateTime()) ? DateTime.Now.Date : fromDate.toDateTime().AddYears(1).AddDays(-1);
            loading = true;
            int[] screen = await js.InvokeAsync<int[]>("getBrowserDimension");
            // The browser height minus 315 leaves room for the report header and filters; for
            // example, a height of 900 gives a 585px grid.
            screenHeight = screen[0] - 315; screenWidth = screen[1] - 20;

            grpList = await _dbInvtLst.GetItemGroupList(true);
            itemCmpList = await _dbInvtLst.GetItemCompanyList();
            deptList = await _dbAccLst.GetDepartmentList(0, "");


            // Each Name must equal a property of RPT_ITEM_STOCK. groupChanged and checkChanged
            // find columns by these names, so renaming one here means changing those lookups too.
            detColumns.AddRange(new DGColumn[]
            {
                new DGColumn {Name="ITEM_CODE", Width="70px", Caption= localizer["Code"], InputType=inputType.numeric, FooterText="COUNT"},
                new DGColumn {Name="ITEM_NAME", Width="270px", Caption= localizer["Item"]},
                new DGColumn {Name="ITEM_BATCH_NO", Width="180px", Caption= localizer["Batch"]+" "+localizer["No."]},
                new DGColumn {Name="OPEN_QTY", Width="100px", Caption= localizer["Opening"],
                    InputType=inputType.numeric, Format="N0", FooterText="SUM"},
                new DGColumn {Name="REC_QTY", Width="110px", Caption= localizer["Receive"],
                    InputType=inputType.numeric, Format="N0", FooterText="SUM"},
                new DGColumn {Name="ISS_QTY", Width="110px", Caption= localizer["Issue"],
                    InputType=inputType.numeric, Format="N0", FooterText="SUM"},
                new DGColumn {Name="BAL_QTY", Width="100px", Caption= localizer["Closing"],
                    InputType=inputType.numeric, Format="N0", FooterText="SUM"},
                new DGColumn {Name="PHY_QTY", Width="120px", Caption= localizer["Actual"], Visible=false, CellAlignment = CellAlignment.right},
                
                new DGColumn {Name="PUR_RATE", Width="100px", Caption= localizer["Purchase"]+" "+localizer["Rate"],
                    InputType=inputType.numeric, Format="N2"},
                new DGColumn {Name="PUR_AMT", Width="140px", Caption= localizer["Purchase"]+" "+localizer["Amount"],
                    InputType=inputType.numeric, Format="N0", FooterText="SUM"},
                new DGColumn {Name="ITEM_UNIT", Width="120px", Caption= localizer["Unit"]},
                new DGColumn {Name="ITEM_GROUP", Width="250px", Caption= localizer["Item Category"]},
                new DGColumn {Name="DEPARTMENT", Width="200px", Caption= localizer["Department"]}
            });

            // LoadData is async void, so this call returns at its first await; LoadData sets
            // loading again and calls StateHasChanged itself once the rows arrive.
            LoadData();
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Shows both grouping columns again before applying the current selection, so unticking a
    /// group brings its column back.
    /// </summary>
    private void groupChanged()
    {
        aGroup.Clear();
        // Before the first render the column list is empty and GetColumn has nothing to find, so
        // it exits with only the map cleared.
        if (detColumns.Count < 1) return;

        detColumns.GetColumn("ITEM_GROUP").Visible = true;
        detColumns.GetColumn("DEPARTMENT").Visible = true;

        // With both boxes ticked ({1,2}), DEPARTMENT and then ITEM_GROUP go into the map and both
        // columns are hidden. Because LINQ OrderBy is stable, the second sort leaves rows ordered
        // by ITEM_GROUP, and by DEPARTMENT within each group.
        foreach (byte b in aGroupOn)
        {
            if (b == 1)
            {
                aGroup.Add("DEPARTMENT", "DEPARTMENT");
                detColumns.GetColumn("DEPARTMENT").Visible = false;
                detailRows = detailRows.OrderBy(x => x.DEPARTMENT).ToList();
            }
            else if (b == 2)
            {
                aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
                detColumns.GetColumn("ITEM_GROUP").Visible = false;
                detailRows = detailRows.OrderBy(x => x.ITEM_GROUP).ToList();
            }
        }

        StateHasChanged();
    }
    private void checkChanged()
    {
        if (detColumns.Count < 1) return;

        // True when the Actual box is ticked; that view swaps the cost and unit columns for the
        // PHY_QTY column.
        bool bln = Array.IndexOf(aCheckedOn, (byte)1) >= 0;
        detColumns.GetColumn("ITEM_UNIT").Visible = !bln;
        detColumns.GetColumn("PUR_RATE").Visible = !bln;
        detColumns.GetColumn("PUR_AMT").Visible = !bln;
        // A grouping column reappears only when the Actual view is off and that column is not
        // being grouped on. For example, with Actual off and aGroupOn {2}, ITEM_GROUP stays hidden
        // and DEPARTMENT is shown.
        detColumns.GetColumn("ITEM_GROUP").Visible = !bln && !(Array.IndexOf(aGroupOn, (byte)2) >= 0);
        detColumns.GetColumn("DEPARTMENT").Visible = !bln && !(Array.IndexOf(aGroupOn, (byte)1) >= 0);
        detColumns.GetColumn("PHY_QTY").Visible = bln;
    }
    #endregion "Initialization"

    #region "Data Load & Save"
    private async void LoadData()
    {
        loading = true;
        // Applies the current grouping map and column visibility before the new rows are fetched.
        groupChanged();

        // The page title is the stored company name, a pipe separator, then the report title with
        // the range in day-month-year form.
        pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
        pageTitle += $"{reportTitle} ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
        StateHasChanged();
        
        detailRows.Clear();
        // Each filter becomes a comma-separated id string, for example ids 3 and 7 give "3,7"; an
        // empty selection gives an empty string.
        string itemGrpIds = string.Join(",", aItemGrpIds);
        string itemCmpIds = string.Join(",", aItemCmpIds);
        string deptIds = string.Join(",", aDeptIds);
        // The dates go to the procedure as yyyy-MM-dd strings, and the returned list replaces
        // detailRows, which BuildReportArea binds to the grid.
        detailRows = await _db.GetDataAsync<RPT_ITEM_STOCK>("@YEAR.GET_STOCK", new
        {
            FROM_DATE = fromDate.ToString("yyyy-MM-dd"),
            TO_DATE = toDate.ToString("yyyy-MM-dd"),
            ITEM_GROUP_IDs = itemGrpIds,
            ITEM_CMP_IDs = itemCmpIds,
            DEPT_IDs = deptIds
        }, CommandType.StoredProcedure);


        loading = false;
        StateHasChanged();
    }
    #endregion "Data Load & Save"
    /// <summary>
    /// Empties the component's lists and maps when Blazor disposes the page.
    /// </summary>
    void IDisposable.Dispose()
    {
        detColumns.Clear();
        detailRows.Clear();
        aItemGrpIds.Clear();
        aItemCmpIds.Clear();
        aGroup.Clear();
        grpList.Clear();
        deptList.Clear();
        aDeptIds.Clear();
        grpFields.Clear();
        chkFields.Clear();
        aGroup.Clear();
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// One grid row per result row; its property names match the DGColumn names set up in
    /// OnAfterRenderAsync.
    /// </summary>
    public class RPT_ITEM_STOCK
    {
        public short ID { get; set; }
        public string ITEM_CODE { get; set; } = default!;
        public string ITEM_NAME { get; set; } = default!;
        public string? ITEM_GROUP { get; set; }
        public string? ITEM_BATCH_NO { get; set; }
        public string? ITEM_UNIT { get; set; }
        public string? DEPARTMENT { get; set; }
        public decimal OPEN_QTY { get; set; }
        public decimal REC_QTY { get; set; }
        public decimal ISS_QTY { get; set; }
        public decimal BAL_QTY { get; set; }
        /// <summary>
        /// Held as text rather than a number, so the Actual column has no numeric format and is
        /// right-aligned through CellAlignment instead.
        /// </summary>
        public string? PHY_QTY { get; set; }
        public decimal PUR_RATE { get; set; }
        public decimal PUR_AMT { get; set; }
    }
}
