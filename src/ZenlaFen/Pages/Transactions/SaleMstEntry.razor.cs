/*
 * Runs the sales bill entry page. After the first render it sizes the grids from the browser
 * height, reads the financial-year start and the company state, and loads lookup lists and
 * settings. It then builds the column sets for the list, detail, add/less, order and challan
 * grids, and opens a bill when one is requested. Add and edit snapshot the current detail and
 * add/less rows, then call taxDetUpdate to fill add/less lines from the tax setup. bookChanged
 * renumbers the bill and shows or hides the tax columns according to the book's tax type. bindRow,
 * currRow, detailRows, alRows, taxSetup and appSetting are shared by all these steps.
 */
using valbemexBlazor.Controls;
using valbemexAccount.Model;
using valbemexCommon.Model;
using zenlaFen.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Data;
using Microsoft.Extensions.Localization;
using valbemexAccount.Interface;
using valbemexCommon.Interface;
using valbemexData.Interface;
using zenlaFen.Interface;
using valbemexBlazor;
using Blazored.Toast.Services;

namespace ZenlaFen.Pages.Transactions;

public partial class SaleMst
{
    /// <summary>
    /// Filled from the query string. When it is above zero it is appended to dataItems and that
    /// entry is opened once the first-render load finishes.
    /// </summary>
    [SupplyParameterFromQuery]
    public int EntryID { get; set; }

    protected override void OnInitialized()
    {
        // PageName is the key for the default settings in LoadData and the MENU_NAME filter of the
        // tax setup, so it must be set before any load runs.
        paging.PageName = "sales";
        title = localizer["Sales"];
        recBaseTypes = [localizer["Direct"], localizer["By Order"], localizer["By Challan"]];
        // Default delivery caption, which LoadData replaces when the DELIVERY_AS setting has a
        // value.
        delivery = localizer["Delivery"];
        base.OnInitialized();
    }

    /// <summary>
    /// appSetting is read first because the item filters, delivery caption, rounding and tax flags
    /// all look it up. All lists must be loaded before the grids are built, because the columns
    /// bind to them as data sources.
    /// </summary>
    private async Task LoadData()
    {
        appSetting = await _dbCmn.GetDefValues(paging.PageName);

        bookList = await _dbAccLst.GetAccList(AccTypes.SaleBook);
        allPartyList = await _dbAccLst.GetAccList(AccTypes.SundryDebitor);
        List<AccList> agentParty = await _dbAccLst.GetAccList(AccTypes.AgentParty);
        allPartyList.AddRange(agentParty);
        // partyList is assigned the same list object as allPartyList, which holds sundry debtors
        // followed by agent parties.
        partyList = allPartyList;
        deliveryList = await _dbAccLst.GetAccList(AccTypes.Deliveryterm);
        payTypeList = await _dbCmn.GetStdList("SAL_PAY_TYPE");
        agentList = await _dbAccLst.GetAccList(AccTypes.Agent);
        deliveryList = await _dbAccLst.GetAccList(AccTypes.Deliveryterm);
        deptList = await _dbAccLst.GetDepartmentList(0);
        transportList = await _dbAccLst.GetAccList(AccTypes.Transport);

        itemGrpList = await _dbInvtLst.GetItemGroupList(true);

        M_APP_SETTINGS? item1Filter = appSetting.Find(x => x.NAME == "ITEM1_FILTER");
        // The setting value is appended to the item query as " And (i.<value>)", so it must be a
        // condition on the i alias. A missing or empty value loads items with no extra condition.
        if (item1Filter is null || item1Filter.VALUE.isEmpty()) { itemList = allItemList = await _dbInvtLst.GetItemList(0, true, ""); }
        else { itemList = allItemList = await _dbInvtLst.GetItemList(0, true, " And (i." + item1Filter.VALUE + ")"); }

        M_APP_SETTINGS? item2Filter = appSetting.Find(x => x.NAME == "ITEM2_FILTER");
        // item2List is loaded only when ITEM2_FILTER has a value. Its count later decides whether
        // the Main Item column is shown.
        if (item2Filter != null && !item2Filter.VALUE.isEmpty()) { item2List = await _dbInvtLst.GetItemList(0, true, " And (i." + item2Filter.VALUE + ")"); }

        uomList = await _dbInvtLst.GetUOMList();
        icompList = await _dbInvtLst.GetItemCompanyList();

        // Tax setup rows for this page, ordered by INDEX_NO, with the page name quoted through
        // toSql. The detail tax columns and the add/less lines both come from this list.
        string cmd = "SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql("S", true) + " ORDER BY INDEX_NO;";
        taxSetup = await _db.GetDataAsync<M_TAX_SETUP>(cmd);

        M_APP_SETTINGS? deliverySetting = appSetting.Find(x => x.NAME == "DELIVERY_AS");
        // A non-empty DELIVERY_AS replaces the delivery caption and appends party accounts to the
        // delivery list.
        if (deliverySetting is not null && !deliverySetting.VALUE.isEmpty())
        {
            delivery = deliverySetting.VALUE;
            List<AccList> deliveryParty = await _dbAccLst.GetAccList(AccTypes.Party);
            deliveryList.AddRange(deliveryParty);
        }

        M_APP_SETTINGS? ronda = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
        if (ronda is not null)
        {
            // Only the value "1" turns rounding on; any other value turns it off. A missing
            // setting leaves the field unchanged.
            autoAmtRound = ronda.VALUE.toString() == "1";
        }

        M_APP_SETTINGS? caltax = appSetting.Find(x => x.NAME == "AUTO_TAX_CALC");
        if (caltax is not null)
        {
            // Uses the same rule as rounding: "1" enables automatic tax calculation, and a missing
            // setting leaves the current value.
            autoCalcTax = caltax.VALUE.toString() == "1";
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // All loading waits for the first render because the JavaScript calls below need a
        // rendered page.
        if (firstRender)
        {
            loading = true;
            int[] dim = await _js.InvokeAsync<int[]>("getBrowserDimension");
            // dim[0] is used as the height. For example, 900 gives screenHeight 410 and
            // detailHeight 260, while 700 gives a detailHeight of 60, which is raised to the
            // minimum of 70.
            screenHeight = dim[0] - 490;
            detailHeight = dim[0] - 640;
            if (detailHeight < 70) { detailHeight = 70; }

            string startDate = await Common.GetValue("S_DATE", _js);
            fyFromDate = startDate.toDateTime();

            string stateId = await Common.GetValue("STATE_ID", _js);
            nCmpStateId = stateId.toInteger();

            // Must finish before the column lists below, since their DataSource properties take
            // the lists as they stand at this point.
            await LoadData();

            viewColumns.AddRange([
                new DGColumn { Name= "TRANS_CHR", Caption= localizer["Bill Chr."], Width="50px", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name= "TRANS_NO", Caption= localizer["Bill No."], Width="90px", InputType = inputType.Number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name= "TRANS_DATE", Caption= localizer["Date"], Width="100px", InputType = inputType.DateCalendar, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name= "BOOK_NAME", Caption= localizer["Book"], Width="240px" },
                new DGColumn { Name= "CUSTOMER_NAME", Caption= localizer["Customer"], Width="330px" },
                new DGColumn { Name= "TOT_QTY1", Caption= localizer["Piece"], Width="80px", InputType = inputType.Number, Format = "N0", FooterText= "SUM" },
                new DGColumn { Name= "TOT_QTY2", Caption= localizer["Weight"] + "/" + localizer["Meter"], Width="140px", InputType = inputType.Number, Format = "N3", FooterText= "SUM" },
                new DGColumn { Name= "AVG_RATE", Caption= localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name= "TOT_NET_AMT", Caption= localizer["Total"] + " " + localizer["Amount"], Width="140px", InputType = inputType.Number, Format = "N2", CellAlignment= CellAlignment.MiddleRight, FooterText="SUM" },
                new DGColumn { Name= "DUE_DAYS", Caption= localizer["Due Days"], Width="70px", InputType = inputType.Number, Format = "N0", CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name= "SALE_REF_NO", Caption= localizer["Ref. No."], Width="150px", CellAlignment = CellAlignment.MiddleCenter }
            ]);

            detColumns.AddRange([
                new DGColumn { Name= "SR_NO", Caption= localizer["Sr."], Width="40px", AllowEdit=false, CellAlignment = CellAlignment.MiddleCenter },
                new DGColumn { Name= "SAL_ORDR_NO", Width="150px", Caption= localizer["Order"], Visible = false, InputType = inputType.Text },
                new DGColumn { Name= "SAL_CHLN_NO", Width="150px", Caption= localizer["Challan"], Visible = false, InputType = inputType.Text },
                new DGColumn { Name= "ITEM_GRP_ID", Caption= localizer["Item Category"], Visible = false, InputType = inputType.List, DataSource = itemGrpList, ValueMember = "ID", DisplayMember = "ITEM_GROUP", Width="150px" },
                new DGColumn { Name= "ITEM2_ID", Caption= localizer["Main"] + " " + localizer["Item"], Visible = false, InputType = inputType.List, DataSource = item2List, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width="350px", Required = true },
                new DGColumn { Name= "ITEM_ID", Caption= localizer["Item Name"], InputType = inputType.List, DataSource = itemList, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width="350px", Required = true },
                new DGColumn { Name= "QTY1", Caption=localizer["Piece"], Width="80px", InputType = inputType.Number, Format = "N0", FooterText="SUM" },
                new DGColumn { Name= "QTY2", Caption=localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.Number, Format = "N3", FooterText="SUM" },
                new DGColumn { Name= "RATE", Caption=localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name= "RATE_ON", Caption=localizer["Rate On"], Width="120px", InputType = inputType.List, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new DGColumn { Name= "AMOUNT", Caption=localizer["Amount"], Width="140px", InputType = inputType.Number, Format = "N2", FooterText="SUM" },
                new DGColumn { Name= "ITEM_BATCH_NO", Width="200px", Caption= localizer["Item"] + " " + localizer["Batch"] + " " + localizer["No."], MaxLength = 30, InputType = inputType.List, DataSource = itemBatchList, ValueMember="ITEM_BATCH_NO", DisplayMember="ITEM_BATCH_NO" },
                new DGColumn { Name= "MFG_DATE", Caption= localizer["Mfg.Date"], Width="160px", InputType = inputType.DateCalendar, Format = "dd-MM-yyyy" },
                new DGColumn { Name= "EXP_DATE", Caption= localizer["Exp.Date"], Width="160px", InputType = inputType.DateCalendar, Format = "dd-MM-yyyy" },
                new DGColumn { Name= "ITEM_COMP_ID", Caption= localizer["Item"] + " " + localizer["Company"], Width="250px", InputType = inputType.List, DataSource = icompList, ValueMember = "ID", DisplayMember = "COMP_NAME" }
            ]);

            // The Main Item column starts hidden and is shown only when ITEM2_FILTER produced
            // items.
            if (item2List.Count > 0) { detColumns.GetColumn("ITEM2_ID").Visible = true; }
            // Takes one entry per DB_FIELD_NAME among the detail-level (SHOW_IN "D") tax rows and
            // adds a <field>_PER and a <field>_AMT column for each. bookChanged looks up these
            // exact names, so the naming must stay in step.
            var arrTwo2 = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(g => g.DB_FIELD_NAME).ToList();
            if (arrTwo2.Count > 0)
            {
                foreach (var r in arrTwo2)
                {
                    detColumns.Add(new DGColumn { Name = r.DB_FIELD_NAME + "_PER", Caption= localizer[r.AL_CAPTION] + " (%)", Width="90px", InputType = inputType.Number, Format = "N2" });
                    detColumns.Add(new DGColumn { Name = r.DB_FIELD_NAME + "_AMT", Caption= localizer[r.AL_CAPTION] + " (" + r.AL_TYPE + "₹)", Width="100px", InputType = inputType.Number, Format = "N2", FooterText="SUM" });
                }
                // NET_AMOUNT is added only when at least one detail tax row exists. bookChanged
                // relies on the same condition before it touches that column.
                detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption= localizer["Net Amount"], Width="140px", InputType = inputType.Number, Format = "N2", FooterText="SUM" });
            }
            arrTwo2.Clear();

            alColumns.AddRange([
                new DGColumn { Name= "AL_CAPTION", Caption= localizer["Caption"], Width="150px" },
                new DGColumn { Name= "AL_TYPE", Caption= "+/-", Width="35px" },
                new DGColumn { Name= "AL_PER", Caption= "%", Width="50px", InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name= "AL_AMT", Caption= localizer["Amount"], Width="150px", InputType = inputType.Number, Format = "N2" }
            ]);

            orderDetColumns.AddRange([
                new DGColumn { Name= "ORDER_NO", Width="150px", Caption= localizer["Order"], FooterText = "COUNT" },
                new DGColumn { Name= "ORDER_DATE", Width="130px", Caption= localizer["Date"], InputType = inputType.DateCalendar, Format = "dd-MM-yyyy" },
                new DGColumn { Name= "ITEM_NAME", Width="200px", Caption= localizer["Item Name"] },
                new DGColumn { Name= "QTY1", Caption=localizer["Piece"], Width="80px", InputType = inputType.Number, Format = "N0" },
                new DGColumn { Name= "QTY2", Caption=localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.Number, Format = "N3" },
                new DGColumn { Name= "RATE", Caption=localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name= "RATE_ON", Caption=localizer["Rate On"], Width="120px", InputType = inputType.List, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new DGColumn { Name= "AMOUNT", Caption=localizer["Amount"], Width="140px", InputType = inputType.Number, Format = "N2" , FooterText="SUM" }
            ]);

            challanDetColumns.AddRange([
                new DGColumn { Name= "CHALLAN_NO", Width="150px", Caption= localizer["Challan"], FooterText = "COUNT" },
                new DGColumn { Name= "CHALLAN_DATE", Width="130px", Caption= localizer["Date"], InputType = inputType.DateCalendar, Format = "dd-MM-yyyy" },
                new DGColumn { Name= "ITEM_NAME", Width="200px", Caption= localizer["Item Name"] },
                new DGColumn { Name= "QTY1", Caption=localizer["Piece"], Width="80px", InputType = inputType.Number, Format = "N0" },
                new DGColumn { Name= "QTY2", Caption=localizer["Weight"] + "/" + localizer["Meter"], InputType = inputType.Number, Format = "N3" },
                new DGColumn { Name= "RATE", Caption=localizer["Rate"], InputType = inputType.Number, Format = "N2" },
                new DGColumn { Name= "RATE_ON", Caption=localizer["Rate On"], Width="120px", InputType = inputType.List, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                new DGColumn { Name= "AMOUNT", Caption=localizer["Amount"], Width="140px", InputType = inputType.Number, Format = "N2", FooterText="SUM" }
            ]);

            if (EntryID > 0) { dataItems.Add(EntryID); }
            if (dataItems.Count > 0)
            {
                // PageChange receives the item count and the last ID. With a query EntryID of 57
                // and no earlier items, it receives {1, 57}.
                int[] prmData = { dataItems.Count, dataItems[dataItems.Count - 1] };
                PageChange(prmData);
            }

            loading = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Starts a new bill. It resets bindRow to an empty T_SAL_BILL and keeps copies of the detail
    /// and add/less rows in curr_det and curr_al before clearing them. Book, pay type and
    /// department are carried over from currRow.
    /// </summary>
    private void AddClick()
    {
        _db.CopyClassValue(currRow, bindRow);

        _db.CopyClassValue(bindRow, new T_SAL_BILL());
        curr_det = _db.CopyClass(detailRows);
        detailRows.Clear();
        curr_al = _db.CopyClass(alRows);
        alRows.Clear();

        bindRow.BOOK_ID = currRow.BOOK_ID;
        bindRow.PAY_TYPE = currRow.PAY_TYPE;
        bindRow.DEPARTMENT_ID = currRow.DEPARTMENT_ID;
        // A carried ID below 1 means none was chosen, so the first book and the first department
        // are used when those lists are not empty.
        if (bookList.Count > 0 && bindRow.BOOK_ID < 1) { bindRow.BOOK_ID = bookList[0].ID; }
        if (deptList.Count > 0 && bindRow.DEPARTMENT_ID < 1) { bindRow.DEPARTMENT_ID = deptList[0].ID; }

        // This handler is async void and is not awaited, so TRANS_NO arrives later. It depends on
        // BOOK_ID already being set above.
        txt_TRANS_NO_Change(new());
        bindRow.TRANS_DATE = DateTime.Now.Date;
        bindRow.BASE_BY = 1;
        // Overrides the pay type carried over from currRow, so every new bill starts with pay type
        // 1.
        bindRow.PAY_TYPE = 1;

        // pType is null when no standard list entry has STD_ID 1, and it is passed on as it is.
        M_STD_LIST? pType = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
        payTypeChanged(pType);

        M_APP_SETTINGS? dueDaySet = appSetting.Find(x => x.NAME == "DUE_DAYS");
        // The DUE_DAYS setting value is converted to an integer and stored as a short.
        if (dueDaySet != null) { bindRow.DUE_DAYS = (short)dueDaySet.VALUE.toInteger(); }

        // alRows was cleared above, so every master-level tax setup line is added fresh here.
        taxDetUpdate();
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Editing keeps the loaded detail and add/less rows and stores copies in curr_det and curr_al.
    /// taxDetUpdate then adds any add/less line that the bill lacks.
    /// </summary>
    private void EditClick()
    {
        _db.CopyClassValue(currRow, bindRow);
        curr_det = _db.CopyClass(detailRows);
        curr_al = _db.CopyClass(alRows);
        taxDetUpdate();
    }

    /// <summary>
    /// Merges master-level (SHOW_IN "M") tax setup rows into alRows by AL_CAPTION. A matching row
    /// only gets its AL_ACC_ID refreshed. Otherwise a new row gets negative ID -sno and SR_NO sno,
    /// and sno advances only for new rows. For example, with setup captions A, B, C and an existing
    /// B, A becomes ID -1 / SR 1 and C becomes ID -2 / SR 2.
    /// </summary>
    private void taxDetUpdate()
    {
        short sno = 1;
        var arrTwo1 = taxSetup.FindAll(x => x.SHOW_IN == "M");
        foreach (var row in arrTwo1)
        {
            T_SAL_BILL_DET_AL? dbRow1 = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
            if (dbRow1 != null)
            {
                if (dbRow1.AL_ACC_ID != row.AL_ACC_ID)
                {
                    dbRow1.AL_ACC_ID = row.AL_ACC_ID;
                }
            }
            else
            {
                T_SAL_BILL_DET_AL newRow = new()
                {
                    ID = (int)(sno * -1),
                    AL_ACC_ID = row.AL_ACC_ID,
                    AL_CAPTION = row.AL_CAPTION,
                    AL_BASE_FIELD = row.AL_BASE_FIELD,
                    AL_PER = row.AL_PER,
                    AL_AMT = row.AL_AMT,
                    AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0],
                    SR_NO = sno++
                };
                alRows.Add(newRow);
            }
        }
    }

    /// <summary>
    /// Changing the book renumbers the bill and shows the detail tax columns only when the book's
    /// TAX_TYPE is GST.
    /// </summary>
    private void bookChanged()
    {
        txt_TRANS_NO_Change(new());

        AccList? book = bookList.Find(x => x.ID == bindRow.BOOK_ID);
        bool tax = book is not null && book.TAX_TYPE == (short)TaxType.GST;

        var arrTwo4 = taxSetup.FindAll(x => x.SHOW_IN == "D");
        if (arrTwo4.Count > 0)
        {
            int addlss = 0;
            foreach (var db in arrTwo4)
            {
                // Fields whose names contain ADD or LESS keep their visibility and are only
                // counted. For example, setup fields CGST and ADD_CHG give addlss = 1, so
                // NET_AMOUNT is left as it was.
                if (db.DB_FIELD_NAME.Contains("ADD") || db.DB_FIELD_NAME.Contains("LESS")) { addlss++; continue; }

                detColumns.GetColumn(db.DB_FIELD_NAME + "_PER").Visible = tax;
                detColumns.GetColumn(db.DB_FIELD_NAME + "_AMT").Visible = tax;
            }
            if (addlss == 0) { detColumns.GetColumn("NET_AMOUNT").Visible = tax; }
        }

        // This call passes the bill row, while AddClick passes the matching pay type list entry.
        payTypeChanged(bindRow);
        StateHasChanged();
    }

    /// <summary>
    /// Runs only in Add status. It asks for a number among non-opening bills of the same voucher
    /// type, book and prefix. ISNULL on both sides makes a null TRANS_CHR match stored empty or
    /// null prefixes.
    /// </summary>
    private async void txt_TRANS_NO_Change(ChangeEventArgs arg)
    {
        if (paging.PageStatus == AEDVStatus.Add)
        {
            string filter = "VOU_TYPE = " + cVouType.toSql("S", true) + " AND BOOK_ID = " + bindRow.BOOK_ID + " AND ISNULL(TRANS_CHR,'') = ISNULL(" + bindRow.TRANS_CHR.toSql("C", true) + ",'') AND IS_OPEN = 0";
            // TRANS_NO takes whatever GetMaxNoAsync returns for that filter on the year's
            // T_SAL_BILL table.
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_BILL", "TRANS_NO", filter);
            StateHasChanged();
        }
    }

    private void dueDaysChanged()
    {
        // The due date is the bill date plus the due days. For example, 1 March with 30 days gives
        // 31 March.
        dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }

    private void partyChanged(object row)
    {
        // A null selection is ignored and leaves equalState as it was.
        if (row is null) { return; }
        AccList data = (AccList)row;
        // equalState is true when the party's state equals the company STATE_ID read at first
        // render.
        equalState = nCmpStateId == data.STATE_ID;
    }

    private void deliveryChanged(object row)
    {
    }

    private void PrintClick()
    {
        // Prints a single bill, because the range runs from its own number to itself within its
        // book and prefix.
        if (bindRow != null)
        {
            printBookID = bindRow.BOOK_ID;
            cPrintChr = bindRow.TRANS_CHR;
            nPrintFrom = bindRow.TRANS_NO;
            nPrintTo = bindRow.TRANS_NO;
        }
        // The print flag is set even when bindRow is null, in which case the previous print book,
        // prefix and range are used.
        print = true;
    }
}
