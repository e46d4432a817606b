/*
 * Drives a sales bill register report page. On first render it loads the filter lists, the tax
 * captions and two column sets; on each load request it builds one SQL query from the chosen view,
 * groupings and filters and puts the rows into detailRows. rptView picks between a Summary query,
 * with one row per bill, and a Details query, with one row per bill line, and both fill the same
 * R_SAL_REG rows. The loading flag and an empty detColumns together keep LoadData from running
 * before setup ends or while a query is still out. Each grouping choice in aGroupOn adds to the
 * ORDER BY prefix and the aGroup map handed to the grid, and may hide the column whose value the
 * group already shows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexBlazor.Controls;
using zenlaFen.Model;

namespace zenlaFen.Pages.Reports;

public partial class RptSaleBillRegister : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime js { get; set; }
    [Inject] private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; }
    /// <summary>
    /// The inventory service supplies the item and item group lists, and the account service the
    /// book and party lists. _db runs the raw SQL for the tax setup and the report itself.
    /// </summary>
    [Inject] private zenlaFen.Model.IInventory_Services _dbInvtLst { get; set; }
    [Inject] private valbemexAccount.Model.IAccount_Services _dbAccLst { get; set; }
    [Inject] private valbemexCommon.Model.ICommon_Service _dbCmn { get; set; }
    [Inject] private valbemexBlazor.ISqlDB _db { get; set; }

    /// <summary>
    /// Built at the start of each LoadData as the company name, a "|" separator, the report title
    /// and the date range, and passed to the report host as PageTitle.
    /// </summary>
    private string pageTitle { get; set; }
    private string reportTitle { get; set; } = "";
    /// <summary>
    /// Holds the ticked grouping options as values 1 to 7, in the order they were picked. The
    /// values line up with the positions of the captions in reportGroupBy: 1 Book, 2 Date, 3
    /// Customer, 4 Area, 5 Item, 6 Item Category, 7 Bill.
    /// </summary>
    private byte[] aGroupOn = [];
    /// <summary>
    /// 1 selects the Summary view and 2 the Details view. RptViewChanged also uses it minus one as
    /// an index into reportViewAs.
    /// </summary>
    private byte rptView = 1;

    /// <summary>
    /// Columns for the Summary grid, one row per bill. Many start hidden and are shown only when
    /// the tax setup names them or when a grouping releases them.
    /// </summary>
    private List<valbemexBlazor.Controls.DGColumn> sumColumns = new();
    /// <summary>
    /// Columns for the Details grid, one row per bill line. It is filled as the very last step of
    /// setup, so an empty list means setup has not finished.
    /// </summary>
    private List<valbemexBlazor.Controls.DGColumn> detColumns = new();

    /// <summary>
    /// Shared by both views; LoadData replaces it with a new list on each successful query.
    /// </summary>
    private List<R_SAL_REG> detailRows = new(); //Main table
    private List<valbemexAccount.Model.AccList> bookList = new();
    /// <summary>
    /// Holds customers followed by suppliers, so the party filter can pick from either kind of
    /// account.
    /// </summary>
    private List<valbemexAccount.Model.AccList> accList = new();
    private List<zenlaFen.Model.M_ITEM> itemList = new();
    private List<zenlaFen.Model.M_ITEM_GROUP> itemGrpList = new();
    /// <summary>
    /// Rows of the sales tax setup; their DB_FIELD_NAME values decide which tax and ADLS columns
    /// are shown and captioned.
    /// </summary>
    private List<zenlaFen.Model.M_TAX_SETUP> taxSetup = new();

    /// <summary>
    /// Ids picked in the filter combos. An empty list means no filter on that field. The item and
    /// item group lists only take effect in the Details view.
    /// </summary>
    private List<int> aItemIds = new();
    private List<int> aItemGrpIds = new();
    private List<short> aBookIds = new();
    private List<short> aAccIds = new();
    /// <summary>
    /// Grouping map given to the grid. The key is the grouped field, and the value lists the fields
    /// for that group, as in "ITEM_CODE,ITEM_NAME" for the Item grouping.
    /// </summary>
    private Dictionary<string, string> aGroup = new();
    /// <summary>
    /// True while setup or a query is running. LoadData returns at once while it is set, so a
    /// second load request during a query is dropped, not queued.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Filled from the browser's dimensions on first render; only screenHeight is passed on, as the
    /// grid height.
    /// </summary>
    private int screenHeight;
    private int screenWidth;

    /// <summary>
    /// Starts with fixed English captions and is replaced with localized ones on first render.
    /// </summary>
    private List<string> reportViewAs = ["Summary", "Details"];
    /// <summary>
    /// Placeholder captions until first render fills the four Summary groupings. RptViewChanged
    /// adds three more for the Details view.
    /// </summary>
    private List<string> reportGroupBy = ["X", "Date"];
    private DateTime fromDate;
    private DateTime toDate;

    /// <summary>
    /// All setup waits for the first render because it needs JS interop, which is not yet available
    /// during prerendering. Later renders do nothing here.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            reportTitle = $"{localizer["Sales"]} {localizer["Register"]}";
            reportViewAs = [localizer["Summary"], localizer["Details"]];
            reportGroupBy = [localizer["Book"], localizer["Date"], localizer["Customer"], localizer["Area"]];

            // Reads the stored session start and end dates through the JS helper and turns them
            // into the default report range.
            string ii = await valbemexBlazor.Common.GetValue("S_DATE", js);
            fromDate = ii.toDateTime();
            ii = await valbemexBlazor.Common.GetValue("E_DATE", js);
            toDate = ii.toDateTime();

            // Caps the end of the range at today, so a period that runs into the future stops at
            // the current date.
            if (toDate > DateTime.Now.Date)
                toDate = DateTime.Now.Date;

            // Set before the awaits below so that a Load click during setup hits the loading guard
            // in LoadData.
            loading = true;
            // The script returns [height, width]. Subtracting 350 leaves room for the filter area
            // above the grid; for example, a height of 900 gives a grid of 550px.
            int[] arr = await js.InvokeAsync<int[]>("getBrowserDimension");
            screenHeight = arr[0] - 350;
            screenWidth = arr[1] - 20;

            // Branch accounts fill the Book filter. The third argument is false here but true for
            // the customer and supplier lists.
            bookList = await _dbAccLst.GetAccList(valbemexAccount.Model.AccTypes.Branch, "", false);
            accList = await _dbAccLst.GetAccList(valbemexAccount.Model.AccTypes.Customer, "", true);
            var ab = await _dbAccLst.GetAccList(valbemexAccount.Model.AccTypes.Supplier, "", true);
            accList.AddRange(ab);
            itemList = await _dbInvtLst.GetItemList(0, true);
            itemGrpList = await _dbInvtLst.GetItemGroupList(true);
            // Only sales rows marked D or M are read. Ordering by SHOW_IN then INDEX_NO puts the D
            // rows before the M rows.
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT AL_CAPTION, DB_FIELD_NAME, SHOW_IN FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'sales' AND SHOW_IN IN ('D','M') ORDER BY SHOW_IN, INDEX_NO");

            // Default Summary columns. Tax 3 to 5, the ADLS 2 and 3 amounts, the transport and
            // e-bill fields and BOOK start hidden.
            sumColumns.AddRange(
            [
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", Visible = false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_NO", Width = "80px", Caption = $"{localizer["Bill"]} {localizer["No."]}", InputType = valbemexBlazor.Controls.inputType.HyperLink, ValueMember = "REF_NO_LINK", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft, FooterText = "COUNT" },
                new valbemexBlazor.Controls.DGColumn { Name = "CUSTOMER", Width = "250px", Caption = localizer["Customer"] },
                new valbemexBlazor.Controls.DGColumn { Name = "CUSTOMER_AREA", Width = "100px", Caption = localizer["Area"],CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "CUSTOMER_MOBILE", Width = "110px", Caption = localizer["Mobile"],CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "DUE_DAYS", Width = "70px", Caption = localizer["Due Days"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },

                new valbemexBlazor.Controls.DGColumn { Name = "TOT_QTY1", Width = "80px", Caption = $"{localizer["Total"]} {localizer["Piece"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N0",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_QTY2", Width = "100px", Caption = $"{localizer["Total"]} {localizer["Weight"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N3",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_QTY3", Width = "100px", Caption = $"{localizer["Total"]} {localizer["Liter"]}", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N3",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "AVG_RATE", Width = "100px", Caption = $"{localizer["Avg. Rate"]}", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" },

                new valbemexBlazor.Controls.DGColumn { Name = "TOT_AMT", Width = "140px", Caption = $"{localizer["Total"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_ADD", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Add"]}", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_LESS", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Less"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TAXABLE_AMT", Width = "140px", Caption = $"{localizer["Total"]} {localizer["Taxable"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},

                new valbemexBlazor.Controls.DGColumn { Name = "TOT_TAX1", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Tax"]} 1", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_TAX2", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Tax"]} 2", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_TAX3", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Tax"]} 3", Visible =false,  CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_TAX4", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Tax"]} 4", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_TAX5", Width = "120px", Caption = $"{localizer["Total"]} {localizer["Tax"]} 5", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},

                new valbemexBlazor.Controls.DGColumn { Name = "NET_AMOUNT", Width = "140px", Caption = $"{localizer["Net"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS1_AMT", Width = "120px", Caption = $"{localizer["Round Off"]}(M)", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS2_AMT", Width = "100px", Caption = $"{localizer["Add"]}(M)", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS3_AMT", Width = "100px", Caption = $"{localizer["Less"]}(M)", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },

                new valbemexBlazor.Controls.DGColumn { Name = "TOT_NET_AMT", Width = "140px", Caption = $"{localizer["Total"]} {localizer["Net"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "RCVD_AMOUNT", Width = "120px", Caption = $"{localizer["Received"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N0",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "SALE_REF_NO", Width = "120px", Caption = $"{localizer["Ref. No."]}"},
                new valbemexBlazor.Controls.DGColumn { Name = "REMARKS", Width = "200px", Caption = localizer["Remarks"]},

                new valbemexBlazor.Controls.DGColumn { Name = "TRANSPORT", Width = "200px", Caption = localizer["Transport"], Visible = false },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_LR_NO", Width = "200px", Caption = $"{localizer["LR"]} {localizer["No."]}", Visible = false },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_LR_DATE", Width = "200px", Caption = $"{localizer["LR"]} {localizer["Date"]}", Visible = false, InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy" },
                new valbemexBlazor.Controls.DGColumn { Name = "DRIVER_NAME", Width = "200px", Caption = $"{localizer["Driver"]}", Visible = false},
                new valbemexBlazor.Controls.DGColumn { Name = "VEHICLE_NO", Width = "150px", Caption = $"{localizer["Vehicle"]}", Visible = false },

                new valbemexBlazor.Controls.DGColumn { Name = "E_BILL_NO", Width = "150px", Caption = "e-" + $"{localizer["Bill"]}" + (string)localizer["No."], Visible = false },
                new valbemexBlazor.Controls.DGColumn { Name = "E_BILL_DATE", Width = "120px", Caption = "e-" + $"{localizer["Bill"]}" + (string)localizer["Date"], Visible = false, InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy" },

                new valbemexBlazor.Controls.DGColumn { Name = "BOOK", Width ="250px",  Caption =localizer["Book"], Visible = false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft,SuppressOn="BILL_ID" },
            ]);

            // Shows and renames every Summary column that the tax setup names.
            foreach (M_TAX_SETUP tax in taxSetup)
            {
                // One setup row can match a total column or a per-bill amount column. For example,
                // DB_FIELD_NAME "TAX3" matches TOT_TAX3, and "ADLS2" matches ADLS2_AMT. Find
                // returns only the first match, and a name with no matching column is skipped.
                valbemexBlazor.Controls.DGColumn col = sumColumns.Find(x => x.Name == $"TOT_{tax.DB_FIELD_NAME}" || x.Name == $"{tax.DB_FIELD_NAME}_AMT");
                if (col != null)
                {
                    // The caption comes from the localized AL_CAPTION. A row with SHOW_IN "M" gets
                    // " (M)" appended, so "Freight" with M becomes "Freight (M)".
                    col.Caption = $"{localizer[tax.AL_CAPTION]}{(tax.SHOW_IN == "M" ? " (M)" : "")}";
                    col.Visible = true;
                }
            }

            // Default Details columns. The bill-level columns carry SuppressOn="BILL_ID", the
            // per-bill key that the Details query returns for every line.
            detColumns.AddRange(
            [
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_DATE", Width = "100px", Caption = localizer["Date"], InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft,SuppressOn="BILL_ID" },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", Visible = false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft,SuppressOn="BILL_ID" },
                new valbemexBlazor.Controls.DGColumn { Name = "TRANS_NO", Width = "80px", Caption = $"{localizer["Bill"]} {localizer["No."]}", InputType = valbemexBlazor.Controls.inputType.HyperLink, ValueMember = "REF_NO_LINK", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft,SuppressOn="BILL_ID",FooterText="COUNT" },
                new valbemexBlazor.Controls.DGColumn { Name = "CUSTOMER", Width = "250px", Caption = localizer["Customer"],SuppressOn="BILL_ID" },

                new valbemexBlazor.Controls.DGColumn { Name = "ITEM_CODE", Width = "60px", Caption = localizer["Code"] , InputType = valbemexBlazor.Controls.inputType.Numeric, Format="N0" },
                new valbemexBlazor.Controls.DGColumn { Name = "ITEM_NAME", Width = "230px", Caption = localizer["Item Name"]},
                new valbemexBlazor.Controls.DGColumn { Name = "QTY1", Width = "80px", Caption = localizer["Piece"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N0" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "QTY2", Width = "100px", Caption = localizer["Weight"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N3" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "QTY3", Width = "90px", Caption = localizer["Meter"], Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" },
                new valbemexBlazor.Controls.DGColumn { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" },
                new valbemexBlazor.Controls.DGColumn { Name = "RATE_ON", Width = "110px", Caption = localizer["Unit"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "AMOUNT", Width = "140px", Caption = $"{localizer["Amount"]}.", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight, InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},

                new valbemexBlazor.Controls.DGColumn { Name = "ITEM_BATCH_NO", Width = "150px", Caption = $"{localizer["Item"]} {localizer["Batch"]} {localizer["No."]}" },
                new valbemexBlazor.Controls.DGColumn { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = $"{localizer["Item"]} {localizer["Serial"]} {localizer["No."]}" },
                new valbemexBlazor.Controls.DGColumn { Name = "MFG_DATE", Width = "90px", Caption = localizer["Mfg.Date"], Visible = false, InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },
                new valbemexBlazor.Controls.DGColumn { Name = "EXP_DATE", Width = "90px", Caption = localizer["Exp.Date"], Visible = false, InputType = valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterLeft },

                new valbemexBlazor.Controls.DGColumn { Name = "ADD_AMT", Width = "120px", Caption = localizer["Add"], Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "LESS_AMT", Width = "120px", Caption = localizer["Less"], CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TAXABLE_AMT", Width = "140px", Caption = $"{localizer["Total"]} {localizer["Taxable"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TAX1_AMT", Width = "120px", Caption = $"{localizer["Tax"]} 1", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TAX2_AMT", Width = "120px", Caption = $"{localizer["Tax"]} 2", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TAX3_AMT", Width = "120px", Caption = $"{localizer["Tax"]} 3", Visible =false,  CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM"},
                new valbemexBlazor.Controls.DGColumn { Name = "TAX4_AMT", Width = "120px", Caption = $"{localizer["Tax"]} 4", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "TAX5_AMT", Width = "120px", Caption = $"{localizer["Tax"]} 5", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "NET_AMOUNT", Width = "140px", Caption = $"{localizer["Net"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" },
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS1_AMT", Width = "120px", Caption = $"{localizer["Round Off"]}(M)", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM",SuppressOn="BILL_ID" },
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS2_AMT", Width = "100px", Caption = $"{localizer["Add"]}(M)", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2" ,FooterText="SUM",SuppressOn="BILL_ID"},
                new valbemexBlazor.Controls.DGColumn { Name = "ADLS3_AMT", Width = "100px", Caption = $"{localizer["Less"]}(M)", Visible =false, CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM",SuppressOn="BILL_ID" },
                new valbemexBlazor.Controls.DGColumn { Name = "TOT_NET_AMT", Width = "140px", Caption = $"{localizer["Total"]} {localizer["Net"]} {localizer["Amount"]}", CellAlignment = valbemexBlazor.Controls.CellAlignment.CenterRight,  InputType = valbemexBlazor.Controls.inputType.Numeric, Format = "N2",FooterText="SUM" ,SuppressOn="BILL_ID"},
                new valbemexBlazor.Controls.DGColumn { Name = "SAL_CHLN_NO", Width = "100px", Caption = $"{localizer["Challan"]} {localizer["No."]}", Visible = false },
                new valbemexBlazor.Controls.DGColumn { Name = "SAL_ORDR_NO", Width = "100px", Caption = $"{localizer["Order"]} {localizer["No."]}",Visible = false},
            ]);

            // Same captioning as for the Summary columns, but only the "{field}_AMT" form is
            // matched, because the Details grid has no TOT_ columns.
            foreach (M_TAX_SETUP tax in taxSetup)
            {
                valbemexBlazor.Controls.DGColumn col = detColumns.Find(x =>  x.Name == $"{tax.DB_FIELD_NAME}_AMT");
                if (col != null)
                {
                    col.Caption = $"{localizer[tax.AL_CAPTION]}{(tax.SHOW_IN == "M" ? " (M)" : "")}";
                    col.Visible = true;
                }
            }
            // Clearing the flag here, after detColumns is filled, is what first lets LoadData run.
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Reloads the data as soon as the ticked groupings change.
    /// </summary>
    private void RptGroupChanged()
    {
        LoadData();
        StateHasChanged();
    }
    /// <summary>
    /// Called when the view radio changes; it rebuilds the grouping captions and the title, then
    /// reloads.
    /// </summary>
    private void RptViewChanged()
    {
        // Ignores changes made before setup has built the columns.
        if (detColumns.Count < 1) return;

        // The Details view offers Item, Item Category and Bill as groupings 5 to 7. A value
        // already ticked in aGroupOn stays ticked when switching back to Summary, and LoadData
        // then ignores it.
        if (rptView == 2)
            reportGroupBy = [localizer["Book"], localizer["Date"], localizer["Customer"], localizer["Area"], localizer["Item"], localizer["Item Category"], localizer["Bill"]];
        else
            reportGroupBy = [localizer["Book"], localizer["Date"], localizer["Customer"], localizer["Area"]];

        reportTitle = $"{localizer["Sales"]} {localizer["Register"]}";
        // For example, with rptView 2 this gives "Sales Register ( Details ) ", using the
        // localized words.
        reportTitle = $"{reportTitle} ( {reportViewAs[rptView - 1]} ) ";
        LoadData();
    }
    /// <summary>
    /// Builds and runs the report query for the current view, filters and groupings, and resets the
    /// column visibility that the groupings change.
    /// </summary>
    private async void LoadData()
    {
        // Returns while setup or another load is running, so overlapping calls never share
        // detailRows.
        if (detColumns.Count < 1 || loading) return;
        loading = true;

        bool details = rptView == 2;

        // Cleared before the query, so a failed query leaves the grid empty rather than showing
        // the previous rows.
        detailRows.Clear();
        // For example, the page title takes the form "<company>|<report title> - (<from> - <to>)",
        // with both dates written dd-MM-yyyy.
        pageTitle = await valbemexBlazor.Common.GetValue("CMP_NAME", js) + "|";
        pageTitle += $"{reportTitle} - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";

        try
        {
            string lstg = "";
            // Cleared before the loop because Dictionary.Add throws on a key that is already
            // present.
            aGroup.Clear();
            // Shows the key columns again first, so a column hidden by an earlier grouping returns
            // once that grouping is unticked.
            if (details)
            {
                detColumns.GetColumn("TRANS_NO").Visible = true;
                detColumns.GetColumn("TRANS_DATE").Visible = true;
                detColumns.GetColumn("CUSTOMER").Visible = true;
                detColumns.GetColumn("ITEM_CODE").Visible = true;
                detColumns.GetColumn("ITEM_NAME").Visible = true;
            }
            else
            {
                sumColumns.GetColumn("TRANS_NO").Visible = true;
                sumColumns.GetColumn("TRANS_DATE").Visible = true;
                sumColumns.GetColumn("CUSTOMER").Visible = true;
                sumColumns.GetColumn("CUSTOMER_AREA").Visible = true;
            }

            // The order of aGroupOn sets the sort order. For example, [3,2] gives "ORDER BY
            // CUSTOMER,TRANS_DATE, SL.TRANS_NO, SL.ID".
            foreach (byte ww in aGroupOn)
            {
                // A repeated value in aGroupOn makes aGroup.Add throw. The catch below then shows
                // an alert and leaves the grid empty.
                if (ww == 1)
                {
                    aGroup.Add("BOOK", "BOOK");
                    lstg += "BOOK,";
                }
                else if (ww == 2)
                {
                    aGroup.Add("TRANS_DATE", "TRANS_DATE");
                    // The date is hidden in both grids because the group heading already carries
                    // it.
                    detColumns.GetColumn("TRANS_DATE").Visible = false;
                    sumColumns.GetColumn("TRANS_DATE").Visible = false;
                    lstg += "TRANS_DATE,";
                }
                else if (ww == 3)
                {
                    aGroup.Add("CUSTOMER", "CUSTOMER");
                    detColumns.GetColumn("CUSTOMER").Visible = false;
                    sumColumns.GetColumn("CUSTOMER").Visible = false;
                    lstg += "CUSTOMER,";
                }
                else if (ww == 4)
                {
                    aGroup.Add("CUSTOMER_AREA", "CUSTOMER_AREA");
                    // Only the Summary grid has an area column. In Details the area is instead
                    // appended to the CUSTOMER text.
                    sumColumns.GetColumn("CUSTOMER_AREA").Visible = false;
                    lstg += "CUSTOMER_AREA,";
                }
                else if (ww == 5 & details)
                {
                    // Options 5 to 7 apply only in the Details view; in Summary they fall through
                    // and are ignored. The item grouping hides ITEM_NAME but keeps ITEM_CODE
                    // visible.
                    aGroup.Add("ITEM_NAME", "ITEM_CODE,ITEM_NAME");
                    detColumns.GetColumn("ITEM_NAME").Visible = false;
                    lstg += "ITEM_NAME,";
                }
                else if (ww == 6 & details)
                {
                    aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
                    lstg += "ITEM_GROUP,";
                }
                else if (ww == 7 & details)
                {
                    // The Bill grouping adds no sort key to lstg. The bill order still comes from
                    // the closing TRANS_NO and ID keys.
                    detColumns.GetColumn("TRANS_NO").Visible = false;
                    detColumns.GetColumn("TRANS_DATE").Visible = false;
                    aGroup.Add("TRANS_NO", "TRANS_NO,TRANS_DATE");
                }
            }

            // Every run keeps only SLBL vouchers; each further filter is added only when its list
            // is not empty.
            string ls = " AND SL.VOU_TYPE = 'SLBL'";
            if (aBookIds.Count > 0)
                ls += $" AND SL.BOOK_ID IN ({ string.Join(',', aBookIds)})";
            // A picked account matches bills where it is either the delivery party or the
            // customer.
            if (aAccIds.Count > 0)
                ls += $" AND (SL.DELIVERY_ID IN ({string.Join(',', aAccIds)}) OR SL.CUSTOMER_ID IN ({string.Join(',', aAccIds)}))";
            // Item and item group filters refer to the SLD detail alias, which is joined only in
            // the Details query, so they are added only in that view.
            if (aItemIds.Count > 0 & details)
                ls += $" AND SLD.ITEM_ID IN ({ string.Join(',', aItemIds)})";
            if (aItemGrpIds.Count > 0 & details)
                ls += $" AND SLD.ITEM_GRP_ID IN ({ string.Join(',', aItemGrpIds)})";
            // A from date in year 2000 or earlier, including an unset DateTime, drops the date
            // filter entirely, and toDate is then ignored too.
            if (fromDate.Year > 2000)
                ls += $" AND SL.TRANS_DATE BETWEEN {fromDate.toSql("D", true)} AND {toDate.toSql("D", true)}";

            // Both queries share the same party, area, transport and ADLS joins; only the Details
            // query joins the bill lines and item tables. A LEFT JOIN to the lines keeps bills
            // with no lines as one row with empty item fields. CUSTOMER is the member code plus
            // "-" plus the delivery account name, falling back to the customer account name when
            // there is no delivery account; for example, code "12" and name "Shop" give "12-Shop".
            // TAXABLE_AMT treats missing add and less amounts as zero, so 1000 + 50 - 20 gives
            // 1030.
            string sql = "";
            // In the Details view, CUSTOMER also has the area name appended; CUSTOMER_AREA is
            // selected too, for the Area grouping.
            if (details)
                sql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.SALE_REF_NO, BK.ACC_NAME AS BOOK, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + MA.ACC_NAME, CS.ACC_NAME) + ISNULL(' - ' + CAR.AREA_NAME,'') AS CUSTOMER, " +
                                " CAR.AREA_NAME CUSTOMER_AREA, SL.REMARKS, ((SLD.AMOUNT+ISNULL(SLD.ADD_AMT,0))-ISNULL(SLD.LESS_AMT,0)) TAXABLE_AMT, " +
                                " ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, " +
                                " SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, SLD.NET_AMOUNT, " +
                                " SLD.ITEM_BATCH_NO, SLD.ITEM_SERIAL_NO, SLD.MFG_DATE, SLD.EXP_DATE, SLD.SAL_ORDR_NO, SLD.SAL_CHLN_NO, " +
                                "SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO, " +
                                " SL.E_BILL_NO, SL.E_BILL_DATE, RO.*, SL.TOT_NET_AMT, SL.ID AS BILL_ID, 'sales?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK " +
                                " FROM @YEAR.T_SAL_BILL SL " +
                                " LEFT JOIN @YEAR.T_SAL_BILL_DET SLD ON SL.ID = SLD.SAL_BILL_ID" +
                                " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
                                " LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID " +
                                " LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID " +
                                " LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID " +
                                " LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] " +
                                " LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID " +
                                " LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
                                " LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID " +
                                " LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID " +
                                " OUTER APPLY ( " +
                                "     SELECT PT.ADLS1_AMT, PT.ADLS2_AMT, PT.ADLS3_AMT, PT.ADLS4_AMT, PT.ADLS5_AMT FROM ( " +
                                "     \tSELECT 'ADLS' + RTRIM(XAL.SR_NO) + '_AMT' ADLS, CAST(RTRIM(ISNULL(XAL.AL_TYPE,'+')) + RTRIM(XAL.AL_AMT) AS decimal(8,2)) ADLS_AMT " +
                                "     \tFROM @YEAR.T_SAL_BILL_DET_AL XAL WHERE XAL.SAL_BILL_ID = SL.ID " +
                                "      ) ER  " +
                                "       PIVOT ( " +
                                "     \t\tSUM([ADLS_AMT]) FOR [ADLS] IN (ADLS1_AMT, ADLS2_AMT, ADLS3_AMT, ADLS4_AMT, ADLS5_AMT) " +
                                "     ) AS PT " +
                                "  ) RO ";
            else
                sql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.SALE_REF_NO, BK.ACC_NAME AS BOOK, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + MA.ACC_NAME, CS.ACC_NAME) AS CUSTOMER, " +
                                " CAR.AREA_NAME CUSTOMER_AREA, ISNULL(MA.MOBILE_1,MA.MOBILE_2) AS CUSTOMER_MOBILE, SL.DUE_DAYS, " +
                                " SL.REMARKS, SL.TOT_QTY1, SL.TOT_QTY2, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, ((SL.TOT_AMT+ISNULL(SL.TOT_ADD,0))-ISNULL(SL.TOT_LESS,0)) TAXABLE_AMT, " +
                                " SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, ((SL.TOT_NET_AMT-ISNULL(RO.ADLS1_AMT,0))-ISNULL(RO.ADLS2_AMT,0)-ISNULL(RO.ADLS3_AMT,0)) NET_AMOUNT, SL.TOT_NET_AMT, SL.RCVD_AMOUNT, " +
                                " RO.*, SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO, " +
                                " SL.E_BILL_NO, SL.E_BILL_DATE, SL.ID AS BILL_ID, 'sales?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK " +
                                " FROM @YEAR.T_SAL_BILL SL " +
                                " LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
                                " LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.CUSTOMER_ID = CS.ID " +
                                " LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID " +
                                " LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID " +
                                " LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] " +
                                " LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID " +
                                " OUTER APPLY ( " +
                                "     SELECT PT.ADLS1_AMT, PT.ADLS2_AMT, PT.ADLS3_AMT, PT.ADLS4_AMT, PT.ADLS5_AMT FROM ( " +
                                "     \tSELECT 'ADLS' + RTRIM(XAL.SR_NO) + '_AMT' ADLS, CAST(RTRIM(ISNULL(XAL.AL_TYPE,'+')) + RTRIM(XAL.AL_AMT) AS decimal(8,2)) ADLS_AMT " +
                                "     \tFROM @YEAR.T_SAL_BILL_DET_AL XAL WHERE XAL.SAL_BILL_ID = SL.ID " +
                                "      ) ER  " +
                                "       PIVOT ( " +
                                "     \t\tSUM([ADLS_AMT]) FOR [ADLS] IN (ADLS1_AMT, ADLS2_AMT, ADLS3_AMT, ADLS4_AMT, ADLS5_AMT) " +
                                "     ) AS PT " +
                                "  ) RO ";

            // lstg always ends with a comma when it is not empty, so SL.TRANS_NO and SL.ID can
            // follow it directly as the last sort keys (the ID keeps apart the lines of two bills
            // of one number, of two books or prefixes).
            sql += $" WHERE SL.IS_OPEN = 0 {ls} ORDER BY {lstg} SL.TRANS_NO, SL.ID";

            // The OUTER APPLY pivot turns each bill's T_SAL_BILL_DET_AL rows into ADLS1_AMT to
            // ADLS5_AMT. SR_NO picks the column, and AL_TYPE (default '+') is prefixed as the
            // sign, so type '-' with amount 0.40 becomes -0.40; rows with the same SR_NO are
            // summed. In Summary, NET_AMOUNT is TOT_NET_AMT less ADLS 1 to 3, so 1000.40 with an
            // ADLS1 of 0.40 gives 1000.00. Only bills with IS_OPEN = 0 are read.
            detailRows = await _db.GetDataAsync<R_SAL_REG>(sql);
        }
        catch (Exception ex)
        {
            // Any failure, whether SQL or a duplicate grouping key, is shown as a browser alert
            // prefixed with the report title.
            await js.InvokeVoidAsync("alert", $"{reportTitle}: {ex.Message}");
        }

        // Runs on both success and failure, so the guard at the top never stays set after a query
        // returns or throws.
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Empties the lists held by the page when it is disposed. sumColumns and reportGroupBy are not
    /// cleared here.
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
        taxSetup.Clear();
        aBookIds.Clear();
        aAccIds.Clear();
        aGroup.Clear();

        reportViewAs.Clear();

        // The class has no finalizer, so this call only marks the object as not needing one.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// One row type for both views. Columns that a query does not select keep their default value,
    /// for example TOT_QTY1 in Details or ITEM_NAME in Summary.
    /// </summary>
    private class R_SAL_REG
    {
        /// <summary>
        /// Selected as SL.ID in both queries. It is the key named by SuppressOn in the Details
        /// columns and, with TRANS_NO, the last sort key.
        /// </summary>
        public Int32 BILL_ID { get; set; }
        public string TRANS_CHR { get; set; }
        public Int32 TRANS_NO { get; set; }
        public DateTime TRANS_DATE { get; set; }
        public string SALE_REF_NO { get; set; }
        public string BOOK { get; set; }
        public string CUSTOMER { get; set; }
        public string CUSTOMER_AREA { get; set; }
        public string CUSTOMER_MOBILE { get; set; }
        public short DUE_DAYS { get; set; }
        public string REMARKS { get; set; }
        public decimal TOT_QTY1 { get; set; }
        public decimal TOT_QTY2 { get; set; }
        public decimal TOT_QTY3 { get; set; }
        /// <summary>
        /// Neither query selects AVG_RATE or TOT_QTY3, so they stay 0; their Summary columns start
        /// hidden.
        /// </summary>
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
        /// <summary>
        /// Filled by the ADLS pivot. A bill with no entry for a serial number gets a database null
        /// here.
        /// </summary>
        public decimal ADLS1_AMT { get; set; }
        public decimal ADLS2_AMT { get; set; }
        public decimal ADLS3_AMT { get; set; }
        public decimal ADLS4_AMT { get; set; }
        public decimal ADLS5_AMT { get; set; }

        /// <summary>
        /// Built as "sales?entryid=" followed by the bill id. The TRANS_NO hyperlink column uses it
        /// as its ValueMember.
        /// </summary>
        public string REF_NO_LINK { get; set; }
        public decimal RCVD_AMOUNT { get; set; }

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
        public decimal TAXABLE_AMT { get; set; }
        public decimal TAX1_AMT { get; set; }
        public decimal TAX2_AMT { get; set; }
        public decimal TAX3_AMT { get; set; }
        public decimal TAX4_AMT { get; set; }
        public decimal TAX5_AMT { get; set; }
        public decimal NET_AMOUNT { get; set; }
        public string SAL_ORDR_NO { get; set; }
        public string SAL_CHLN_NO { get; set; }
    }
}
