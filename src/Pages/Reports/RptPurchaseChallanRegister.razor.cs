/*
 * Renders a purchase challan register as a Blazor component: filters for book, supplier, date
 * range, view, item category and item sit above a read-only grid. On first render it reads the
 * saved start and end dates and the browser size through JavaScript. It then loads the lookup
 * lists, builds the grid columns and calls RptViewChanged, which starts LoadData and sets which
 * columns the chosen view shows. LoadData turns the selected filters into a SQL condition and runs
 * one query over challans with IS_OPEN 0. It then zeroes repeated challan totals so the footer
 * sums count each challan once, and sets an average-rate footer. The filter lists, rptView, the
 * grouping map and the column list are fields shared by these methods and the render tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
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
    [Route("/purchlnregister")]
    public partial class RptPurChlnRegister : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        [Inject] private Model.IInventory_Services _dbInvtLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        /// <summary>
        /// Set while a query is running and passed to the report shell as its Loading parameter.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Built by LoadData as the company name, a bar, the report title and the date range.
        /// </summary>
        private string pageTitle { get; set; }
        /// <summary>
        /// Selected view. The value 2 joins challan lines and shows per-line columns; any other
        /// value gives one row per challan with its totals. The component starts in view 2.
        /// </summary>
        private byte rptView = 2;

        /// <summary>
        /// Grid height and width in pixels. They stay 0 until the first render reads the browser
        /// size.
        /// </summary>
        private int screenHeight = 0;
        private int screenWidth = 0;
        private string reportTitle { get; set; } = "";
        /// <summary>
        /// Filled once on first render. RptViewChanged and LoadData look up entries by name, so
        /// every name they use must exist here.
        /// </summary>
        private List<DGColumn> detColumns = new List<DGColumn>();
        private List<R_PUR_REG> detailRows = new List<R_PUR_REG>();
        private List<AccList> bookList = new List<AccList>();
        private List<AccList> accList = new List<AccList>();
        private List<M_ITEM> itemList = new List<M_ITEM>();
        private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        /// <summary>
        /// Selected IDs from the multi-select combos. They are passed as Values with no change
        /// callback, and LoadData builds its IN lists from them. An empty list means that filter is
        /// not applied.
        /// </summary>
        List<int> aItemIds = new List<int>();
        List<int> aItemGrpIds = new List<int>();
        List<short> aBookIds = new List<short>();
        List<short> aAccIds = new List<short>();
        /// <summary>
        /// Grouping passed to the grid, rebuilt by RptViewChanged each time the view changes.
        /// </summary>
        Dictionary<string, string> aGroup = new Dictionary<string, string>();
        /// <summary>
        /// Holds English captions until the first render replaces them with localized ones.
        /// </summary>
        List<string> reportViewAs = new List<string>() { "Summary", "Details" };
        private DateTime fromDate = DateTime.Now;
        private DateTime toDate = DateTime.Now;


        /// <summary>
        /// Builds the render tree by hand. Blazor diffs by these sequence numbers, so each call
        /// keeps a fixed, increasing number. A new element needs its own number, not a reused one.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            #region Report

            __builder.OpenComponent<ValbemexReport>(0);
            __builder.AddComponentParameter(1, "ReportTitle", reportTitle);
            __builder.AddComponentParameter(2, "PageTitle", pageTitle);
            __builder.AddComponentParameter(3, "Loading", loading);
            // The load button reruns LoadData with whatever filters are selected at that moment.
            __builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
            __builder.AddAttribute(5, "FilterArea", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(6, "table");
                    __builder2.OpenElement(7, "tr");

                        __builder2.OpenElement(8, "td");
                            __builder2.OpenComponent<ValbemexCombo<short, AccList>>(9);
                            // Values receives the list object itself, so LoadData later reads the
                            // selection from aBookIds.
                            __builder2.AddComponentParameter(10, "Values", aBookIds);
                            __builder2.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
                            __builder2.AddComponentParameter(12, "DataSource", bookList);
                            __builder2.AddComponentParameter(13, "FieldValue", "ID");
                            __builder2.AddComponentParameter(14, "FieldText", "ACC_NAME");
                            __builder2.AddComponentParameter(15, "Caption", localizer["Book"].Value);
                            // The Style string holds two widths split by a bar, presumably caption
                            // and input, in the form the other combos use.
                            __builder2.AddComponentParameter(16, "Style", "width:110px|width:400px");
                            __builder2.AddComponentParameter(17, "Multiselection", true);
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(18, "\r\n                    ");
                            __builder2.OpenComponent<ValbemexCombo<short, AccList>>(19);
                            __builder2.AddComponentParameter(20, "Values", aAccIds);
                            __builder2.AddComponentParameter(21, "Name", "cmbACC_IDs");
                            __builder2.AddComponentParameter(22, "DataSource", accList);
                            __builder2.AddComponentParameter(23, "FieldValue", "ID");
                            __builder2.AddComponentParameter(24, "FieldText", "ACC_NAME");
                            __builder2.AddComponentParameter(25, "Caption", localizer["Supplier"].Value);
                            __builder2.AddComponentParameter(26, "Style", "width:110px|width:400px");
                            __builder2.AddComponentParameter(27, "Multiselection", true);
                            __builder2.CloseComponent();

                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(28, "\r\n                ");
                        __builder2.OpenElement(29, "td");
                            __builder2.OpenComponent<ValbemexDate_From_To>(30);
                            __builder2.AddComponentParameter(31, "Type", inputType.Date);
                            __builder2.AddComponentParameter(32, "Name", "txtInftDate");
                            __builder2.AddComponentParameter(33, "Caption", localizer["Date"].Value);
                            __builder2.AddComponentParameter(34, "ToCaption", localizer["To"].Value);
                            __builder2.AddComponentParameter(35, "Style", "width:70px|width:120px|width:40px|width:120px");
                            // Two-way binding: Value and ToValue push the dates in, and the change
                            // callbacks write the edited dates back to fromDate and toDate.
                            __builder2.AddComponentParameter(36, "Value", fromDate);
                            __builder2.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create(this, (DateTime __value) => fromDate = __value));
                            __builder2.AddComponentParameter(38, "ToValue", toDate);
                            __builder2.AddComponentParameter(39, "ToValueChanged", EventCallback.Factory.Create(this, (DateTime __value) => toDate = __value));
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(40, "\r\n                    ");
                            __builder2.OpenComponent<ValbemexRadioB>(41);
                            __builder2.AddComponentParameter(42, "Name", "rptView");
                            __builder2.AddComponentParameter(43, "Caption", localizer["View"].Value);
                            __builder2.AddComponentParameter(44, "Values", reportViewAs);
                            // ItemChanged reruns RptViewChanged, which reloads the data and
                            // switches the visible columns. ValueChanged stores the chosen byte in
                            // rptView.
                            __builder2.AddComponentParameter(45, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
                            __builder2.AddComponentParameter(46, "Style", "width:70px|width:280px");
                            __builder2.AddComponentParameter(47, "Value", rptView);
                            __builder2.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<byte>(this, (__value) => rptView = __value));
                            __builder2.CloseComponent();

                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(49, "\r\n                ");
                        __builder2.OpenElement(50, "td");
                            __builder2.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(51);
                            __builder2.AddComponentParameter(52, "Values", aItemGrpIds);
                            __builder2.AddComponentParameter(53, "Name", "cmbITEM_GRP_IDs");
                            __builder2.AddComponentParameter(54, "DataSource", itemGrpList);
                            __builder2.AddComponentParameter(55, "FieldValue", "ID");
                            __builder2.AddComponentParameter(56, "FieldText", "ITEM_GROUP");
                            __builder2.AddComponentParameter(57, "Caption", localizer["Item Category"].Value);
                            __builder2.AddComponentParameter(58, "Style", "width:120px|width:260px");
                            __builder2.AddComponentParameter(59, "Multiselection", true);
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(60, "\r\n                    ");
                            __builder2.OpenComponent<ValbemexCombo<int, M_ITEM>>(61);
                            // Selected item IDs become either a direct filter on the joined line
                            // rows or a subquery, depending on the view.
                            __builder2.AddComponentParameter(62, "Values", aItemIds);
                            __builder2.AddComponentParameter(63, "Name", "cmbITEM_IDs");
                            __builder2.AddComponentParameter(64, "DataSource", itemList);
                            __builder2.AddComponentParameter(65, "FieldValue", "ID");
                            __builder2.AddComponentParameter(66, "FieldText", "ITEM_NAME");
                            __builder2.AddComponentParameter(67, "Caption", localizer["Item"].Value);
                            __builder2.AddComponentParameter(68, "Style", "width:70px|width:310px");
                            __builder2.AddComponentParameter(69, "Multiselection", true);
                            __builder2.CloseComponent();
                        __builder2.CloseElement();
                    __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(70, "ReportArea", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<DataGridComponent<R_PUR_REG>>(71);
                __builder2.AddComponentParameter(72, "Name", "rptGrid");
                __builder2.AddComponentParameter(73, "DataItems", detailRows);
                __builder2.AddComponentParameter(74, "Columns", detColumns);
                // The grid size comes from the browser size read on first render. For example, a
                // screenHeight of 550 is passed as "550px"; before that render it is "0px".
                __builder2.AddComponentParameter(75, "Height", screenHeight.ToString() + "px");
                __builder2.AddComponentParameter(76, "Width", screenWidth.ToString() + "px");
                // The grid groups rows by the keys in aGroup, which RptViewChanged sets.
                __builder2.AddComponentParameter(77, "GroupColumns", aGroup);
                __builder2.AddComponentParameter(78, "Searching", false);
                __builder2.AddComponentParameter(79, "FooterVisible", true);
                __builder2.AddComponentParameter(80, "GVStatus", GridViewStatus.ReadOnly);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();

            #endregion

        }
        /// <summary>
        /// All setup runs here on the first render only, because JavaScript interop is available
        /// once the component has rendered. Later renders do nothing in this method.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Localized pieces joined with spaces. LocalizedString converts to string in the
                // concatenation.
                reportTitle = localizer["Purchase"] + " " + localizer["Challan"] + " " + localizer["Register"];

                reportViewAs = new List<string>() { localizer["Summary"], localizer["Details"] };
                // The start and end dates are read by key through the JavaScript runtime, with an
                // empty default. The text is then converted by AllExtension.toDateTime.
                string sValue = await Common.GetValue("S_DATE", js, "");
                fromDate = AllExtension.toDateTime(sValue);
                sValue = await Common.GetValue("E_DATE", js, "");
                toDate = AllExtension.toDateTime(sValue);
                // The end date never goes past today. For example, a stored end date later in the
                // year is cut back to today's date.
                if (toDate > DateTime.Now.Date) toDate = DateTime.Now.Date;

                loading = true;
                // The first element is taken as the height and the second as the width. For
                // example, 900 and 1600 give a grid of 550 by 1580 pixels, leaving room for the
                // filter area and margins.
                int[] aWH = await js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = (aWH[0] - 350);
                screenWidth = (aWH[1] - 20);

                // Books are cash and bank accounts. The supplier combo lists sundry creditors
                // followed by ledger accounts.
                bookList = await _dbAccLst.GetAccList(AccTypes.CashBank, "", false);
                accList = await _dbAccLst.GetAccList(AccTypes.SundryCreditors, "", true);
                List<AccList> aLedgers = await _dbAccLst.GetAccList(AccTypes.Ledgers, "", true);
                accList.AddRange(aLedgers);

                itemList = await _dbInvtLst.GetItemList(0, true);
                itemGrpList = await _dbInvtLst.GetItemGroupList(true);

                // Columns carrying SuppressOn CHLN_ID hold challan-level values, such as date,
                // number and supplier. Per-line columns do not carry it. Visibility per view is
                // set later by RptViewChanged. TRANS_NO is a hyperlink whose target is the
                // REF_NO_LINK value built in the query.
                detColumns.AddRange(new[]{
                    new DGColumn() { Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center, SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "TRANS_CHR", Width = "50px", Caption = ".", CellAlignment = CellAlignment.Center, SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "TRANS_NO", Width = "80px", Caption = localizer["Challan"]+" "+localizer["No."], InputType = inputType.HyperLink, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Center, SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "SUPPLIER", Width = "250px", Caption = localizer["Supplier"], SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "SUPPLIER_AREA", Width = "100px", Caption = localizer["Area"], SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "ITEM_CODE", Width = "60px", Caption = localizer["Code"],
                        InputType = inputType.Numeric, Format = "N0" },
                        new DGColumn() { Name = "ITEM_NAME", Width = "230px", Caption = localizer["Item Name"]
                    },
                    new DGColumn() { Name = "QTY1", Width = "80px", Caption = localizer["Piece"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "QTY2", Width = "100px", Caption = localizer["Weight"]+"/"+localizer["Meter"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N3", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2"
                    },
                    new DGColumn() { Name = "AMOUNT", Width = "110px", Caption = localizer["Amount"]+".", CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "LESS_AMT", Width = "90px", Caption = localizer["Less"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TAX1_AMT", Width = "90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TAX2_AMT", Width = "90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "NET_AMOUNT", Width = "110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "ITEM_BATCH_NO", Width = "150px", Caption = localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."]
                    },
                    new DGColumn() { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = localizer["Item"]+" "+localizer["Serial"]+" "+localizer["No."]
                    },
                    new DGColumn() { Name = "MFG_DATE", Width = "100px", Caption = localizer["Mfg.Date"], InputType = inputType.Date, Format = "dd-MM-yyyy",
                        CellAlignment = CellAlignment.Center
                    },
                    new DGColumn() { Name = "EXP_DATE", Width = "100px", Caption = localizer["Exp.Date"], InputType = inputType.Date, Format = "dd-MM-yyyy",
                        CellAlignment = CellAlignment.Center
                    },
                    new DGColumn() { Name = "TOT_QTY1", Width = "80px", Caption = localizer["Total"]+" "+localizer["Piece"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TOT_QTY2", Width = "100px", Caption = localizer["Total"]+" "+localizer["Weight"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N3", FooterText = "SUM"
                        },
                    new DGColumn() { Name = "TOT_AMT", Width = "120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TOT_LESS", Width = "100px", Caption = localizer["Total"]+" "+localizer["Less"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TOT_TAX1", Width = "100px", Caption = localizer["Total"]+" "+localizer["SGST"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TOT_TAX2", Width = "100px", Caption = localizer["Total"]+" "+localizer["CGST"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N2", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "TOT_NET_AMT", Width = "120px", Caption = localizer["Net"]+" "+localizer["Amount"], CellAlignment = CellAlignment.Right,
                        InputType = inputType.Numeric, Format = "N0", FooterText = "SUM"
                    },
                    new DGColumn() { Name = "CHLN_REF_NO", Width = "120px", Caption = localizer["Ref. No."], SuppressOn = "CHLN_ID" },
                    new DGColumn() { Name = "REMARKS", Width = "200px", Caption = localizer["Remarks"] },

                    new DGColumn() { Name = "TRANSPORT", Width = "200px", Caption = localizer["Transport"] },
                    new DGColumn() { Name = "TRANS_LR_NO", Width = "200px", Caption = localizer["LR"]+" "+localizer["No."] },
                    new DGColumn() { Name = "TRANS_LR_DATE", Width = "200px", Caption = localizer["LR"]+" "+localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy" },
                    new DGColumn() { Name = "DRIVER_NAME", Width = "200px", Caption = localizer["Driver"] },
                    new DGColumn() { Name = "VEHICLE_NO", Width = "150px", Caption = localizer["Vehicle"] },
                    new DGColumn() { Name = "E_BILL_NO", Width = "150px", Caption = "e-"+localizer["Bill"] + localizer["No."] },
                    new DGColumn() { Name = "E_BILL_DATE", Width = "120px", Caption = "e-"+localizer["Bill"] + localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy" },
               });

                // This must come after the columns are added, because RptViewChanged returns early
                // on an empty column list. It also starts the first load. LoadData returns at its
                // first await, so the lines below run before its query finishes. LoadData calls
                // StateHasChanged itself when the rows arrive.
                RptViewChanged();
                loading = false;

                StateHasChanged();
            }
        }

        /// <summary>
        /// Reloads the data and then shows one set of columns for view 2 and the other set for any
        /// other view. The two sets are complementary: view 2 shows item, quantity, rate, line
        /// amounts, batch, serial and the manufacturing and expiry dates. Other views show challan
        /// date, reference, supplier, area, the TOT_ totals, transport details, e-bill and remarks.
        /// TRANS_CHR and TRANS_NO are never toggled here, so they show in both views.
        /// </summary>
        private void RptViewChanged()
        {
            // Before the first render has built the columns there is nothing to toggle, and no
            // data is loaded.
            if (detColumns.Count < 1)
                return;

            // LoadData runs synchronously only up to its first await. The visibility changes below
            // are made while the query is still pending.
            LoadData();
            bool bFlat = rptView == 2;
            detColumns.GetColumn("ITEM_CODE").Visible = bFlat;
            detColumns.GetColumn("ITEM_NAME").Visible = bFlat;
            detColumns.GetColumn("QTY1").Visible = bFlat;
            detColumns.GetColumn("QTY2").Visible = bFlat;
            detColumns.GetColumn("RATE").Visible = bFlat;
            detColumns.GetColumn("AMOUNT").Visible = bFlat;
            detColumns.GetColumn("LESS_AMT").Visible = bFlat;
            detColumns.GetColumn("TAX1_AMT").Visible = bFlat;
            detColumns.GetColumn("TAX2_AMT").Visible = bFlat;
            detColumns.GetColumn("NET_AMOUNT").Visible = bFlat;
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = bFlat;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = bFlat;
            detColumns.GetColumn("MFG_DATE").Visible = bFlat;
            detColumns.GetColumn("EXP_DATE").Visible = bFlat;

            detColumns.GetColumn("TRANS_DATE").Visible = !bFlat;
            detColumns.GetColumn("CHLN_REF_NO").Visible = !bFlat;
            detColumns.GetColumn("SUPPLIER").Visible = !bFlat;
            detColumns.GetColumn("SUPPLIER_AREA").Visible = !bFlat;
            detColumns.GetColumn("TOT_QTY1").Visible = !bFlat;
            detColumns.GetColumn("TOT_QTY2").Visible = !bFlat;
            detColumns.GetColumn("TOT_AMT").Visible = !bFlat;
            detColumns.GetColumn("TOT_LESS").Visible = !bFlat;
            detColumns.GetColumn("TOT_TAX1").Visible = !bFlat;
            detColumns.GetColumn("TOT_TAX2").Visible = !bFlat;
            detColumns.GetColumn("TOT_NET_AMT").Visible = !bFlat;

            detColumns.GetColumn("TRANSPORT").Visible = !bFlat;
            detColumns.GetColumn("TRANS_LR_NO").Visible = !bFlat;
            detColumns.GetColumn("TRANS_LR_DATE").Visible = !bFlat;
            detColumns.GetColumn("DRIVER_NAME").Visible = !bFlat;
            detColumns.GetColumn("VEHICLE_NO").Visible = !bFlat;
            detColumns.GetColumn("E_BILL_NO").Visible = !bFlat;
            detColumns.GetColumn("E_BILL_DATE").Visible = !bFlat;
            detColumns.GetColumn("REMARKS").Visible = !bFlat;

            // Rows are always grouped by book. View 2 also groups the lines of each challan under
            // CHLN_ID, with supplier, date and reference as the value passed to the grid with that
            // key.
            aGroup.Clear();
            aGroup.Add("BOOK", "BOOK");
            if (rptView == 2)
                aGroup.Add("CHLN_ID", "SUPPLIER,TRANS_DATE,CHLN_REF_NO");
}
        /// <summary>
        /// Builds the WHERE conditions from the filter fields, runs the register query, and
        /// post-processes the rows for footer totals. It is async void, so callers do not wait for
        /// it; the grid updates through the StateHasChanged calls inside it.
        /// </summary>
        private async void LoadData()
        {
            loading = true;

            // The old rows are cleared and a render is forced before the query, so the grid
            // empties and the loading flag shows while data is fetched.
            detailRows.Clear();
            pageTitle = await Common.GetValue("CMP_NAME", js, "");
            // For example, company "Acme" gives "Acme|Purchase Challan Register - (dd-MM-yyyy -
            // dd-MM-yyyy)" with the two filter dates filled in.
            pageTitle += "|"+reportTitle+ $@" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";

            StateHasChanged();
            string sCondition = "";
            if (aBookIds.Count > 0)
            {
                // IDs are numeric, so joining them with commas gives a valid list. For example,
                // books 3 and 4 give " AND PR.BOOK_ID IN (3,4)".
                sCondition += " AND PR.BOOK_ID IN (" + string.Join(',', aBookIds) + ")";
            }
            if (aAccIds.Count > 0)
            {
                // The delivery account is used when present, otherwise the supplier. This is the
                // same expression the CS join uses, so the filter matches the supplier name shown.
                sCondition += " AND ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) IN (" + string.Join(',', aAccIds) + ")";
            }
            // In Summary the lines are not joined, so the item filters test the challan's lines.
            string detIn = rptView == 2 ? " AND {0} IN ({1})" : " AND PR.ID IN (SELECT PRD.PUR_CHLN_ID FROM @YEAR.T_PUR_CHLN_DET PRD JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID WHERE {0} IN ({1}))";
            if (aItemIds.Count > 0)
            {
                // For example, items 5 and 9 in view 2 give " AND PRD.ITEM_ID IN (5,9)", which
                // keeps only those lines. In the other view the subquery keeps whole challans that
                // contain any of those items.
                sCondition += string.Format(detIn, "PRD.ITEM_ID", string.Join(',', aItemIds));
            }
            if (aItemGrpIds.Count > 0)
            {
                // Category filtering tests IT.GROUP_ID, the item's group, in the same two forms as
                // the item filter.
                sCondition += string.Format(detIn, "IT.GROUP_ID", string.Join(',', aItemGrpIds));
            }
            // The date condition is added only when the start date's year is after 2000. Otherwise
            // neither date limits the result. BETWEEN includes both end dates.
            if (fromDate.Year > 2000)
            {
                sCondition += " AND PR.TRANS_DATE BETWEEN " + fromDate.toSql() + " AND " + toDate.toSql();
            }

            // The detail join carries the condition "{rptView} = 2", with the view number written
            // into the SQL. In any other view the join matches no line, so each challan appears
            // once with null line columns. The ORDER BY puts rows of the same book, date and
            // number next to each other, which the loop below depends on. REF_NO_LINK builds the
            // challan page link from the trimmed ID.
            string sDBMain = @"SELECT PR.TRANS_DATE, PR.TRANS_CHR, PR.TRANS_NO, PR.CHLN_REF_NO, BK.ACC_NAME AS BOOK,
                CS.ACC_NAME AS SUPPLIER, CAR.AREA_NAME SUPPLIER_AREA, PR.DUE_DAYS, PR.REMARKS, 
                PR.TOT_QTY1, PR.TOT_QTY2, PR.TOT_QTY3, PR.TOT_AMT, PR.TOT_ADD, PR.TOT_LESS, PR.TOT_TAX1, PR.TOT_TAX2, PR.TOT_TAX3, PR.TOT_TAX4, PR.TOT_TAX5, PR.TOT_NET_AMT, 
                ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, PRD.QTY1, PRD.QTY2, PRD.QTY3, PRD.RATE, UOM.U_NAME AS RATE_ON, PRD.AMOUNT, 
                PRD.ADD_AMT, PRD.LESS_AMT, PRD.TAX1_AMT, PRD.TAX2_AMT, PRD.TAX3_AMT, PRD.TAX4_AMT, PRD.TAX5_AMT, PRD.NET_AMOUNT, 
                PRD.ITEM_BATCH_NO, PRD.ITEM_SERIAL_NO, PRD.MFG_DATE, PRD.EXP_DATE, PRD.IS_ACTIVE, PRD.PUR_ORDR_NO,
                PR.TRANS_LR_NO, PR.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, PR.DRIVER_NAME, PR.VEHICLE_NO, 
                PR.E_BILL_NO, PR.E_BILL_DATE, PR.ID AS CHLN_ID, 'purchasechallan?entryid=' + RTRIM(PR.ID) AS REF_NO_LINK " +
                $" FROM @YEAR.T_PUR_CHLN PR "+
                $" LEFT JOIN @YEAR.T_PUR_CHLN_DET PRD ON PR.ID = PRD.PUR_CHLN_ID AND {rptView} = 2 "+
                @" LEFT JOIN @YEAR.M_ACCOUNT BK ON PR.BOOK_ID = BK.ID 
                LEFT JOIN @YEAR.M_ACCOUNT CS ON ISNULL(PR.DELIVERY_ID, PR.SUPPLIER_ID) = CS.ID 
                LEFT JOIN @YEAR.M_AREA CAR ON CS.AREA_ID = CAR.ID 
                LEFT JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID 
                LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID 
                LEFT JOIN @YEAR.M_UOM UOM ON PRD.RATE_ON = UOM.ID 
                LEFT JOIN @YEAR.M_ACCOUNT TRN ON PR.TRANSPORT_ID = TRN.ID 
                WHERE PR.IS_OPEN = 0 "
                + sCondition + " ORDER BY BK.ACC_NAME, PR.TRANS_DATE, PR.TRANS_NO";
            // The result replaces the list reference, and the grid receives the new list on the
            // next render.
            detailRows = await _db.GetDataAsync<R_PUR_REG>(sDBMain);

            // Each row is compared only with the previous challan ID. The first row of a run keeps
            // the challan totals, and later rows of the same challan get zeroes, so the SUM
            // footers count each challan once. For example, a challan with three lines and
            // TOT_NET_AMT 500 becomes 500, 0, 0, and the footer shows 500 rather than 1500.
            // TOT_QTY1 and TOT_QTY2 are not reset here.
            int nChallanNo = 0;
            for (int i = 0; i < detailRows.Count; i++)
            {
                if (nChallanNo == detailRows[i].CHLN_ID)
                {
                    detailRows[i].TOT_AMT = 0;
                    detailRows[i].TOT_ADD = 0;
                    detailRows[i].TOT_LESS = 0;
                    detailRows[i].TOT_TAX1 = 0;
                    detailRows[i].TOT_TAX2 = 0;
                    detailRows[i].TOT_TAX3 = 0;
                    detailRows[i].TOT_TAX4 = 0;
                    detailRows[i].TOT_TAX5 = 0;
                    detailRows[i].TOT_NET_AMT = 0;
                }
                else
                {
                    nChallanNo = detailRows[i].CHLN_ID;
                }
            }

            // The rate footer is cleared on every load, so it stays empty in the other view or
            // when no rows come back.
            if (detColumns.Count > 0) detColumns.GetColumn("RATE").FooterText = null;
            if (detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2)
            {
                // This is the average rate over the whole result: the sum of the shown lines' net
                // amounts divided by the sum of QTY2, so an item filter leaves out the other lines
                // of a challan. For example, net 1000 over QTY2 40 gives 25.00. If total QTY2 is
                // zero, the footer stays empty and nothing is divided.
                if (detailRows.Sum(x => x.QTY2).toDecimal() != 0)
                {
                    detColumns.GetColumn("RATE").FooterText = (detailRows.Sum(x => x.NET_AMOUNT).toDecimal()/ detailRows.Sum(x => x.QTY2).toDecimal()).ToString("N2");
                }
            }

            loading = false;

            StateHasChanged();
        }
        /// <summary>
        /// One row of the register query. Property names match the column aliases selected in
        /// LoadData, and the grid columns refer to these names.
        /// </summary>
        private class R_PUR_REG
        {
            /// <summary>
            /// Challan key. It drives the total-zeroing loop, the CHLN_ID grouping and the
            /// SuppressOn setting on header columns.
            /// </summary>
            public int CHLN_ID { get; set; }
            public string TRANS_CHR { get; set; }
            public int TRANS_NO { get; set; }
            public DateTime TRANS_DATE { get; set; }
            public string CHLN_REF_NO { get; set; }
            public string BOOK { get; set; }
            public string SUPPLIER { get; set; }
            public string SUPPLIER_AREA { get; set; }
            public short DUE_DAYS { get; set; }
            public string REMARKS { get; set; }
            public decimal TOT_QTY1 { get; set; }
            public decimal TOT_QTY2 { get; set; }
            public decimal TOT_AMT { get; set; }
            public decimal TOT_ADD { get; set; }
            public decimal TOT_LESS { get; set; }
            public decimal TOT_TAX1 { get; set; }
            public decimal TOT_TAX2 { get; set; }
            public decimal TOT_TAX3 { get; set; }
            public decimal TOT_TAX4 { get; set; }
            public decimal TOT_TAX5 { get; set; }
            public decimal TOT_NET_AMT { get; set; }
            public string TRANSPORT { get; set; }
            public string TRANS_LR_NO { get; set; }
            public DateTime TRANS_LR_DATE { get; set; }
            public string DRIVER_NAME { get; set; }
            public string VEHICLE_NO { get; set; }
            public string E_BILL_NO { get; set; }
            public DateTime E_BILL_DATE { get; set; }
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
            public decimal NET_AMOUNT { get; set; }
            public bool IS_ACTIVE { get; set; }
            public string PUR_ORDR_NO { get; set; }
            /// <summary>
            /// Link target for the challan number hyperlink column, built in SQL from the challan
            /// ID.
            /// </summary>
            public string REF_NO_LINK { get; set; }
        }
        /// <summary>
        /// Empties every list and the grouping map held by the component when it is disposed.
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


    }
}
