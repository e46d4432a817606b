/*
 * Builds a GST register report page with a filter bar, a data grid of GST_RPT rows, and an Excel
 * export. On the first render it loads the lookup lists and builds the grid columns by reflection
 * over GST_RPT. Picking a type narrows the book list. The load callback runs the GET_GST procedure
 * with the current filter fields and refills the grid. The GSTR1 button fills a copy of an Excel
 * template, one configured worksheet at a time, each from its own GET_GST call, and sends the
 * bytes to a browser function. LoadData looks up columns that only OnAfterRenderAsync creates, so
 * loading depends on that first render having finished.
 */
using System.Data;
using System.Reflection;

using Blazored.Toast.Configuration;

using Blazored.Toast.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using OfficeOpenXml;

using valbemexAccount.Model;

using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexBlazor.Model;

using valbemexCommon.Model;
using valbemexCommon.Resources;

using zenlaFen.Model;

namespace zenlaFen.Pages.Reports;

/// <summary>
/// Markup comes entirely from the BuildRenderTree override below, and the fields in this class feed
/// it on every render.
/// </summary>
[Route("/gstsumreport")]
public class RptGstSum : ComponentBase
{
    #region "All Variable Declaration"

    [Inject] private IToastService tSrv { get; set; }
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private IStringLocalizer<Resource> localizer { get; set; }

    [Inject] private IAccount_Services _dbAccLst { get; set; }
    [Inject] private ICommon_Service _dbCmnLst { get; set; }
    [Inject] private IInventory_Services _dbInvtLst { get; set; }
    /// <summary>
    /// Runs raw SQL text for the settings, tax, year-flag and report queries.
    /// </summary>
    [Inject] private ISqlDB _db { get; set; }

    private string pageTitle { get; set; }

    /// <summary>
    /// A value of 2 makes LoadData show the per-document columns, and the value is passed to
    /// GET_GST as its last argument; 1 is the default.
    /// </summary>
    private byte rptView = 1;
    private string reportTitle { get; set; } = "";
    /// <summary>
    /// Option order of the View radio control.
    /// </summary>
    private List<string> reportViewAs = new() { "Summary", "Details" };

    /// <summary>
    /// Filled once by reflection in OnAfterRenderAsync; LoadData toggles visibility and captions on
    /// these same objects.
    /// </summary>
    private List<DGColumn> detColumns = new();
    /// <summary>
    /// Replaced with a new list on each load, and each GSTR1 sheet is fetched separately from these
    /// rows.
    /// </summary>
    private List<GST_RPT> detailRows = new();
    /// <summary>
    /// Passed to the grid as its height, so 450 becomes "450px".
    /// </summary>
    private int screenHeight = 450;
    private int screenWidth = 250;

    /// <summary>
    /// Holds ids 1 to 4 plus, when a previous-year database exists, 5 and 7.
    /// </summary>
    private List<M_STD_LIST> gstTypes = new();
    private List<M_TAX> gstTax = new();
    private List<M_STD_LIST> months = new();
    /// <summary>
    /// The subset of allBookList shown in the book combo; typeChanged rebuilds it.
    /// </summary>
    private List<AccList> bookList = new();
    private List<AccList> allBookList = new();

    /// <summary>
    /// Passed to the multi-select book combo as its Values list, and LoadData reads this same
    /// instance. string.Join on an empty list gives an empty string before toSql formats it.
    /// </summary>
    private List<short> aBookIds = new();
    private Dictionary<string, string> aGroup = new();

    /// <summary>
    /// Stays 0 until a type is chosen, and gstTypes holds no entry with id 0.
    /// </summary>
    private byte nGstType = 0;
    /// <summary>
    /// Set to the current month on first render, for example 3 in March.
    /// </summary>
    private byte nMonth = 0;
    private short nTax = 0;
    /// <summary>
    /// Set while a query or export runs and passed to the report host as Loading.
    /// </summary>
    private bool loading;
    #endregion
    #region "Layout"
    /// <summary>
    /// Sequence numbers are fixed literals so render diffing can match frames between renders. Both
    /// fragments are lambdas over fields, so each render picks up current values.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ValbemexReport>(0);
        builder.AddComponentParameter(1, "ReportTitle", reportTitle);
        builder.AddComponentParameter(2, "PageTitle", pageTitle);
        builder.AddComponentParameter(3, "Loading", loading);
        // The report host calls LoadData through this callback when its load action is used.
        builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, new Action(LoadData)));
        // One table row with one cell per filter control.
        builder.AddAttribute(5, "FilterArea", (RenderFragment)(filter =>
        {
            filter.OpenElement(6, "table");
            filter.OpenElement(7, "tr");

            filter.OpenElement(8, "td");
            filter.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(9);
            filter.AddComponentParameter(10, "Name", "cmbGstType");
            filter.AddComponentParameter(11, "DataSource", gstTypes);
            filter.AddComponentParameter(12, "FieldValue", "STD_ID");
            filter.AddComponentParameter(13, "FieldText", (string)localizer["STD_VALUE"]);
            filter.AddComponentParameter(14, "Caption", (string)localizer["Type"]);
            filter.AddComponentParameter(15, "Style", "width:50px|width:130px");
            // typeChanged reads nGstType, so it relies on the ValueChanged callback below having
            // written the new value.
            filter.AddComponentParameter(16, "ItemChanged", EventCallback.Factory.Create<object>(this, new Action(typeChanged)));
            filter.AddComponentParameter(17, "Value", nGstType);
            filter.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => nGstType = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(20, "td");
            filter.OpenComponent<ValbemexCombo<short, AccList>>(21);
            // No ValueChanged is wired here, so the selection reaches LoadData only through this
            // list object.
            filter.AddComponentParameter(22, "Values", aBookIds);
            filter.AddComponentParameter(23, "Name", "cmbBOOK_IDs");
            filter.AddComponentParameter(24, "DataSource", bookList);
            filter.AddComponentParameter(25, "FieldValue", "ID");
            filter.AddComponentParameter(26, "FieldText", "ACC_NAME");
            filter.AddComponentParameter(27, "Caption", (string)localizer["Book"]);
            filter.AddComponentParameter(28, "Style", "width:90px|width:350px");
            filter.AddComponentParameter(29, "Multiselection", true);
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(31, "td");
            filter.OpenComponent<ValbemexCombo<short, M_TAX>>(32);
            filter.AddComponentParameter(33, "Name", "cmbTax");
            filter.AddComponentParameter(34, "DataSource", gstTax);
            filter.AddComponentParameter(35, "FieldValue", "ID");
            filter.AddComponentParameter(36, "FieldText", "NAME");
            filter.AddComponentParameter(37, "Caption", (string)localizer["Tax"]);
            filter.AddComponentParameter(38, "Style", "width:50px|width:150px");
            filter.AddComponentParameter(39, "Value", nTax);
            filter.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<short>(this, value => nTax = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(42, "td");
            filter.OpenComponent<ValbemexCombo<byte, M_STD_LIST>>(43);
            filter.AddComponentParameter(44, "Name", "cmbMonth");
            filter.AddComponentParameter(45, "DataSource", months);
            filter.AddComponentParameter(46, "FieldValue", "STD_ID");
            filter.AddComponentParameter(47, "FieldText", (string)localizer["STD_VALUE"]);
            filter.AddComponentParameter(48, "Caption", (string)localizer["Month"]);
            filter.AddComponentParameter(49, "Style", "width:70px|width:120px");
            filter.AddComponentParameter(50, "Value", nMonth);
            filter.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => nMonth = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(53, "td");
            filter.OpenComponent<ValbemexRadioB>(54);
            filter.AddComponentParameter(55, "Name", "rptView");
            filter.AddComponentParameter(56, "Caption", (string)localizer["View"]);
            filter.AddComponentParameter(57, "Values", reportViewAs);
            // Reloads the grid when the view changes, after RptViewChanged checks that columns
            // exist.
            filter.AddComponentParameter(58, "ItemChanged", EventCallback.Factory.Create<byte>(this, new Action(RptViewChanged)));
            filter.AddComponentParameter(59, "Style", "width:60px|width:210px");
            filter.AddComponentParameter(60, "Value", rptView);
            filter.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => rptView = value));
            filter.CloseComponent();
            filter.CloseElement();

            filter.OpenElement(63, "td");
            filter.OpenComponent<ValbemexBtn>(64);
            filter.AddComponentParameter(65, "Caption", "GSTR1");
            filter.AddComponentParameter(66, "CssClass", "btn btn-info");
            // Starts the GSTR1 Excel export.
            filter.AddComponentParameter(67, "onClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(GSTR_Clicked)));
            filter.CloseComponent();
            filter.CloseElement();

            filter.CloseElement();
            filter.CloseElement();
        }));
        builder.AddAttribute(68, "ReportArea", (RenderFragment)(report =>
        {
            report.OpenComponent<DataGridComponent<GST_RPT>>(69);
            report.AddComponentParameter(70, "Name", "rptGrid");
            report.AddComponentParameter(71, "DataItems", detailRows);
            report.AddComponentParameter(72, "Columns", detColumns);
            // Fixed height in pixels; the width always fills the container.
            report.AddComponentParameter(73, "Height", screenHeight.ToString() + "px");
            report.AddComponentParameter(74, "Width", "100%");
            report.AddComponentParameter(75, "Searching", false);
            // Shows the SUM footers that OnAfterRenderAsync sets on decimal columns.
            report.AddComponentParameter(76, "FooterVisible", true);
            report.AddComponentParameter(77, "GroupColumns", aGroup);
            report.AddComponentParameter(78, "GVStatus", GridViewStatus.View);
            report.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion
    #region "Report CallBack methods"
    /// <summary>
    /// Runs once, because a second pass would append duplicate entries to gstTypes and detColumns.
    /// </summary>
    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) { return; }
        // reportTitle is still empty here, so the title ends with "|" until LoadData sets it.
        pageTitle = await Common.GetValue("CMP_NAME", js) + "|";
        pageTitle += reportTitle;

        // ISNULL turns a null SETT_VALUE into 'True'. When the result is false, zero-rate taxes
        // are excluded from the tax list below.
        bool bAutoTax = _db.getString($"SELECT ISNULL(SETT_VALUE,'True') SETT_VALUE FROM {Common.IncludeCompId("CO_SETT")} WHERE SETT_TYPE = 'INV_AUTO_TAX'",
            _dbInvtLst.GetDBConStr()).ToBool();

        // Fixed ids used elsewhere: typeChanged treats 1 apart from the others, and the cdnr
        // export maps 1 to 3 and 2 to 4.
        gstTypes.Add(new M_STD_LIST() { STD_ID = 1, STD_VALUE = "GST Sales" });
        gstTypes.Add(new M_STD_LIST() { STD_ID = 2, STD_VALUE = "GST Purchase" });
        gstTypes.Add(new M_STD_LIST() { STD_ID = 3, STD_VALUE = "GST Sales Return" });
        gstTypes.Add(new M_STD_LIST() { STD_ID = 4, STD_VALUE = "GST Purchase Return" });

        // Keeps only taxes marked 'G', drops zero rates unless auto tax is on, drops CESS when
        // REQD_CESS is "N", and orders by ROW_NO.
        gstTax = await _db.GetDataAsync<M_TAX>($"SELECT ID, ROW_NO, NAME, RATE FROM {Common.IncludeCompId("M_TAX")} WHERE GST_NON = 'G' " +
            (bAutoTax ? "" : $" AND RATE <> 0 ") +
            (await Common.GetValue("REQD_CESS") == "N" ? "AND NAME <> 'CESS'" : "") +
            "ORDER BY ROW_NO");
        months = _dbCmnLst.QryMonthList();
        nMonth = (byte)DateTime.Now.Month;

        // The full book list as of today; typeChanged filters it per GST type.
        allBookList = await _dbAccLst.QryBookList(DateTime.Now);

        // year flag set
        var yFlag = (await _db.GetDataAsync<int>($"Select case when dbo.fn_PREV_YR_DB([dbo].[fn_COM_DB]())is null then 0 else 1 end")).FirstOrDefault();

        if (yFlag == 1)
        {
            // Ids 5 and 7 are appended after the fixed four, so they appear last in the combo; id
            // 6 is not added.
            M_STD_LIST sl = new() { STD_ID = 5, STD_VALUE = "PYR Sales" };
            gstTypes.Add(sl);
            // PYR GST SALES RETURN
            sl = new() { STD_ID = 7, STD_VALUE = "PYR Sales Return" };
            gstTypes.Add(sl);
        }
        // One column a field of GST_RPT, amounts summed; the number opens the document.
        foreach (PropertyInfo prop in typeof(GST_RPT).GetProperties())
        {
            // Example: B2B_BILL_AMT is decimal, so it gets Number input, N2 format, a SUM footer
            // and right alignment. QTY1 is int, so it gets Text, left alignment and no footer.
            // TRANS_NO becomes a link whose value comes from the hidden REF_LINK.
            bool amount = prop.PropertyType == typeof(decimal);
            detColumns.Add(new DGColumn { Name = prop.Name, Caption = localizer[prop.Name], Width = "120px", Visible = prop.Name != "REF_LINK",
                InputType = prop.Name == "TRANS_NO" ? inputType.Link : amount ? inputType.Number : inputType.Text, ValueMember = "REF_LINK",
                Format = amount ? "N2" : null, FooterText = amount ? "SUM" : null, CellAlignment = amount ? CellAlignment.Right : CellAlignment.Left });
        }
        // Lists changed in OnAfterRenderAsync do not re-render on their own, so the render is
        // requested here.
        StateHasChanged();
    }
    /// <summary>
    /// Type 1 keeps books whose ACC_TYPE_IDs is exactly "7" or "16". Every other type, including 0,
    /// keeps "8" or "17". The non-short-circuit | gives the same result as || here.
    /// </summary>
    private void typeChanged()
    {
        if (nGstType == 1)
        {
            bookList = allBookList.FindAll(x => x.ACC_TYPE_IDs == "7" | x.ACC_TYPE_IDs == "16");
        }
        else
        {
            bookList = allBookList.FindAll(x => x.ACC_TYPE_IDs == "8" | x.ACC_TYPE_IDs == "17");
        }
        StateHasChanged();
    }
    /// <summary>
    /// LoadData looks up columns by name, so it is skipped until OnAfterRenderAsync has built them.
    /// </summary>
    private void RptViewChanged()
    {
        if (detColumns.Count < 1) { return; }
        LoadData();
    }

    /// <summary>
    /// First shows the loading state, then empties the grid and adjusts the columns and titles, and
    /// only then runs the query and renders the new rows.
    /// </summary>
    private async void LoadData()
    {
        loading = true;
        StateHasChanged();

        detailRows.Clear();

        #region "Hide Not Required Columns"
        // Rows from view 2 carry per-document fields, so these seven columns show only in that
        // view.
        detColumns.GetColumn("BOOK").Visible = rptView == 2;
        detColumns.GetColumn("PARTY").Visible = rptView == 2;
        detColumns.GetColumn("TRANS_NO").Visible = rptView == 2;
        detColumns.GetColumn("TRANS_DATE").Visible = rptView == 2;
        detColumns.GetColumn("GST_NO").Visible = rptView == 2;
        detColumns.GetColumn("HSN_CODE").Visible = rptView == 2;
        detColumns.GetColumn("CATEGORY").Visible = rptView == 2;
        // With no type chosen (0), Find returns null and the caption and title keep their earlier
        // values.
        var aType = gstTypes.Find(x => x.STD_ID == nGstType);
        if (aType != null)
        {
            // The bill amount column takes the type's name as its caption, for example "GST
            // Sales".
            detColumns.GetColumn("B2B_BILL_AMT").Caption = aType.STD_VALUE;
            // Example: type 2 gives "GST Purchase" followed by the localized words for GST and
            // Register.
            reportTitle = aType.STD_VALUE + " " + localizer["GST"] + " " + localizer["Register"];
        }
        #endregion

        pageTitle = await Common.GetValue("CMP_NAME", js, "") + "|";
        pageTitle += reportTitle;

        // Arguments in order are type, tax, books, month and view. Example: type 1, tax 0, books 3
        // and 5, month 4 and view 2 pass "3,5" through toSql as the books argument.
        var sQry = $"EXEC @YEAR.GET_GST {nGstType}, {nTax}, {AllExtension.toSql(string.Join(',', aBookIds), "S", true)}, {nMonth}, {rptView}";
        // Assigns a new list, so the grid receives a new DataItems instance on the next render.
        detailRows = await _db.GetDataAsync<GST_RPT>(sQry, new { }, CommandType.Text);
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Fetches the column settings, copies the template, fills one worksheet per setting row, then
    /// sends the workbook to the browser. Any exception is shown in an alert, and the loading state
    /// is cleared in every case.
    /// </summary>
    private async void GSTR_Clicked()
    {
        loading = true;
        StateHasChanged();
        try
        {
            List<GST_RPT> aGstRpt = new();
            ExportInExcel ex = new();
            var xlSet = await _db.GetXL_Settings("GSTR1");
            // Without settings there are no sheets to fill, so the export stops with an error
            // toast.
            if (xlSet == null || xlSet.Count < 1)
            {
                tSrv.ShowError("Excel Column Setting not found!");
                loading = false;
                StateHasChanged();
                return;
            }
            var excelFileName = "GSTR1";
            var sheetName = "b2b";
            byte[] fileBytes = { };
            using (ExcelPackage package = new())
            {
                // Paths are relative to the working directory. The template is only read through
                // its temp copy and the package is never saved to disk, so the template file
                // itself is not changed.
                var oFile = "wwwroot/excel_prints/" + excelFileName + ".xlsx";
                var tempFile = "wwwroot/excel_prints/temp_" + excelFileName + ".xlsx";
                // File.Copy without overwrite throws when the destination exists, so an old temp
                // copy is removed first.
                if (System.IO.File.Exists(tempFile))
                {
                    System.IO.File.Delete(tempFile);
                }
                System.IO.File.Copy(oFile, tempFile);
                // The stream is disposed once Load has read the workbook into the package.
                using (var stream = System.IO.File.OpenRead(tempFile))
                {
                    package.Load(stream);
                }

                // One pass per setting row; each row names a worksheet and its start row and
                // column.
                int nSht = 0;
                while (nSht < xlSet.Count)
                {
                    var xlSetup = xlSet[nSht];
                    // Per-sheet map from GST_RPT property names to Excel column indexes.
                    var xlSetupDet = await _db.GetXL_SettingDet((int)xlSetup.ID);
                    sheetName = xlSetup.XL_SHEET_NAME;
                    ///GET EXCEL GST FILE DATA
                    if (sheetName.equals("b2b") || sheetName.equals("b2b,sez,de"))
                    {
                        // b2b uses the detail view (2) across all books and taxes, keeping only
                        // rows that carry a GST number.
                        aGstRpt = await _db.GetDataAsync<GST_RPT>($"EXEC @YEAR.GET_GST {nGstType}, null, null, {nMonth}, 2", new { }, aType: CommandType.Text);
                        aGstRpt = aGstRpt.FindAll(x => !x.GST_NO.isEmpty());
                    }
                    else if (sheetName.equals("b2cs"))
                    {
                        // b2cs uses the summary view (1) and keeps rows without a GST number.
                        aGstRpt = await _db.GetDataAsync<GST_RPT>($"EXEC @YEAR.GET_GST {nGstType}, null, null, {nMonth}, 1", new { }, aType: CommandType.Text);
                        aGstRpt = aGstRpt.FindAll(x => x.GST_NO.isEmpty());
                    }
                    else if (sheetName.equals("cdnr"))
                    {
                        // Example: for type 1 the cdnr sheet queries type 3 and for type 2 it
                        // queries type 4; any other type is queried unchanged.
                        byte _nGstType = nGstType;
                        if (nGstType == 1)
                        {
                            _nGstType = 3;
                        }
                        else if (nGstType == 2)
                        {
                            _nGstType = 4;
                        }

                        aGstRpt = await _db.GetDataAsync<GST_RPT>($"EXEC @YEAR.GET_GST {_nGstType}, null, null, {nMonth}, 2", new { }, aType: CommandType.Text);
                        aGstRpt = aGstRpt.FindAll(x => !x.GST_NO.isEmpty());
                    }
                    else if (sheetName.equals("hsn(b2b)"))
                    {
                        // Both HSN sheets use view 3 and are split by whether GST_NO is present.
                        aGstRpt = await _db.GetDataAsync<GST_RPT>($"EXEC @YEAR.GET_GST {nGstType}, null, null, {nMonth}, 3", new { }, aType: CommandType.Text);
                        aGstRpt = aGstRpt.FindAll(x => !x.GST_NO.isEmpty());
                    }
                    else if (sheetName.equals("hsn(b2c)"))
                    {
                        aGstRpt = await _db.GetDataAsync<GST_RPT>($"EXEC @YEAR.GET_GST {nGstType}, null, null, {nMonth}, 3", new { }, aType: CommandType.Text);
                        aGstRpt = aGstRpt.FindAll(x => x.GST_NO.isEmpty());
                    }
                    // The worksheet is found in the template by the configured sheet name.
                    ExcelWorksheet dbWorkSheet = package.Workbook.Worksheets[sheetName];
                    PropertyInfo[] aProp = typeof(GST_RPT).GetProperties();
                    // Defaults apply only until the setting row's ROW_START and COL_START replace
                    // them.
                    int startRowNo = 2;
                    int colStartNo = 1;
                    if (xlSetup != null)
                    {
                        startRowNo = xlSetup.ROW_START;
                        colStartNo = xlSetup.COL_START;
                    }
                    // Each report row is written to startRowNo, which then moves down one row.
                    for (int rowCount = 0; rowCount < aGstRpt.Count; rowCount++)
                    {
                        foreach (var prop in aProp)
                        {
                            // Every value is first converted to a string and then written in the
                            // form the column type calls for.
                            var dVal = prop.GetValue(aGstRpt[rowCount]).toString();
                            if (xlSetupDet == null)
                            {
                                dbWorkSheet.Cells[startRowNo, colStartNo].Value = dVal;
                            }
                            else
                            {
                                // Properties whose name matches no COL_NAME are skipped. Example:
                                // a setting with COL_NAME "GST_NO" and XL_COL_INDEX "1" writes the
                                // GST number to the first column.
                                var colLetter = xlSetupDet.Find(x => x.COL_NAME.equals(prop.Name));
                                if (colLetter != null)
                                {
                                    colStartNo = colLetter.XL_COL_INDEX.toInteger();
                                    // Strings and dates go in as text, while ints and decimals are
                                    // converted back to decimal so Excel stores them as numbers.
                                    if (prop.PropertyType == typeof(string))
                                    {
                                        dbWorkSheet.Cells[startRowNo, colStartNo].Value = dVal;
                                    }
                                    else
                                    if (prop.PropertyType == typeof(System.DateTime))
                                    {
                                        dbWorkSheet.Cells[startRowNo, colStartNo].Value = dVal;
                                    }
                                    else
                                    {
                                        dbWorkSheet.Cells[startRowNo, colStartNo].Value = dVal.toDecimal();
                                    }
                                }
                            }
                        }
                        startRowNo++;
                    }
                    // Cleared so that the next sheet starts empty, and a sheet name matching no
                    // branch above writes no rows.
                    aGstRpt.Clear();
                    nSht++;
                }
                // Serializes the filled workbook from memory; the temp file is not written back.
                fileBytes = package.GetAsByteArray();
            }
            // Gives names such as GSTR1_yyyyMMdd_HHmmss.xlsx, filled with the current time.
            var oPrint = excelFileName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
            // The call is not awaited; the browser function receives the file name and the
            // workbook as base64.
            _ = js.InvokeVoidAsync("excelForPrint", oPrint, Convert.ToBase64String(fileBytes));
        }
        catch (Exception ex)
        {
            // Any failure during the export is shown as a browser alert instead of being thrown
            // from this async void handler.
            _ = js.InvokeVoidAsync("alert", ex.Message);
        }
        loading = false;
        StateHasChanged();
    }

    #endregion
    /// <summary>
    /// This class used to hold GST report data
    /// </summary>
    public class GST_RPT
    {
        /// <summary>
        /// Grid columns and Excel cells are produced by enumerating these properties through
        /// reflection, so adding a property adds a column to both.
        /// </summary>
        public string TAX_MNTH { get; set; }
        public string BOOK { get; set; }
        public string PARTY { get; set; }
        public string TRANS_NO { get; set; }
        public string TRANS_DATE { get; set; }
        public string STATE_NAME { get; set; }
        public string GST_NO { get; set; }
        public string HSN_CODE { get; set; }
        public string UQC { get; set; }
        /// <summary>
        /// QTY1 is an int, not a decimal, so its grid column gets no N2 format and no SUM footer.
        /// </summary>
        public int QTY1 { get; set; } = 0;
        public decimal QTY2 { get; set; }
        public string CATEGORY { get; set; }
        public string TAX { get; set; }
        public decimal TAX_PER { get; set; }
        public string BILL_TYPE { get; set; }
        public decimal B2B_GROSS_AMT { get; set; } = 0;
        public decimal B2B_ADD_AMT { get; set; } = 0;
        public decimal B2B_LESS_AMT { get; set; } = 0;
        public decimal B2B_TAXABLE_AMT { get; set; } = 0;
        public decimal B2B_TAX1_AMT { get; set; } = 0;
        public decimal B2B_TAX2_AMT { get; set; } = 0;
        public decimal B2B_TAX3_AMT { get; set; } = 0;
        public decimal B2B_TAX4_AMT { get; set; } = 0;
        public decimal B2B_TAX5_AMT { get; set; } = 0;
        public decimal B2B_TAX_TOT_AMT { get; set; } = 0;
        public decimal B2B_BILL_AMT { get; set; } = 0;

        public decimal B2C_GROSS_AMT { get; set; } = 0;
        public decimal B2C_ADD_AMT { get; set; } = 0;
        public decimal B2C_LESS_AMT { get; set; } = 0;
        public decimal B2C_TAXABLE_AMT { get; set; } = 0;
        public decimal B2C_TAX1_AMT { get; set; } = 0;
        public decimal B2C_TAX2_AMT { get; set; } = 0;
        public decimal B2C_TAX3_AMT { get; set; } = 0;
        public decimal B2C_TAX4_AMT { get; set; } = 0;
        public decimal B2C_TAX5_AMT { get; set; } = 0;
        public decimal B2C_TAX_TOT_AMT { get; set; } = 0;
        public decimal B2C_BILL_AMT { get; set; } = 0;
        /// <summary>
        /// These three start with fixed values that remain whenever the loaded data leaves them
        /// unset.
        /// </summary>
        public string REV_CHARGE { get; set; } = "N";
        public string B2B_INV_TYPE { get; set; } = "Regular";
        public string B2CS_TYPE { get; set; } = "OE";
        /// <summary>
        /// Hidden in the grid; every column uses it as its ValueMember, and TRANS_NO links through
        /// it.
        /// </summary>
        public string REF_LINK { get; set; }
    }
}
