/*
 * Runs the sales challan entry page: it loads the master lists and column layouts once, then lets
 * the user create, edit, browse, search and print challans that each have a header, item lines and
 * add/less rows. Paging moves through the challan IDs kept in dataItems, and PageChange loads the
 * header, lines and add/less rows for one ID into bindRow, detailRows and alRows. Grid edits flow
 * through cellValidated into setTotalValue and calcNetAmtWithAddLess, which recompute line amounts
 * and header totals. EditClick and AddClick snapshot the shown record into currRow, curr_det and
 * curr_al, and SaveClick uses those snapshots to build update SQL and stock refreshes inside one
 * _db Beging/End batch.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using zenlaFen.Prints;
using System.Data;

namespace zenlaFen.Pages.Transactions;

[Route("/saleschallan")]
public partial class SalChlnMst : ComponentBase, IDisposable
{
    //Services and Parameters

    [SupplyParameterFromQuery] public int EntryID { get; set; }

    //End

    string title = "Sales Challan Entry";
    /// <summary>
    /// IDs of the challans the pager can reach, in the order they were added. PageChange reads a
    /// 1-based position into this list, and saving a new challan or opening a search hit appends
    /// its ID.
    /// </summary>
    List<int> dataItems = new();

    /// <summary>
    /// Caption and vertical position of the order-picking popup, both set in cellButtonClick.
    /// </summary>
    string modelTitle = "";
    int listTop;
    /// <summary>
    /// Grid heights, replaced on first render from the browser height. The values given here apply
    /// until that measurement arrives.
    /// </summary>
    int screenHeight = 450, detailHeight = 170;
    /// <summary>
    /// equalState is true when the customer's state matches the company state; cellValidated uses
    /// it to choose between TAX1/TAX2 and TAX3.
    /// </summary>
    bool print, loading = true, autoAmtRound = true, showOrderList, equalState;
    /// <summary>
    /// Number of copies passed to the sale bill print.
    /// </summary>
    byte noOfCopy = 2;
    string cVouType = "SLBL", cPrintChr = "";
    List<string> recBaseTypes = new() { "Direct", "By Order" }, recPayTypes = new() { "Cash", "Debit", "Card", "UPI" };

    // Entry Record Containers :
    T_SAL_CHLN bindRow = new(), currRow = new();
    List<T_SAL_CHLN> itemViewRows = new();
    List<T_SAL_CHLN> searchViewRows = new();
    /// <summary>
    /// curr_det holds the saved lines for the record being edited, so cancel can restore them and
    /// save can diff against them.
    /// </summary>
    List<T_SAL_CHLN_DET> detailRows = new(), curr_det = new();
    List<T_ORDR_DET_VIEW> orderList = new();
    /// <summary>
    /// curr_al plays the same snapshot role for the add/less rows that curr_det plays for the
    /// lines.
    /// </summary>
    List<T_SAL_CHLN_DET_AL> alRows = new(), curr_al = new();

    // Masters Containers :
    List<AccList> bookList = new(), partyList = new(), agentList = new(), deliveryList = new();
    List<M_DEPARTMENT> deptList = new();
    List<AccList> transportList = new();
    List<M_ITEM_GROUP> itemGrpList = new();
    /// <summary>
    /// allItemList keeps the full filtered item list, and itemList is narrowed from it when an item
    /// category is picked; item2List stays empty unless ITEM2_FILTER is set.
    /// </summary>
    List<M_ITEM> itemList = new(), item2List = new(), allItemList = new();
    List<M_UOM> uomList = new();
    List<M_ITEM_COMPANY> icompList = new();
    List<VItemBatch> itemBatchList = new();

    List<M_TAX_SETUP> taxSetup = new();
    List<M_APP_SETTINGS> appSetting = new();
    /// <summary>
    /// PageSize 1 makes each pager page a single challan, so page numbers index dataItems directly.
    /// </summary>
    DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };
    List<DGColumn> detColumns = new(), viewColumns = new(), alColumns = new(), orderDetColumns = new();

    string srchMnth = "";
    string searchChr = "";

    /// <summary>
    /// Book, prefix and number range for the print dialog; PrintClick fills them from the shown
    /// challan before PrintStart reads them.
    /// </summary>
    short printBookID;
    int nPrintFrom, nPrintTo, nCmpStateId;
    DateTime dueDate;

    /// <summary>
    /// Search ranges: the number range applies only when searchFromNo is above zero, and the date
    /// range only from year 2001 on.
    /// </summary>
    int searchFromNo, searchToNo;
    DateTime searchFromDate, searchToDate;

    /// <summary>
    /// Replaces the page title and the base-type and payment-type choices with localized text. The
    /// order of each list is kept the same.
    /// </summary>
    protected override void OnInitialized()
    {
        paging.PageName = "saleschallan";
        title = localizer["Sales"] + " " + localizer["Challan"];

        recBaseTypes = new() { localizer["Direct"], localizer["By Order"] };
        recPayTypes = new() { localizer["Cash"], localizer["Debit"], localizer["Card"], localizer["UPI"]};
        base.OnInitialized();
    }

    /// <summary>
    /// Fetches every master list, the default settings for this page and the sales tax setup.
    /// OnAfterRenderAsync calls it before the grid columns are built, because those columns bind to
    /// these lists.
    /// </summary>
    private async Task LoadData()
    {
        appSetting = await _dbCmn.GetDefValues(paging.PageName);

        bookList = await _dbAccLst.GetAccList(AccTypes.InvceType, "", true);
        partyList = await _dbAccLst.GetAccList(AccTypes.Party, "", true);
        partyList.AddRange(await _dbAccLst.GetAccList(AccTypes.Sundry, "", true));
        agentList = await _dbAccLst.GetAccList(AccTypes.Agent, "", true);
        deliveryList = await _dbAccLst.GetAccList((AccTypes)502, "", true);
        deptList = await _dbAccLst.GetDepartmentList(0, "");
        transportList = await _dbAccLst.GetAccList(AccTypes.Transportar, "", true);
        itemGrpList = await _dbInvtLst.GetItemGroupList(true);
        // ITEM1_FILTER is appended as an extra SQL condition on the item alias i. When it is
        // absent or blank, all items are loaded.
        var item1Filt = appSetting.Find(x => x.NAME == "ITEM1_FILTER");
        if (item1Filt is null || item1Filt.VALUE.isEmpty())
            itemList = allItemList = await _dbInvtLst.GetItemList(0, true);
        else
            itemList = allItemList = await _dbInvtLst.GetItemList(0, true, " And (i." + item1Filt.VALUE + ")");

        // A non-empty ITEM2_FILTER fills item2List. That turns on the main-item column and changes
        // how stock is shown.
        var item2Filt = appSetting.Find(x => x.NAME == "ITEM2_FILTER");
        if (item2Filt != null && !item2Filt.VALUE.isEmpty())
        {
            item2List = await _dbInvtLst.GetItemList(0, true, " And (i." + item2Filt.VALUE + ")");
        }
        uomList = await _dbInvtLst.GetUOMList();
        icompList = await _dbInvtLst.GetItemCompanyList();

        // Tax setup rows are read in INDEX_NO order. Rows with SHOW_IN "D" become line columns and
        // rows with SHOW_IN "M" become add/less rows.
        string cSql = "SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'sales' ORDER BY INDEX_NO;";
        taxSetup = await _db.GetDataAsync<M_TAX_SETUP>(cSql);

        // A stored value of "1" turns automatic rounding on and any other value turns it off; with
        // no setting the default of true stays.
        var roundTotAmt = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
        if (roundTotAmt != null) { autoAmtRound = roundTotAmt.VALUE.toString() == "1"; }
    }

    /// <summary>
    /// All setup work runs only on the first render, where Blazor allows JS interop calls. Session
    /// values, master data and column layouts are loaded there, and then the first challan in
    /// dataItems is shown.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            loading = true;
            var source = _js.InvokeAsync<int[]>("getBrowserDimension");
            var dimension = await source;
            // dimension[0] is the browser height. For example, 900 gives a list height of 410 and
            // a detail height of 260, while 700 gives 60, which is raised to the floor of 70.
            screenHeight = dimension[0] - 490;
            detailHeight = dimension[0] - 640;
            if (detailHeight < 70) { detailHeight = 70; }

            // The search start date comes from the session value S_DATE and the end date is now.
            // The company state from the session is later compared with each customer's state.
            var SesQueryDate = await Common.GetValue("S_DATE", _js);
            searchFromDate = SesQueryDate.toDateTime();
            searchToDate = DateTime.Now;

            var sesCmpStatId = await Common.GetValue("STATE_ID", _js);
            nCmpStateId = sesCmpStatId.toInteger();

            await LoadData();

            viewColumns.AddRange(
                new DGColumn { Name = "TRANS_CHR", Caption = localizer["Challan"] + " " + localizer["Chr."], Width = "50px", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name = "TRANS_NO", Caption = localizer["Challan"] + " " + localizer["No."], Width = "90px", InputType = inputType.Number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name = "TRANS_DATE", Caption = localizer["Date"], Width = "100px", InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name = "BOOK_NAME", Caption = localizer["Book"], Width = "240px" },
                new DGColumn { Name = "CUSTOMER_NAME", Caption = localizer["Customer"], Width = "330px" },
                new DGColumn { Name = "DUE_DAYS", Caption = localizer["Due Days"], Width = "70px", InputType = inputType.Number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name = "TOT_NET_AMT", Caption = localizer["Total"] + " " + localizer["Amount"], Width = "100px", InputType = inputType.Number, Format = "N2", CellAlignment = CellAlignment.MiddleRight }
            );

            // Each column Name matches a T_SAL_CHLN_DET field, and cellValidated switches on these
            // names. The order column stays hidden until the base type is 2, and the main-item
            // column stays hidden until item2List has rows.
            detColumns.AddRange(
                new DGColumn { Name = "SR_NO", Caption = localizer["Sr."], Width = "40px", AllowEdit = false, CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name = "SAL_ORDR_NO", Width = "150px", Caption = localizer["Order"], Visible = false, InputType = inputType.Button },
                new DGColumn { Name = "ITEM_GRP_ID", Caption = localizer["Item Category"], Visible = false, InputType = inputType.Combo, DataSource = itemGrpList, ValueMember = "ID", DisplayMember = "ITEM_GROUP", Width = "150px" },
                new DGColumn { Name = "ITEM2_ID", Caption = localizer["Main"] + " " + localizer["Item"], Visible = false, InputType = inputType.Combo, DataSource = item2List, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required = true },
                new DGColumn { Name = "ITEM_ID", Caption = localizer["Item Name"], InputType = inputType.Combo, DataSource = itemList, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required = true},
                new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.Number, Format = "N0" },
                new DGColumn { Name = "QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.Number, Format = "N3" },
                new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType = inputType.Combo, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new DGColumn { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" }
            );

            // The batch combo is bound to itemBatchList itself. cellValidated clears and refills
            // that same list, so the choices follow the current item.
            detColumns.Add(new DGColumn { Name = "ITEM_BATCH_NO", Width = "200px", Caption = localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."], MaxLength = 30, InputType = inputType.Combo, DataSource = itemBatchList, ValueMember = "ITEM_BATCH_NO", DisplayMember = "ITEM_BATCH_NO" });
            detColumns.Add(new DGColumn { Name = "MFG_DATE", Caption = localizer["Mgf."] + " " + localizer["Date"], Width = "160px", InputType = inputType.Date, Format = "dd-MM-yyyy" });
            detColumns.Add(new DGColumn { Name = "EXP_DATE", Caption = localizer["Exp."] + " " + localizer["Date"], Width = "160px", InputType = inputType.Date, Format = "dd-MM-yyyy" });
            detColumns.Add(new DGColumn { Name = "ITEM_COMP_ID", Caption = localizer["Item"] + " " + localizer["Company"], Width = "250px", InputType = inputType.Combo, DataSource = icompList, ValueMember = "ID", DisplayMember = "COMP_NAME" });

            if (item2List.Count > 0) { detColumns.GetColumn("ITEM2_ID").Visible = true; }
            // For each line-level tax setup row, a percent column and an amount column are named
            // from DB_FIELD_NAME plus _PER or _AMT, so names like TAX1_PER reach cellValidated's
            // cases. NET_AMOUNT is added only when at least one such row exists.
            var dTax = taxSetup.FindAll(x => x.SHOW_IN == "D");
            if (dTax.Count > 0)
            {
                foreach (var r in dTax)
                {
                    detColumns.Add(new DGColumn { Name = r.DB_FIELD_NAME + "_PER", Caption = localizer[r.AL_CAPTION] + " (%)", Width = "90px", InputType = inputType.Number, Format = "N2" });
                    detColumns.Add(new DGColumn { Name = r.DB_FIELD_NAME + "_AMT", Caption = localizer[r.AL_CAPTION] + " (" + r.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
                }
                detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
            }
            dTax.Clear();

            alColumns.AddRange(
                new DGColumn { Name = "AL_CAPTION", Caption = localizer["Caption"], Width = "150px" },
                new DGColumn { Name = "AL_TYPE", Caption = "+/-", Width = "35px" },
                new DGColumn { Name = "AL_PER", Caption = "%", Width = "50px" },
                new DGColumn { Name = "AL_AMT", Caption = localizer["Amount"], Width = "150px" }
            );

            orderDetColumns.AddRange(
                new DGColumn { Name = "ORDER_NO", Width = "150px", Caption = localizer["Order"], FooterText = "COUNT" },
                new DGColumn { Name = "ORDER_DATE", Width = "130px", Caption = localizer["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy" },
                new DGColumn { Name = "ITEM_NAME", Width = "200px", Caption = localizer["Item Name"] },
                new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.Number, Format = "N0" },
                new DGColumn { Name = "QTY2", Caption = localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.Number, Format = "N3" },
                new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType = inputType.Combo, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new DGColumn { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" }
            );

            // An EntryID from the query string opens that challan. The page array {Count, lastId}
            // has two items, so PageChange reads position Count and shows the last ID in the list.
            if (EntryID > 0) { dataItems.Add(EntryID); }
            if (dataItems.Count > 0) { int[] jPage = { dataItems.Count, dataItems[^1] }; PageChange(jPage); }
            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Starts a new challan. The shown record goes into the snapshots first, so its book and
    /// department carry over to the blank entry. Then the lines are reset to one empty row and the
    /// add/less rows are rebuilt from the tax setup.
    /// </summary>
    private void AddClick()
    {
        // Copies the current header into currRow before clearing bindRow; the book and department
        // read back a few lines later depend on this order.
        _db.CopyClassValue(currRow, bindRow);
        _db.CopyClassValue(bindRow, new T_SAL_CHLN());

        // Detail grid stets :
        curr_det = _db.CopyClass(detailRows);
        detailRows.Clear();
        detailRows.Add(new T_SAL_CHLN_DET());

        curr_al = _db.CopyClass(alRows);
        alRows.Clear();

        // When no book or department carried over, the first entry of each list is used. The book
        // must be settled before the number lookup just below, which filters on BOOK_ID.
        bindRow.BOOK_ID = currRow.BOOK_ID;
        bindRow.DEPARTMENT_ID = currRow.DEPARTMENT_ID;
        if (bookList.Count > 0 && bindRow.BOOK_ID < 1) { bindRow.BOOK_ID = bookList[0].ID; }
        if (deptList.Count > 0 && bindRow.DEPARTMENT_ID < 1) { bindRow.DEPARTMENT_ID = deptList[0].ID; }
        // Asks for a fresh challan number for the chosen book.
        txt_TRANS_NO_Change(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = "" });

        bindRow.TRANS_DATE = DateTime.Now.Date;
        bindRow.IS_ACTIVE = true;
        bindRow.BASE_BY = 1;
        bindRow.PAY_TYPE = 1;

        // Called after alRows is cleared, so every "M" tax setup row is added back as a new
        // add/less row.
        taxDetUpdate();
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Snapshots the shown header, lines and add/less rows. SaveClick compares against these
    /// snapshots and CancelClick restores them. It also adds any tax setup add/less rows the
    /// challan lacks.
    /// </summary>
    private void EditClick()
    {
        _db.CopyClassValue(currRow, bindRow);
        curr_det = _db.CopyClass(detailRows);
        curr_al = _db.CopyClass(alRows);
        taxDetUpdate();
    }

    /// <summary>
    /// Makes sure each tax setup row with SHOW_IN "M" has an add/less row, matched by caption. An
    /// existing row only has its account refreshed. A missing row is added with temporary negative
    /// IDs -1, -2 and so on, and sNo counts only the rows added. SaveClick replaces those IDs with
    /// real ones.
    /// </summary>
    private void taxDetUpdate()
    {
        short sNo = 1;
        foreach (var row in taxSetup.FindAll(x => x.SHOW_IN == "M"))
        {
            var al = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
            if (al != null)
            {
                if (al.AL_ACC_ID != row.AL_ACC_ID) { al.AL_ACC_ID = row.AL_ACC_ID; }
            }
            else
            {
                alRows.Add(new()
                {
                    ID = sNo * -1,
                    AL_ACC_ID = row.AL_ACC_ID,
                    AL_CAPTION = row.AL_CAPTION,
                    AL_BASE_FIELD = row.AL_BASE_FIELD,
                    AL_PER = row.AL_PER,
                    AL_AMT = row.AL_AMT,
                    AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0],
                    SR_NO = sNo++
                });
            }
        }
    }

    /// <summary>
    /// A book change renumbers the challan, because numbers are counted per book.
    /// </summary>
    private void bookChanged()
    {
        txt_TRANS_NO_Change(new Microsoft.AspNetCore.Components.ChangeEventArgs { Value = "" });
    }

	/// <summary>
	/// Sets TRANS_NO from GetMaxNoAsync over the rows of the year table that share the current book
	/// and the prefix passed in arg. The callers in this page pass an empty value.
	/// </summary>
	private async void txt_TRANS_NO_Change(ChangeEventArgs arg)
    {
        string qryWhere = $"BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({arg?.Value?.toSql("C", true)},'')";
        bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_CHLN", "TRANS_NO", qryWhere);
        StateHasChanged();
    }

    /// <summary>
    /// Due date equals the challan date plus DUE_DAYS; PageChange also calls this so a loaded
    /// challan shows its due date.
    /// </summary>
    private void dueDaysChanged()
    {
        dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }

    /// <summary>
    /// Runs when a customer is picked. It compares the customer's STATE_ID with the company state
    /// from the session, and lines validated after that use the result.
    /// </summary>
    private void partyChanged(object row)
    {
        if (row is null) { return; }
        equalState = nCmpStateId == ((AccList)row).STATE_ID;
    }

    /// <summary>
    /// Fills the print range with only the shown challan's number and opens the print dialog.
    /// SaveClick calls this after a new entry is saved.
    /// </summary>
    private void PrintClick()
    {
        if (bindRow != null)
        {
            printBookID = bindRow.BOOK_ID;
            cPrintChr = bindRow.TRANS_CHR;
            nPrintFrom = bindRow.TRANS_NO;
            nPrintTo = bindRow.TRANS_NO;
        }
        print = true;
    }

    private async void PrintStart(byte nPrintType = 1)
    {
        // The SQL gathers the IDs of every challan in the book whose prefix and number fall in the
        // chosen range into one comma-joined string. For example, IDs 11 and 12 give "11,12," and
        // the trailing comma is trimmed after the call.
        string Sql = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_SAL_CHLN S "
                   + $" WHERE ISNULL(S.TRANS_CHR,'') = {cPrintChr.toSql("C", false)} "
                   + $" AND S.BOOK_ID = {printBookID} "
                   + $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};"
                   + " SELECT @X;";

        string cIds = _db.ExecScaler<string>(Sql).TrimEnd(',');
        if (!cIds.isEmpty())
        {
            var bookName = bookList.FirstOrDefault(x => x.ID == printBookID);
            INVPrints prints = new(_db, _js);
            // Prints through the book's TAX_TYPE. A false result is reported as missing print
            // settings. The dialog closes after either result, but stays open when no IDs were
            // found.
            if (await prints.SaleBillPrint(cIds, paging.PageName, printBookID, bookName.TAX_TYPE, nPrintType, noOfCopy))
            { tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Print Successfully."]); }
            else
            {
                tSrv.ShowInfo(localizer["Settings Not Found!"]);
            }
            print = false;
            StateHasChanged();
        }
        else
            tSrv.ShowInfo(localizer["Data Not Found!"]);
    }

    /// <summary>
    /// Shows the order-number button column only when the challan's base type is 2.
    /// </summary>
    private void baseTypeChanged(byte val)
    {
        detColumns.GetColumn("SAL_ORDR_NO").Visible = bindRow.BASE_BY == 2;
        StateHasChanged();
    }

    /// <summary>
    /// Opens the order-picking popup from the order button cell. It loads the open order lines for
    /// the current book and customer and leaves out any line already linked in detailRows.
    /// </summary>
    private async void cellButtonClick(sColumnEventArg e)
    {
        if (e.Column.Name.Equals("SAL_ORDR_NO"))
        {
            orderList = await _dbInvtLst.GetSalOrderDet(bindRow.BOOK_ID, bindRow.CUSTOMER_ID);
            int[] aUsedid = detailRows.Select(x => x.SAL_ORDR_DET_ID).ToArray();
            var list = orderList.Where(x => !aUsedid.Contains(x.ID)).ToArray();
            orderList.Clear();
            orderList.AddRange(list);

            modelTitle = e.Column.Caption;
            if (e.RealEventArg != null)
            {
                // Places the popup 83 pixels above the click's screen Y. A result under 1 falls
                // back to 300.
                if (e.RealEventArg is MouseEventArgs evnt) { listTop = (int)(evnt.ScreenY - 83); }
                if (listTop < 1) { listTop = 300; }
            }

            showOrderList = true;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Reacts to an edited grid cell. A category change narrows the item combo. An item change
    /// loads the rate, unit, tax and add/less percents and the batches. Any quantity, rate or
    /// percent change recomputes the line. Each path ends by rerendering.
    /// </summary>
    private async void cellValidated(sColumnEventArg e)
    {
        if (e.Row is not T_SAL_CHLN_DET row) return;

        switch (e.Column.Name)
        {
            case "ITEM_GRP_ID":
                if (row.ITEM_GRP_ID > 0)
                {
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                }
                else
                {
                    // With no category chosen, the list keeps items whose GROUP_ID differs from
                    // the row's category value.
                    itemList = allItemList.FindAll(x => x.GROUP_ID != row.ITEM_GRP_ID);
                }
                detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                break;

            case "ITEM2_ID":
            case "ITEM_ID":
                // A chosen main item supplies the defaults; otherwise the line item does.
                var itm = row.ITEM2_ID > 0 ? item2List.Find(x => x.ID == row.ITEM2_ID) : itemList.Find(x => x.ID == row.ITEM_ID);
                if (itm != null)
                {                    
                    // The previous item's amounts go, so a percent the new item lacks leaves none.
                    row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                    // The sale rate is loaded only for base type 1, so lines copied from an order
                    // keep the order's rate.
                    if (bindRow.BASE_BY == 1) { row.RATE = itm.SALE_RATE; }
                    row.RATE_ON = itm.UNIT_ID;

                    row.TAX1_PER = 0; row.TAX2_PER = 0; row.TAX3_PER = 0;
                    // TAX1/TAX2 apply when the customer's state equals the company state, and TAX3
                    // applies otherwise. equalState is set when a customer is picked in the combo
                    // or a challan is loaded.
                    if (equalState && itm.TAX1_PER > 0)
                    {
                        row.TAX1_PER = itm.TAX1_PER;
                        row.TAX2_PER = itm.TAX2_PER;
                    }
                    else if (!equalState && itm.TAX3_PER > 0)
                    {
                        tSrv.ShowInfo("Client from other state.");
                        row.TAX3_PER = itm.TAX3_PER;
                    }
                    row.TAX4_PER = itm.TAX4_PER;
                    row.TAX5_PER = itm.TAX5_PER;
                    row.LESS_PER = itm.LESS_PER;
                    row.ADD_PER = itm.ADD_PER;
                }

                // Batches for the line item are loaded whether or not an item was found. When
                // exactly one batch exists, its number, dates, serial and company fill the line.
                var batchs = await _dbInvtLst.GetItemBatchList(row.ITEM_ID);
                itemBatchList.Clear();
                if (batchs.Count > 0) { itemBatchList.AddRange(batchs); }
                if (itemBatchList.Count == 1)
                {
                    row.ITEM_BATCH_NO = itemBatchList[0].ITEM_BATCH_NO;
                    row.MFG_DATE = itemBatchList[0].MFG_DATE;
                    row.EXP_DATE = itemBatchList[0].EXP_DATE;
                    row.ITEM_SERIAL_NO = itemBatchList[0].ITEM_SERIAL_NO;
                    row.ITEM_COMP_ID = itemBatchList[0].ITEM_COMP_ID;
                }

                setTotalValue(row);
                showItemStock(row.ITEM_ID, row.ITEM2_ID);
                break;

            // Fills batch details only when the typed batch number matches exactly one loaded
            // batch. The stock footer is refreshed either way.
            case "ITEM_BATCH_NO":
                var batch = itemBatchList.FindAll(x => x.ITEM_BATCH_NO == row.ITEM_BATCH_NO);
                if (batch.Count == 1)
                {
                    row.ITEM_BATCH_NO = batch[0].ITEM_BATCH_NO;
                    row.MFG_DATE = batch[0].MFG_DATE;
                    row.EXP_DATE = batch[0].EXP_DATE;
                    row.ITEM_SERIAL_NO = batch[0].ITEM_SERIAL_NO;
                    row.ITEM_COMP_ID = batch[0].ITEM_COMP_ID;
                }
                showItemStock(row.ITEM_ID, row.ITEM2_ID);
                break;

            case "LESS_PER":
            case "LESS_AMT":
            case "TAX1_PER":
            case "TAX1_AMT":
            case "TAX2_PER":
            case "TAX2_AMT":
            case "TAX3_PER":
            case "TAX3_AMT":
            case "TAX4_PER":
            case "TAX4_AMT":
            case "TAX5_PER":
            case "TAX5_AMT":
            case "RATE_ON":
            case "ADD_PER":
            case "ADD_AMT":
            case "RATE":
            case "QTY1":
            case "QTY2":
            case "QTY3":
                // With a main item and no QTY2 yet, QTY2 is derived from QTY1; for example, QTY1
                // 10 with AUTO_QTY2 2.5 gives 25.
                if (row.ITEM2_ID > 0 && row.QTY2 == 0)
                {
                    var itmq = item2List.Find(x => x.ID == row.ITEM2_ID );
                    if (itmq != null) { row.QTY2 = row.QTY1 * itmq.AUTO_QTY2; }
                }
                setTotalValue(row);
                break;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Recalculates the header totals when an add/less row's type, percent or amount is edited.
    /// </summary>
    private async void addLessCellValidated(sColumnEventArg e)
    {
        switch (e.Column.Name)
        {
            case "AL_TYPE":
            case "AL_PER":
            case "AL_AMT":
                calcNetAmtWithAddLess();
                break;
        }
    }

    /// <summary>
    /// Computes a line's AMOUNT from the quantity chosen by the unit type, fills in add, less and
    /// tax amounts from their percents, sets NET_AMOUNT, and then recomputes the header totals.
    /// </summary>
    private void setTotalValue(T_SAL_CHLN_DET row)
    {
        var uom = uomList.Find(x => x.ID == row.RATE_ON);
        if (uom != null)
        {
            // Unit type 2 prices on QTY2, type 3 on QTY3 and any other type on QTY1. The quantity
            // is divided by P_UNIT_QTY when that is above 1; for example, QTY2 500, P_UNIT_QTY
            // 1000 and RATE 80 give 40. With no unit found, AMOUNT is QTY1 × RATE.
            if (uom.U_TYPE_ID == 2)
                row.AMOUNT = row.QTY2 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1) * row.RATE;
            else if (uom.U_TYPE_ID == 3)
                row.AMOUNT = row.QTY3 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1) * row.RATE;
            else
                row.AMOUNT = row.QTY1 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1) * row.RATE;
        }
        else
            row.AMOUNT = row.QTY1 * row.RATE;

        // Amounts are derived only while they are still zero, so an amount typed by hand survives
        // later recalculation; cellValidated zeroes them on an item change so they are derived
        // again.
        if (row.LESS_PER != 0 & row.LESS_AMT == 0) { row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2); }
        if (row.ADD_PER != 0 & row.ADD_AMT == 0) { row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2); }
        // Taxes apply to the amount after add and less. For example, AMOUNT 1000 with LESS_PER 10
        // gives LESS_AMT 100 and a base of 900. TAX1_PER 9 and TAX2_PER 9 then give 81 each, so
        // NET_AMOUNT is 1062.
        var xAmount = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;
        if (row.TAX1_PER != 0 & row.TAX1_AMT == 0) { row.TAX1_AMT = Math.Round(row.TAX1_PER * xAmount / 100, 2); }
        if (row.TAX2_PER != 0 & row.TAX2_AMT == 0) { row.TAX2_AMT = Math.Round(row.TAX2_PER * xAmount / 100, 2); }
        if (row.TAX3_PER != 0 & row.TAX3_AMT == 0) { row.TAX3_AMT = Math.Round(row.TAX3_PER * xAmount / 100, 2); }
        if (row.TAX4_PER != 0 & row.TAX4_AMT == 0) { row.TAX4_AMT = Math.Round(row.TAX4_PER * xAmount / 100, 2); }
        if (row.TAX5_PER != 0 & row.TAX5_AMT == 0) { row.TAX5_AMT = Math.Round(row.TAX5_PER * xAmount / 100, 2); }
        var nNetAmt = xAmount + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
        row.NET_AMOUNT = nNetAmt;
        calcNetAmtWithAddLess();
        StateHasChanged();
    }

    /// <summary>
    /// Rebuilds the header totals from all lines and the add/less rows. The add/less sum adds '+'
    /// rows and subtracts '-' rows, and it feeds only TOT_NET_AMT.
    /// </summary>
    private void calcNetAmtWithAddLess()
    {
        decimal addLess = 0;
        // TOT_AMT is set before the loop because percentage rows are taken of it; for example,
        // TOT_AMT 1000 with a '-' row at 2% gives AL_AMT 20 and an addLess of -20.
        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        foreach (var row in alRows)
        {
            // A percentage-based add/less row takes that percentage of the current TOT_AMT each
            // time the totals are calculated.
            if (row.AL_PER != 0) { row.AL_AMT = (bindRow.TOT_AMT * row.AL_PER) / 100; }
            addLess += row.AL_TYPE == '-' ? -row.AL_AMT : row.AL_AMT;
        }

        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
        // Net total is the sum of the line NET_AMOUNT values plus the signed add/less sum.
        bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + addLess;

        if (autoAmtRound)
        {
            var row = alRows.Find(x => x.AL_CAPTION.equals("ROUND OFF"));
            if (row != null && row.AL_AMT == 0)
            {
                // Rounds the net total to a whole number through the ROUND OFF row, and only while
                // that row's amount is zero. For example, 100.40 gives a diff of 0.40, type '-'
                // and a total of 100.00, while 100.60 gives a diff of -0.40, type '+' and a total
                // of 101.00.
                var diff = bindRow.TOT_NET_AMT - Math.Round(bindRow.TOT_NET_AMT, 0);
                row.AL_TYPE = diff < 0 ? '+' : '-';
                row.AL_AMT = Math.Abs(diff);
                bindRow.TOT_NET_AMT -= diff;
            }
        }

        StateHasChanged();
    }

    /// <summary>
    /// Writes the stock balance into the grid column footers. batchNo, when given, limits the
    /// lookup to that batch.
    /// </summary>
    private async void showItemStock(int itemID, int item2ID, string batchNo = "")
    {
        string cText = "";
        // When main items are in use, the line item's footer shows BAL_QTY2 and the main item's
        // footer shows BAL_QTY1.
        if (item2List.Count > 0)
        {
            var stockQty2 = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}");
            detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + stockQty2.toString();

            var stockQty1 = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {item2ID}");
            detColumns.GetColumn("ITEM2_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + stockQty1.toString();
        }
        else
        {
            if (!batchNo.isEmpty())
            {
                cText = "AND ITEM_BATCH_NO = " + batchNo.toSql("C", true);
            }

            // Without main items, the footer shows BAL_QTY1, or BAL_QTY2 when BAL_QTY1 is null.
            var stockBal = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID} {cText}");
            detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + stockBal.toString();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Saves, updates or deletes according to paging.PageLastStatus. It validates, assigns IDs and
    /// totals, builds the challan, line and add/less SQL with the order-line and stock updates, and
    /// runs them as one batch. Errors are shown as a numbered list, and any exception is shown as a
    /// toast.
    /// </summary>
    private async void SaveClick()
    {
        try
        {
            loading = true;

            Dictionary<string, string> db = new();
            // Delete skips validation. Otherwise the duplicate number check, the removal of blank
            // lines and the paging validation all add entries to db.
            if (paging.PageLastStatus != AEDVStatus.Delete)
            {
                if (!bindRow.TRANS_NO.isEmpty())
                {
                    // The challan number must be unique within its book and prefix in the year table. The
                    // ID check excludes the record being edited from the duplicate search.
                    if (_db.ExecScaler<int>("SELECT ID FROM @YEAR.T_SAL_CHLN WHERE ID != " + bindRow.ID + " AND BOOK_ID = " + bindRow.BOOK_ID + " AND TRANS_DATE IS NOT NULL AND TRANS_NO = " + bindRow.TRANS_NO.toSql("N", true) + " AND ISNULL(TRANS_CHR,'') = ISNULL(" + bindRow.TRANS_CHR.toSql("C", true) + ",'')") > 0)
                    { db.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Challan"] + localizer["No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]); }
                }

                // Lines with no item are dropped before validation and saving.
                var emptyItem = detailRows.FindAll(x => x.ITEM_ID == 0);
                foreach (var row in emptyItem) { detailRows.Remove(row); }
                db = paging.IsValid(db);
            }

            if (db.Count == 0)
            {
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    // Real IDs come from GetNewIDAsync for the header and for every line or
                    // add/less row whose ID is below 1, which covers the temporary negative IDs.
                    // Lines are renumbered 1, 2, 3 in their current order.
                    if (bindRow.ID < 1) { bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                    short nSrNo = 1;
                    foreach (var row in detailRows)
                    {
                        row.SR_NO = nSrNo++;
                        // Line and add/less rows are tied to the header only when they have no
                        // parent yet.
                        if (row.SAL_CHLN_ID < 1) { row.SAL_CHLN_ID = bindRow.ID; }
                        if (row.ID < 1) { row.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                        row.IS_ACTIVE = true;
                    }

                    foreach (var row in alRows)
                    {
                        if (row.SAL_CHLN_ID < 1) { row.SAL_CHLN_ID = bindRow.ID; }
                        if (row.ID < 1) { row.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                    }

                    // Quantity totals are kept only on save, and the money totals are recomputed
                    // just after so they match the final lines.
                    bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                    bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                    bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);

                    calcNetAmtWithAddLess();
                }

                // cUpdateOrdr lists the order-line ID of every line, including 0 for direct lines;
                // for example, "0,0,57". cFreeOrdr collects order lines that the edit removed.
                string cUpdateOrdr = "", cFreeOrdr = "";
                foreach (var row in detailRows) { cUpdateOrdr += row.SAL_ORDR_DET_ID + ","; }
                cUpdateOrdr = cUpdateOrdr.TrimEnd(',', ' ');

                List<string> cStkUpd = new();
                // On delete, a stock refresh is queued for each line's item, company and batch and
                // for its main item.
                if (paging.PageLastStatus == AEDVStatus.Delete)
                {
                    foreach (var row in detailRows)
                    {
                        cStkUpd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C", true)}");
                        cStkUpd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM2_ID}, null, null");
                    }
                }
                else if (paging.PageLastStatus == AEDVStatus.Edit)
                {
                    // On edit, each saved line queues a main-item stock refresh. It queues an
                    // item/company/batch refresh only when a current line has the same item,
                    // company and batch, and it marks its order line for release when no current
                    // line still uses it.
                    foreach (var row in curr_det)
                    {
                        if (detailRows.FindAll(x => x.ITEM_ID == row.ITEM_ID && x.ITEM_COMP_ID == row.ITEM_COMP_ID && x.ITEM_BATCH_NO.toString() == row.ITEM_BATCH_NO.toString()).Count > 0)
                            cStkUpd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C", true)}");
                        if (row.SAL_ORDR_DET_ID > 0 && !detailRows.Exists(x => x.SAL_ORDR_DET_ID == row.SAL_ORDR_DET_ID)) { cFreeOrdr += row.SAL_ORDR_DET_ID + ","; }
                        cStkUpd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM2_ID}, null, null");
                    }
                }

                // Everything from here to End goes out as one batch. GetUpdateSql receives the
                // current and snapshot rows for each table.
                _db.Beging();
                _db.AddSql(_db.GetUpdateSql<T_SAL_CHLN>("@YEAR.[T_SAL_CHLN]", paging.PageLastStatus, bindRow, currRow));
                _db.AddSql(_db.GetUpdateSql<T_SAL_CHLN_DET>("@YEAR.[T_SAL_CHLN_DET]", paging.PageLastStatus, detailRows, curr_det));
                _db.AddSql(_db.GetUpdateSql<T_SAL_CHLN_DET_AL>("@YEAR.[T_SAL_CHLN_DET_AL]", paging.PageLastStatus, alRows, curr_al));

                // Linked order lines become inactive when a challan is saved and active again when
                // it is deleted, so an order line can be billed only once.
                if (!cUpdateOrdr.isEmpty()) { _db.AddSql($"UPDATE @YEAR.T_SAL_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({cUpdateOrdr})"); }
                if (!cFreeOrdr.isEmpty()) { _db.AddSql($"UPDATE @YEAR.T_SAL_ORDR_DET SET IS_ACTIVE = 1 WHERE ID IN ({cFreeOrdr.TrimEnd(',')})"); }
                // Refreshes this challan's journal entry through UPDATE_SAL_JRNL_CI with the
                // 'SLCH' code.
                _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL_CI] {bindRow.ID}, 0, 'SLCH'");

                // Stock refresh calls run last in the batch, after the challan rows are written.
                if (cStkUpd.Count > 0) { _db.AddSql(string.Join(";", cStkUpd)); }


                // An empty result from End means success; any other text is shown as the error.
                var iRes = await _db.End();
                if (iRes.isEmpty())
                {
                    // A new challan joins the pager list, and the print dialog opens for its
                    // number.
                    if (paging.PageLastStatus == AEDVStatus.New)
                    {
                        dataItems.Add(bindRow.ID);
                        PrintClick();
                        detColumns.GetColumn("ITEM_ID").FooterText = "";
                        paging.PageStatus = AEDVStatus.New;
                        tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Save Successfully."]);
                        paging.PageStatus = AEDVStatus.None;
                    }
                    else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
                    {
                        dataItems.Remove(bindRow.ID);
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Delete Successfully."]);
                    }
                    else
                    {
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Update Successfully."]);
                    }
                }
                else
                    tSrv.ShowError(iRes);
            }
            else
            {
                // Numbers each validation message on its own line, for example "1. ..." and "2.
                // ...", and shows them in one error toast.
                int i = 1;
                string cMsg = "";
                foreach (var item in db) { cMsg += (i++) + ". " + item.Value + Environment.NewLine; }
                tSrv.ShowError(cMsg);
            }

            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // On an exception the loading flag is cleared, but no rerender is requested here.
            tSrv.ShowError(title + " : " + ex.Message);
            loading = false;
        }
    }

    private void DeleteClick()
    {

    }

    private void CancelClick()
    {
        // Cancelling a new entry reloads the last record in the list. Cancelling an edit copies
        // the saved header, line and add/less values back.
        if (paging.PageLastStatus == AEDVStatus.New)
        {
            if (dataItems.Count > 0)
            {
                int[] aPage = { 0, 0, dataItems[^1] };
                PageChange(aPage);
            }
        }
        else if (paging.PageLastStatus == AEDVStatus.Edit)
        {
            // Copies the snapshots back, so edits to the header, lines and add/less rows are
            // dropped.
            _db.CopyClassValue(bindRow, currRow);
            detailRows = _db.CopyClass(curr_det);
            alRows = _db.CopyClass(curr_al);
        }
        paging.PageStatus = AEDVStatus.None;
        StateHasChanged();
    }

    //------------------- Search Event Manager : ----------------------------

    private async void SearchClick()
    {
        // Lists closed challans (IS_OPEN = 0) that match the month, prefix, number and date
        // filters, with book and customer names joined in.
        loading = true;
        StateHasChanged();
        string cWhere = "";
        // The month filter only matches the calendar month number. The prefix, number range and
        // date range apply as in the other documents' searches.
        if (!srchMnth.isEmpty()) { cWhere += " AND MONTH(S.TRANS_DATE) = " + srchMnth; }
        if (!searchChr.isEmpty()) { cWhere += " AND ISNULL(S.TRANS_CHR,'') = " + searchChr.toSql("C"); }
        if (searchFromNo > 0) { cWhere += $" AND S.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}"; }
        // A date before year 2001, such as an unset DateTime or a missing S_DATE, turns the date
        // filter off.
        if (searchFromDate.Year >= 2001) { cWhere += " AND S.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D"); }

        string cSql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[DUE_DAYS], S.[TOT_NET_AMT], " +
                        " B.ACC_NAME BOOK_NAME, C.ACC_NAME CUSTOMER_NAME, S.[BOOK_ID], S.[CUSTOMER_ID] " +
                        "FROM @YEAR.T_SAL_CHLN As S " +
                        "LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
                        "LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
                        "WHERE S.IS_OPEN = 0 " + cWhere;

        searchViewRows = await _db.GetDataAsync<T_SAL_CHLN>(cSql);

        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Picking a month sets the month filter and runs the search at once.
    /// </summary>
    private void mnthClick(string mnth)
    {
        srchMnth = mnth;
        SearchClick();
    }

    /// <summary>
    /// Clears only the month filter; the other search fields keep their values.
    /// </summary>
    private void SearchClearClick()
    {
        srchMnth = "";
    }

    /// <summary>
    /// Opens a search hit. Its ID is added to dataItems once so the pager can return to it, and the
    /// challan is then loaded directly by ID.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
        if (e.Row is not T_SAL_CHLN row) { return; }
        if (!dataItems.Contains(row.ID)) { dataItems.Add(row.ID); }

        int[] aPage = { 0, 0, row.ID };
        PageChange(aPage);
    }

    /// <summary>
    /// Loads one challan with its lines and add/less rows, then rebuilds the state that depends on
    /// it: the state match, the order column's visibility and the due date. It does nothing when
    /// dataItems is empty.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
        if (dataItems == null || dataItems.Count < 1) { return; }
        int nId = 0;
        // {0, 0, id} loads that ID directly. Otherwise aPage[0] is a 1-based position into
        // dataItems, so {3, ...} loads the third ID.
        if (aPage[0] == 0 && aPage.Length > 2)
            nId = aPage[2];
        else
            nId = dataItems[aPage[0] - 1];

        string cSql = $"SELECT * FROM @YEAR.T_SAL_CHLN WHERE ID = {nId}";
        var rows = await _db.GetDataAsync<T_SAL_CHLN>(cSql);

        cSql = $"SELECT * FROM @YEAR.T_SAL_CHLN_DET WHERE SAL_CHLN_ID = {nId}";
        detailRows = await _db.GetDataAsync<T_SAL_CHLN_DET>(cSql);

        cSql = $"SELECT * FROM @YEAR.T_SAL_CHLN_DET_AL WHERE SAL_CHLN_ID = {nId}";
        alRows = await _db.GetDataAsync<T_SAL_CHLN_DET_AL>(cSql);

        // When the ID returns no header, bindRow is reset to a blank challan, while the lines and
        // add/less rows keep what the queries returned.
        if (rows != null && rows.Count > 0)
            _db.CopyClassValue(bindRow, rows[0]);
        else
            _db.CopyClassValue(bindRow, new T_SAL_CHLN());

        // The state match is taken from the loaded customer, so tax choices for lines added later
        // follow the challan and not the last customer picked.
        var party = partyList.Find(x => x.ID == bindRow.CUSTOMER_ID);
        equalState = party != null && nCmpStateId == party.STATE_ID;

        detColumns.GetColumn("SAL_ORDR_NO").Visible = bindRow.BASE_BY == 2;
        dueDaysChanged();
        StateHasChanged();
    }

    /// <summary>
    /// Closes the order popup without adding any lines.
    /// </summary>
    private void onModelClose(sEventArgs e)
    {
        showOrderList = false;
        StateHasChanged();
    }

    /// <summary>
    /// Adds the order lines ticked in the popup as challan lines, then leaves one blank line for
    /// further input.
    /// </summary>
    private void onOkClicked(sEventArgs e)
    {
        var vals = (List<string>)e.Value;
        // The popup returns the chosen IDs as strings, so they are compared with each order line's
        // ID as text.
        var billeds = orderList.FindAll(x => vals.Contains(x.ID.ToString()));
        // Blank lines go first, so new lines are numbered straight after the filled ones.
        var emptyItem = detailRows.FindAll(x => x.ITEM_ID == 0);
        foreach (var row in emptyItem) { detailRows.Remove(row); }


        // New lines get temporary negative IDs that follow the line count. With 2 filled lines
        // they get -3, -4 and so on, with SR_NO 3, 4. SaveClick replaces these IDs.
        int xID = (detailRows.Count + 1) * -1;
        foreach (var row in billeds)
        {
            var nrow = new T_SAL_CHLN_DET
            {
                ID = xID--,
                SR_NO = (short)(detailRows.Count + 1),
                SAL_ORDR_ID = row.ORDER_ID,
                SAL_ORDR_DET_ID = row.ID,
                SAL_ORDR_NO = row.ORDER_NO,
                ITEM_GRP_ID = row.ITEM_GRP_ID,
                ITEM_ID = row.ITEM_ID,
                RATE_ON = row.RATE_ON,
                QTY1 = row.QTY1,
                QTY2 = row.QTY2,
                QTY3 = row.QTY3,
                RATE = row.RATE,
                AMOUNT = row.AMOUNT
            };


            detailRows.Add(nrow);
            var evntArgs = new sColumnEventArg
            {
                Column = detColumns.GetColumn("ITEM_ID"),
                Row = nrow
            };
            // Runs the item-change logic on each copied line to bring in taxes, batches and
            // totals; because the base type is 2 here, the order's rate is kept.
            cellValidated(evntArgs);
        }

        detailRows.Add(new T_SAL_CHLN_DET());
        showOrderList = false;
        StateHasChanged();
    }

    /// <summary>
    /// Clears the page's lists and column sets when the component is disposed.
    /// </summary>
    void IDisposable.Dispose()
    {
        dataItems.Clear();
        recBaseTypes.Clear();
        recPayTypes.Clear();
        searchViewRows.Clear();
        detailRows.Clear();
        curr_det.Clear();
        alRows.Clear();
        curr_al.Clear();
        bookList.Clear();
        partyList.Clear();
        agentList.Clear();
        itemGrpList.Clear();
        itemList.Clear();
        allItemList.Clear();
        uomList.Clear();
        taxSetup.Clear();
        detColumns.Clear();
        viewColumns.Clear();
        alColumns.Clear();
        GC.SuppressFinalize(this);
    }
}
