/*
 * Builds a Blazor purchase bill register page: a filter bar (books, suppliers, date range, view,
 * grouping, item categories, items) above a data grid of bills. On first render it reads the date
 * range, loads the lookup lists and tax setup, and builds the grid columns, adding one column per
 * configured tax field. The bill query runs only in LoadData, which is reached from the Load
 * button or from a change of view or grouping. LoadData turns the filter state into SQL WHERE and
 * ORDER BY text, sets the grid's group columns, runs one query and fills detailRows with R_PUR_REG
 * rows. The loading flag and the detColumns count stop LoadData from running before the columns
 * exist or while another load is still running.
 */
using valbemexAccount.Model;
using valbemexCommon.Resources;
using valbemexCommon.Model;
using zenlaFen.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor;
using static valbemexBlazor.Common;
using valbemexBlazor.Controls;


namespace zenlaFen.Pages.Reports
{
    /// <summary>
    /// Routable page whose markup is written by hand in BuildRenderTree instead of a .razor
    /// template, so all layout, state and data loading sit in this one class.
    /// </summary>
    [Route("/purbillregister_old")]
    public class RptPurBillRegister_old : ComponentBase,IDisposable
    {
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        #region variable declaration
        /// <summary>
        /// Heading passed to the report shell; LoadData composes it from the stored company name,
        /// the report title and the chosen date range.
        /// </summary>
        string pageTitle { get; set; }
        /// <summary>
        /// loading is true while the first-render setup or a LoadData call is running; LoadData
        /// returns at once while it is set, so overlapping loads cannot interleave their detailRows
        /// updates.
        /// </summary>
        bool loading = false; int screenHeight, screenWidth;
        string reportTitle { get; set; } = "";
        DateTime fromDate, toDate;
        /// <summary>
        /// Chosen grouping options as 1-based positions in reportGroupBy; LoadData maps 1 to BOOK,
        /// 2 to TRANS_DATE, 3 to SUPPLIER, 4 to SUPPLIER_AREA, 5 to ITEM_NAME and 6 to ITEM_GROUP,
        /// so the default { 1 } groups by book.
        /// </summary>
        byte[] aGroupOn = new byte[] { 1 };
        /// <summary>
        /// 1 selects the summary view (one row per bill) and 2 the details view (one row per bill
        /// line); the value also goes into the SQL join and picks how item filters are written.
        /// </summary>
        byte rptView = 1;
        /// <summary>
        /// Grid column definitions, built once on first render; their count being zero is what
        /// tells RptViewChanged and LoadData that setup has not finished.
        /// </summary>
        List<DGColumn> detColumns = new List<DGColumn>();
        List<R_PUR_REG> detailRows = new List<R_PUR_REG>();
        List<AccList> bookList = new List<AccList>();
        List<AccList> accList = new List<AccList>();
        List<M_ITEM> itemList = new List<M_ITEM>();
        List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        /// <summary>
        /// Purchase tax setup rows; SHOW_IN "D" rows become detail-line columns and "M" rows become
        /// bill-total columns, each named from DB_FIELD_NAME plus "_AMT".
        /// </summary>
        List<M_TAX_SETUP> taxSetup = new List<M_TAX_SETUP>();
        /// <summary>
        /// Selected filter ids. They are passed to the combos as Values with no ValueChanged
        /// callback, and LoadData reads their Count and contents when it builds the WHERE clause.
        /// </summary>
        List<int> aItemIds = new List<int>();
        List<int> aItemGrpIds = new List<int>();
        List<short> aBookIds = new List<short>();
        List<short> aAccIds = new List<short>();
        /// <summary>
        /// Grid group columns, rebuilt by LoadData: the key is the group name and the value the
        /// field list shown for it, e.g. ITEM_NAME maps to "ITEM_CODE,ITEM_NAME".
        /// </summary>
        Dictionary<string, string> aGroup = new Dictionary<string, string>();
        /// <summary>
        /// Placeholder captions, replaced by localized lists on first render; RptViewChanged
        /// indexes reportViewAs with rptView - 1, so it must keep the summary and details order.
        /// </summary>
        List<string> reportViewAs = new List<string> { "Summary", "Details" };
        List<string> reportGroupBy = new List<string> { "X", "Date" };

        #endregion
        #region page layout
        /// <summary>
        /// Wraps everything in the ValbemexReport shell, which receives the titles, the loading
        /// flag, the Load callback and two render fragments. The sequence numbers are fixed per
        /// call site, and the fragments use separate ranges (6 to 79 for filters, 81 to 89 for the
        /// grid).
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexReport>(0);
            builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            builder.AddComponentParameter(2, "PageTitle", pageTitle);
            builder.AddComponentParameter(3, "Loading", loading);
            builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
            builder.AddComponentParameter(5, "FilterArea", (RenderFragment)BuildFilterArea);
            builder.AddComponentParameter(80, "ReportArea", (RenderFragment)BuildReportArea);
            builder.CloseComponent();
        }
        /// <summary>
        /// Lays out the filters as one table row of four cells: book and supplier combos, date
        /// range and view radio, grouping checkboxes, then item category and item combos.
        /// </summary>
        void BuildFilterArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "table");
            builder.OpenElement(7, "tr");

            builder.OpenElement(8, "td");
            // Multi-select combo keyed by short account ID; it shares the aBookIds list with
            // LoadData, which turns its contents into a BOOK_ID IN (...) filter.
            builder.OpenComponent<ValbemexCombo<short, AccList>>(9);
            builder.AddComponentParameter(10, "Values", aBookIds);
            builder.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
            builder.AddComponentParameter(12, "DataSource", bookList);
            builder.AddComponentParameter(13, "FieldValue", "ID");
            builder.AddComponentParameter(14, "FieldText", "ACC_NAME");
            builder.AddComponentParameter(15, "Caption", (string)localizer["Book"]);
            builder.AddComponentParameter(16, "Style", "width:90px|width:380px");
            builder.AddComponentParameter(17, "Multiselection", true);
            builder.CloseComponent();
            // Supplier picker. Its data source holds both sundry creditor and sundry debtor
            // accounts, merged on first render.
            builder.OpenComponent<ValbemexCombo<short, AccList>>(19);
            builder.AddComponentParameter(20, "Values", aAccIds);
            builder.AddComponentParameter(21, "Name", "cmbACC_IDs");
            builder.AddComponentParameter(22, "DataSource", accList);
            builder.AddComponentParameter(23, "FieldValue", "ID");
            builder.AddComponentParameter(24, "FieldText", "ACC_NAME");
            builder.AddComponentParameter(25, "Caption", (string)localizer["Supplier"]);
            builder.AddComponentParameter(26, "Style", "width:90px|width:380px");
            builder.AddComponentParameter(27, "Multiselection", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(29, "td");
            // Two-way bound date range: each ValueChanged lambda writes the picked date back to
            // fromDate or toDate, and LoadData reads both for the SQL BETWEEN and the page title.
            builder.OpenComponent<ValbemexDate_From_To>(30);
            builder.AddComponentParameter(31, "Type", inputType.Date);
            builder.AddComponentParameter(32, "Name", "txtInftDate");
            builder.AddComponentParameter(33, "Caption", (string)localizer["Date"]);
            builder.AddComponentParameter(34, "ToCaption", (string)localizer["To"]);
            builder.AddComponentParameter(35, "Style", "width:70px|width:120px|width:40px|width:120px");
            builder.AddComponentParameter(36, "Value", fromDate);
            builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => fromDate = value));
            builder.AddComponentParameter(38, "ToValue", toDate);
            builder.AddComponentParameter(39, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => toDate = value));
            builder.CloseComponent();
            // View selector. ValueChanged stores the new rptView and ItemChanged runs
            // RptViewChanged, which switches column visibility and reloads the data.
            builder.OpenComponent<ValbemexRadioB>(41);
            builder.AddComponentParameter(42, "Name", "rptView");
            builder.AddComponentParameter(43, "Caption", (string)localizer["View"]);
            builder.AddComponentParameter(44, "Values", reportViewAs);
            builder.AddComponentParameter(45, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
            builder.AddComponentParameter(46, "Style", "width:70px|width:280px");
            builder.AddComponentParameter(47, "Value", rptView);
            builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<byte>(this, value => rptView = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(50, "td");
            // Grouping checkboxes. ValueChanged replaces aGroupOn with the chosen positions and
            // ItemChanged runs RptGroupChanged to reload with the new grouping.
            builder.OpenComponent<ValbemexRCheckB>(51);
            builder.AddComponentParameter(52, "Name", "radGROUP");
            builder.AddComponentParameter(53, "Caption", (string)localizer["Group"]);
            builder.AddComponentParameter(54, "Values", reportGroupBy);
            builder.AddComponentParameter(55, "Style", "width:70px|width:300px");
            builder.AddComponentParameter(56, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, RptGroupChanged));
            builder.AddComponentParameter(57, "Value", aGroupOn);
            builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, value => aGroupOn = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(60, "td");
            // Item category and item filters use int keys. LoadData applies them differently per
            // view: on detail lines in details view, and through an EXISTS test on the bill in
            // summary view.
            builder.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(61);
            builder.AddComponentParameter(62, "Values", aItemGrpIds);
            builder.AddComponentParameter(63, "Name", "cmbITEM_GRP_IDs");
            builder.AddComponentParameter(64, "DataSource", itemGrpList);
            builder.AddComponentParameter(65, "FieldValue", "ID");
            builder.AddComponentParameter(66, "FieldText", "ITEM_GROUP");
            builder.AddComponentParameter(67, "Caption", (string)localizer["Item Category"]);
            builder.AddComponentParameter(68, "Style", "width:100px|width:260px");
            builder.AddComponentParameter(69, "Multiselection", true);
            builder.CloseComponent();
            builder.OpenComponent<ValbemexCombo<int, M_ITEM>>(71);
            builder.AddComponentParameter(72, "Values", aItemIds);
            builder.AddComponentParameter(73, "Name", "cmbITEM_IDs");
            builder.AddComponentParameter(74, "DataSource", itemList);
            builder.AddComponentParameter(75, "FieldValue", "ID");
            builder.AddComponentParameter(76, "FieldText", "ITEM_NAME");
            builder.AddComponentParameter(77, "Caption", (string)localizer["Item"]);
            builder.AddComponentParameter(78, "Style", "width:60px|width:300px");
            builder.AddComponentParameter(79, "Multiselection", true);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        /// <summary>
        /// Grid over detailRows. Its height comes from the browser height measured on first render,
        /// and its grouping comes from aGroup as filled by LoadData.
        /// </summary>
        void BuildReportArea(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridComponent<R_PUR_REG>>(81);
            builder.AddComponentParameter(82, "Name", "rptGrid");
            builder.AddComponentParameter(83, "DataItems", detailRows);
            builder.AddComponentParameter(84, "Columns", detColumns);
            builder.AddComponentParameter(85, "Height", screenHeight.ToString() + "px");
            builder.AddComponentParameter(86, "GroupColumns", aGroup);
            builder.AddComponentParameter(87, "Searching", false);
            builder.AddComponentParameter(88, "FooterVisible", true);
            builder.AddComponentParameter(89, "GVStatus", default(GridViewStatus));
            builder.CloseComponent();
        }
        #endregion
        #region page event
        /// <summary>
        /// Setup runs only on the first render, because the JavaScript calls (stored values,
        /// browser size) cannot run before the component has rendered; later renders do nothing
        /// here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                reportTitle = localizer["Purchase"] + " " + localizer["Register"];
                reportViewAs = new List<string> { localizer["Summary"], localizer["Details"] };
                // Order must match the group codes used in LoadData and RptViewChanged: Book is 1,
                // Date 2, Supplier 3, Area 4, Item 5 and Item Category 6.
                reportGroupBy = new List<string> { localizer["Book"], localizer["Date"], localizer["Supplier"], localizer["Area"], localizer["Item"], localizer["Item Category"] };
                // The report period comes from stored S_DATE and E_DATE values read through
                // JavaScript; the end date is then clamped to today so the range never runs into
                // the future.
                fromDate = (await GetValue("S_DATE", js, "")).toDateTime();
                toDate = (await GetValue("E_DATE", js, "")).toDateTime();
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;
                // Set before the awaits below so a Load click during setup is ignored by
                // LoadData's guard; it is cleared once all columns are built.
                loading = true;
                int[] a = await js.InvokeAsync<int[]>("getBrowserDimension");
                // Reserves fixed room for the page chrome: a 900px-high window gives a 550px grid,
                // and a 1280px-wide window gives a screenWidth of 1260.
                screenHeight = a[0] - 350; screenWidth = a[1] - 20;
                bookList = await _dbAccLst.GetAccList(AccTypes.Book, "", false);
                accList = await _dbAccLst.GetAccList(AccTypes.Sundry_Creditor, "", true);
                List<AccList> x = await _dbAccLst.GetAccList(AccTypes.Sundry_Debtor, "", true);
                accList.AddRange(x);
                itemList = await _dbInvtLst.GetItemList(0, true, "");
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);
                // Reads the purchase tax fields shown on detail lines (D) or on bill totals (M),
                // ordered by SHOW_IN and then INDEX_NO; that order sets the order of the tax
                // columns added below.
                string taxSql = "SELECT AL_CAPTION, DB_FIELD_NAME, SHOW_IN FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'purchase' AND SHOW_IN IN ('D','M') ORDER BY SHOW_IN, INDEX_NO";
                taxSetup = await _db.GetDataAsync<M_TAX_SETUP>(taxSql);
                // The columns are built in five blocks: bill and line columns, D tax columns, line
                // extras and bill totals, M tax columns, then bill trailer fields. Every Name must
                // match a property of R_PUR_REG and a column alias in the LoadData query.
                detColumns.AddRange(new DGColumn[] {
                new DGColumn{Name="TRANS_DATE", Width="100px", Caption=localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.Center, SuppressOn="BILL_ID"},
                new DGColumn{Name="TRANS_CHR", Width="50px", Caption=".", CellAlignment=CellAlignment.Center, SuppressOn="BILL_ID"},
                new DGColumn{Name="TRANS_NO", Width="80px", Caption=localizer["Bill"] + " " + localizer["No."], InputType=inputType.Link, Format="N0", ValueMember="REF_NO_LINK", CellAlignment=CellAlignment.Center, SuppressOn="BILL_ID", FooterText="COUNT"},
                new DGColumn{Name="SUPPLIER", Width="250px", Caption=localizer["Supplier"], SuppressOn="BILL_ID"},
                new DGColumn{Name="SUPPLIER_AREA", Width="100px", Caption=localizer["Area"],SuppressOn="BILL_ID"},
                new DGColumn{Name="DUE_DAYS",Width="70px",Caption=localizer["Due Days"],CellAlignment=CellAlignment.Center},
                new DGColumn{Name="ITEM_CODE", Width="60px", Caption=localizer["Code"], InputType=inputType.Text, Format="N0"},
                new DGColumn{Name="ITEM_NAME", Width="230px", Caption=localizer["Item Name"]},
                new DGColumn{Name="QTY1", Width="80px", Caption=localizer["Piece"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N0", FooterText="SUM"},
                new DGColumn{Name="QTY2", Width="100px", Caption=localizer["Weight"] + "/" + localizer["Meter"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N3", FooterText="SUM"},
                new DGColumn{Name="RATE", Width="110px", Caption=localizer["Rate"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N2"},
                new DGColumn{Name="AMOUNT", Width="110px", Caption=localizer["Amount"] + ".", CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N2", FooterText="SUM"}
                });
                // Adds one line-level amount column per D tax field; a DB_FIELD_NAME of TAX1 would
                // give TAX1_AMT, which matches both a selected PRD column and an R_PUR_REG
                // property.
                foreach (M_TAX_SETUP drTax in taxSetup)
                {
                    if (drTax.SHOW_IN == "D")
                    {
                        detColumns.Add(new DGColumn
                        {
                            Name = drTax.DB_FIELD_NAME + "_AMT", Width = "90px",
                            Caption = localizer[drTax.AL_CAPTION],
                            CellAlignment = CellAlignment.Right, InputType = inputType.Text,
                            Format = "N2", FooterText = "SUM"
                        });
                    }
                }
                detColumns.AddRange(new DGColumn[] {
                new DGColumn{Name="NET_AMOUNT", Width="110px", Caption=localizer["Net Amount"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N2", FooterText="SUM"},
                new DGColumn{Name="ITEM_BATCH_NO", Width="150px", Caption=localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."]},
                new DGColumn{Name="ITEM_SERIAL_NO", Width="100px", Caption=localizer["Item"] + " " + localizer["Serial"] + " " + localizer["No."]},
                new DGColumn{Name="MFG_DATE", Width="100px", Caption=localizer["Mfg.Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.Center},
                new DGColumn{Name="EXP_DATE", Width="100px", Caption=localizer["Exp.Date"], InputType=inputType.Date, Format="dd-MM-yyyy", CellAlignment=CellAlignment.Center},
                new DGColumn{Name="PUR_CHLN_NO", Width="150px", Caption=localizer["Challan"] + " " + localizer["No."]},
                new DGColumn{Name="TOT_QTY1", Width="80px", Caption=localizer["Total"] + " " + localizer["Piece"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N0", FooterText="SUM"},
                new DGColumn{Name="TOT_QTY2", Width="100px", Caption=localizer["Total"] + " " + localizer["Weight"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N3", FooterText="SUM"},
                new DGColumn{Name="AVG_RATE", Width="100px", Caption=localizer["Avg.Rate"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N2"},
                new DGColumn{Name="TOT_AMT", Width="120px", Caption=localizer["Amount"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N0", FooterText="SUM"}
                });
                // Adds one bill-level column per M tax field, named the same way; with
                // DB_FIELD_NAME ADLS1 the column ADLS1_AMT is filled from the pivoted add/less
                // amounts in the query.
                foreach (M_TAX_SETUP drTax in taxSetup)
                {
                    if (drTax.SHOW_IN == "M")
                    {
                        detColumns.Add(new DGColumn
                        {
                            Name = drTax.DB_FIELD_NAME + "_AMT",
                            Width = "90px",
                            Caption = localizer[drTax.AL_CAPTION],
                            CellAlignment = CellAlignment.Right,
                            InputType = inputType.Text,
                            Format = "N2",
                            FooterText = "SUM"
                        });
                    }
                }
                // The BOOK column is hidden because book is the default grouping, so its value is
                // shown in group rows rather than as a column.
                detColumns.AddRange(new DGColumn[] {
                new DGColumn{Name="TOT_NET_AMT", Width="120px", Caption=localizer["Net"] + " " + localizer["Amount"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N0", FooterText="SUM"},
                new DGColumn{Name="PAID_AMOUNT", Width="120px", Caption=localizer["Payment"] + " " + localizer["Amount"], CellAlignment=CellAlignment.Right, InputType=inputType.Text, Format="N0", FooterText="SUM"},
                new DGColumn{Name="PUR_REF_NO", Width="120px", Caption=localizer["Ref. No."], SuppressOn="BILL_ID"},
                new DGColumn{Name="REMARKS", Width="200px", Caption=localizer["Remarks"]},
                new DGColumn{Name="TRANSPORT", Width="200px", Caption=localizer["Transport"]},
                new DGColumn{Name="TRANS_LR_NO", Width="200px", Caption=localizer["LR"]+ " " + localizer["No."]},
                new DGColumn{Name="TRANS_LR_DATE", Width="200px", Caption=localizer["LR"] + " " + localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy"},
                new DGColumn{Name="DRIVER_NAME", Width="200px", Caption=localizer["Driver"]},
                new DGColumn{Name="VEHICLE_NO", Width="150px", Caption=localizer["Vehicle"]},
                new DGColumn{Name="E_BILL_NO", Width="150px", Caption="e-" + localizer["Bill"] + localizer["No."]},
                new DGColumn{Name="E_BILL_DATE", Width="120px", Caption="e-" + localizer["Bill"] + localizer["Date"], InputType=inputType.Date, Format="dd-MM-yyyy"},
                new DGColumn{Name="BOOK", Width="250px", Visible=false, Caption=localizer["Book"], CellAlignment=CellAlignment.Center, SuppressOn="BILL_ID"},});
                // No bill query runs here; the grid stays empty until LoadData is triggered.
                loading = false;
                StateHasChanged();
            }

        }
        /// <summary>
        /// Runs after the grouping checkboxes change; LoadData rebuilds aGroup and the ORDER BY
        /// from the new aGroupOn.
        /// </summary>
        void RptGroupChanged()
        {
            LoadData();
            StateHasChanged();
        }
        /// <summary>
        /// Switches the grid between the line-level columns (details, rptView 2) and the bill-total
        /// columns (summary), then reloads. It returns early until the first-render setup has built
        /// the columns, since GetColumn needs them to exist.
        /// </summary>
        void RptViewChanged()
        {
            if (detColumns.Count < 1) return;
            bool isDetails = rptView == 2;
            reportTitle = localizer["Sales"] + " " + localizer["Register"];
            // With rptView 2 this appends " ( Details ) ", taken from the localized reportViewAs
            // at index 1.
            reportTitle = reportTitle + " ( " + reportViewAs[rptView - 1] + " ) ";
            detColumns.GetColumn("ITEM_CODE").Visible = isDetails;
            detColumns.GetColumn("ITEM_NAME").Visible = isDetails;
            detColumns.GetColumn("QTY1").Visible = isDetails;
            detColumns.GetColumn("QTY2").Visible = isDetails;
            detColumns.GetColumn("RATE").Visible = isDetails;
            detColumns.GetColumn("AMOUNT").Visible = isDetails;
            foreach (M_TAX_SETUP drTax in taxSetup)
            {
                if (drTax.SHOW_IN == "D")
                {
                    detColumns.GetColumn(drTax.DB_FIELD_NAME + "_AMT").Visible = isDetails;
                }
            }
            detColumns.GetColumn("NET_AMOUNT").Visible = isDetails;
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = isDetails;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = isDetails;
            detColumns.GetColumn("MFG_DATE").Visible = isDetails;
            detColumns.GetColumn("EXP_DATE").Visible = isDetails;
            detColumns.GetColumn("PUR_CHLN_NO").Visible = isDetails;
            detColumns.GetColumn("PUR_REF_NO").Visible = !isDetails;
            // Date, supplier and area stay hidden in summary view when they are already a
            // grouping, e.g. aGroupOn { 1, 3 } hides SUPPLIER because the supplier shows in the
            // group header.
            detColumns.GetColumn("TRANS_DATE").Visible = !isDetails && Array.IndexOf(aGroupOn, (byte)2) < 0;
            detColumns.GetColumn("SUPPLIER").Visible = !isDetails && Array.IndexOf(aGroupOn, (byte)3) < 0;
            detColumns.GetColumn("SUPPLIER_AREA").Visible = !isDetails && Array.IndexOf(aGroupOn, (byte)4) < 0;
            detColumns.GetColumn("TOT_QTY1").Visible = !isDetails;
            detColumns.GetColumn("TOT_QTY2").Visible = !isDetails;
            detColumns.GetColumn("AVG_RATE").Visible = !isDetails;
            detColumns.GetColumn("TOT_AMT").Visible = !isDetails;
            foreach (M_TAX_SETUP drTax in taxSetup)
            {
                if (drTax.SHOW_IN == "M")
                {
                    detColumns.GetColumn(drTax.DB_FIELD_NAME + "_AMT").Visible = isDetails;
                }
            }
            detColumns.GetColumn("TOT_NET_AMT").Visible = !isDetails;
            detColumns.GetColumn("PAID_AMOUNT").Visible = !isDetails;
            detColumns.GetColumn("TRANSPORT").Visible = !isDetails;
            detColumns.GetColumn("TRANS_LR_NO").Visible = !isDetails;
            detColumns.GetColumn("TRANS_LR_DATE").Visible = !isDetails;
            detColumns.GetColumn("DRIVER_NAME").Visible = !isDetails;
            detColumns.GetColumn("VEHICLE_NO").Visible = !isDetails;
            detColumns.GetColumn("E_BILL_NO").Visible = !isDetails;
            detColumns.GetColumn("E_BILL_DATE").Visible = !isDetails;
            detColumns.GetColumn("REMARKS").Visible = !isDetails;
            // Reload, because the query itself changes with the view: the detail-line join and the
            // item filters both depend on rptView.
            LoadData();
        }
        /// <summary>
        /// Builds and runs the register query from the current filters and fills detailRows. It
        /// returns without doing anything until setup has finished or while a load is already
        /// running.
        /// </summary>
        async void LoadData()
        {
            if (detColumns.Count < 1 || loading) return;
            loading = true;
            detailRows.Clear();
            // Page title format is "company|report title - (from - to)", with both dates written
            // as dd-MM-yyyy.
            pageTitle = await GetValue("CMP_NAME", js, "") + "|";
            pageTitle = pageTitle + reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
            string groupOnText = "";
            aGroup.Clear();
            // Resets the five columns that a grouping can hide, so a grouping removed since the
            // last load shows its column again.
            detColumns.GetColumn("TRANS_DATE").Visible = true;
            detColumns.GetColumn("SUPPLIER").Visible = true;
            detColumns.GetColumn("SUPPLIER_AREA").Visible = true;
            detColumns.GetColumn("ITEM_CODE").Visible = true;
            detColumns.GetColumn("ITEM_NAME").Visible = true;
            // Each checked position adds a group and a sort key in the order the positions appear.
            // groupOnText ends with a comma so it can come right before the fixed sort keys, e.g.
            // { 1, 2 } gives ORDER BY BOOK,TRANS_DATE, PR.TRANS_NO, PR.ID. Each position must
            // appear only once, because Dictionary.Add throws on a repeated key.
            foreach (byte rb in aGroupOn)
            {
                if (rb == 1)
                {
                    aGroup.Add("BOOK", "BOOK");
                    groupOnText += "BOOK,";
                }
                else if (rb == 2)
                {
                    aGroup.Add("TRANS_DATE", "TRANS_DATE");
                    detColumns.GetColumn("TRANS_DATE").Visible = false;
                    groupOnText += "TRANS_DATE,";
                }
                else if (rb == 3)
                {
                    aGroup.Add("SUPPLIER", "SUPPLIER");
                    detColumns.GetColumn("SUPPLIER").Visible = false;
                    groupOnText += "SUPPLIER,";
                }
                else if (rb == 4)
                {
                    aGroup.Add("SUPPLIER_AREA", "SUPPLIER_AREA");
                    detColumns.GetColumn("SUPPLIER_AREA").Visible = false;
                    groupOnText += "SUPPLIER_AREA,";
                }
                else if (rb == 5)
                {
                    // Groups by item but shows both code and name in the group header, so only the
                    // name column is hidden.
                    aGroup.Add("ITEM_NAME", "ITEM_CODE,ITEM_NAME");
                    detColumns.GetColumn("ITEM_NAME").Visible = false;
                    groupOnText += "ITEM_NAME,";
                }
                else if (rb == 6)
                {
                    aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
                    groupOnText += "ITEM_GROUP,";
                }
            }
            // Every clause starts with " AND " so it can follow PR.IS_OPEN = 0 in the query; the
            // base clause limits rows to purchase bill vouchers (PRBL).
            string sql; string where = " AND PR.VOU_TYPE = 'PRBL'";
            if (aBookIds.Count > 0) where += " AND PR.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
            // Matches the account the query displays as supplier: the delivery account when one is
            // set, otherwise the bill's supplier.
            if (aAccIds.Count > 0) where += " AND ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) IN (" + string.Join(',', aAccIds) + ")";
            // In details view the filter drops non-matching lines. In summary view there are no
            // line rows, so a bill is kept whole when any of its lines has one of the chosen
            // items.
            if (aItemIds.Count > 0) where += rptView == 2 ? " AND PRD.ITEM_ID IN (" + string.Join(',', aItemIds) + ")" : " AND EXISTS (SELECT 1 FROM @YEAR.T_PUR_BILL_DET XD WHERE XD.PUR_BILL_ID = PR.ID AND XD.ITEM_ID IN (" + string.Join(',', aItemIds) + "))";
            if (aItemGrpIds.Count > 0) where += rptView == 2 ? " AND PRD.ITEM_GRP_ID IN (" + string.Join(',', aItemGrpIds) + ")" : " AND EXISTS (SELECT 1 FROM @YEAR.T_PUR_BILL_DET XG WHERE XG.PUR_BILL_ID = PR.ID AND XG.ITEM_GRP_ID IN (" + string.Join(',', aItemGrpIds) + "))";
            // The date filter is skipped when fromDate's year is 2000 or earlier, e.g.
            // DateTime.MinValue (year 1), so an unset start date returns all dates.
            if (fromDate.Year > 2000) where += " AND PR.TRANS_DATE BETWEEN " + fromDate.toSql("D", true) + " AND " + toDate.toSql("D", true);
            // The detail join includes the condition "{rptView} = 2". In summary view it becomes
            // "1 = 2", which matches no line rows, so each bill gives one row with empty item
            // fields; in details view each line gives its own row.
            sql = @$"SELECT PR.TRANS_DATE, PR.TRANS_CHR, PR.TRANS_NO, PR.PUR_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS SUPPLIER, CAR.AREA_NAME SUPPLIER_AREA, PR.DUE_DAYS, 
 PR.TOT_QTY1, PR.TOT_QTY2, PR.TOT_QTY3, PR.AVG_RATE, PR.TOT_AMT, PR.TOT_ADD, PR.TOT_LESS, PR.TOT_TAX1, PR.TOT_TAX2, PR.TOT_TAX3, PR.TOT_TAX4, PR.TOT_TAX5, PR.TOT_NET_AMT, PR.RCVD_AMOUNT AS PAID_AMOUNT, 
 ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, PRD.QTY1, PRD.QTY2, PRD.QTY3, PRD.RATE, UOM.U_NAME AS RATE_ON, PRD.AMOUNT, 
 PRD.ADD_AMT, PRD.LESS_AMT, PRD.TAX1_AMT, PRD.TAX2_AMT, PRD.TAX3_AMT, PRD.TAX4_AMT, PRD.TAX5_AMT, PRD.NET_AMOUNT, RO.*, 
 PRD.ITEM_BATCH_NO, PRD.ITEM_SERIAL_NO, PRD.MFG_DATE, PRD.EXP_DATE, PRD.PUR_ORDR_NO, PRD.PUR_CHLN_NO, PR.TRANS_LR_NO, PR.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, PR.DRIVER_NAME, PR.VEHICLE_NO, 
 PR.E_BILL_NO, PR.E_BILL_DATE, PR.REMARKS, PR.ID AS BILL_ID, 'purchase?entryid=' + RTRIM(PR.ID) AS REF_NO_LINK 
 FROM @YEAR.T_PUR_BILL PR 
 LEFT JOIN @YEAR.T_PUR_BILL_DET PRD ON PR.ID = PRD.PUR_BILL_ID AND {rptView} = 2 
 LEFT JOIN @YEAR.M_ACCOUNT BK ON PR.BOOK_ID = BK.ID 
 LEFT JOIN @YEAR.M_ACCOUNT CS ON ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) = CS.ID 
 LEFT JOIN @YEAR.M_AREA CAR ON CS.AREA_ID = CAR.ID 
 LEFT JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID 
 LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID 
 LEFT JOIN @YEAR.M_UOM UOM ON PRD.RATE_ON = UOM.ID 
 LEFT JOIN @YEAR.M_ACCOUNT TRN ON PR.TRANSPORT_ID = TRN.ID 
 OUTER APPLY (
    SELECT PT.ADLS1_AMT, PT.ADLS2_AMT, PT.ADLS3_AMT, PT.ADLS4_AMT, PT.ADLS5_AMT FROM (
    	SELECT 'ADLS' + RTRIM(XAL.SR_NO) + '_AMT' ADLS, CAST(RTRIM(ISNULL(XAL.AL_TYPE,'+')) + RTRIM(XAL.AL_AMT) AS decimal(8,2)) ADLS_AMT
    	FROM @YEAR.T_PUR_BILL_DET_AL XAL  WHERE XAL.PUR_BILL_ID = PR.ID     ) ER 	
        PIVOT (
    		SUM([ADLS_AMT]) FOR [ADLS] IN (ADLS1_AMT, ADLS2_AMT, ADLS3_AMT, ADLS4_AMT, ADLS5_AMT)
    ) AS PT ) RO
 WHERE PR.IS_OPEN = 0 {where} ORDER BY {groupOnText} PR.TRANS_NO, PR.ID";
            // Replaces the list instead of filling the one cleared above, so the grid receives a
            // new DataItems reference on the next render.
            detailRows = await _db.GetDataAsync<R_PUR_REG>(sql);
            if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
            {
                // Average rate = sum of NET_AMOUNT / sum of QTY2. For example, 1000 / 40 shows
                // 25.00. It is skipped when the quantity sum is 0, to avoid dividing by zero.
                if (detailRows.Sum(x => x.QTY2).toDecimal() != 0) detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal() / detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
            }
            // Cleared only after the query and footer work finish, so another load can start only
            // once this one has completed.
            loading = false;
            StateHasChanged();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Empties the component's lists and group map on disposal; no injected service is released
        /// here.
        /// </summary>
        void IDisposable.Dispose()
        {
            detColumns.Clear();
            detailRows.Clear();
            bookList.Clear();
            accList.Clear();
            itemList.Clear();
            itemGrpList.Clear();
            aItemIds.Clear();
            aItemGrpIds.Clear();
            aBookIds.Clear();
            aAccIds.Clear();
            aGroup.Clear();
            reportViewAs.Clear();
            GC.SuppressFinalize(this);
        }
        #endregion
        #region local class
        /// <summary>
        /// One grid row as returned by the LoadData query. Property names match the SQL column
        /// aliases, and the grid's column names refer to them. Line-level fields stay empty in
        /// summary view, where no detail join takes place.
        /// </summary>
        class R_PUR_REG
        {
            public int BILL_ID { get; set; }
            public string TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }
            public string PUR_REF_NO { get; set; }
            public string BOOK { get; set; }
            public string SUPPLIER { get; set; }
            public string SUPPLIER_AREA { get; set; }
            public short DUE_DAYS { get; set; }
            public string REMARKS { get; set; }
            public decimal TOT_QTY1 { get; set; }
            public decimal TOT_QTY2 { get; set; }
            public decimal AVG_RATE { get; set; }
            public decimal TOT_AMT { get; set; }
            public decimal TOT_ADD { get; set; }
            public decimal TOT_LESS { get; set; }
            public decimal TOT_TAX1 { get; set; }
            public decimal TOT_TAX2 { get; set; }
            public decimal TOT_TAX3 { get; set; }
            public decimal TOT_TAX4 { get; set; }
            public decimal TOT_TAX5 { get; set; }
            public decimal TOT_NET_AMT { get; set; }
            public decimal PAID_AMOUNT { get; set; }
            public string TRANSPORT { get; set; }
            public string TRANS_LR_NO { get; set; }
            public DateTime TRANS_LR_DATE { get; set; }
            public string DRIVER_NAME { get; set; }
            public string VEHICLE_NO { get; set; }
            public string E_BILL_NO { get; set; }
            public DateTime E_BILL_DATE { get; set; }
            public string PUR_ORDR_NO { get; set; }
            public string PUR_CHLN_NO { get; set; }
            public string ITEM_GROUP { get; set; }
            public string ITEM_CODE { get; set; }
            public string ITEM_NAME { get; set; }
            public decimal QTY1 { get; set; }
            public decimal QTY2 { get; set; }
            public decimal QTY3 { get; set; }
            public decimal RATE { get; set; }
            public string RATE_ON { get; set; }
            public decimal AMOUNT { get; set; }
            public string ITEM_BATCH_NO { get; set; }
            public string ITEM_SERIAL_NO { get; set; }
            public DateTime MFG_DATE { get; set; }
            public DateTime EXP_DATE { get; set; }
            public decimal ADD_AMT { get; set; }
            public decimal LESS_AMT { get; set; }
            public decimal TAX1_AMT { get; set; }
            public decimal TAX2_AMT { get; set; }
            public decimal TAX3_AMT { get; set; }
            public decimal TAX4_AMT { get; set; }
            public decimal TAX5_AMT { get; set; }
            /// <summary>
            /// Filled from the OUTER APPLY pivot in the query, one property per add/less serial
            /// number 1 to 5.
            /// </summary>
            public decimal ADLS1_AMT { get; set; }
            public decimal ADLS2_AMT { get; set; }
            public decimal ADLS3_AMT { get; set; }
            public decimal ADLS4_AMT { get; set; }
            public decimal ADLS5_AMT { get; set; }
            public decimal NET_AMOUNT { get; set; }
            public string SAL_ORDR_NO { get; set; }
            public string SAL_CHLN_NO { get; set; }
            /// <summary>
            /// Relative link target for the bill number column, e.g. "purchase?entryid=42" for bill
            /// ID 42.
            /// </summary>
            public string REF_NO_LINK { get; set; }
        }
        #endregion
    }

}
