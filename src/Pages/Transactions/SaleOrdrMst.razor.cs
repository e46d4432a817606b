/*
 * Drives a Blazor page at /salesorder for entering, browsing, searching and saving sales orders,
 * each made of a header row and item lines. After the first render it reads the company state id,
 * loads the account, item, unit and tax lookups, builds the grid columns, and opens the order
 * named by EntryID. dataItems holds the order ids the pager steps through, and PageChange loads
 * one header into bindRow and its lines into detailRows. Editing a line cell recomputes that
 * line's amount, taxes and net in setTotalValue, choosing in-state or out-of-state tax through
 * equalState. SaveClick checks the entry, assigns ids and serial numbers, sums the lines into the
 * header and writes both tables in one batch, compared against the snapshots currRow and curr_det.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;

namespace zenlaFen.Pages.Transactions
{
    [Route("/salesorder")]
    public partial class SaleOrdrMst : ComponentBase, IDisposable
        {
        #region Initialized

        /// <summary>
        /// Taken from the query string. When it is above zero, the first render appends it to
        /// dataItems and opens that order.
        /// </summary>
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }
        [Inject] private IJSRuntime _js { get; set; }
        [Inject] private IToastService tSrv { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmnLst { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// The localized title set here replaces the default held in the title field.
        /// </summary>
        protected override void OnInitialized()
            {
            paging.PageName = "salesorder";
            title = localizer["Sales"] + " " + localizer["Order"];
            base.OnInitialized();

            }
        /// <summary>
        /// Fills every lookup the form and grids bind to. partyList ends up holding the party
        /// accounts followed by the client accounts. itemList and allItemList start as the same
        /// list object, so narrowing the item choice later has to assign a new list to itemList
        /// rather than change this one.
        /// </summary>
        private async Task LoadData()
            {

            bookList = await _dbAccLst.GetAccList(AccTypes.stBook);
            partyList = await _dbAccLst.GetAccList(AccTypes.stparty);
            var clients = await _dbAccLst.GetAccList(AccTypes.stClient);
            partyList.AddRange(clients);
            agentList = await _dbAccLst.GetAccList(AccTypes.saAgent);
            transportList = await _dbAccLst.GetAccList(AccTypes.stTransport);
            driverList = await _dbAccLst.GetAccList(AccTypes.stDriver);
            vehicleList = await _dbInvtLst.GetVehicleList();
            itemGrpList = await _dbInvtLst.GetItemGroupList();
            itemList = allItemList =  await _dbInvtLst.GetItemList(active: true);
            uomList = await _dbInvtLst.GetUOMList();
            // Only the rows whose SHOW_IN is "D" become per-line grid columns during the first
            // render, in INDEX_NO order.
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'sales' ORDER BY INDEX_NO;");

            }
        int nCmpStateId = 0;
        /// <summary>
        /// All setup runs once, on the first render, and the lookups are loaded before any columns
        /// are built.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
            {
            if (firstRender)
                {
                loading = true;
                string result = await Common.GetValue("STATE_ID", _js);
                // Kept for partyChanged, which compares it with the customer's STATE_ID to choose
                // the tax type.
                nCmpStateId = result.toInteger();
                // Must finish before the detail columns are built, because those columns take the
                // current itemGrpList, itemList and uomList objects as their data sources.
                await LoadData();

                // The column names match the fields selected by SearchClick, including the joined
                // BOOK_NAME and CUSTOMER_NAME.
                viewColumns.AddRange([
                    new DGColumn { Name = "TRANS_CHR", Caption = localizer["Order"] + " " + localizer["Chr."], Width = "50px", CellAlignment = CellAlignment.Center },
                    new DGColumn { Name = "TRANS_NO", Caption = localizer["Order"] + " " + localizer["No."], Width = "90px", InputType= inputType.Number, Format="N0", CellAlignment = CellAlignment.Center },
                    new DGColumn { Name = "TRANS_DATE", Caption = localizer["Date"], Width = "100px", InputType= inputType.Date, Format="dd-MM-yyyy", CellAlignment = CellAlignment.Center },
                    new DGColumn { Name = "BOOK_NAME", Caption = localizer["Book"], Width = "240px" },
                    new DGColumn { Name = "CUSTOMER_NAME", Caption = localizer["Customer"], Width = "330px" },
                    new DGColumn { Name = "DUE_DAYS", Caption = localizer["Due Days"], Width = "70px" , InputType = inputType.Number, Format="N0", CellAlignment = CellAlignment.Center },
                    new DGColumn { Name = "TOT_NET_AMT", Caption = localizer["Total"] + " " +localizer["Amount"], Width = "100px", InputType=inputType.Number, Format="N2", CellAlignment = CellAlignment.Right },

                    ]);

                detColumns.AddRange([
                    new DGColumn { Name = "SR_NO", Caption = localizer["Sr."], Width = "40px", AllowEdit=false, CellAlignment=CellAlignment.Center },
                    new DGColumn { Name = "ITEM_GRP_ID", Caption = localizer["Item Category"], InputType= inputType.List, DataSource = itemGrpList, ValueMember="ID", DisplayMember="ITEM_GROUP", Width="150px" },
                    new DGColumn { Name = "ITEM_ID", Caption = localizer["Item Name"], InputType= inputType.List, DataSource = itemList, ValueMember="ID", DisplayMember="ITEM_NAME", Width="350px", Required=true },
                    new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType=inputType.Number, Format="N0" },
                    new DGColumn { Name = "QTY2", Caption = localizer["Weight"]+"/"+ localizer["Meter"], InputType=inputType.Number, Format="N3" },
                    new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType=inputType.Number, Format="N2" },
                    new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType= inputType.List, DataSource = uomList, ValueMember="ID", DisplayMember="U_NAME" },
                    new DGColumn { Name = "AMOUNT",  Caption = localizer["Amount"], Width = "140px", InputType=inputType.Number, Format="N2", FooterText="SUM" },
                    ]);
                // Each detail-level tax adds a percent and an amount column named from
                // DB_FIELD_NAME. For example, "TAX1" gives TAX1_PER and TAX1_AMT, which are the
                // fields setTotalValue fills. NET_AMOUNT is added only when at least one such tax
                // exists.
                var tx = taxSetup.FindAll(x => x.SHOW_IN == "D");
                if (tx.Count > 0)
                    {
                    foreach (var item in tx)
                        {
                        detColumns.Add(new DGColumn { Name = $"{item.DB_FIELD_NAME}_PER", Caption = localizer[item.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.Number, Format = "N2" });
                        detColumns.Add(new DGColumn { Name = $"{item.DB_FIELD_NAME}_AMT", Caption = localizer[item.AL_CAPTION] + " (" + item.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
                        }
                    detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
                    }
                // This empties only the filtered list returned by FindAll. taxSetup keeps all of
                // its rows.
                tx.Clear();
                alColumns.AddRange([
                    new DGColumn { Name = "AL_CAPTION", Caption = localizer["Caption"], Width = "150px"},
                    new DGColumn { Name = "AL_TYPE", Caption = "+/-", Width = "35px" },
                    new DGColumn { Name = "AL_PER", Caption = "%", Width = "50px" },
                    new DGColumn { Name = "AL_AMT", Caption = localizer["Amount"], Width = "150px" }
                    ]);


                // This runs after the lookups load, so the opened order finds its customer in
                // partyList.
                if (EntryID > 0)
                    {
                    dataItems.Add(EntryID);
                    }
                if (dataItems.Count > 0)
                    {
                    // {count, last id} takes the position branch in PageChange, which reads
                    // dataItems[count - 1], the last id. For example, with dataItems = [57], aPage
                    // is {1, 57} and order 57 is loaded.
                    int[] aPage = new int[] { dataItems.Count, dataItems[dataItems.Count - 1] };
                    PageChange(aPage);
                    }
                loading = false;

                // Changes made in OnAfterRenderAsync are not re-rendered on their own, so a render
                // is requested here.
                StateHasChanged();
                }
            }
        #endregion
        #region Variables
        private string title = "Sales Order Entry";
        /// <summary>
        /// These are ordered order ids. A 1-based page number n maps to dataItems[n - 1].
        /// </summary>
        private List<int> dataItems = new List<int>();
        private bool loading = true;
        /// <summary>
        /// This is the header bound to the form. It is changed in place through CopyClassValue, and
        /// the object itself is never replaced.
        /// </summary>
        private T_SAL_ORDR bindRow = new T_SAL_ORDR();
        /// <summary>
        /// Holds the header as it was before an edit. SaveClick passes it to GetUpdateSql next to
        /// bindRow, and CancelClick copies it back.
        /// </summary>
        private T_SAL_ORDR currRow = new T_SAL_ORDR();
        private List<T_SAL_ORDR> itemViewRows = new List<T_SAL_ORDR>();
        private List<T_SAL_ORDR> searchViewRows = new List<T_SAL_ORDR>();
        private List<T_SAL_ORDR_DET> detailRows = new List<T_SAL_ORDR_DET>();
        /// <summary>
        /// Holds a copy of the lines, taken at Add or Edit. SaveClick uses it as the lines'
        /// previous state, and CancelClick restores from it after an edit.
        /// </summary>
        private List<T_SAL_ORDR_DET> curr_det = new List<T_SAL_ORDR_DET>();
        private List<AccList> bookList = new List<AccList>();
        private List<AccList> partyList = new List<AccList>();
        private List<AccList> agentList = new List<AccList>();
        private List<AccList> transportList = new List<AccList>();
        private List<AccList> driverList = new List<AccList>();
        private List<M_VEHICLE> vehicleList = new List<M_VEHICLE>();
        private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP>();
        private List<M_ITEM> itemList = new List<M_ITEM>();
        /// <summary>
        /// This is the full active item list. itemList is what the ITEM_ID column currently offers.
        /// </summary>
        private List<M_ITEM> allItemList = new List<M_ITEM>();
        private List<M_UOM> uomList = new List<M_UOM>();
        private List<M_TAX_SETUP> taxSetup = new List<M_TAX_SETUP>();
        /// <summary>
        /// PageSize 1 shows one order at a time. PageStatus and PageLastStatus carry the add, edit
        /// and delete mode that saving and cancelling branch on.
        /// </summary>
        private DGPaging paging = new DGPaging()
            {
            Enabled = true,
            PageSize=1,
            PageStatus=AEDVStatus.None
            };

        private List<DGColumn> detColumns = new List<DGColumn>();
        private List<DGColumn> viewColumns = new List<DGColumn>();
        private List<DGColumn> alColumns = new List<DGColumn>();
        /// <summary>
        /// This holds a month number that SearchClick appends to its filter. Empty means all
        /// months.
        /// </summary>
        private string srchMnth = "";
        private string searchChr = "";
        private int searchFromNo;
        private int searchToNo;
        private DateTime searchFromDate = DateTime.Now;
        private DateTime searchToDate = DateTime.Now;
        #endregion

        #region Entry Events
        /// <summary>
        /// Resets the header, keeps a copy of the shown lines, and then clears them. The first book
        /// is chosen before the number lookup because that lookup filters on BOOK_ID. The lookup is
        /// not awaited, so TRANS_NO is filled in, and the page re-rendered, after this method
        /// returns.
        /// </summary>
        void AddClick()
            {
            _db.CopyClassValue(bindRow, new T_SAL_ORDR());
            curr_det = _db.CopyClass(detailRows);
            detailRows.Clear();
            if (bookList.Count > 0)
                {
                bindRow.BOOK_ID = bookList[0].ID;
                }
            txt_TRANS_NO_Change(new ChangeEventArgs { Value = "" });
            bindRow.TRANS_DATE = DateTime.Now.Date;
            bindRow.IS_ACTIVE = true;
            loading = false;
            StateHasChanged();
            }
        /// <summary>
        /// Snapshots the header and lines so that SaveClick can compare against them and
        /// CancelClick can restore them.
        /// </summary>
        void EditClick()
            {
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass(detailRows);
            }
        /// <summary>
        /// Changing the book fetches the number again for that book, with an empty prefix.
        /// </summary>
        void bookChanged()
            {
            txt_TRANS_NO_Change(new ChangeEventArgs { Value = "" });
            }
        async void txt_TRANS_NO_Change(ChangeEventArgs arg)
            {
            // ISNULL on both sides makes a null prefix and an empty prefix match each other.
            string fld = $"BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({arg?.Value?.toSql("C")},'')";
            // The value GetMaxNoAsync returns for this book and prefix becomes the order number.
            bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_ORDR", "TRANS_NO", fld);
            StateHasChanged();
            }

        void dueDaysChanged()
            {
            // For example, a TRANS_DATE on day 1 with DUE_DAYS 15 gives a dueDate on day 16.
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
            }
        void partyChanged(Object row)
            {
            if (row == null)
                {
                return;
                }
            // True when the customer is in the company's state. It decides which tax columns an
            // item fills. A null row leaves the previous value unchanged.
            equalState = nCmpStateId == ((AccList)row).STATE_ID;

            }
        bool equalState = false;
        private void PrintClick()
            {
            var row = bindRow;
            }
        /// <summary>
        /// Runs after a line cell is edited, then re-renders the page. Non-line rows and columns
        /// not listed in the switch change nothing.
        /// </summary>
        void cellValidated(sColumnEventArg e)
            {
            var row = e.Row as T_SAL_ORDR_DET;
            if (row == null)
                {
                return;
                }
            switch (e.Column.Name)
                {
                case "ITEM_GRP_ID":
                    // Narrows the item list to the chosen category and the items the lines already
                    // hold, which the other lines still show, and repoints the ITEM_ID column at it.
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID || detailRows.Exists(d => d.ITEM_ID == x.ID));
                    (detColumns.GetColumn("ITEM_ID")).DataSource = itemList;
                    break;
                case "ITEM_ID":
                    // Copies the item's rate, unit and tax rates onto the line. In-state customers
                    // get TAX1 and TAX2, and out-of-state customers get TAX3 with a notice. TAX4
                    // and TAX5 are copied in both cases. When no item matches, the line keeps its
                    // values but is still recomputed.
                    var item = allItemList.Find(x => x.ID == row.ITEM_ID);
                    if (item != null)
                        {
                        row.RATE = item.SALE_RATE;
                        row.RATE_ON = item.UNIT_ID;
                        row.TAX1_PER = 0;
                        row.TAX2_PER = 0;
                        row.TAX3_PER = 0;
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
                        row.LESS_AMT = 0;
                        row.ADD_AMT = 0;
                        row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                        row.LESS_PER = item.LESS_PER;
                        row.ADD_PER = item.ADD_PER;
                        }
                    setTotalValue(row);
                    break;
                case "RATE_ON":
                case "ADD_PER":
                case "RATE":
                case "QTY1":
                case "QTY2":
                case "QTY3":
                case "LESS_PER":
                case "TAX1_PER":
                case "TAX2_PER":
                case "TAX3_PER":
                case "TAX4_PER":
                case "TAX5_PER":
                    if (e.Column.Name.Equals("ADD_PER"))
                        {
                        // setTotalValue recomputes ADD_AMT and LESS_AMT only when their percent is
                        // non-zero. So it is this step that brings the amount to zero when the
                        // percent is cleared.
                        row.ADD_AMT = row.ADD_PER * row.AMOUNT / 100;
                        }
                    else if (e.Column.Name.Equals("LESS_PER"))
                        {
                        row.LESS_AMT = row.LESS_PER * row.AMOUNT / 100; ;
                        }
                    setTotalValue(row);
                    break;
                }
            StateHasChanged();
            }
        void setTotalValue(T_SAL_ORDR_DET row)
            {
            // The rate unit decides which quantity is priced. U_TYPE_ID 2 uses QTY2, 3 uses QTY3,
            // and any other type uses QTY1. The quantity is divided by P_UNIT_QTY, where values of
            // 1 or less count as 1. For example, QTY2 500 with P_UNIT_QTY 100 and RATE 40 gives
            // AMOUNT 200. With no matching unit, AMOUNT is QTY1 × RATE.
            var unit = uomList.Find(x => x.ID == row.RATE_ON);
            if (unit != null)
                {
                if (unit.U_TYPE_ID == 2)
                    {
                    row.AMOUNT = (row.QTY2 / (unit.P_UNIT_QTY <= 1 ? 1 : unit.P_UNIT_QTY)) * row.RATE;
                    }
                else if (unit.U_TYPE_ID == 3)
                    {
                    row.AMOUNT = (row.QTY3 / (unit.P_UNIT_QTY <= 1 ? 1 : unit.P_UNIT_QTY)) * row.RATE;
                    }
                else
                    {
                    row.AMOUNT = (row.QTY1 / (unit.P_UNIT_QTY <= 1 ? 1 : unit.P_UNIT_QTY)) * row.RATE;
                    }
                }
            else
                {
                row.AMOUNT = row.QTY1 * row.RATE;
                }
            if (row.LESS_PER != 0)
                {
                row.LESS_AMT = row.LESS_PER * row.AMOUNT / 100;
                }
            if (row.ADD_PER != 0)
                {
                row.ADD_AMT = row.ADD_PER * row.AMOUNT / 100;
                }
            // Taxes apply to the amount after additions and deductions. For example, AMOUNT 200
            // with LESS_PER 5 gives LESS_AMT 10 and a taxable 190. Then TAX1_PER 9 and TAX2_PER 9
            // each give 17.1, and NET_AMOUNT becomes 224.2.
            var aAmount = (row.AMOUNT + row.ADD_AMT) - row.LESS_AMT;
            row.TAX1_AMT = row.TAX1_PER * aAmount / 100;
            row.TAX2_AMT = row.TAX2_PER * aAmount / 100;
            row.TAX3_AMT = row.TAX3_PER * aAmount / 100;
            row.TAX4_AMT = row.TAX4_PER * aAmount / 100;
            row.TAX5_AMT = row.TAX5_PER * aAmount / 100;
            row.NET_AMOUNT = aAmount + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
            }
        /// <summary>
        /// On Delete the checks and totals are skipped, and only the update SQL for the recorded
        /// status is sent.
        /// </summary>
        async void SaveClick()
            {
            try
                {
                loading = true;
                var _IsValidfields = new Dictionary<string, string>();
                if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                    if (!bindRow.TRANS_NO.isEmpty())
                        {
                        // A number may be used once per book and prefix in the year table,
                        // skipping this record itself and rows without a date.
                        if (_db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_SAL_ORDR WHERE ID != {bindRow.ID} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'')") > 0)
                            _IsValidfields.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Order"] + localizer["No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]);
                        }

                    // Lines with no item are dropped before validation. FindAll returns a separate
                    // list, so removing from detailRows inside this loop is allowed.
                    foreach (var item in detailRows.FindAll(x => x.ITEM_ID == 0))
                        {
                        detailRows.Remove(item);
                        }
                    // The duplicate-number result is passed through paging.IsValid. Any entry in
                    // the returned dictionary stops the save.
                    _IsValidfields = paging.IsValid(_IsValidfields);
                    }

                if (_IsValidfields.Count == 0)
                    {
                    if (paging.PageLastStatus != AEDVStatus.Delete)
                        {
                        if (bindRow.ID < 1)
                            {
                            // New headers get an id here, before the lines are numbered, because
                            // each new line stores it as SAL_ORDR_ID.
                            bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID");
                            }
                        // Serial numbers are rewritten from 1 in the current line order, so they
                        // stay consecutive after lines are removed.
                        short nSrNo = 1;
                        foreach (var item in detailRows)
                            {
                            item.SR_NO = nSrNo++;
                            if (item.SAL_ORDR_ID < 1)
                                {
                                item.SAL_ORDR_ID = bindRow.ID;
                                }
                            if (item.ID < 1)
                                {
                                item.ID = await _db.GetNewIDAsync("", "TRANS_ID");
                                }
                            }
                        // The header totals are sums of the line fields that setTotalValue
                        // computed.
                        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
                        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
                        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
                        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
                        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
                        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
                        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
                        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
                        bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT);
                        }
                    // Header and lines are queued and sent together. End returns error text, and
                    // an empty result means the write succeeded.
                    _db.Beging();
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_ORDR]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_ORDR_DET]", paging.PageLastStatus, detailRows, curr_det));
                    string sErr = await _db.End();
                    if (sErr.isEmpty())
                        {
                        if(paging.PageLastStatus == AEDVStatus.Add)
                            {
                            paging.PageStatus = AEDVStatus.Add;
                            // The new id is appended so that the pager can reach the saved order.
                            dataItems.Add(bindRow.ID);
                            tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                            paging.PageStatus = AEDVStatus.None;
                            }
                        else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
                            {
                            // The deleted id leaves the pager list, but only when it was in it.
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
                        tSrv.ShowError(sErr);
                        }
                    }
                else
                    {
                    // Errors are listed as numbered lines, for example "1. ..." and "2. ...", in
                    // one toast.
                    int nLine = 1;
                    string sErr = "";
                    foreach (var item in _IsValidfields)
                        {
                        sErr += nLine++ + ". " + item.Value + Environment.NewLine;
                        }
                    tSrv.ShowError(sErr);
                    }
                loading = false;
                StateHasChanged();
                }
            catch (Exception ex)
                {
                tSrv.ShowError(title + " : " + ex.Message);
                loading = false;
                }
            }
        void DeleteClick()
            {
            }

        private void CancelClick()
            {
            // After a cancelled Add, the last id in dataItems is reloaded through the id form of
            // PageChange. After a cancelled Edit, the snapshots taken by EditClick are copied
            // back.
            if (paging.PageLastStatus == AEDVStatus.Add)
                {
                if (dataItems.Count > 0)
                    {
                    int[] aPage = new int[] { 0, 0, dataItems[dataItems.Count-1] };
                    PageChange(aPage);
                    }
                }
            else if (paging.PageLastStatus == AEDVStatus.Edit)
                {
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass(curr_det);
                }
            paging.PageStatus = AEDVStatus.None;
            StateHasChanged();
            }
        #endregion
        #region Search Events

        async void SearchClick()
            {
            loading = true;
            StateHasChanged();
            // Lists only orders whose IS_OPEN is 0. The month filter compares MONTH(TRANS_DATE)
            // with srchMnth.
            string condition = "";
            if (!srchMnth.isEmpty())
                {
                condition += " AND MONTH(S.TRANS_DATE) = " + srchMnth;
                }
            string sql = $"SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[DUE_DAYS], S.[TOT_NET_AMT], " +
                " B.ACC_NAME BOOK_NAME, C.ACC_NAME CUSTOMER_NAME, S.[BOOK_ID], S.[CUSTOMER_ID] " +
                " FROM @YEAR.T_SAL_ORDR As S " +
                " LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
                " LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
                " WHERE S.IS_OPEN = 0 "
                 + condition
                 ;
            // Book and customer names come from the two left joins on the account table. A missing
            // account leaves its name empty and does not drop the order.
            searchViewRows = await _db.GetDataAsync<T_SAL_ORDR>(sql);
            loading = false;
            StateHasChanged();
            }
        /// <summary>
        /// Picking a month runs the search straight away with that month.
        /// </summary>
        void mnthClick(string mnth)
            {
            srchMnth = mnth;
            SearchClick();
            }
        private void SearchClearClick()
            {
            srchMnth = "";
            }

        /// <summary>
        /// A search hit is added to dataItems at most once and then opened by id.
        /// </summary>
        void onSearchRowClick(sRowEventArg e)
            {
            var arow = e.Row as T_SAL_ORDR;
            if (arow == null)
                {
                return;
                }
            if (!dataItems.Contains(arow.ID))
                {
                dataItems.Add(arow.ID);
                }
            PageChange(new int[] { 0, 0, arow.ID });
            }
        /// <summary>
        /// Takes two forms. {0, 0, id} loads that id directly. Otherwise aPage[0] is a 1-based
        /// position in dataItems. It does nothing when dataItems is empty.
        /// </summary>
        async void PageChange(int[] aPage)
            {
            if (dataItems == null || dataItems.Count < 1)
                {
                return;
                }
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length>2)
                {
                nId = aPage[2];
                }
            else
                {
                nId = dataItems[aPage[0] - 1];
                }
            string sql = $"SELECT * FROM @YEAR.T_SAL_ORDR WHERE ID = {nId}";
            var aRows = await _db.GetDataAsync<T_SAL_ORDR>(sql);
            sql = $"SELECT * FROM @YEAR.T_SAL_ORDR_DET WHERE SAL_ORDR_ID = {nId}";
            // The new lines replace detailRows outright.
            detailRows = await _db.GetDataAsync<T_SAL_ORDR_DET>(sql);
            // The item column lists every item again, so the order's lines show their items.
            detColumns.GetColumn("ITEM_ID").DataSource = itemList = allItemList;
            if (aRows != null && aRows.Count > 0)
                {
                _db.CopyClassValue(bindRow, aRows[0]);
                // Recomputes equalState for this order's customer, so that items added later get
                // the matching tax columns.
                partyChanged(partyList.Find(x => x.ID == bindRow.CUSTOMER_ID));
                }
            else
                {
                // When no header row matches the id, the form is cleared instead.
                _db.CopyClassValue(bindRow, new T_SAL_ORDR());
                }
            // Runs after the header is copied, so that dueDate follows the loaded TRANS_DATE and
            // DUE_DAYS.
            dueDaysChanged();
            StateHasChanged();
            }
        #endregion

        DateTime dueDate = DateTime.Now;
        /// <summary>
        /// Empties the lists and column sets the page filled while it was alive.
        /// </summary>
        void IDisposable.Dispose()
            {
            dataItems.Clear();
            searchViewRows.Clear();
            detailRows.Clear();
            curr_det.Clear();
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
}
