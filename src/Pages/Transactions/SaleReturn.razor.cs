/*
 * Drives the sales return entry page. On first render it reads the browser size and session values
 * through JavaScript, loads lookup lists and tax setup, builds the grid columns, and opens the
 * entry given by EntryID. The header lives in bindRow, the lines in detailRows and the extra
 * charges in alRows; AddClick and EditClick copy these into currRow, curr_det and curr_al so that
 * Cancel can restore them and Save can compare old against new. cellValidated recalculates a line
 * through setTotalValue whenever an item, quantity, rate or percent changes. SaveClick checks the
 * bill number, numbers the lines, totals and rounds the bill, and sends the header, lines,
 * charges, journal and stock updates as one batch, while PageChange loads bills by their IDs in
 * dataItems.
 */
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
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
    [Route("/salesreturn")]
    public partial class SaleReturn : IDisposable
    {
        [Inject] private IJSRuntime _js { get; set; }
        [Inject] private IToastService tSrv { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        [Inject] private IStringLocalizer<Resource> localizer { get; set; }
        /// <summary>
        /// Query-string entry ID; when positive it is added to dataItems on first render and opened
        /// straight away.
        /// </summary>
        [SupplyParameterFromQuery] public int EntryID { get; set; }
        #region Class Variables
        /// <summary>
        /// Replaced by a localized title in OnInitialized, and also used as the prefix of success
        /// and error toasts.
        /// </summary>
        string title = "Sales Return Entry";
        /// <summary>
        /// IDs of the bills this page can step through; PageChange treats aPage[0] as a 1-based
        /// position in this list, and Save and Delete add or remove IDs here.
        /// </summary>
        List<int> dataItems = new();
        string modelTitle = "";
        bool loading = true;
        /// <summary>
        /// Grid heights in pixels, overwritten on first render from the browser size.
        /// </summary>
        int screenHeight = 450;
        int detailHeight = 170;
        int listTop = 0;
        /// <summary>
        /// Entry Table's Screen View AND BindRow Class
        /// </summary>
        string cVouType = "SLBLR", cPrintChr = "";
        /// <summary>
        /// equalState is true when the selected party's STATE_ID matches the company state read on
        /// first render.
        /// </summary>
        private bool print = false, equalState = false;
        /// <summary>
        /// Print range, plus the company state ID read from the STATE_ID session value.
        /// </summary>
        private int nPrintFrom, nPrintTo, nCmpStateId;
        private short printBookID;
        private DateTime dueDate;
        /// <summary>
        /// currRow holds the header as it was before an edit; it is the old side passed to
        /// GetUpdateSql and the source Cancel restores from.
        /// </summary>
        private T_PUR_BILL currRow = new T_PUR_BILL();
        /// <summary>
        /// bindRow is the single header instance bound to the form; handlers reset it in place with
        /// CopyClassValue rather than replacing it.
        /// </summary>
        private T_PUR_BILL bindRow = new T_PUR_BILL();
        private List<T_PUR_BILL> itemViewRows = new();
        private List<T_PUR_BILL> searchViewRows = new();
        int searchFromNo, searchToNo;
        DateTime searchFromDate, searchToDate;
        DateTime fyFromDate;
        short srchBookID;
        /// <summary>
        /// Detail Screen's Binding Class
        /// </summary>
        private List<T_PUR_BILL_DET> detailRows = new();
        /// <summary>
        /// curr_det and curr_al are copies of lines and charges taken by AddClick and EditClick,
        /// used as the old rows on save and to restore on Cancel.
        /// </summary>
        private List<T_PUR_BILL_DET> curr_det = new();
        private List<T_PUR_BILL_DET_AL> alRows = new();
        private List<T_PUR_BILL_DET_AL> curr_al = new();
        /// <summary>
        /// Local Classes and variable for DDL, and Intermediate values 
        /// </summary>
        private List<AccList> bookList = new();
        /// <summary>
        /// partyList feeds the party drop-down; payTypeChanged filters allPartyList into it by pay
        /// type, and View or Find status puts the full list back.
        /// </summary>
        private List<AccList> partyList = new(), allPartyList = new();
        private List<AccList> deliveryList = new();
        private List<M_STD_LIST> payTypeList = new();
        private List<AccList> transportList = new();
        private List<M_ITEM_GROUP> itemGrpList = new();
        private List<M_ITEM_COMPANY> icompList = new();
        /// <summary>
        /// itemList is narrowed by item group in cellValidated, while allItemList keeps every item.
        /// </summary>
        private List<M_ITEM> itemList=new(), allItemList = new();
        private List<M_UOM> uomList = new();
        /// <summary>
        /// Tax setup rows for this page: SHOW_IN D rows become percent and amount columns on each
        /// line, and SHOW_IN M rows become bill-level charge rows in alRows.
        /// </summary>
        private List<M_TAX_SETUP> taxSetup = new();
        /// <summary>
        /// Default values for this page, looked up by NAME: DELIVERY_AS, DUE_DAYS, CASH_ACC_ID and
        /// BANK_ACC_ID.
        /// </summary>
        private List<M_APP_SETTINGS> appSetting = new();
        /// <summary>
        /// Table JD Grid Columns Paging
        /// </summary>
        DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
        /// <summary>
        /// Column Names in detColumns are the same strings cellValidated switches on and
        /// bookChanged looks up with GetColumn, so renaming one breaks the other.
        /// </summary>
        List<DGColumn> detColumns = new(), viewColumns = new(), alColumns = new();
        #endregion
        /// <summary>
        /// srchMnth is the month picked in the search panel; searchChr filters the search by bill
        /// prefix.
        /// </summary>
        string srchMnth = "", searchChr = "";
        /// <summary>
        /// Caption for the delivery field, localized at init and replaced by the DELIVERY_AS
        /// setting when that setting has a value.
        /// </summary>
        string delivery = "Delivery";
        protected override void OnInitialized()
        {
            // PageName must be set before LoadData runs, because it filters tax setup and default
            // values by menu name.
            paging.PageName = "salesreturn";
            title = localizer["Sales"] + " " + localizer["Return"];
            delivery = localizer["Delivery"];
            base.OnInitialized();
        }
        /// <summary>
        /// load ALL Needfull Data on Load
        /// </summary>
        private async Task LoadData()
        {
            // Lists load one after another; the party list joins Customer and PartyCustomer
            // accounts, and partyList starts out as the same list object as allPartyList.
            bookList = await _dbAccLst.GetAccList(AccTypes.SalesBook);
            allPartyList = await _dbAccLst.GetAccList(AccTypes.Customer);
            var list = await _dbAccLst.GetAccList(AccTypes.PartyCustomer);
            allPartyList.AddRange(list);
            partyList = allPartyList;
            deliveryList = await _dbAccLst.GetAccList(AccTypes.Warehouse);
            payTypeList = await _dbCmn.GetStdList("SAL_PAY_TYPE");
            transportList = await _dbAccLst.GetAccList(AccTypes.Transport);
            itemGrpList = await _dbInvtLst.GetItemGroupList();
            icompList = await _dbInvtLst.GetItemCompanyList();
            // Both names point to one list until cellValidated replaces itemList with a filtered
            // copy.
            itemList = allItemList = await _dbInvtLst.GetItemList();
            uomList = await _dbInvtLst.GetUOMList();
            // Tax rows are ordered by INDEX_NO, which sets the order of the tax columns added on
            // first render.
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql("S", true) + " ORDER BY INDEX_NO;");
            appSetting = await _dbCmn.GetDefValues(paging.PageName);
            // When DELIVERY_AS has a value, it renames the delivery caption and branch stock
            // accounts are appended to the warehouse list.
            var app = appSetting.Find(x => x.NAME == "DELIVERY_AS");
            if (app != null && !app.VALUE.isEmpty())
            {
                delivery = app.VALUE;
                var list1 = await _dbAccLst.GetAccList(AccTypes.BranchStock);
                deliveryList.AddRange(list1);
            }
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs only once: JavaScript interop is usable only after the first render, so all
            // loading happens here rather than in OnInitialized.
            if (firstRender)
            {
                loading = true;
                // The first element of the returned array sets both grid heights; 900 gives 350
                // for the list and 220 for the detail grid, and any value under 750 pins the
                // detail grid at 70.
                int[] dim = await _js.InvokeAsync<int[]>("getBrowserDimension");
                screenHeight = dim[0] - 550;
                detailHeight = dim[0] - 680;
                if (detailHeight < 70) detailHeight = 70;
                // Financial year start and company state come from values read through JavaScript;
                // fyFromDate anchors the month search and nCmpStateId feeds equalState.
                var dt = await Common.GetValue("S_DATE", _js);
                fyFromDate = dt.toDateTime();
                var stt = await Common.GetValue("STATE_ID", _js);
                nCmpStateId = stt.toInteger();
                /// <summary>
                /// Load All ddl and Needed tables
                /// </summary>
                await LoadData();
                /// <summary>
                /// Prepare Columns
                /// Grid View Colmns
                /// </summary>
                viewColumns.AddRange(new[]{
                    new DGColumn { Name="TRANS_CHR",Caption=localizer["Bill Chr."],Width="50px",CellAlignment=CellAlignment.MiddleCenter },
                    new DGColumn { Name="TRANS_NO",Caption=localizer["Bill No."],Width="90px",InputType=inputType.Number,Format="N0",CellAlignment=CellAlignment.MiddleCenter,FooterText="COUNT" },
                    new DGColumn { Name="TRANS_DATE",Caption=localizer["Date"],Width="100px",InputType=inputType.Date,Format="dd-MM-yyyy",CellAlignment=CellAlignment.MiddleCenter},
                    new DGColumn { Name="BOOK_NAME",Caption=localizer["Book"],Width="240px" },
                    new DGColumn { Name="SUPPLIER_NAME",Caption=localizer["Supplier"],Width="330px" },
                    new DGColumn { Name="TOT_QTY1",Caption=localizer["Piece"],Width="80px",InputType=inputType.Number,Format="N0",FooterText="SUM" },
                    new DGColumn { Name="TOT_QTY2",Caption=localizer["Weight"]+"/"+localizer["Meter"],Width="140px",InputType=inputType.Number,Format="N3",FooterText="SUM" },
                    new DGColumn { Name="AVG_RATE",Caption=localizer["Rate"],InputType=inputType.Number,Format="N2" },
                    new DGColumn { Name="TOT_NET_AMT",Caption=localizer["Total"] +" "+ localizer["Amount"],Width="140px",InputType=inputType.Number,Format="N2", CellAlignment=CellAlignment.MiddleRight, FooterText="SUM" },
                    new DGColumn { Name="DUE_DAYS",Caption=localizer["Due Days"],Width="70px",InputType=inputType.Number,Format="N0",CellAlignment=CellAlignment.MiddleCenter },
                    new DGColumn { Name="PUR_REF_NO",Caption=localizer["Ref. No."],Width="150px",CellAlignment=CellAlignment.MiddleCenter }
                });
                /// <summary>
                /// Grid Detail Columns
                /// </summary>
                var lstDet = detColumns;
                // Fixed line columns; the order and challan columns start hidden, and
                // baseTypeChanged shows at most one of them.
                lstDet.AddRange(new[] {
                    new DGColumn { Name="SR_NO",Caption=localizer["Sr."],Width="40px",AllowEdit=false,CellAlignment=CellAlignment.MiddleCenter },
                    new DGColumn { Name="PUR_ORDR_NO",Width="150px",Caption=localizer["Order"],Visible=false,InputType=inputType.ButtonOnly },
                    new DGColumn { Name="PUR_CHLN_NO",Width="150px",Caption=localizer["Challan"],Visible=false,InputType=inputType.ButtonOnly },
                    new DGColumn {Name="ITEM_ID",Caption=localizer["Item Name"],InputType=inputType.DropDown, DataSource=itemList, ValueMember="ID",DisplayMember="ITEM_NAME", Width="350px",Required=true },
                    new DGColumn{Name="QTY1",Caption=localizer["Piece"],Width="80px",InputType=inputType.Number,Format="N0",FooterText="SUM"},
                    new DGColumn { Name="QTY2",Caption=localizer["Weight"]+"/"+localizer["Meter"],InputType=inputType.Number,Format="N3",FooterText="SUM" },
                    new DGColumn { Name="RATE",Caption=localizer["Rate"],InputType=inputType.Number,Format="N2"},
                    new DGColumn { Name="RATE_ON",Caption=localizer["Rate On"],Width="120px",InputType=inputType.DropDown, DataSource=uomList, ValueMember="ID",DisplayMember="U_NAME"},
                    new DGColumn { Name="AMOUNT",Caption=localizer["Amount"],Width="140px",InputType=inputType.Number,Format="N2",FooterText="SUM" },
                    new DGColumn { Name="ITEM_BATCH_NO",Width="200px",Caption=localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."],MaxLength=30 },
                    new DGColumn { Name="ITEM_SERIAL_NO",Width="150px",Caption=localizer["Item"]+" "+localizer["Serial"]+" "+localizer["No."],MaxLength=30 },
                    new DGColumn { Name="MFG_DATE",Caption=localizer["Mfg.Date"],Width="160px",InputType=inputType.Date,Format="dd-MM-yyyy" },
                    new DGColumn { Name="EXP_DATE",Caption=localizer["Exp.Date"],Width="160px",InputType=inputType.Date,Format="dd-MM-yyyy" },
                    new DGColumn { Name="ITEM_COMP_ID",Caption=localizer["Item"]+" "+localizer["Company"],Width="250px",InputType=inputType.DropDown, DataSource=icompList, ValueMember="ID",DisplayMember="COMP_NAME" }
                });
                // Adds one percent and one amount column for each distinct DB_FIELD_NAME, named
                // FIELD_PER and FIELD_AMT, plus a single NET_AMOUNT column when any exist;
                // bookChanged relies on these names.
                var lstTax = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(x => x.DB_FIELD_NAME).ToList();
                if (lstTax.Count > 0)
                {
                    foreach (var item in lstTax)
                    {
                        detColumns.Add(new DGColumn { Name = item.DB_FIELD_NAME + "_PER", Caption = localizer[item.AL_CAPTION] + " (%)", Width = "70px", InputType = inputType.Number, Format = "N2" });
                        detColumns.Add(new DGColumn { Name = item.DB_FIELD_NAME + "_AMT", Caption = localizer[item.AL_CAPTION] + " (" + item.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
                    }
                    detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.Number, Format = "N2", FooterText = "SUM" });
                }
                // Clearing only empties this filtered copy; taxSetup itself is left untouched.
                lstTax.Clear();
                /// <summary>
                /// Other Account Columns
                /// </summary>
                alColumns.AddRange(new[]{
                    new DGColumn { Name="AL_CAPTION",Caption=localizer["Caption"],Width="150px"},
                    new DGColumn { Name="AL_TYPE",Caption="+/-",Width="35px" },
                    new DGColumn { Name="AL_PER",Caption="%",Width="50px" },
                    new DGColumn { Name="AL_AMT",Caption=localizer["Amount"],Width="150px" }
                });
                // Opens by position: aPage[0] is the count, so PageChange loads dataItems[count -
                // 1], the last ID added.
                if (EntryID > 0) dataItems.Add(EntryID);
                if (dataItems.Count > 0)
                {
                    int[] aPage = new int[2] { dataItems.Count, dataItems[dataItems.Count - 1] };
                    PageChange(aPage);
                }
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// New Entry or Add Button Click
        /// </summary>
        void AddClick()
        {
            // Resets the header in place, keeps copies of the previous lines and charges, then
            // empties the live lists for the new bill.
            _db.CopyClassValue(bindRow, new T_PUR_BILL());
            curr_det = _db.CopyClass(detailRows);
            curr_al = _db.CopyClass(alRows);
            detailRows.Clear();
            alRows.Clear();
            // Keeps the book last shown; if there is none, falls back to the first sales book.
            bindRow.BOOK_ID = currRow.BOOK_ID;
            if (bookList.Count > 0 && bindRow.BOOK_ID < 1) bindRow.BOOK_ID = bookList[0].ID;
            // Fetches the next bill number for the chosen book. It acts only in Add status, and
            // because it is async void the number arrives after this method returns.
            txt_TRANS_NO_Change(null);
            bindRow.TRANS_DATE = DateTime.Now.Date;
            bindRow.BASE_BY = 1;
            // Pay type 3 is the default; payTypeChanged then filters the parties for it and clears
            // SUPPLIER_ID.
            bindRow.PAY_TYPE = 3;
            var payType = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            payTypeChanged(payType);
            // The DUE_DAYS default from settings is converted to an integer and cast to short.
            var app = appSetting.Find(x => x.NAME == "DUE_DAYS");
            if(app != null)
            {
                bindRow.DUE_DAYS = (short)app.VALUE.toInteger();
            }
            // Each SHOW_IN M tax row becomes one charge row, numbered from 1, taking the first
            // character of AL_TYPE as its sign.
            short nSrNo = 1;
            foreach (var item in taxSetup.FindAll(x => x.SHOW_IN == "M"))
            {
                alRows.Add(new T_PUR_BILL_DET_AL
                {
                    AL_ACC_ID = item.AL_ACC_ID,
                    AL_CAPTION = item.AL_CAPTION,
                    AL_PER = item.AL_PER,
                    AL_AMT = item.AL_AMT,
                    AL_TYPE = item.AL_TYPE.toString().ToCharArray()[0],
                    SR_NO = nSrNo++
                });
            }
            loading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Edit Button Click
        /// </summary>
        void EditClick()
        {
            // Copies the header, lines and charges before editing, so Cancel can restore them and
            // Save can compare against them.
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass(detailRows);
            curr_al = _db.CopyClass(alRows);
            short nSrNo = 1;
            // Adds any SHOW_IN M charge the saved bill lacks, matched by caption, and refreshes
            // the account on those it has; added rows are numbered from 1 whatever SR_NO the
            // existing rows carry.
            foreach (var row in taxSetup.FindAll(x => x.SHOW_IN == "M"))
            {
                var ta = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
                if (ta == null)
                {
                    alRows.Add(new T_PUR_BILL_DET_AL
                    {
                        AL_ACC_ID = row.AL_ACC_ID,
                        AL_CAPTION = row.AL_CAPTION,
                        AL_PER = row.AL_PER,
                        AL_AMT = row.AL_AMT,
                        AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0],
                        SR_NO = nSrNo++
                    });
                }
                else
                {
                    if (ta.AL_ACC_ID != row.AL_ACC_ID) ta.AL_ACC_ID = row.AL_ACC_ID;
                }
            }
        }
        private void bookChanged()
        {
            // Changing the book restarts numbering, since the next number is scoped by book and
            // prefix.
            txt_TRANS_NO_Change(null);
            var row = bookList.Find(x => x.ID == bindRow.BOOK_ID);
            // Tax columns show only for a book whose TAX_TYPE is 1; a book not found in the list
            // counts as untaxed.
            var blnTaxOn = row != null && row.TAX_TYPE == 1;
            /// <summary>
            /// Chk tax col in invoice screen's details
            /// </summary>
            var lstTax = taxSetup.FindAll(x => x.SHOW_IN == "D");
            if (lstTax.Count > 0)
            {
                int nDiscount = 0;
                // Fields whose name contains ADD or LESS are counted but keep their visibility; if
                // any exist, NET_AMOUNT visibility is also left as it is.
                foreach (var item in taxSetup.FindAll(x => x.SHOW_IN == "D"))
                {
                    if (item.DB_FIELD_NAME.Contains("ADD") || item.DB_FIELD_NAME.Contains("LESS")) nDiscount++;
                    else
                    {
                        detColumns.GetColumn(item.DB_FIELD_NAME + "_PER").Visible = blnTaxOn;
                        detColumns.GetColumn(item.DB_FIELD_NAME + "_AMT").Visible = blnTaxOn;
                    }
                }
                if (nDiscount == 0) detColumns.GetColumn("NET_AMOUNT").Visible = blnTaxOn;
                // Batch, serial, dates and item company follow the same switch, but only when the
                // page has line-level tax setup.
                detColumns.GetColumn("ITEM_BATCH_NO").Visible = detColumns.GetColumn("ITEM_SERIAL_NO").Visible = blnTaxOn;
                detColumns.GetColumn("MFG_DATE").Visible = detColumns.GetColumn("EXP_DATE").Visible = blnTaxOn;
                detColumns.GetColumn("ITEM_COMP_ID").Visible = blnTaxOn;
            }
            StateHasChanged();
        }
        /// <summary>
        /// Asks for the next number for this voucher type, book and prefix among rows with IS_OPEN
        /// 0; ISNULL on both sides lets a null prefix match an empty one.
        /// </summary>
        private async void txt_TRANS_NO_Change(ChangeEventArgs arg)
        {
            if (paging.PageStatus == AEDVStatus.Add)
            {
                var str = "VOU_TYPE = " + cVouType.toSql("S", true) + " AND BOOK_ID = " + bindRow.BOOK_ID + " AND ISNULL(TRANS_CHR,'') = ISNULL(" + bindRow.TRANS_CHR.toSql("C", true) + ",'') AND IS_OPEN = 0";
                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", "TRANS_NO", str);
                StateHasChanged();
            }
        }
        void dueDaysChanged()
        {
            // Adds DUE_DAYS to the bill date, so 0 days gives the bill date itself.
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
        }
        private void partyChanged(object row)
        {
            // A null party leaves equalState as it was for the previous party.
            if (row == null) return;
            // cellValidated takes TAX3 only for a party from another state.
            equalState = nCmpStateId == ((AccList)row).STATE_ID;
        }
        private void deliveryChanged(object row) { }
        private void PrintClick()
        {
            // Defaults the print range to the single bill on screen, identified by its book,
            // prefix and number.
            if (bindRow != null)
            {
                printBookID = bindRow.BOOK_ID;
                cPrintChr = bindRow.TRANS_CHR;
                nPrintFrom = bindRow.TRANS_NO;
                nPrintTo = bindRow.TRANS_NO;
            }
            print = true;
        }
        private void PrintStart()
        {
            // Builds the matching bill IDs into one comma-separated SQL string variable and
            // returns it; the trailing comma is trimmed below.
            var cSql = "DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_PUR_BILL S " +
                " WHERE ISNULL(S.TRANS_CHR,'') = " + cPrintChr.toSql("C", false) + " " +
                $" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql("S", true)} " +
                $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
                " SELECT @X;";
            var result = _db.ExecScaler<string>(cSql).TrimEnd(',');
            if (!result.isEmpty())
            {
                tSrv.ShowInfo(localizer["Settings Not Found!"]);
                print = false;
                StateHasChanged();
                return;
            }
            tSrv.ShowInfo(localizer["Data Not Found!"]);
        }
        private void payTypeChanged(object row)
        {
            if (row == null) return;
            // In View or Find status no selection is applied, and the drop-down just reverts to
            // all parties.
            if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Find)
            {
                if (partyList.Count != allPartyList.Count)
                {
                    partyList = allPartyList;
                    StateHasChanged();
                }
                return;
            }
            // Keeps parties whose ACC_TYPE_IDs list, split on commas, contains the pay type's
            // NUM_VALUE; NUM_VALUE 5 matches "3,5" but not "15".
            var pty = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs.Split(',').Contains(pty.NUM_VALUE.toString()));
            // The party is cleared on every pay type change and set again only for pay types 1 and
            // 2.
            bindRow.SUPPLIER_ID = 0;
            /// <summary>
            /// Account Setting
            /// </summary>
            if (bindRow.PAY_TYPE == 1)
            {
                // Pay type 1 takes CASH_ACC_ID from settings and pay type 2 takes BANK_ACC_ID;
                // without the setting, the first filtered party is used.
                var app = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
                if (app != null)
                {
                    bindRow.SUPPLIER_ID = (short)app.VALUE.toInteger();
                }
                else if (partyList.Count > 0)
                    bindRow.SUPPLIER_ID = partyList[0].ID;
            }
            else if (bindRow.PAY_TYPE == 2)
            {
                var app = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
                if (app != null)
                {
                    bindRow.SUPPLIER_ID = (short)app.VALUE.toInteger();
                }
                else if (partyList.Count > 0)
                    bindRow.SUPPLIER_ID = partyList[0].ID;
            }
            StateHasChanged();
        }
        void baseTypeChanged(byte val)
        {
            // BASE_BY 2 shows the order column, 3 shows the challan column, and 1 hides both.
            detColumns.GetColumn("PUR_ORDR_NO").Visible = bindRow.BASE_BY == 2;
            detColumns.GetColumn("PUR_CHLN_NO").Visible = bindRow.BASE_BY == 3;
            StateHasChanged();
        }
        private void cellButtonClick(sColumnEventArg e)
        {
            switch (e.Column.Name)
            {
                case "PUR_ORDR_NO":
                    break;
                case "PUR_CHLN_NO":
                    break;
            }
        }
        private  void cellValidated(sColumnEventArg e)
        {
            // Runs after a grid cell is accepted; only T_PUR_BILL_DET rows are handled.
            var row = e.Row as T_PUR_BILL_DET;
            if (row == null) return;
            switch (e.Column.Name)
            {
                case "ITEM_GRP_ID":
                    // Narrowing the item list also replaces the ITEM_ID column's data source, so
                    // later ITEM_ID lookups search only that group.
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                    detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                    break;
                case "ITEM_ID":
                    // RATE_ON is raised to at least 1 before the item lookup, so setTotalValue
                    // always has a unit ID to look up.
                    if (row.RATE_ON < 1) row.RATE_ON = 1;
                    var item = itemList.Find(x => x.ID == row.ITEM_ID);
                    if (item != null)
                    {
                        if (row.ITEM_GRP_ID < 1) row.ITEM_GRP_ID = item.GROUP_ID;
                        // A rate already typed is kept; only a zero rate takes the item's
                        // BUY_RATE.
                        if (row.RATE == 0) row.RATE = item.BUY_RATE;
                        row.RATE_ON = item.UNIT_ID;
                        // With BASE_BY 3 all item rates are copied as they are; otherwise either
                        // TAX1 and TAX2 or TAX3 is chosen by state.
                        if(bindRow.BASE_BY == 3)
                        {
                            row.TAX1_PER = item.TAX1_PER;
                            row.TAX2_PER = item.TAX2_PER;
                            row.TAX3_PER = item.TAX3_PER;
                            row.TAX4_PER = item.TAX4_PER;
                            row.TAX5_PER = item.TAX5_PER;
                            row.LESS_PER = item.LESS_PER;
                            row.ADD_PER = item.ADD_PER;
                        }
                        else
                        {
                            row.TAX1_PER = 0;
                            row.TAX2_PER = 0;
                            row.TAX3_PER = 0;
                            // An item with TAX1 9, TAX2 9 and TAX3 18 gets 18 in TAX3 for a party
                            // from another state, and 9 and 9 otherwise; an item with no TAX3
                            // keeps TAX1 and TAX2 even for another state.
                            if (!equalState && item.TAX3_PER > 0)
                            {
                                tSrv.ShowInfo("Client from other state.");
                                row.TAX3_PER = item.TAX3_PER;
                            }
                            else
                            {
                                row.TAX1_PER = item.TAX1_PER;
                                row.TAX2_PER = item.TAX2_PER;
                            }
                            row.TAX4_PER = item.TAX4_PER;
                            row.TAX5_PER = item.TAX5_PER;
                            row.LESS_PER = item.LESS_PER;
                            row.ADD_PER = item.ADD_PER;
                        }
                    }
                    // Totals are recalculated and the item's stock is shown in the ITEM_ID footer
                    // after every item choice, even when the item is not found.
                    setTotalValue(row);
                    showItemStock(row.ITEM_ID);
                    break;
                case "RATE_ON":
                case "RATE":
                case "QTY1":
                case "QTY2":
                case "QTY3":
                case "ADD_PER":
                case "LESS_PER":
                case "TAX1_PER":
                case "TAX2_PER":
                case "TAX3_PER":
                case "TAX4_PER":
                case "TAX5_PER":
                    // ADD and LESS amounts are first taken from the changed percent here, then
                    // setTotalValue recomputes them rounded to two places.
                    if(e.Column.Name.Equals("ADD_PER"))
                    {
                        row.ADD_AMT = row.ADD_PER * row.AMOUNT / 100;
                    }
                    else if (e.Column.Name.Equals("LESS_PER"))
                    {
                        row.LESS_AMT = row.LESS_PER * row.AMOUNT / 100;
                    }
                    // A zero percent clears its amount, because setTotalValue leaves an amount
                    // untouched when its percent is zero.
                    if(row.ADD_PER == 0) row.ADD_AMT = 0;
                    if(row.LESS_PER == 0) row.LESS_AMT = 0;
                    if (row.TAX1_PER == 0) row.TAX1_AMT = 0;
                    if (row.TAX2_PER == 0) row.TAX2_AMT = 0;
                    if (row.TAX3_PER == 0) row.TAX3_AMT = 0;
                    if (row.TAX4_PER == 0) row.TAX4_AMT = 0;
                    if (row.TAX5_PER == 0) row.TAX5_AMT = 0;
                    setTotalValue(row);
                    break;
                case "ADD_AMT":
                case "LESS_AMT":
                case "TAX1_AMT":
                case "TAX2_AMT":
                case "TAX3_AMT":
                case "TAX4_AMT":
                case "TAX5_AMT":
                    // An amount typed directly survives only when its percent is zero; otherwise
                    // setTotalValue recomputes it from the percent.
                    setTotalValue(row);
                    break;
            }
            StateHasChanged();
        }
        private void setTotalValue(T_PUR_BILL_DET row)
        {
            // AMOUNT uses the quantity that matches the rate unit's U_TYPE_ID (QTY2 for 2, QTY3
            // for 3, QTY1 otherwise), divided by P_UNIT_QTY when that is above 1. QTY1 24,
            // P_UNIT_QTY 12 and RATE 50 give 100; with no unit found, AMOUNT is QTY1 times RATE.
            var rtOn = uomList.Find(x => x.ID == row.RATE_ON);
            if (rtOn != null)
            {
                if (rtOn.U_TYPE_ID == 2)
                    row.AMOUNT = row.QTY2 / (rtOn.P_UNIT_QTY > 1 ? rtOn.P_UNIT_QTY : 1) * row.RATE;
                else if (rtOn.U_TYPE_ID == 3)
                    row.AMOUNT = row.QTY3 / (rtOn.P_UNIT_QTY > 1 ? rtOn.P_UNIT_QTY : 1) * row.RATE;
                else
                    row.AMOUNT = row.QTY1 / (rtOn.P_UNIT_QTY > 1 ? rtOn.P_UNIT_QTY : 1) * row.RATE;
            }
            else
                row.AMOUNT = row.QTY1 * row.RATE;
            // Add and less come before tax, so taxes are charged on AMOUNT + ADD_AMT - LESS_AMT;
            // AMOUNT 100 with LESS_PER 5 gives 95, and TAX1_PER 9 then adds 8.55 for a NET_AMOUNT
            // of 103.55.
            if (row.LESS_PER != 0)
                row.LESS_AMT = Math.Round(row.LESS_PER * row.AMOUNT / 100, 2);
            if (row.ADD_PER != 0)
                row.ADD_AMT = Math.Round(row.ADD_PER * row.AMOUNT / 100, 2);
            decimal amt = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;
            if (row.TAX1_PER != 0) { row.TAX1_AMT = Math.Round(row.TAX1_PER * amt / 100, 2); }
            if (row.TAX2_PER != 0) { row.TAX2_AMT = Math.Round(row.TAX2_PER * amt / 100, 2); }
            if (row.TAX3_PER != 0) { row.TAX3_AMT = Math.Round(row.TAX3_PER * amt / 100, 2); }
            if (row.TAX4_PER != 0) { row.TAX4_AMT = Math.Round(row.TAX4_PER * amt / 100, 2); }
            if (row.TAX5_PER != 0) { row.TAX5_AMT = Math.Round(row.TAX5_PER * amt / 100, 2); }
            // NET_AMOUNT adds all five tax amounts, including any kept from earlier when their
            // percent is zero.
            row.NET_AMOUNT = amt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
        }
        private async void showItemStock(int itemID)
        {
            // Reads BAL_QTY1, or BAL_QTY2 when that is null. The footer shows the value with '0'
            // characters trimmed from both ends, and since no render is requested here, it appears
            // at the next render.
            var stock = await _db.ExecScalerAsync<decimal?>($"SELECT ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}");
            detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + stock.toString().Trim('0');
        }
        async void SaveClick()
        {
            try
            {
                loading = true;
                var error = new Dictionary<string, string>();
                // Duplicate and validation checks are skipped for a delete, which goes straight to
                // the save batch.
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    if (!bindRow.TRANS_NO.isEmpty())
                    {
                        // Looks for another saved bill, not this ID, with the same voucher type,
                        // book, number and prefix among dated rows with IS_OPEN 0.
                        int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_PUR_BILL WHERE ID != {bindRow.ID} " +
                            " AND VOU_TYPE = " + cVouType.toSql("S", true) +
                            " AND TRANS_DATE IS NOT NULL " +
                            " AND BOOK_ID = " + bindRow.BOOK_ID.toSql("N", true) +
                            " AND TRANS_NO = " + bindRow.TRANS_NO.toSql("N", true) +
                            " AND ISNULL(TRANS_CHR,'') = ISNULL(" + bindRow.TRANS_CHR.toSql("C", true) + ",'')" +
                            " AND IS_OPEN = 0");
                        // Only a new bill is offered renumbering; if the user accepts, the next
                        // number is fetched and the clash cleared, otherwise it becomes a
                        // validation error.
                        if (nFind > 0 && paging.PageLastStatus == AEDVStatus.Add)
                        {
                            string question = localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO] + "\n" + localizer["Do you want generate new no.?"];
                            if (await _js.InvokeAsync<bool>("confirm", question))
                            {
                                var str = "VOU_TYPE = " + cVouType.toSql("S", true) + " AND BOOK_ID = " + bindRow.BOOK_ID + " AND ISNULL(TRANS_CHR,'') = ISNULL(" + bindRow.TRANS_CHR.toSql("C", true) + ",'') AND IS_OPEN = 0";
                                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_PUR_BILL", "TRANS_NO", str);
                                nFind = 0;
                            }
                        }
                        if (nFind > 0)
                            error.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]);
                    }
                    // Lines with no item are dropped before validation and saving.
                    detailRows.FindAll(x => x.ITEM_ID == 0).ForEach(x => detailRows.Remove(x));
                    // The errors found so far are passed to paging.IsValid, and its result
                    // replaces them.
                    error = paging.IsValid(error);
                }
                if (error.Count == 0)
                {
                    #region Save
                    if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                        // New IDs for the header, lines and charges come one at a time from
                        // GetNewIDAsync; lines are renumbered 1, 2, 3 in their current order and
                        // linked to the header.
                        if (bindRow.ID < 1) bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        var nSrNo = 1;
                        foreach (var row in detailRows)
                        {
                            row.SR_NO = (short)(nSrNo++);
                            if (row.PUR_BILL_ID < 1) row.PUR_BILL_ID = bindRow.ID;
                            if (row.ID < 1) row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        }
                        foreach (var row in alRows)
                        {
                            if (row.PUR_BILL_ID < 1) row.PUR_BILL_ID = bindRow.ID;
                            if (row.ID < 1) row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                        }
                        // Header totals are sums over the lines; AVG_RATE is a plain average of
                        // line rates, not weighted by quantity.
                        bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                        bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                        bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
                        bindRow.AVG_RATE = detailRows.Average(x => x.RATE);
                        bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
                        bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
                        bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
                        bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
                        bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
                        bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
                        bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
                        bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
                        // The bill total is line NET_AMOUNT plus each charge, subtracted when
                        // AL_TYPE is '-', leaving out the Round Off row, which is recomputed
                        // below.
                        var dAmt = detailRows.Sum(x => x.NET_AMOUNT) + alRows.Where(x => x.AL_CAPTION != "Round Off").Sum(x => x.AL_TYPE == '-' ? -x.AL_AMT : x.AL_AMT);
                        if (alRows.Count > 0)
                        {
                            // Round Off takes the gap to the nearest whole number: 1234.56 rounds
                            // to 1235, diff is -0.44, so the row becomes + 0.44 and the total
                            // 1235. Math.Round on a decimal rounds halves to even, so 1234.50
                            // becomes 1234. This applies only to a charge captioned exactly Round
                            // Off.
                            decimal diff = dAmt - Math.Round(dAmt, 0);
                            var roundOff = alRows.FindAll(x => x.AL_CAPTION == "Round Off");
                            if (roundOff.Count > 0)
                            {
                                roundOff[0].AL_TYPE = diff < 0 ? '+' : '-';
                                roundOff[0].AL_AMT = Math.Abs(diff);
                                dAmt -= diff;
                            }
                            foreach (var row in roundOff)
                            {
                                if (row.PUR_BILL_ID < 1) row.PUR_BILL_ID = bindRow.ID;
                            }
                        }
                        bindRow.TOT_NET_AMT = dAmt;
                    }
                    // A line goes to the order list when BASE_BY is 2 and it has an order line ID;
                    // otherwise it goes to the challan list if it has a challan line ID.
                    var ordr_id = "";
                    var chln_id = "";
                    foreach (var row in detailRows)
                    {
                        if(bindRow.BASE_BY == 2 && row.PUR_ORDR_DET_ID != 0)
                        {
                            ordr_id += row.PUR_ORDR_DET_ID + ",";
                        }
                        else if (row.PUR_CHLN_DET_ID != 0)
                        {
                            chln_id += row.PUR_CHLN_DET_ID + ",";
                        }
                    }
                    ordr_id = ordr_id.TrimEnd(',', ' ');
                    chln_id = chln_id.TrimEnd(',', ' ');
                    List<string> lst = new();
                    // Stock balance calls run last in the same batch, one for each item, company
                    // and batch: for every line on delete, and on edit for each old line whose
                    // item, company and batch still appear after the edit.
                    if (paging.PageLastStatus == AEDVStatus.Delete)
                    {
                        foreach (var item in detailRows)
                        {
                            lst.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {item.ITEM_ID}, {item.ITEM_COMP_ID}, {item.ITEM_BATCH_NO.toSql("C", true)}");
                        }
                    }
                    else if (paging.PageLastStatus == AEDVStatus.Edit)
                    {
                        foreach (var item in curr_det)
                        {
                            if (detailRows.FindAll(x => x.ITEM_ID == item.ITEM_ID && x.ITEM_COMP_ID == item.ITEM_COMP_ID && x.ITEM_BATCH_NO.toString() == item.ITEM_BATCH_NO.toString()).Count > 0)
                                lst.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {item.ITEM_ID}, {item.ITEM_COMP_ID}, {item.ITEM_BATCH_NO.toSql("C", true)}");
                        }
                    }
                    // Stamps the voucher type before the SQL is built, so the header row always
                    // carries this page's type.
                    bindRow.VOU_TYPE = cVouType;
                    // Everything added between Beging and End goes together; an empty string back
                    // from End is treated as success, and any other text is shown as the error.
                    _db.Beging();
                    // GetUpdateSql receives the page's last status together with the new and old
                    // values, for the header first, then the lines, then the charges.
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_PUR_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));

                    // Journal procedures run after the rows are written. Source order or challan
                    // lines are set back to active on delete and inactive otherwise, and only one
                    // of the two lists is updated.
                    _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL] {cVouType.toSql("S", true)}, {bindRow.ID}");
                    if (!ordr_id.isEmpty())
                        _db.AddSql($"UPDATE @YEAR.T_PUR_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({ordr_id})");
                    else if (!chln_id.isEmpty())
                        _db.AddSql($"UPDATE @YEAR.T_PUR_CHLN_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({chln_id})");
                    _db.AddSql($"EXEC @YEAR.[UPDATE_PUR_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql("S", true)}");
                    if (lst.Count > 0) _db.AddSql(string.Join(";", lst));
                    var sql = await _db.End();
                    if (sql.isEmpty())
                    {
                        // After an add, the ID joins dataItems and a fresh entry opens at once;
                        // after a delete, the ID is removed from dataItems.
                        if (paging.PageLastStatus == AEDVStatus.Add)
                        {
                            dataItems.Add(bindRow.ID);
                            detColumns.GetColumn("ITEM_ID").FooterText = "";
                            paging.PageStatus = AEDVStatus.Add;
                            tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                            AddClick();
                        }
                        else if (paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID))
                        {
                            dataItems.Remove(bindRow.ID);
                            paging.PageStatus = AEDVStatus.View;
                            tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Delete Successfully."]}");
                        }
                        else
                        {
                            paging.PageStatus = AEDVStatus.View;
                            tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                        }
                    }
                    else
                    {
                        tSrv.ShowError(sql);
                    }
                    #endregion
                }
                else
                {
                    #region Validate
                    // Errors are listed as numbered lines in a single toast.
                    int nErr = 1;
                    string cErr = "";
                    foreach (KeyValuePair<string, string> item in error)
                    {
                        cErr = cErr + (nErr++).ToString() + ". " + item.Value + Environment.NewLine;
                    }
                    tSrv.ShowError(cErr);
                    #endregion
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any exception ends the save with a toast; no render is requested here.
                tSrv.ShowError($"{title} : {ex.Message}");
                loading = false;
            }
        }
        private void DeleteClick()
        {
        }
        private void CancelClick()
        {
            // Cancelling a new entry reopens the last ID in dataItems by passing it as aPage[2];
            // with no IDs, the cleared form remains.
            if (paging.PageLastStatus == AEDVStatus.Add)
            {
                if (dataItems.Count > 0)
                {
                    int[] aPage = new int[3] { 0, 0, dataItems[dataItems.Count - 1] };
                    PageChange(aPage);
                }
            }
            else if (paging.PageStatus == AEDVStatus.Edit || paging.PageLastStatus == AEDVStatus.Edit)
            {
                // Cancelling an edit restores the header, lines and charges from the copies taken
                // in EditClick.
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass(curr_det);
                alRows = _db.CopyClass(curr_al);
            }
            paging.PageStatus = AEDVStatus.View;
            StateHasChanged();
        }
        void onSearchClick()
        {
            // The first opening of search, with no results and no date set, searches today's
            // bills.
            if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
            {
                searchFromDate = searchToDate = DateTime.Now;
                SearchClick();
            }
        }
        private async void SearchClick()
        {
            loading = true;
            StateHasChanged();
            // Filters are appended as SQL text. A from number searches up to searchToNo, so that
            // field needs a value too, and dates before 2001 count as unset.
            var str = " AND P.VOU_TYPE = " + cVouType.toSql("S", true);
            if (!searchChr.isEmpty()) str += " AND ISNULL(P.TRANS_CHR,'') = " + searchChr.toSql("C", true);
            if (searchFromNo > 0) str += $" AND P.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
            if (srchBookID > 0) str += " AND P.BOOK_ID = " + srchBookID;
            if (searchFromDate.Year >= 2001) str += " AND P.TRANS_DATE BETWEEN " + searchFromDate.toSql("D", true) + " AND " + searchToDate.toSql("D", true);
            // The party name prefers the account joined on DELIVERY_ID, prefixed with the member
            // CODE_NO, and falls back to the SUPPLIER_ID account with its ACC_CODE prefix.
            var sql = string.Concat("SELECT P.[ID], P.[TRANS_DATE], P.[TRANS_CHR], P.[TRANS_NO], P.[DUE_DAYS], P.[TOT_QTY1], P.[TOT_QTY2], P.[TOT_QTY3], ",
                " P.[AVG_RATE], P.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(S.ACC_CODE) + '-','') + S.ACC_NAME) SUPPLIER_NAME, ",
                " P.[BOOK_ID], P.[SUPPLIER_ID] ",
                " FROM @YEAR.T_PUR_BILL As P ",
                " LEFT JOIN @YEAR.M_ACCOUNT As B ON P.[BOOK_ID] = B.[ID] ",
                " LEFT JOIN @YEAR.M_ACCOUNT As S ON P.[SUPPLIER_ID] = S.[ID] ",
                " LEFT JOIN @YEAR.M_ACCOUNT As M ON P.[DELIVERY_ID] = M.[ID] ",
                " LEFT JOIN @YEAR.M_MEMBER As MBR ON P.[DELIVERY_ID] = MBR.[ID] ",
                " WHERE P.IS_OPEN = 0 " + str);
            searchViewRows = await _db.GetDataAsync<T_PUR_BILL>(sql);
            loading = false;
            StateHasChanged();
        }
        private void mnthClick(string mnth)
        {
            srchMnth = mnth;
            int yr = 0;
            // Months 1 to 3 fall in the year after the financial year start: with start year Y,
            // "02" searches from Y+1/02/01 to the last day of that month, while "05" searches May
            // of Y.
            if (srchMnth.toInteger() < 4) yr = 1;
            searchFromDate = (fyFromDate.Year + yr + "/" + srchMnth + "/01").toDateTime();
            searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
            SearchClick();
        }
        private void SearchClearClick()
        {
            srchMnth = "";
            searchFromNo = searchToNo = 0;
            // Setting the dates to year 1 marks them unset for the search checks; the book and
            // prefix filters are kept.
            searchFromDate = searchToDate = "0001/01/01".toDateTime();
        }
        private void onSearchRowClick(sRowEventArg e)
        {
            var row = e.Row as T_PUR_BILL;
            if (row == null) return;
            // The clicked bill is added to dataItems only once and opened by ID.
            if (!dataItems.Contains(row.ID)) dataItems.Add(row.ID);
            PageChange(new int[] { 0, 0, row.ID });
        }
        private async void PageChange(int[] aPage)
        {
            // Nothing loads before first render has built the columns, or when dataItems is empty.
            if (detColumns.Count < 1) return;
            if (dataItems == null || dataItems.Count < 1)
            {
                return;
            }
            int nId = 0;
            // An aPage[0] of 0 with a third element means open by ID; otherwise aPage[0] is a
            // 1-based position, so 3 opens dataItems[2].
            if (aPage[0] == 0 && aPage.Length > 2) nId = aPage[2];
            else nId = dataItems[aPage[0] - 1];
            var cSql = $"SELECT * FROM @YEAR.T_PUR_BILL WHERE ID = {nId}";
            var aRows = await _db.GetDataAsync<T_PUR_BILL>(cSql);
            cSql = $"SELECT * FROM @YEAR.T_PUR_BILL_DET WHERE PUR_BILL_ID = {nId}";
            detailRows = await _db.GetDataAsync<T_PUR_BILL_DET>(cSql);
            cSql = $"SELECT * FROM @YEAR.T_PUR_BILL_DET_AL WHERE PUR_BILL_ID = {nId}";
            alRows = await _db.GetDataAsync<T_PUR_BILL_DET_AL>(cSql);

            // A missing header resets the form to a blank bill, while the lines and charges still
            // come from their queries.
            if (aRows != null && aRows.Count > 0)
            {
                _db.CopyClassValue(bindRow, aRows[0]);
            }
            else
                _db.CopyClassValue(bindRow, new T_PUR_BILL());
            // Sets equalState from the loaded party and recomputes the due date.
            partyChanged(allPartyList.Find(x => x.ID == bindRow.SUPPLIER_ID));
            dueDaysChanged();
            StateHasChanged();
        }
        void IDisposable.Dispose()
        {
            // Empties the lists held by this page when the component is disposed.
            dataItems.Clear();
            payTypeList.Clear();
            searchViewRows.Clear();
            detailRows.Clear();
            curr_det.Clear();
            alRows.Clear();
            curr_al.Clear();
            bookList.Clear();
            partyList.Clear();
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
