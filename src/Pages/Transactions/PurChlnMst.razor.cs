/*
 * Runs a Blazor page that enters, browses, searches, prints and saves purchase challans, each a
 * header with item detail rows and add/less rows. After the first render it reads the browser size
 * and stored values, loads lookups and tax setup, and builds grid columns. Grid edits flow through
 * cellValidated and setTotalValue into calcNetAmtWithAddLess, which keeps bindRow's totals
 * current. AddClick or EditClick snapshot the entry into currRow, curr_det and curr_al, which
 * SaveClick diffs against and CancelClick restores from. PageChange loads one entry by ID from
 * dataItems.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.Toast.Services;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using valbemexAccount.Model;
using zenlaFen.Model;
using System.Data;
using Microsoft.Extensions.Localization;
using zenlaFen.Prints;

namespace zenlaFen.Pages.Transactions;

[Route("/purchasechallan")]
public partial class PurChlnMst : ComponentBase, IDisposable
{
    [Inject]IJSRuntime _js { get; set; }
    [Inject]IToastService tSrv { get; set; }
    [Inject]IInventory_Services _dbInvtLst { get; set; }
    [Inject]ICommon_Service _dbCmn { get; set; }
    [Inject]IAccount_Services _dbAccLst { get; set; }
    [Inject]ISqlDB _db { get; set; }
    [Inject]IStringLocalizer<Resource> localizer { get; set; }

    private string title = "Purchase Challan Entry";
    /// <summary>
    /// IDs of entries the pager can show; PageChange indexes it 1-based, a successful add appends
    /// the new ID and a delete removes it.
    /// </summary>
    List<int> dataItems = new List<int>();
    bool loading = true;
    bool autoAmtRound = true;
    /// <summary>
    /// Defaults only until the first render replaces them from the browser height.
    /// </summary>
    int screenHeight = 450;
    int detailHeight = 170;
    List<string> recBaseTypes = new List<string>() { "Direct", "By Order" };
    /// <summary>
    /// bindRow is the entry on screen; currRow receives its prior values when adding or editing
    /// starts, for the save diff and for cancel.
    /// </summary>
    T_PUR_CHLN bindRow = new T_PUR_CHLN();
    T_PUR_CHLN currRow = new T_PUR_CHLN();
    List<T_PUR_CHLN> itemViewRows = new List<T_PUR_CHLN>();
    List<T_PUR_CHLN> searchViewRows = new List<T_PUR_CHLN>();
    List<T_PUR_CHLN_DET> detailRows = new List<T_PUR_CHLN_DET>();
    /// <summary>
    /// Snapshot of detailRows taken by AddClick and EditClick; SaveClick passes it to GetUpdateSql
    /// as the old state and CancelClick restores from it after an update.
    /// </summary>
    List<T_PUR_CHLN_DET> curr_det = new List<T_PUR_CHLN_DET>();
    List<T_ORDR_DET_VIEW> orderList = new List<T_ORDR_DET_VIEW>();
    List<T_PUR_CHLN_DET_AL> alRows = new List<T_PUR_CHLN_DET_AL>();
    /// <summary>
    /// Same role as curr_det, for the add/less rows.
    /// </summary>
    List<T_PUR_CHLN_DET_AL> curr_al = new List<T_PUR_CHLN_DET_AL>();
    List<AccList> bookList = new List<AccList>();
    List<AccList> partyList = new List<AccList>();
    /// <summary>
    /// allPartyList holds creditor plus salesman/agent accounts; partyList is either this same list
    /// or a filtered copy made by payTypeChanged.
    /// </summary>
    List<AccList> allPartyList = new List<AccList>();
    List<AccList> deliveryList = new List<AccList>();
    List<M_DEPARTMENT> deptList = new List<M_DEPARTMENT>();
    List<M_STD_LIST> payTypeList = new List<M_STD_LIST>();
    List<AccList> agentList = new List<AccList>();
    List<AccList> transportList = new List<AccList>();
    List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
    List<M_ITEM> itemList = new List<M_ITEM>();
    /// <summary>
    /// itemList starts as the very list allItemList holds and is replaced by a group filter in
    /// cellValidated.
    /// </summary>
    List<M_ITEM> allItemList = new List<M_ITEM>();
    List<M_UOM> uomList = new List<M_UOM>();
    List<M_ITEM_COMPANY> icompList = new List<M_ITEM_COMPANY>();
    List<M_TAX_SETUP> taxSetup = new List<M_TAX_SETUP>();
    List<M_APP_SETTINGS> appSetting = new List<M_APP_SETTINGS>();
    /// <summary>
    /// PageSize 1 makes each page a single entry.
    /// </summary>
    DGPaging paging = new DGPaging() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.None };
    List<DGColumn> detColumns = new List<DGColumn>();
    List<DGColumn> viewColumns = new List<DGColumn>();
    List<DGColumn> alColumns = new List<DGColumn>();
    List<DGColumn> orderDetColumns = new List<DGColumn>();
    /// <summary>
    /// Set by dueDaysChanged as TRANS_DATE plus DUE_DAYS.
    /// </summary>
    DateTime dueDate;
    short srchBookID;
    int searchFromNo;
    int searchToNo;
    DateTime searchFromDate;
    DateTime searchToDate;
    /// <summary>
    /// Read from stored S_DATE and E_DATE values; mnthClick builds month ranges from sFYDate's
    /// year.
    /// </summary>
    DateTime sFYDate;
    DateTime eFYDate;
    /// <summary>
    /// An entry ID passed in the query string is added to dataItems and loaded on first render.
    /// </summary>
    [SupplyParameterFromQuery] public int EntryID { get; set; }
    protected override void OnInitialized()
    {
        // PageName also keys the default-value lookup in LoadData and is passed to the print
        // routine.
        paging.PageName = "purchasechallan";
        title = localizer["Purchase"] + " " + localizer["Challan"];
        modelTitle = localizer["Purchase"] + " " + localizer["Order"];
        // Rebuilt so the base type choices show localized text.
        recBaseTypes = new List<string>() { localizer["Direct"], localizer["By Order"] };
        delivery = localizer["Delivery"];
        base.OnInitialized();
    }
    async Task LoadData()
    {
        // Fills the lookup lists one after another; the tax setup and app settings read here later
        // drive column building, add/less rows and defaults in AddClick and payTypeChanged.
        bookList = await _dbAccLst.GetAccList(AccTypes.BOOK);
        allPartyList = await _dbAccLst.GetAccList(AccTypes.SUNDRY_CREDITOR);
        var smnPtys = await _dbAccLst.GetAccList(AccTypes.SALESMAN_AGENT);
        allPartyList.AddRange(smnPtys);
        // Both fields now point at one list object, so payTypeChanged's count comparison sees them
        // equal until it filters.
        partyList = allPartyList;
        deliveryList = await _dbAccLst.GetAccList(AccTypes.DELIVERY_AT);
        deptList = await _dbAccLst.GetDepartmentList();
        payTypeList = await _dbCmn.GetStdList("PUR_PAY_TYPE");
        // Runs before the remaining lists load; with the pager idle it only resets partyList to
        // the full list.
        var typeRow = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
        payTypeChanged(typeRow);
        agentList = await _dbAccLst.GetAccList(AccTypes.AGENT);
        transportList = await _dbAccLst.GetAccList(AccTypes.TRANSPORT);
        itemGrpList = await _dbInvtLst.GetItemGroupList();
        icompList = await _dbInvtLst.GetItemCompanyList();
        itemList = allItemList = await _dbInvtLst.GetItemList(0);
        uomList = await _dbInvtLst.GetUOMList();
        // INDEX_NO order here becomes the order of generated tax columns and of the add/less rows
        // created by taxDetUpdate.
        taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'purchase' ORDER BY INDEX_NO;");
        appSetting = await _dbCmn.GetDefValues(paging.PageName);
        var aa = appSetting.Find(x=>x.NAME == "DELIVERY_AS");
        // A non-empty DELIVERY_AS setting renames the delivery caption and adds godown accounts to
        // the delivery choices.
        if (aa != null && !aa.VALUE.isEmpty())
        {
            delivery = aa.VALUE;
            var davs = await _dbAccLst.GetAccList(AccTypes.GODOWN);
            deliveryList.AddRange(davs);
        }
        aa = appSetting.Find(x=>x.NAME == "ROUND_TOT_NET_AMT");
        // When the setting exists only the value "1" keeps rounding on; without the setting
        // autoAmtRound stays true.
        if (aa != null)
        {
            autoAmtRound = aa.VALUE.toString() == "1";
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once: JS interop for browser size and stored values, then lookups and column
        // definitions, then the first entry to show.
        if (firstRender)
        {
            loading = true;
            int[] pageArea = await _js.InvokeAsync<int[]>("getBrowserDimension");
            // A browser height of 900 gives the list area 410 and the detail grid 220; the detail
            // grid never goes below 70.
            screenHeight = pageArea[0] - 490;
            detailHeight = pageArea[0] - 680;
            if (detailHeight < 70) detailHeight = 70;

            string fDt = await Common.GetValue("S_DATE", _js);
            string tDt = await Common.GetValue("E_DATE", _js);
            sFYDate = fDt.toDateTime(); eFYDate = tDt.toDateTime();
            string state = await Common.GetValue("STATE_ID", _js);
            // Company state ID, compared with a party's STATE_ID to set equalState.
            nCmpStateId = state.toInteger();


            await LoadData();
            // Columns for the search result grid; FooterText COUNT or SUM asks the grid for a
            // footer total.
            viewColumns.AddRange(new List<DGColumn>
            {
                new DGColumn { Name = "TRANS_CHR", Caption = localizer["Challan"] + " " + localizer["Chr."], Width = "50px",
                    CellAlignment=CellAlignment.MiddleCenter
                },
                new DGColumn { Name = "TRANS_NO", Caption = localizer["Challan"] + " " + localizer["No."], Width = "90px", InputType=inputType.NUM,
                Format="N0", CellAlignment=CellAlignment.MiddleCenter,
                    FooterText="COUNT"
                },
                new DGColumn { Name = "TRANS_DATE", Caption = localizer["Date"], Width = "100px", InputType=inputType.DATE, Format="dd-MM-yyyy", 
                CellAlignment=CellAlignment.MiddleCenter },
                new DGColumn { Name = "BOOK_NAME", Caption = localizer["Book"], Width = "240px", },
                new DGColumn { Name = "SUPPLIER_NAME", Caption = localizer["Supplier"], Width = "330px" },
                new DGColumn { Name = "TOT_QTY1", Caption = localizer["Piece"], Width = "80px", InputType=inputType.NUM, 
                Format="N0", FooterText="SUM"
                },
                new DGColumn { Name = "TOT_QTY2", Caption = localizer["Weight"]+"/"+localizer["Meter"], Width = "140px", InputType=inputType.NUM, Format="N3", FooterText="SUM" },
                new DGColumn { Name = "AVG_RATE", Caption = localizer["Rate"], InputType=inputType.NUM, Format="N2" },
                new DGColumn { Name = "TOT_NET_AMT", Caption = localizer["Total"]+" "+localizer["Amount"], Width = "140px", InputType=inputType.NUM, Format="N2",
                CellAlignment=CellAlignment.MiddleRight,
                    FooterText="SUM"
                },
                new DGColumn { Name = "DUE_DAYS", Caption = localizer["Due Days"], Width = "70px", InputType=inputType.NUM,
                Format="N0", CellAlignment=CellAlignment.MiddleCenter },
                new DGColumn { Name = "CHLN_REF_NO", Caption = localizer["Ref. No."], Width = "150px",
                CellAlignment=CellAlignment.MiddleCenter }
            });
            // Detail grid columns; ITEM_ID lists itemList and RATE_ON lists uomList, so LoadData
            // must have filled both first.
            detColumns.AddRange(new List<DGColumn>()
            {
                new DGColumn { Name = "SR_NO", Caption = localizer["Sr."], Width = "40px", AllowEdit=false, 
                CellAlignment=CellAlignment.MiddleCenter },
                new DGColumn { Name = "PUR_ORDR_NO", Width = "150px", Caption = localizer["Order"], InputType=inputType.BUTTON },
                new DGColumn { Name = "ITEM_ID", Caption = localizer["Item Name"], InputType=inputType.LIST, DataSource=itemList, ValueMember="ID", DisplayMember="ITEM_NAME", Width = "350px", Required=true},
                new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType=inputType.NUM, Format="N0" , FooterText="SUM"},
                new DGColumn { Name = "QTY2", Caption = localizer["Weight"]+"/"+localizer["Meter"], InputType=inputType.NUM, Format="N3", FooterText="SUM" },
                new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType=inputType.NUM, Format="N2"},
                new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width="120px", InputType = inputType.LIST, DataSource=uomList, ValueMember="ID", DisplayMember="U_NAME"},
                new DGColumn { Name = "AMOUNT", Caption = localizer["Amount"], Width="140px", InputType=inputType.NUM, Format="N2", FooterText="SUM" },
                new DGColumn { Name = "ITEM_BATCH_NO", Width = "200px", Caption = localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."],
                            MaxLength=30},
                new DGColumn { Name = "ITEM_SERIAL_NO", Width = "150px", Caption = localizer["Item"]+" "+localizer["Serial"]+" "+localizer["No."],
                            MaxLength=30},
                new DGColumn { Name = "MFG_DATE", Caption = localizer["Mfg.Date"], Width = "160px", InputType=inputType.DATE, Format="dd-MM-yyyy" },
                new DGColumn { Name = "EXP_DATE", Caption = localizer["Exp.Date"], Width = "160px", InputType=inputType.DATE, Format="dd-MM-yyyy" },
                new DGColumn { Name = "ITEM_COMP_ID", Caption = localizer["Item"]+" "+localizer["Company"], Width="250px", InputType = inputType.LIST, DataSource=icompList, ValueMember="ID", DisplayMember="COMP_NAME"},
            });

            // One pair of columns per distinct DB_FIELD_NAME among detail-level setup rows: a
            // field TAX1 yields TAX1_PER and TAX1_AMT, the same names cellValidated reacts to.
            var tLst = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(x => x.DB_FIELD_NAME).ToList();
            if (tLst.Count > 0)
            {
                foreach (var row in tLst)
                {
                    detColumns.Add(new DGColumn { Name = row.DB_FIELD_NAME + "_PER", Caption = localizer[row.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.NUM, Format = "N2" });
                    detColumns.Add(new DGColumn { Name = row.DB_FIELD_NAME + "_AMT", Caption = localizer[row.AL_CAPTION] + " (" + row.AL_TYPE + "₹)", Width = "100px", InputType = inputType.NUM, Format = "N2", FooterText="SUM" });
                }
                // NET_AMOUNT exists only when at least one such field exists; bookChanged touches
                // it under the same condition.
                detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.NUM, Format = "N2", FooterText = "SUM" });
            }
            tLst.Clear();

            // Add/less grid columns; edits there reach addLessCellValidated, which recomputes
            // totals.
            alColumns.AddRange(new List<DGColumn>()
            {
                new DGColumn { Name = "AL_CAPTION", Caption = localizer["Caption"], Width = "150px" },
                new DGColumn { Name = "AL_TYPE", Caption = "+/-", Width = "35px" },
                new DGColumn { Name = "AL_PER", Caption = "%", Width = "50px" },
                new DGColumn { Name = "AL_AMT", Caption = localizer["Amount"], Width = "150px" }
            });

            // Columns for the purchase order pick list opened from the detail grid's order button.
            orderDetColumns.AddRange(new List<DGColumn>
            {
                new DGColumn { Name="ORDER_NO", Width="150px", Caption=localizer["Order"], FooterText="COUNT"},
                new DGColumn { Name="ORDER_DATE", Width="130px", Caption=localizer["Date"], InputType=inputType.DATE, Format="dd-MM-yyyy"},
                new DGColumn { Name="ITEM_NAME", Width="200px", Caption=localizer["Item Name"]},
                new DGColumn { Name="QTY1", Caption=localizer["Piece"], Width="80px", InputType=inputType.NUM, Format="N0" },
                new DGColumn { Name="QTY2", Caption=localizer["Weight"]+"/"+localizer["Meter"], InputType=inputType.NUM, Format="N3" },
                new DGColumn { Name="RATE", Caption=localizer["Rate"], InputType=inputType.NUM, Format="N2"},
                new DGColumn { Name="RATE_ON", Caption=localizer["Rate On"], Width="120px", InputType = inputType.LIST, DataSource=uomList, ValueMember="ID", DisplayMember="U_NAME"},
                new DGColumn { Name="AMOUNT", Caption=localizer["Amount"], Width="140px", InputType=inputType.NUM, Format="N2", FooterText="SUM" }
            });

            if (EntryID > 0)
            {
                dataItems.Add(EntryID);
            }

            // pages holds the count first, so PageChange reads position dataItems.Count and shows
            // the last ID; it does not use the second element.
            if (dataItems.Count > 0)
            {
                int[] pages = new int[] { dataItems.Count, dataItems[dataItems.Count - 1] };
                PageChange(pages);
            }
            loading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Starts a new entry: snapshots the current one, clears the form to one blank detail row, and
    /// carries over the book and department, falling back to the first listed ones.
    /// </summary>
    void AddClick()
    {
        // CopyClassValue copies into its first argument, so currRow now keeps the entry that was
        // on screen.
        _db.CopyClassValue<T_PUR_CHLN>(currRow, bindRow);
        _db.CopyClassValue<T_PUR_CHLN>(bindRow, new T_PUR_CHLN());
        curr_det = _db.CopyClass<T_PUR_CHLN_DET>(detailRows);
        detailRows.Clear(); detailRows.Add(new T_PUR_CHLN_DET());
        curr_al = _db.CopyClass<T_PUR_CHLN_DET_AL>(alRows);
        alRows.Clear();

        bindRow.BOOK_ID = currRow.BOOK_ID;
        bindRow.DEPARTMENT_ID = currRow.DEPARTMENT_ID;
        if (bookList.Count > 0 && bindRow.BOOK_ID < 1) bindRow.BOOK_ID = bookList[0].ID;
        if (deptList.Count > 0 && bindRow.DEPARTMENT_ID < 1) bindRow.DEPARTMENT_ID = deptList[0].ID;

        ChangeEventArgs args = new ChangeEventArgs() { Value = "" };
        // An empty value computes the number for a blank TRANS_CHR; it is fetched only if paging
        // already reports Adding, and it arrives after this method returns because the call is not
        // awaited.
        txt_TRANS_NO_Change(args);
        
        bindRow.TRANS_DATE = DateTime.Now.Date;
        bindRow.BASE_BY = 1;
        bindRow.PAY_TYPE = 1;
        // A DUE_DAYS setting supplies the default; otherwise the reset value stays.
        var days = appSetting.Find(x=>x.NAME == "DUE_DAYS");
        if (days != null)
        {
            bindRow.DUE_DAYS = (short)days.VALUE.toInteger();
        }
        // Seeds alRows with the master-level add/less rows from tax setup.
        taxDetUpdate();
        loading = false;
        StateHasChanged();
    }
    /// <summary>
    /// Snapshots header, detail and add/less rows so SaveClick can diff and CancelClick can
    /// restore, then appends any setup add/less rows the entry lacks.
    /// </summary>
    void EditClick()
    {
        _db.CopyClassValue<T_PUR_CHLN>(currRow, bindRow);
        curr_det = _db.CopyClass<T_PUR_CHLN_DET>(detailRows);
        curr_al = _db.CopyClass<T_PUR_CHLN_DET_AL>(alRows);
        taxDetUpdate();

        StateHasChanged();
    }
    /// <summary>
    /// Matches each SHOW_IN "M" setup row to an add/less row by caption: an existing row only gets
    /// its account refreshed, a missing one is appended. Appended rows take IDs -1, -2, … and SR_NO
    /// 1, 2, …, counting only appended rows; SaveClick replaces IDs below 1 with real ones.
    /// </summary>
    void taxDetUpdate()
    {
        var tRows = taxSetup.FindAll(x=>x.SHOW_IN == "M");
        short index = 1;
        foreach(var row in tRows)
        {
            var crRow = alRows.Find(x=>x.AL_CAPTION == row.AL_CAPTION);
            if (crRow != null)
            {
                if (crRow.AL_ACC_ID != row.AL_ACC_ID)
                {
                    crRow.AL_ACC_ID = row.AL_ACC_ID;
                }
            }
            else
            {
                var newRow = new T_PUR_CHLN_DET_AL()
                {
                    ID = index * -1,
                    SR_NO = index++,
                    AL_ACC_ID = row.AL_ACC_ID,
                    AL_CAPTION = row.AL_CAPTION,
                    AL_BASE_FIELD = row.AL_BASE_FIELD,
                    AL_PER = row.AL_PER,
                    AL_AMT = row.AL_AMT,
                    AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0]
                };
                alRows.Add(newRow);
            }
        }
    }
    /// <summary>
    /// Renumbers for the new book and shows the tax, batch, serial, date and company columns only
    /// when the book's TAX_TYPE is 1.
    /// </summary>
    void bookChanged()
    {
        ChangeEventArgs args = new ChangeEventArgs() { Value = "" };
        txt_TRANS_NO_Change(args);

        var crRow = bookList.Find(x=>x.ID == bindRow.BOOK_ID);
        bool visible = crRow != null && crRow.TAX_TYPE == 1;
        var tRows = taxSetup.FindAll(x => x.SHOW_IN == "D");
        if (tRows.Count > 0)
        {
            int loop = 0;
            foreach (var row in tRows)
            {
                // Fields containing ADD or LESS keep their visibility; loop counts them, and if
                // there is any, NET_AMOUNT keeps its visibility as well.
                if (row.DB_FIELD_NAME.Contains("ADD") || row.DB_FIELD_NAME.Contains("LESS"))
                {
                    loop = loop + 1;
                    continue;
                }
                detColumns.GetColumn(row.DB_FIELD_NAME + "_PER").Visible = visible;
                detColumns.GetColumn(row.DB_FIELD_NAME + "_AMT").Visible = visible;
            }
            if (loop == 0) detColumns.GetColumn("NET_AMOUNT").Visible = visible;
            
            // These five columns are switched only when the setup has detail-level rows.
            detColumns.GetColumn("ITEM_BATCH_NO").Visible = visible;
            detColumns.GetColumn("ITEM_SERIAL_NO").Visible = visible;
            detColumns.GetColumn("MFG_DATE").Visible = visible;
            detColumns.GetColumn("EXP_DATE").Visible = visible;
            detColumns.GetColumn("ITEM_COMP_ID").Visible = visible;
        }
        StateHasChanged();
    }
    int nCmpStateId = 0;
    /// <summary>
    /// Fills TRANS_NO from GetMaxNoAsync over rows of the same book and TRANS_CHR with IS_OPEN = 0,
    /// only while adding. Being async void, callers cannot await it; the form repaints when the
    /// number arrives.
    /// </summary>
    async void txt_TRANS_NO_Change(ChangeEventArgs arg)
    {
        if (paging.PageStatus == AEDVStatus.Adding)
        {
            string sqlStr = $"BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({arg?.Value?.toSql()},'') AND IS_OPEN = 0";
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_CHLN", "TRANS_NO", sqlStr);
            StateHasChanged();
        }
    }
    void dueDaysChanged()
    {
        // With DUE_DAYS 30 the due date falls 30 days after TRANS_DATE.
        dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
    }
    /// <summary>
    /// While idle or viewing it restores the full party list. Otherwise it narrows parties to those
    /// whose comma-separated ACC_TYPE_IDs include the pay type's NUM_VALUE, so "3,7" is kept for 7,
    /// and resets the supplier.
    /// </summary>
    void payTypeChanged(object row)
    {
        if (row == null) return;
        if (paging.PageStatus == AEDVStatus.None || paging.PageStatus == AEDVStatus.View)
        {
            if (partyList.Count != allPartyList.Count)
            {
                partyList = allPartyList;
                StateHasChanged();
            }
            return;
        }
        // The lookup uses bindRow.PAY_TYPE, not the row argument, so the bound value must already
        // hold the new choice.
        var itlst = payTypeList.Find(x=>x.STD_ID == bindRow.PAY_TYPE);
        partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs.Split(',').Contains(itlst.NUM_VALUE.toString()));
        bindRow.SUPPLIER_ID = 0;
        // Pay types 1 and 2 prefer the CASH_ACC_ID or BANK_ACC_ID setting and otherwise take the
        // first filtered party; other types leave the supplier at 0.
        if (bindRow.PAY_TYPE == 1)
        {
            var ac = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
            if (ac != null)
            {
                bindRow.SUPPLIER_ID = (short)ac.VALUE.toInteger();
            }
            else if (partyList.Count > 0)
            {
                bindRow.SUPPLIER_ID = partyList[0].ID;
            }
        }
        else if (bindRow.PAY_TYPE == 2)
        {
            var ac = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
            if (ac != null)
            {
                bindRow.SUPPLIER_ID = (short)ac.VALUE.toInteger();
            }
            else if (partyList.Count > 0)
            {
                bindRow.SUPPLIER_ID = partyList[0].ID;
            }
        }
        StateHasChanged();
    }
    /// <summary>
    /// True when the supplier's state matches the company's; cellValidated uses it to choose
    /// TAX1/TAX2 or TAX3 percentages.
    /// </summary>
    bool equalState = false;
    void partyChanged(object row)
    {
        if (row == null) return;
        equalState = nCmpStateId == ((AccList)row).STATE_ID;
    }
    void deliveryChanged(object row)
    {

    }
    int listTop = 0;
    bool print = false;
    /// <summary>
    /// Book, TRANS_CHR and number range for the print dialog, seeded from the entry on screen.
    /// </summary>
    int nPrintFrom = 0; int nPrintTo = 0;
    string cPrintChr = ""; short printBookID = 0;
    /// <summary>
    /// Sets print so the dialog opens with the current book, TRANS_CHR and a one-number range.
    /// </summary>
    void PrintClick()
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
    /// <summary>
    /// Gathers the IDs of challans in the chosen book, TRANS_CHR and number range into one comma
    /// list, built by SQL variable concatenation. It trims the trailing comma ("101,102," to
    /// "101,102") and hands the list to PurChlnPrint with the book's TAX_TYPE.
    /// </summary>
    async void PrintStart()
    {
        string sqlStr = $"DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_PUR_CHLN S " +
            $" WHERE ISNULL(S.TRANS_CHR,'') = {cPrintChr.toSql("C", false)} " +
            $" AND S.BOOK_ID = {printBookID} " +
            $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
            $" SELECT @X;";
        string printIDs = _db.ExecScaler<string>(sqlStr).TrimEnd(',');
        if (!printIDs.isEmpty())
        {
            var bkrow = bookList.FirstOrDefault(x=>x.ID == printBookID);
            INVPrints invPrt = new INVPrints(_db, _js);
            // A false result is reported as missing print settings; either way the dialog closes,
            // while an empty ID list leaves it open.
            if (await invPrt.PurChlnPrint(printIDs, paging.PageName, printBookID, bkrow.TAX_TYPE))
            {
                tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Print Successfully."]}");
            }
            else
            {
                tSrv.ShowInfo(localizer["Settings Not Found!"]);
            }
            print = false;
            StateHasChanged();
        }
        else
        {
            tSrv.ShowInfo(localizer["Data Not Found!"]);
        }
    }
    /// <summary>
    /// The order column shows only when BASE_BY is 2; PageChange applies the same rule on load.
    /// </summary>
    void baseTypeChanged(byte val)
    {
        detColumns.GetColumn("PUR_ORDR_NO").Visible = bindRow.BASE_BY == 2;
        StateHasChanged();
    }
    /// <summary>
    /// For the order button it loads order lines for the book and supplier and drops lines already
    /// on this challan by PUR_ORDR_DET_ID. It then opens the pick list near the click, using 300
    /// when the computed top is below 1.
    /// </summary>
    async void cellButtonClick(sColumnEventArg e)
    {
        if (e.Column.Name.Equals("PUR_ORDR_NO"))
        {
            orderList = await _dbInvtLst.GetPurOrderDet(bindRow.BOOK_ID, bindRow.SUPPLIER_ID);
            // Blank rows put 0 into this array.
            int[] aUsedid = detailRows.Select(x => x.PUR_ORDR_DET_ID).ToArray();
            T_ORDR_DET_VIEW[] ordArry = orderList.Where(x => !aUsedid.Contains(x.ID)).ToArray();
            orderList.Clear(); orderList.AddRange(ordArry);
            modelTitle = e.Column.Caption;
            if (e.RealEventArg != null)
            {
                if (e.RealEventArg is MouseEventArgs me)
                {
                    listTop = (int)(me.ScreenY - 83);
                }
                if (listTop < 1) listTop = 300;
            }
            showOrderList = true;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Handles a finished cell edit in the detail grid. Amount and tax fields recompute the row; an
    /// item change also reloads rate, unit, percentages and the stock footer.
    /// </summary>
    void cellValidated(sColumnEventArg e)
    {
        var row = e.Row as T_PUR_CHLN_DET;
        if (row == null) return;
        switch (e.Column.Name)
        {
            case "ITEM_GRP_ID":
                // A group above 0 narrows items to that group; otherwise items whose GROUP_ID
                // differs from the value are listed. The ITEM_ID column then points at the new
                // list.
                if (row.ITEM_GRP_ID > 0)
                {
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                }
                else
                {
                    itemList = allItemList.FindAll(x => x.GROUP_ID != row.ITEM_GRP_ID);
                }
                detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                break;
            case "ITEM_ID":
                // A RATE_ON below 1 becomes 1, and a found item then replaces it with its own
                // unit.
                if (row.RATE_ON < 1) row.RATE_ON = 1;
                var item = itemList.Find(x => x.ID == row.ITEM_ID);
                if (item != null)
                {
                    // The previous item's amounts go, so a percent the new item lacks leaves none.
                    row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                    // A rate already typed is kept; only a zero rate takes the item's BUY_RATE.
                    if (row.RATE == 0) row.RATE = item.BUY_RATE;
                    row.RATE_ON = item.UNIT_ID;

                    row.TAX1_PER = 0; row.TAX2_PER = 0; row.TAX3_PER = 0;
                    // Same-state parties get TAX1 and TAX2 when the item has TAX1; other-state
                    // parties get TAX3 with a notice. TAX4, TAX5, LESS and ADD percentages copy
                    // from the item in either case.
                    if (equalState && item.TAX1_PER > 0)
                    {
                        row.TAX1_PER = item.TAX1_PER;
                        row.TAX2_PER = item.TAX2_PER;
                    }
                    else if (!equalState && item.TAX3_PER > 0)
                    {
                        tSrv.ShowInfo("Client from other state.");
                        row.TAX3_PER = item.TAX3_PER;
                    }
                    row.TAX4_PER = item.TAX4_PER;
                    row.TAX5_PER = item.TAX5_PER;
                    row.LESS_PER = item.LESS_PER;
                    row.ADD_PER = item.ADD_PER;
                }
                setTotalValue(row);
                showItemStock(row.ITEM_ID);
                break;
            // Each listed quantity, rate, add/less or tax field recomputes the row and then the
            // header totals.
            case "RATE":
            case "QTY1":
            case "QTY2":
            case "QTY3":
            case "RATE_ON":
            case "LESS_PER":
            case "LESS_AMT":
            case "ADD_PER":
            case "ADD_AMT":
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
                setTotalValue(row);
                break;
        }
        StateHasChanged();
    }
    /// <summary>
    /// A change to an add/less row's type, percent or amount recomputes the header totals.
    /// </summary>
    async void addLessCellValidated(sColumnEventArg e)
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
    /// Works out AMOUNT from the quantity the rate unit's type points to: type 2 with P_UNIT_QTY
    /// 100, QTY2 250 and RATE 40 gives 100. P_UNIT_QTY of 1 or less divides by 1, and an unknown
    /// unit uses QTY1 * RATE.
    /// </summary>
    void setTotalValue(T_PUR_CHLN_DET row)
    {
        var unit = uomList.Find(x => x.ID == row.RATE_ON);
        if (unit != null)
        {
            if (unit.U_TYPE_ID == 2)
            {
                row.AMOUNT = (row.QTY2 / (unit.P_UNIT_QTY > 1 ? unit.P_UNIT_QTY : 1)) * row.RATE;
            }
            else if (unit.U_TYPE_ID == 3)
            {
                row.AMOUNT = (row.QTY3 / (unit.P_UNIT_QTY > 1 ? unit.P_UNIT_QTY : 1)) * row.RATE;
            }
            else
            {
                row.AMOUNT = (row.QTY1 / (unit.P_UNIT_QTY > 1 ? unit.P_UNIT_QTY : 1)) * row.RATE;
            }
        }
        else
        {
            row.AMOUNT = row.QTY1 * row.RATE;
        }
        // An amount is computed only while it is 0, so a typed amount wins over its percentage,
        // and a later quantity change leaves earlier amounts as they are until they are cleared.
        if (row.LESS_PER != 0 & row.LESS_AMT == 0) row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2);
        if (row.ADD_PER != 0 & row.ADD_AMT == 0) row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2);
        // Taxes apply after add and less: AMOUNT 1000 with LESS_PER 5 gives LESS_AMT 50 and a base
        // of 950, so TAX1_PER 9 gives TAX1_AMT 85.50.
        decimal aNetAmt = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;

        if (row.TAX1_PER != 0 & row.TAX1_AMT == 0) row.TAX1_AMT = Math.Round((row.TAX1_PER * aNetAmt) / 100, 2);
        if (row.TAX2_PER != 0 & row.TAX2_AMT == 0) row.TAX2_AMT = Math.Round((row.TAX2_PER * aNetAmt) / 100, 2);
        if (row.TAX3_PER != 0 & row.TAX3_AMT == 0) row.TAX3_AMT = Math.Round((row.TAX3_PER * aNetAmt) / 100, 2);
        if (row.TAX4_PER != 0 & row.TAX4_AMT == 0) row.TAX4_AMT = Math.Round((row.TAX4_PER * aNetAmt) / 100, 2);
        if (row.TAX5_PER != 0 & row.TAX5_AMT == 0) row.TAX5_AMT = Math.Round((row.TAX5_PER * aNetAmt) / 100, 2);
        
        row.NET_AMOUNT = aNetAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
        calcNetAmtWithAddLess();
        StateHasChanged();
    }
    /// <summary>
    /// Rebuilds the header totals from detailRows and alRows. A non-zero AL_PER recomputes AL_AMT
    /// from TOT_AMT; '-' rows subtract and others add. Detail NET_AMOUNT 1050 and AMOUNT 1000, with
    /// a '+' row at 2% (20) and a '-' row of 5, give TOT_NET_AMT 1065.
    /// </summary>
    void calcNetAmtWithAddLess()
    {
        decimal aTotLessAdd = 0;
        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        foreach (var row in alRows)
        {
            if (row.AL_PER != 0)
            {
                // An add/less row with a percentage takes that percentage of the current TOT_AMT
                // each time the totals are calculated.
                row.AL_AMT = (bindRow.TOT_AMT * row.AL_PER) / 100;
            }
            aTotLessAdd += row.AL_TYPE == '-' ? -row.AL_AMT : row.AL_AMT;
        }

        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
        bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + aTotLessAdd;

        // A "ROUND OFF" row with a zero amount absorbs the fraction: 1234.40 gives '-' 0.40 and a
        // total of 1234, and 1234.60 gives '+' 0.40 and 1235. Math.Round here rounds halves to
        // even. Once the row's amount is set, later passes count it like any other add/less row.
        if (autoAmtRound)
        {
            var row = alRows.Find(x => x.AL_CAPTION.equals("ROUND OFF"));
            if (row != null && row.AL_AMT == 0)
            {
                decimal tAmt = bindRow.TOT_NET_AMT - Math.Round(bindRow.TOT_NET_AMT, 0);
                row.AL_TYPE = tAmt < 0 ? '+' : '-';
                row.AL_AMT = Math.Abs(tAmt);
                bindRow.TOT_NET_AMT = bindRow.TOT_NET_AMT - tAmt;
            }
        }
        StateHasChanged();
    }
    /// <summary>
    /// Reads the item's balance, BAL_QTY1 or else BAL_QTY2, into the item column footer; SaveClick
    /// clears that footer after an add.
    /// </summary>
    async void showItemStock(int itemID)
    {
        var stk = await _db.ExecScalerAsync<decimal?>($"SELECT ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}");
        detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + stk.toString().Trim('0');
    }
    /// <summary>
    /// Saves, updates or deletes as paging.PageLastStatus says, in one batch opened by Beging and
    /// run by End. Saves other than deletes first check for a duplicate number and validate, and
    /// the errors appear in one numbered toast.
    /// </summary>
    async void SaveClick()
    {
        try
        {
            loading = true;

            Dictionary<string, string> errors = new Dictionary<string, string>();
            if (paging.PageLastStatus != AEDVStatus.Deleting)
            {
                if (!bindRow.TRANS_NO.isEmpty())
                {
                    // Another row with the same book, number and TRANS_CHR, a TRANS_DATE and
                    // IS_OPEN = 0 counts as a duplicate; ID != bindRow.ID lets an updated entry
                    // keep its own number.
                    string sqlStr = $"SELECT ID FROM @YEAR.T_PUR_CHLN WHERE ID != {bindRow.ID} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N",true)} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N", true)} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C", true)},'') AND IS_OPEN = 0";
                    if (_db.ExecScaler<int>(sqlStr) > 0)
                    {
                        errors.Add("txtTRANS_CHR", string.Format(localizer["{0} {1} already exist!"], localizer["Challan"] + localizer["No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO));
                    }
                }
                // Blank item rows, such as the trailing one left for entry, are dropped before
                // validation and saving.
                foreach (var row in detailRows.FindAll(x=>x.ITEM_ID == 0))
                {
                    detailRows.Remove(row);
                }
                errors = paging.IsValid(errors);
            }
            if (errors.Count == 0)
            {
                if (paging.PageLastStatus != AEDVStatus.Deleting)
                {
                    if (bindRow.ID < 1)
                    {
                        // Rows with IDs below 1, including the negative ones from taxDetUpdate and
                        // onOkClicked, get new IDs from the TRANS_ID counter, and SR_NO is
                        // renumbered 1..n in grid order.
                        bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID");
                    }
                    short nSrNo = 1;
                    foreach (var row in detailRows)
                    {
                        row.SR_NO = nSrNo++;
                        if (row.PUR_CHLN_ID < 1) row.PUR_CHLN_ID = bindRow.ID;
                        if (row.ID < 1)
                        {
                            row.ID = await _db.GetNewIDAsync("", "TRANS_ID");
                        }
                        row.IS_ACTIVE = true;
                    }
                    foreach (var row in alRows)
                    {
                        if (row.PUR_CHLN_ID < 1) row.PUR_CHLN_ID = bindRow.ID;
                        if (row.ID < 1)
                        {
                            row.ID = await _db.GetNewIDAsync("", "TRANS_ID");
                        }
                    }
                    // Quantity totals are set only here; calcNetAmtWithAddLess then refreshes the
                    // money totals.
                    bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                    bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                    bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
                    calcNetAmtWithAddLess();
                }

                // pOrderIds lists every detail row's PUR_ORDR_DET_ID, with 0 for direct lines,
                // e.g. "0,512,513"; those order lines get IS_ACTIVE 0 on save or 1 on delete.
                string pOrderIds = "", freeOrdr = "";
                foreach (var row in detailRows)
                {
                    pOrderIds = pOrderIds + row.PUR_ORDR_DET_ID + ",";
                }
                pOrderIds = pOrderIds.TrimEnd(new char[] { ',', ' ' });

                List<string> iSqls = new List<string>();
                // A delete queues a stock balance call for each detail row, and an update queues
                // one for each old row that still matches a new row by item, company and batch. An
                // add queues none here.
                if (paging.PageLastStatus == AEDVStatus.Deleting)
                {
                    foreach (var arg in detailRows)
                    {
                        iSqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {arg.ITEM_ID}, {arg.ITEM_COMP_ID}, {arg.ITEM_BATCH_NO.toSql()}");
                    }
                }
                else if (paging.PageLastStatus == AEDVStatus.Updating)
                {
                    foreach (var row in curr_det)
                    {
                        var itRows = detailRows.FindAll(x => x.ITEM_ID == row.ITEM_ID && x.ITEM_COMP_ID == row.ITEM_COMP_ID && x.ITEM_BATCH_NO.toString() == row.ITEM_BATCH_NO.toString());
                        if (itRows.Count > 0) iSqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql()}");
                        // An order line taken off the challan goes back to its pick list.
                        if (row.PUR_ORDR_DET_ID > 0 && !detailRows.Exists(x => x.PUR_ORDR_DET_ID == row.PUR_ORDR_DET_ID)) freeOrdr += row.PUR_ORDR_DET_ID + ",";
                    }
                }
                // Statements are queued in this order: header, detail, add/less, order line flags,
                // UPDATE_PUR_JRNL_CI, then the stock calls; End returns an empty message on
                // success.
                _db.Beging();
                // GetUpdateSql receives both the new and the old state, so it can build the
                // statements PageLastStatus calls for.
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_CHLN]", paging.PageLastStatus, bindRow, currRow));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_CHLN_DET]", paging.PageLastStatus, detailRows, curr_det));
                _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_CHLN_DET_AL]", paging.PageLastStatus, alRows, curr_al));
                if (!pOrderIds.isEmpty()) _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Deleting ? 1 : 0)} WHERE ID IN ({pOrderIds})");
                if (!freeOrdr.isEmpty()) _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = 1 WHERE ID IN ({freeOrdr.TrimEnd(',')})");
                _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL_CI] {bindRow.ID}, 0, 'PRCH'");
                if (iSqls.Count > 0) _db.AddSql(string.Join(";", iSqls));
                string eMsg = await _db.End();
                if (eMsg.isEmpty())
                {
                    // After an add the new ID joins dataItems so the pager can reach it; after a
                    // delete the ID leaves the list.
                    if (paging.PageLastStatus == AEDVStatus.Adding)
                    {
                        dataItems.Add(bindRow.ID);
                        detColumns.GetColumn("ITEM_ID").FooterText = "";
                        paging.PageStatus = AEDVStatus.Adding;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                        paging.PageStatus = AEDVStatus.None;
                    }
                    else if (paging.PageLastStatus == AEDVStatus.Deleting && dataItems.Contains(bindRow.ID))
                    {
                        dataItems.Remove(bindRow.ID);
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Delete Successfully."]}");
                    }
                    else
                    {
                        paging.PageStatus = AEDVStatus.None;
                        tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Update Successfully."]}");
                    }
                }
                else
                {
                    tSrv.ShowError(eMsg);
                }
            }
            else
            {
                // Builds "1. message", "2. message", … one per line for a single error toast.
                int i = 1;
                string eMsg = "";
                foreach (var row in errors)
                {
                    eMsg = eMsg + i++ + ". " + row.Value + Environment.NewLine;
                }
                tSrv.ShowError(eMsg);
            }

            loading = false;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            // An exception resets loading without a repaint and shows the message after the page
            // title.
            tSrv.ShowError(title+" : "+ex.Message);
            loading = false;
        }
    }
    void DeleteClick()
    {

    }
    /// <summary>
    /// Cancelling an add reloads the last entry in dataItems; cancelling an update restores header,
    /// detail and add/less rows from the snapshots. In both cases the pager returns to idle.
    /// </summary>
    void CancelClick()
    {
        if (paging.PageLastStatus == AEDVStatus.Adding)
        {
            if (dataItems.Count > 0)
            {
                PageChange(new int[] { 0, 0, dataItems[dataItems.Count - 1] });
            }
        }
        else if (paging.PageLastStatus == AEDVStatus.Updating)
        {
            _db.CopyClassValue<T_PUR_CHLN>(bindRow, currRow);
            detailRows = _db.CopyClass<T_PUR_CHLN_DET>(curr_det);
            alRows = _db.CopyClass<T_PUR_CHLN_DET_AL>(curr_al);
        }

        paging.PageStatus = AEDVStatus.None;
        StateHasChanged();
    }
    /// <summary>
    /// On a first open with no results and no date set, seeds the date range from the stored year
    /// start to today.
    /// </summary>
    async void onSearchClick()
    {
        if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
        {
            string tFromDate = await Common.GetValue("S_DATE", _js);
            searchFromDate = tFromDate.toDateTime();
            searchToDate = DateTime.Now;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Appends each filter that is set: TRANS_CHR when not empty, a number range when searchFromNo
    /// is above 0, a book when srchBookID is above 0, and dates when the from year is 2001 or
    /// later.
    /// </summary>
    async void SearchClick()
    {
        loading = true;
        StateHasChanged();
        string sqlstr = "";
        if (!searchChr.isEmpty())
        {
            sqlstr = sqlstr + " AND ISNULL(P.TRANS_CHR,'') = " + searchChr.toSql();
        }
        if (searchFromNo > 0)
        {
            sqlstr += $" AND P.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
        }
        if (srchBookID > 0)
        {
            sqlstr = sqlstr + " AND P.BOOK_ID = " + srchBookID;
        }
        if (searchFromDate.Year >= 2001)
        {
            sqlstr = sqlstr + " AND P.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D");
        }

        // SUPPLIER_NAME shows the delivery account, prefixed by its member code and '-', when
        // M.ACC_NAME is not NULL; otherwise it shows the supplier with its ACC_CODE prefix.
        string sqlStr = $@"SELECT P.[ID],
        P.[TRANS_DATE], P.[TRANS_CHR], P.[TRANS_NO], P.[DUE_DAYS], P.[TOT_QTY1],
         P.[TOT_QTY2], P.[TOT_QTY3],  P.[AVG_RATE], P.[TOT_NET_AMT],
         B.ACC_NAME BOOK_NAME, 
         ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(S.ACC_CODE) + '-','') + S.ACC_NAME) AS SUPPLIER_NAME,
        P.[BOOK_ID], P.[SUPPLIER_ID] 
        FROM @YEAR.T_PUR_CHLN As P
        LEFT JOIN @YEAR.M_ACCOUNT As B ON P.[BOOK_ID] = B.[ID]
        LEFT JOIN @YEAR.M_ACCOUNT As S ON P.[SUPPLIER_ID] = S.[ID]
        LEFT JOIN @YEAR.M_ACCOUNT As M ON P.[DELIVERY_ID] = M.[ID]
        LEFT JOIN @YEAR.M_MEMBER As MBR ON P.[DELIVERY_ID] = MBR.[ID]
        WHERE P.IS_OPEN = 0 " + sqlstr;
        searchViewRows = await _db.GetDataAsync<T_PUR_CHLN>(sqlStr);
        loading = false;
        StateHasChanged();
    }

    string srchMnth = "";
    /// <summary>
    /// Months 1 to 3 fall in the year after sFYDate's year and the others in the same year, so with
    /// start year Y, "2" searches the first to the last day of February of Y+1.
    /// </summary>
    void mnthClick(string mnth)
    {
        srchMnth = mnth;
        int nYr = 0;
        if (srchMnth.toInteger() < 4) nYr = 1;
        searchFromDate = ((sFYDate.Year + nYr).ToString() + "/" + srchMnth + "/01").toDateTime();
        searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
        SearchClick();
    }
    string searchChr = "";
    /// <summary>
    /// Dates go back to year 1, which the 2001 checks treat as unset; the TRANS_CHR and book
    /// filters are kept.
    /// </summary>
    void SearchClearClick()
    {
        srchMnth = "";
        searchFromNo = searchToNo = 0;
        searchFromDate = searchToDate = "0001/01/01".toDateTime();
    }
    /// <summary>
    /// Adds the clicked entry's ID to dataItems if absent and loads it by ID.
    /// </summary>
    void onSearchRowClick(sRowEventArg e)
    {
        var row = e.Row as T_PUR_CHLN;
        if (row == null) return;
        if (!dataItems.Contains(row.ID)) dataItems.Add(row.ID);
        PageChange(new int[] { 0, 0, row.ID });
    }
    string delivery = "Delivery";
    /// <summary>
    /// aPage is either {0, x, id}, which loads that ID, or a first element giving a 1-based
    /// position in dataItems. It does nothing until detail columns exist and dataItems holds an ID.
    /// It then loads header, detail and add/less rows, and an ID without a header leaves a blank
    /// form.
    /// </summary>
    async void PageChange(int[] aPage)
    {
        if (detColumns.Count < 1)
            return;
        if (dataItems == null || dataItems.Count < 1)
            return;

        int nId = 0;
        if (aPage[0] == 0 && aPage.Length > 2)
        {
            nId = aPage[2];
        }
        else
        {
            nId = dataItems[aPage[0] - 1];
        }

        string sqlStr = $"SELECT * FROM @YEAR.T_PUR_CHLN WHERE ID = {nId}";
        var aRows = await _db.GetDataAsync<T_PUR_CHLN>(sqlStr);

        sqlStr = $"SELECT * FROM @YEAR.T_PUR_CHLN_DET WHERE PUR_CHLN_ID = {nId}";
        detailRows = await _db.GetDataAsync<T_PUR_CHLN_DET>(sqlStr);

        sqlStr = $"SELECT * FROM @YEAR.T_PUR_CHLN_DET_AL WHERE PUR_CHLN_ID = {nId}";
        alRows = await _db.GetDataAsync<T_PUR_CHLN_DET_AL>(sqlStr);

        if (aRows != null && aRows.Count > 0)
        {
            _db.CopyClassValue<T_PUR_CHLN>(bindRow, aRows[0]);
        }
        else
        {
            _db.CopyClassValue<T_PUR_CHLN>(bindRow, new T_PUR_CHLN());
        }

        // Applies the base-type column rule and derives equalState and the due date from the
        // loaded entry, as the change handlers would after manual picks.
        detColumns.GetColumn("PUR_ORDR_NO").Visible = bindRow.BASE_BY == 2;

        var supRow = allPartyList.Find(x => x.ID == bindRow.SUPPLIER_ID);
        equalState = supRow != null && nCmpStateId == supRow.STATE_ID;

        dueDaysChanged();
        StateHasChanged();
    }

    bool showOrderList = false;
    string modelTitle = "";
    /// <summary>
    /// Closes the order pick list without adding rows.
    /// </summary>
    void onModelClose(sEventArgs e)
    {
        showOrderList = false;
        StateHasChanged();
    }
    /// <summary>
    /// e.Value carries the picked order line IDs as strings. Each pick becomes a detail row with
    /// IDs running down from -(count+1), so after two rows they are -3 and -4. Each then passes
    /// through cellValidated as an item change: add/less and tax amounts are cleared, the order's
    /// rate is kept, and unit and percentages come from the item. A blank row is appended for
    /// further entry.
    /// </summary>
    void onOkClicked(sEventArgs e)
    {
        var vals = e.Value;
        var ordArry = orderList.FindAll(x => ((List<string>)vals).Contains(x.ID.ToString()));

        foreach (var row in detailRows.FindAll(x => x.ITEM_ID == 0))
        {
            detailRows.Remove(row);
        }
        int nId = (detailRows.Count + 1) * -1;
        foreach (var row in ordArry)
        {
            var drow = new T_PUR_CHLN_DET()
            {
                ID = nId--,
                SR_NO = (short)(detailRows.Count + 1),
                PUR_ORDR_ID = row.ORDER_ID,
                PUR_ORDR_DET_ID = row.ID,
                PUR_ORDR_NO = row.ORDER_NO,
                ITEM_GRP_ID = row.ITEM_GRP_ID,
                ITEM_ID = row.ITEM_ID,
                RATE_ON = row.RATE_ON,
                QTY1 = row.QTY1,
                QTY2 = row.QTY2,
                QTY3 = row.QTY3,
                RATE = row.RATE,
                AMOUNT = row.AMOUNT
            };
            detailRows.Add(drow);
            sColumnEventArg ee = new sColumnEventArg();
            ee.Column = detColumns.GetColumn("ITEM_ID");
            ee.Row = drow;
            cellValidated(ee);
        }
        detailRows.Add(new T_PUR_CHLN_DET());
        showOrderList = false;
        StateHasChanged();
    }
    /// <summary>
    /// Empties the lists the page holds and suppresses finalization.
    /// </summary>
    void IDisposable.Dispose()
    {
        dataItems.Clear();
        recBaseTypes.Clear();
        payTypeList.Clear();
        searchViewRows.Clear();
        detailRows.Clear(); curr_det.Clear();
        alRows.Clear(); curr_al.Clear();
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
