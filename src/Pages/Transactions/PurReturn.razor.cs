/*
 * Runs the purchase return bill screen: it loads, edits, saves, searches and prints bills whose
 * VOU_TYPE is cVouType, kept in T_SAL_BILL with their lines in T_SAL_BILL_DET and their add/less
 * rows in T_SAL_BILL_DET_AL. On first render it loads the lookup lists, builds the grid columns
 * (adding a percent and an amount column for each line-level tax field in the tax setup) and opens
 * the bill named by EntryID, if one is given. AddClick and EditClick keep the current values in
 * currRow, curr_det and curr_al, and CancelClick and SaveClick use those copies. Each line edit
 * recomputes that line's amount, add/less and taxes. SaveClick checks the bill, fills in IDs and
 * header totals, and sends the header, lines, add/less rows and procedure calls to the database in
 * one batch. Search rows, month buttons and the pager load a single bill by ID into bindRow,
 * detailRows and alRows.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using zenlaFen.Model;
using System.Data;
using System.Data.Common;
using zenlaFen.Prints;
using System;

namespace zenlaFen.Pages.Transactions
{
    [Route("/purchasereturn")]
    public partial class PurReturn : ComponentBase, IDisposable
    {
        [Inject] private IJSRuntime _js { get; set; }
        [Inject] private IToastService tSrv { get; set; }
        [Inject] private IInventory_Services _dbInvtLst { get; set; }
        [Inject] private ICommon_Service _dbCmn { get; set; }
        [Inject] private IAccount_Services _dbAccLst { get; set; }
        [Inject] private ISqlDB _db { get; set; }
        [Inject] private IStringLocalizer<valbemexCommon.Resources.Resource> localizer { get; set; }

        /// <summary>
        /// Comes from the query string. When it is above 0, the first render adds it to dataItems
        /// and opens that bill.
        /// </summary>
        [SupplyParameterFromQuery] public int EntryID { get; set; } = 0;

        #region Local Declaration
        private string title = "Purchase Entry";
        /// <summary>
        /// IDs of the bills the pager can reach. PageChange reads it by 1-based position, search
        /// row clicks and add saves append to it, and a delete save removes from it.
        /// </summary>
        private List<int> dataItems = new();
        private bool loading = true;
        /// <summary>
        /// These defaults are replaced on first render using the browser height.
        /// </summary>
        private int screenHeight = 450;
        private int detailHeight = 170;
        /// <summary>
        /// Every number lookup, duplicate check, search, print query and save filters on or stamps
        /// VOU_TYPE with this value. This keeps this page's bills apart from other voucher types
        /// that share T_SAL_BILL.
        /// </summary>
        private string cVouType = "PRBLR";
        private string cPrintChr = "";
        private byte noOfCopy = 2;
        /// <summary>
        /// Copy of the header taken when an edit starts. CancelClick restores bindRow from it, and
        /// SaveClick passes it to GetUpdateSql along with bindRow.
        /// </summary>
        private T_SAL_BILL currRow = new();
        /// <summary>
        /// The header shown and edited. PageChange, AddClick and CancelClick copy values into this
        /// same instance rather than assigning a new one.
        /// </summary>
        private T_SAL_BILL bindRow = new();
        private List<T_SAL_BILL> itemViewRows = new();
        private List<T_SAL_BILL> searchViewRows = new();
        private List<T_SAL_BILL_DET> detailRows = new();
        /// <summary>
        /// Copies of the lines and add/less rows taken in AddClick and EditClick. CancelClick
        /// restores from them, and SaveClick hands them to GetUpdateSql and compares lines against
        /// them for stock updates.
        /// </summary>
        private List<T_SAL_BILL_DET> curr_det = new();
        private List<T_ORDR_DET_VIEW> orderList = new();
        private List<T_CHLN_DET_VIEW> challanList = new();
        private List<T_SAL_BILL_DET_AL> alRows = new();
        private List<T_SAL_BILL_DET_AL> curr_al = new();
        private List<AccList> bookList = new();
        private List<AccList> partyList = new();
        /// <summary>
        /// The full supplier and general account list. partyList is either this same instance or a
        /// subset filtered by pay type in payTypeChanged.
        /// </summary>
        private List<AccList> allPartyList = new();
        private List<AccList> deliveryList = new();
        private List<M_STD_LIST> payTypeList = new();
        private List<AccList> transportList = new();
        private List<M_ITEM_GROUP> itemGrpList = new();
        private List<M_ITEM> itemList = new();
        /// <summary>
        /// The full item list. itemList starts as this same instance and is replaced by a
        /// group-filtered list in cellValidated.
        /// </summary>
        private List<M_ITEM> allItemList = new();
        private List<M_UOM> uomList = new();
        private List<M_ITEM_COMPANY> icompList = new();
        /// <summary>
        /// The ITEM_BATCH_NO column holds this exact list as its DataSource, so cellValidated
        /// clears and refills it rather than assigning a new list.
        /// </summary>
        private List<VItemBatch> itemBatchList = new();
        private List<M_TAX_SETUP> taxSetup = new();
        private List<M_APP_SETTINGS> appSetting = new();
        /// <summary>
        /// One bill per page. PageStatus and PageLastStatus choose the add, edit, delete and view
        /// branches in the methods below.
        /// </summary>
        private DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
        private List<DGColumn> detColumns = new();
        private List<DGColumn> viewColumns = new();
        private List<DGColumn> alColumns = new();

        private string srchMnth = "";
        private string searchChr = "";

        private string delivery = "Delivery";

        private bool print = false;
        int nPrintFrom = 0;
        int nPrintTo = 0;
        short printBookID = 0;

        private int nCmpStateId = 0;
        /// <summary>
        /// True when the selected party's STATE_ID equals nCmpStateId, the company state read on
        /// first render. cellValidated uses it to choose between TAX3 and TAX1/TAX2.
        /// </summary>
        private bool equalState = false;
        private DateTime dueDate;
        private int searchFromNo = 0;
        private int searchToNo = 0;
        /// <summary>
        /// A year below 2001 counts as "no date filter". The default DateTime and SearchClearClick
        /// both give year 1.
        /// </summary>
        private DateTime searchFromDate;
        private DateTime searchToDate;
        /// <summary>
        /// Read from S_DATE on first render. mnthClick uses its year as the base year for the month
        /// buttons.
        /// </summary>
        private DateTime fyFromDate;
        private short srchBookID = 0;
        #endregion Local Declaration

        /// <summary>
        /// PageName is set here, before the first render calls LoadData, because the tax setup
        /// query and the default settings lookup both read it.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "purchasereturn";
            title = localizer["Purchase"].Value + " " + localizer["Return"].Value;
            delivery = localizer["Delivery"].Value;
            base.OnInitialized();
        }

        /// <summary>
        /// Fills the lookup lists once, on first render. It must finish before the grid columns are
        /// built, because those columns hold references to these list instances as combo sources.
        /// </summary>
        async Task LoadData()
        {
            #region Load List
            bookList = await _dbAccLst.GetAccList(AccTypes.PURCHASE_BOOK);
            allPartyList = await _dbAccLst.GetAccList(AccTypes.SUPPLIER);
            // Supplier accounts come first, then general accounts. partyList is given this same
            // instance, and payTypeChanged narrows it later.
            allPartyList.AddRange(await _dbAccLst.GetAccList(AccTypes.GENERAL));
            partyList = allPartyList;
            deliveryList = await _dbAccLst.GetAccList(AccTypes.TRANSPORT_SUPPLIER);
            payTypeList = await _dbCmn.GetStdList("PUR_PAY_TYPE");
            transportList = await _dbAccLst.GetAccList(AccTypes.TRANSPORTER);
            itemGrpList = await _dbInvtLst.GetItemGroupList();
            // Both fields point at one list until an item group choice gives itemList a filtered
            // copy.
            itemList = allItemList = await _dbInvtLst.GetItemList();
            uomList = await _dbInvtLst.GetUOMList();
            icompList = await _dbInvtLst.GetItemCompanyList();
            // Tax setup rows for this page, ordered by INDEX_NO. Rows with SHOW_IN "D" become
            // per-line grid columns, and rows with SHOW_IN "M" seed the add/less rows.
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>($"SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = {paging.PageName.toSql()} ORDER BY INDEX_NO;");
            appSetting = await _dbCmn.GetDefValues(paging.PageName);
            // When the DELIVERY_AS setting has a value, that value becomes the delivery caption
            // and godown accounts are appended to deliveryList.
            var oInv = appSetting.Find(x => x.NAME == "DELIVERY_AS");
            if (oInv != null && !oInv.VALUE.isEmpty())
            {
                delivery = oInv.VALUE;
                deliveryList.AddRange(await _dbAccLst.GetAccList(AccTypes.GODOWN));
            }
            #endregion Load List
        }

        /// <summary>
        /// Does all setup only on the first render, where JS interop calls such as
        /// getBrowserDimension can run.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                loading = true;
                int[] arr = await _js.InvokeAsync<int[]>("getBrowserDimension");
                // Example with 900 as the first value returned: screenHeight is 410 and
                // detailHeight is 220. With 700, detailHeight would be 20, so it is raised to the
                // floor of 70.
                screenHeight = arr[0] - 490;
                detailHeight = arr[0] - 680;
                if (detailHeight < 70)
                {
                    detailHeight = 70;
                }
                string s_date = await Common.GetValue("S_DATE", _js, "");
                fyFromDate = s_date.toDateTime();
                string stateId = await Common.GetValue("STATE_ID", _js, "");
                nCmpStateId = stateId.toInteger();
                #region Grid Column Binding

                // Awaited before the columns are built, so that their DataSource references point
                // at the loaded lists.
                await LoadData();

                // These column names match the names and aliases selected in SearchClick,
                // including BOOK_NAME and CUSTOMER_NAME.
                viewColumns.AddRange(new[] {
                        new DGColumn(){ Name = "TRANS_CHR", Caption =localizer["Bill Chr."], Width ="50px", CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter },
                        new DGColumn(){ Name = "TRANS_NO", Caption =localizer["Bill No."], Width ="90px", InputType= valbemexBlazor.Controls.inputType.Number,Format= "N0",CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter },
                        new DGColumn(){ Name = "TRANS_DATE", Caption =localizer["Date"], Width ="100px", InputType= valbemexBlazor.Controls.inputType.Date,Format= "dd-MM-yyyy",CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter },
                        new DGColumn(){ Name = "BOOK_NAME", Caption =localizer["Book"], Width ="240px" },
                        new DGColumn(){ Name = "CUSTOMER_NAME", Caption =localizer["Customer"], Width ="330px"  },
                        new DGColumn(){ Name = "TOT_QTY1", Caption =localizer["Piece"], Width ="80px", InputType= valbemexBlazor.Controls.inputType.Number, Format = "N0",FooterText="SUM"},
                        new DGColumn(){ Name = "TOT_QTY2", Caption =localizer["Weight"]+"/"+localizer["Meter"], Width ="140px", InputType= valbemexBlazor.Controls.inputType.Number, Format = "N3",FooterText="SUM"},
                        new DGColumn(){ Name = "AVG_RATE", Caption =localizer["Rate"], InputType= valbemexBlazor.Controls.inputType.Number, Format = "N2"},
                        new DGColumn(){ Name = "TOT_NET_AMT", Caption =localizer["Total"]+" "+localizer["Amount"], Width ="140px", InputType= valbemexBlazor.Controls.inputType.Number,Format = "N2",CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleRight,FooterText="SUM"},
                        new DGColumn(){ Name = "DUE_DAYS", Caption =localizer["Due Days"], Width ="70px", InputType= valbemexBlazor.Controls.inputType.Number, Format = "N0",CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter},
                        new DGColumn(){ Name = "SALE_REF_NO", Caption =localizer["Ref. No."], Width ="150px", CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter }
                    });

                // Columns for the line grid. The order and challan columns start hidden. ITEM_ID,
                // RATE_ON, ITEM_BATCH_NO and ITEM_COMP_ID take their choices from itemList,
                // uomList, itemBatchList and icompList.
                detColumns.AddRange(new[] {
                        new DGColumn(){ Name = "SR_NO", Caption =localizer["Sr."], Width ="40px", AllowEdit=false,CellAlignment= valbemexBlazor.Controls.CellAlignment.MiddleCenter },
                        new DGColumn(){ Name = "SAL_ORDR_NO", Width="150px",Caption =localizer["Order"], Visible=false, InputType = valbemexBlazor.Controls.inputType.ButtonText },
                        new DGColumn(){ Name = "SAL_CHLN_NO", Width="150px",Caption =localizer["Challan"], Visible=false, InputType = valbemexBlazor.Controls.inputType.ButtonText },
                        new DGColumn(){ Name = "ITEM_ID", Caption =localizer["Item Name"], InputType= valbemexBlazor.Controls.inputType.Combo, DataSource=itemList,ValueMember="ID",DisplayMember="ITEM_NAME", Width ="350px", Required=true },
                        new DGColumn(){ Name = "QTY1", Caption =localizer["Piece"], Width ="80px", InputType= valbemexBlazor.Controls.inputType.Number, Format = "N0",FooterText="SUM"},
                        new DGColumn(){ Name = "QTY2", Caption =localizer["Weight"]+"/"+localizer["Meter"], InputType= valbemexBlazor.Controls.inputType.Number, Format = "N3",FooterText="SUM"},
                        new DGColumn(){ Name = "RATE", Caption =localizer["Rate"], InputType= valbemexBlazor.Controls.inputType.Number, Format = "N2" },
                        new DGColumn(){ Name = "RATE_ON", Caption =localizer["Rate On"], Width="120px", InputType= valbemexBlazor.Controls.inputType.Combo, DataSource=uomList,ValueMember="ID",DisplayMember="U_NAME" },
                        new DGColumn(){ Name = "AMOUNT", Caption =localizer["Amount"], Width ="140px", InputType= valbemexBlazor.Controls.inputType.Number, Format = "N2",FooterText="SUM" },
                        new DGColumn(){ Name = "ITEM_BATCH_NO", Width="200px",Caption =localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."], MaxLength = 30, InputType = valbemexBlazor.Controls.inputType.Combo, DataSource=itemBatchList, ValueMember="ITEM_BATCH_NO", DisplayMember="ITEM_BATCH_NO" },
                        new DGColumn(){ Name = "MFG_DATE", Caption =localizer["Mfg.Date"], Width ="160px", InputType= valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy" },
                        new DGColumn(){ Name = "EXP_DATE", Caption =localizer["Exp.Date"], Width ="160px", InputType= valbemexBlazor.Controls.inputType.Date, Format = "dd-MM-yyyy" },
                        new DGColumn(){ Name = "ITEM_COMP_ID", Caption =localizer["Item"]+" "+localizer["Company"], Width="250px",InputType= valbemexBlazor.Controls.inputType.Combo, DataSource=icompList,ValueMember="ID",DisplayMember="COMP_NAME"}
                    });

                //Add Tax Coulmn for Detail
                var taxDetail = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(d=>d.DB_FIELD_NAME).ToList();
                // Each distinct DB_FIELD_NAME with SHOW_IN "D" adds two columns. A field of TAX1,
                // for example, yields TAX1_PER and TAX1_AMT, the names cellValidated switches on
                // and bookChanged toggles. A single NET_AMOUNT column is added only when at least
                // one such field exists.
                if (taxDetail.Count > 0)
                {
                    foreach (var row in taxDetail)
                    {
                        detColumns.Add(new()
                        {
                            Name = $"{ row.DB_FIELD_NAME }_PER",
                            Caption = localizer[row.AL_CAPTION].Value + " (%)",
                            Width = "70px",
                            InputType = inputType.Number,
                            Format = "N2"
                        });

                        detColumns.Add(new()
                        {
                            Name = $"{ row.DB_FIELD_NAME }_AMT",
                            Caption = localizer[row.AL_CAPTION].Value + " (" + row.AL_TYPE + "₹)",
                            Width = "100px",
                            InputType = inputType.Number,
                            Format = "N2",
                            FooterText = "SUM"
                        });
                    }

                    detColumns.Add(new()
                    {
                        Name = "NET_AMOUNT",
                        Caption = localizer["Net Amount"],
                        Width = "140px",
                        InputType = inputType.Number,
                        Format = "N2",
                        FooterText = "SUM"
                    });
                }
                taxDetail.Clear();

                // Columns for the add/less grid that alRows fills.
                alColumns.AddRange(new[] {
                        new DGColumn(){ Name = "AL_CAPTION", Caption =  localizer["Caption"], Width ="150px" },
                        new DGColumn(){ Name = "AL_TYPE", Caption = "+/-", Width ="35px"},
                        new DGColumn(){ Name = "AL_PER", Caption = "%", Width ="50px"},
                        new DGColumn(){ Name = "AL_AMT", Caption =  localizer["Amount"], Width ="150px"}
                    });
                #endregion Grid Column Binding


                if (EntryID > 0)
                {
                    dataItems.Add(EntryID);
                }

                if (dataItems.Count > 0)
                {
                    // A two-element array makes PageChange use position dataItems.Count, which is
                    // the last ID. Example: with dataItems [15, 22] this passes {2, 22}, and
                    // PageChange reads dataItems[1], which is 22.
                    var aPage = new int[2] { dataItems.Count, dataItems[dataItems.Count - 1] };
                    PageChange(aPage);
                }
                loading = false;
                StateHasChanged();
            }
        }

        #region Create, Edit, Delete
        /// <summary>
        /// Starts a blank bill. SaveClick also calls it after a successful add. The shown lines and
        /// add/less rows are copied to curr_det and curr_al before they are cleared, and bindRow is
        /// reset in place.
        /// </summary>
        private void AddClick()
        {
            _db.CopyClassValue(bindRow, new T_SAL_BILL());
            curr_det = _db.CopyClass(detailRows);
            curr_al = _db.CopyClass(alRows);

            detailRows.Clear();
            alRows.Clear();

            // Keeps the book of the last viewed bill. Falls back to the first purchase book when
            // there is none.
            bindRow.BOOK_ID = currRow.BOOK_ID;

            if (bookList.Count > 0 && bindRow.BOOK_ID < 1)
            {
                bindRow.BOOK_ID = bookList[0].ID;
            }

            // txt_TRANS_NO_Change acts only in add state and runs without being awaited, so
            // TRANS_NO may be set after this method returns.
            txt_TRANS_NO_Change(null);
            bindRow.TRANS_DATE = DateTime.Now.Date;
            // BASE_BY 1 makes cellValidated choose taxes by state; only 3 copies every rate.
            // PAY_TYPE 1 takes the cash branch of payTypeChanged, which also picks the default
            // customer.
            bindRow.BASE_BY = 1;
            bindRow.PAY_TYPE = 1;

            var pty = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            payTypeChanged(pty);

            // The DUE_DAYS setting, when present, is cast to short for the new bill.
            var appSet = appSetting.Find(x => x.NAME == "DUE_DAYS");
            if (appSet != null)
            {
                bindRow.DUE_DAYS = (short)appSet.VALUE.toInteger();
            }


            // Each setup row with SHOW_IN "M" becomes an add/less row, numbered from 1. AL_TYPE
            // takes the first character of the setup text, and SaveClick subtracts rows of type
            // '-' and adds all others.
            short srno = 1;
            var taxAddLess = taxSetup.FindAll(x => x.SHOW_IN == "M");
            foreach (var da in taxAddLess)
            {
                alRows.Add(new() { SR_NO = srno++, AL_ACC_ID = da.AL_ACC_ID, AL_CAPTION = da.AL_CAPTION, AL_PER = da.AL_PER, AL_AMT = da.AL_AMT, AL_TYPE = da.AL_TYPE.toString().ToCharArray()[0] });
            }

            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Copies the shown bill into currRow, curr_det and curr_al before any change. It then
        /// aligns the add/less rows with the current "M" setup rows: a row with a matching caption
        /// keeps its amounts but takes the setup account, and a caption with no row is appended.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass(detailRows);
            curr_al = _db.CopyClass(alRows);

            //check Does addless from left side is changed
            short srno = 1;
            foreach (var row in taxSetup.FindAll(x => x.SHOW_IN == "M"))
            {
                var taxLst = alRows.Find(x => x.AL_CAPTION == row.AL_CAPTION);
                if (taxLst != null)
                {
                    if (taxLst.AL_ACC_ID != row.AL_ACC_ID)
                    {
                        taxLst.AL_ACC_ID = row.AL_ACC_ID;
                    }
                }
                else
                {
                    alRows.Add(new()
                    {
                        SR_NO = srno++,
                        AL_ACC_ID = row.AL_ACC_ID,
                        AL_CAPTION = row.AL_CAPTION,
                        AL_PER = row.AL_PER,
                        AL_AMT = row.AL_AMT,
                        AL_TYPE = row.AL_TYPE.toString().ToCharArray()[0],
                    });
                }
            }
        }

        /// <summary>
        /// The bill number is recomputed because it depends on BOOK_ID. Line tax columns are shown
        /// only when the book's TAX_TYPE is 1. Fields whose names contain ADD or LESS are left
        /// alone, and NET_AMOUNT is toggled only when no such field exists. Example: fields TAX1
        /// and TAX2 both follow the book, along with NET_AMOUNT; adding an ADD field leaves
        /// NET_AMOUNT unchanged.
        /// </summary>
        void bookChanged()
        {
            txt_TRANS_NO_Change(null);
            AccList book = bookList.Find(x => x.ID == bindRow.BOOK_ID);

            bool isTaxInclusive = book != null && book.TAX_TYPE == 1;

            var taxDetail = taxSetup.FindAll(x => x.SHOW_IN == "D");
            if (taxDetail.Count > 0)
            {
                int nCheck = 0;
                foreach (var row in taxDetail)
                {
                    if(row.DB_FIELD_NAME.Contains("ADD") || row.DB_FIELD_NAME.Contains("LESS"))
                    {
                        nCheck++;
                        continue;
                    }
                    detColumns.GetColumn($"{row.DB_FIELD_NAME}_PER").Visible = isTaxInclusive;
                    detColumns.GetColumn($"{row.DB_FIELD_NAME}_AMT").Visible = isTaxInclusive;
                }

                if(nCheck == 0) { detColumns.GetColumn("NET_AMOUNT").Visible = isTaxInclusive; }
            }

            // bindRow serves only as a non-null argument here. payTypeChanged reads PAY_TYPE from
            // bindRow and rebuilds the party list and the default customer.
            payTypeChanged(bindRow);
            StateHasChanged();
        }

        /// <summary>
        /// Only in add state: sets TRANS_NO from GetMaxNoAsync over bills with the same voucher
        /// type, book and TRANS_CHR, with IS_OPEN = 0. A null TRANS_CHR and an empty one compare
        /// equal through ISNULL on both sides.
        /// </summary>
        private async void txt_TRANS_NO_Change(ChangeEventArgs arg)
        {
            if (paging.PageLastStatus == AEDVStatus.AddNew || paging.PageStatus == AEDVStatus.AddNew)
            {
                string sWhere = $"VOU_TYPE = {cVouType.toSql()} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_BILL", "TRANS_NO", sWhere);
                StateHasChanged();
            }
        }

        /// <summary>
        /// Example: with DUE_DAYS 30, dueDate is 30 days after TRANS_DATE.
        /// </summary>
        private void dueDaysChanged()
        {
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
        }

        void partyChanged(object row)
        {
            // A null row leaves equalState as it was.
            if (row == null) return;
            // cellValidated takes TAX3 only for a party from another state.
            equalState = nCmpStateId == ((AccList)row).STATE_ID;
        }

        void deliveryChanged(object row)
        {
        }
        /// <summary>
        /// Sets the print range to the current bill's book, character and number, so the range
        /// covers one bill, then sets print.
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
        /// A single SQL statement joins the matching bill IDs into one string with a trailing
        /// comma. Example: IDs 101 and 102 give "101,102,", which is trimmed to "101,102". When
        /// nothing matches, a "Data Not Found!" toast is shown and print stays set.
        /// </summary>
        private async void PrintStart(byte nPrintType = 1)
        {
            string cSql = $"DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_SAL_BILL S " +
                        $" WHERE ISNULL(S.TRANS_CHR,'') = {cPrintChr.toSql("C", false)} " +
                        $" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql()} " +
                        $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};" +
                         " SELECT @X;";

            string strIds = _db.ExecScaler<string>(cSql).TrimEnd(',');
            if (!strIds.isEmpty())
            {
                // The chosen book's TAX_TYPE, the page name and noOfCopy are passed to
                // SaleBillPrint with the ID list.
                AccList bookRow = bookList.FirstOrDefault(x => x.ID == printBookID);
                INVPrints _dbPrint = new(_db, _js);
                bool _bln = await _dbPrint.SaleBillPrint(strIds, paging.PageName, printBookID, bookRow.TAX_TYPE, nPrintType, noOfCopy);
                if (_bln)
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
        /// Narrows the party list to accounts whose comma-separated ACC_TYPE_IDs contain the pay
        /// type's NUM_VALUE as a whole token, then picks a default customer. Example: "3,7,12"
        /// matches NUM_VALUE 7, but "17" does not match 7.
        /// </summary>
        void payTypeChanged(object? row)
        {
            if (row == null) { return; }
            // In view or print state the customer is never changed. Only the full party list is
            // restored, so the saved customer can still be shown.
            if (paging.PageStatus == AEDVStatus.View || paging.PageStatus == AEDVStatus.Print)
            {
                if (partyList.Count != allPartyList.Count)
                {
                    partyList = allPartyList;
                    StateHasChanged();
                }
                return;
            }

            M_STD_LIST pty = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs.Split(',', StringSplitOptions.None).Contains(pty.NUM_VALUE.toString()));
            // The customer is cleared before a default is chosen. For other pay types with no
            // setting tied to the book, it stays 0.
            bindRow.CUSTOMER_ID = 0;

            if (bindRow.PAY_TYPE == 1) //Cash
            {
                var appSet = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
                if (appSet != null)
                {
                    bindRow.CUSTOMER_ID = (short)appSet.VALUE.toInteger();
                }
                else if (partyList.Count > 0)
                {
                    bindRow.CUSTOMER_ID = partyList[0].ID;
                }
            }
            else if (bindRow.PAY_TYPE == 2) //Bank
            {
                var appSet = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
                if (appSet != null)
                {
                    bindRow.CUSTOMER_ID = (short)appSet.VALUE.toInteger();
                }
                else if (partyList.Count > 0)
                {
                    bindRow.CUSTOMER_ID = partyList[0].ID;
                }
            }
            else
            {
                // For pay types other than cash and bank, the setting row whose FROM_VAL equals
                // the book ID supplies the customer through TO_VAL.
                var appSet = appSetting.Find(x => x.FROM_VAL.toString().Equals(bindRow.BOOK_ID.toString()));
                if (appSet != null)
                {
                    bindRow.CUSTOMER_ID = (short)appSet.TO_VAL.toInteger();
                }
            }

            StateHasChanged();
        }

        async void cellButtonClick(sColumnEventArg e)
        {
            if (e.Column.Name.Equals("SAL_ORDR_NO"))
            {
            }
        }

        /// <summary>
        /// Recalculates a line after one of its cells is edited. The edited column's name picks
        /// what to refresh. Non-line rows are ignored.
        /// </summary>
        async void cellValidated(sColumnEventArg e)
        {
            if (!(e.Row is T_SAL_BILL_DET row))
            {
                return;
            }

            switch (e.Column.Name)
            {
                case "ITEM_GRP_ID":
                    // itemList becomes a new filtered list, so the ITEM_ID column's DataSource is
                    // pointed at it again.
                    itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                    detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                    break;

                case "ITEM_ID":  //also use for Rate from Item master
                    // RATE_ON defaults to 1. If the item is found below, its UNIT_ID replaces this
                    // value.
                    if (row.RATE_ON < 1)
                    {
                        row.RATE_ON = 1;
                    }

                    // Looks in itemList, which may be narrowed to the chosen group. An item
                    // outside that group leaves the rates as they were.
                    M_ITEM item = itemList.Find(x => x.ID == row.ITEM_ID);
                    if (item != null)
                    {
                        // The previous item's amounts go, so a percent the new item lacks leaves none.
                        row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                        if (row.ITEM_GRP_ID < 1) row.ITEM_GRP_ID = item.GROUP_ID;

                        if (row.RATE != item.BUY_RATE) row.RATE = item.BUY_RATE;
                        row.RATE_ON = item.UNIT_ID;
                        // With BASE_BY 3, all of the item's tax rates are copied. Otherwise TAX3
                        // is used in place of TAX1 and TAX2 for a party from another state when it
                        // is above zero, so the two kinds never both apply.
                        if (bindRow.BASE_BY == 3)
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
                            if (!equalState && item.TAX3_PER > 0)
                            {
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

                    // Batches are fetched even when the item is not found. Exactly one batch fills
                    // in the batch number, dates, serial number and company. With several batches,
                    // or none, these fields are left for the user.
                    List<VItemBatch> itemBatches = await _dbInvtLst.GetItemBatchList(row.ITEM_ID);
                    itemBatchList.Clear();
                    if (itemBatches.Count > 0)
                    {
                        itemBatchList.AddRange(itemBatches);
                    }
                    if (itemBatchList.Count == 1)
                    {
                        row.ITEM_BATCH_NO = itemBatchList[0].ITEM_BATCH_NO;
                        row.MFG_DATE = itemBatchList[0].MFG_DATE;
                        row.EXP_DATE = itemBatchList[0].EXP_DATE;
                        row.ITEM_SERIAL_NO = itemBatchList[0].ITEM_SERIAL_NO;
                        row.ITEM_COMP_ID = itemBatchList[0].ITEM_COMP_ID;
                    }

                    // Totals run after the rates are set. The stock footer is shown for the item
                    // across all batches.
                    setTotalValue(row);
                    showItemStock(row.ITEM_ID);
                    break;

                case "ITEM_BATCH_NO":
                    // Batch details are copied only when exactly one batch in the loaded list has
                    // the chosen number.
                    var batchNo = itemBatchList.FindAll(x => x.ITEM_BATCH_NO == row.ITEM_BATCH_NO);
                    {
                        if (batchNo.Count == 1)
                        {
                            row.ITEM_BATCH_NO = batchNo[0].ITEM_BATCH_NO;
                            row.MFG_DATE = batchNo[0].MFG_DATE;
                            row.EXP_DATE = batchNo[0].EXP_DATE;
                            row.ITEM_SERIAL_NO = batchNo[0].ITEM_SERIAL_NO;
                            row.ITEM_COMP_ID = batchNo[0].ITEM_COMP_ID;
                        }
                    }
                    showItemStock(row.ITEM_ID);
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
                    // setTotalValue recomputes ADD_AMT and LESS_AMT only when their percent is
                    // nonzero. These lines therefore are what clears an amount when its percent is
                    // set to 0. Example: setting LESS_PER to 0 gives LESS_AMT 0 here.
                    if (e.Column.Name.Equals("ADD_PER")) row.ADD_AMT = (row.ADD_PER * row.AMOUNT) / 100;
                    else if (e.Column.Name.Equals("LESS_PER")) row.LESS_AMT = (row.LESS_PER * row.AMOUNT) / 100;

                    setTotalValue(row);
                    break;
            }

            StateHasChanged();
        }

        /// <summary>
        /// The unit's U_TYPE_ID picks the quantity: 2 takes QTY2, 3 takes QTY3, anything else QTY1.
        /// It is divided by P_UNIT_QTY when that is above 1, otherwise by 1. Example: QTY2 50,
        /// P_UNIT_QTY 10 and RATE 4 give AMOUNT 20. With no unit found, AMOUNT is QTY1 × RATE.
        /// </summary>
        void setTotalValue(T_SAL_BILL_DET row)
        {
            var uom = uomList.Find(x => x.ID == row.RATE_ON);
            if (uom != null)
            {
                if (uom.U_TYPE_ID == 2)
                {
                    row.AMOUNT = (row.QTY2 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1)) * row.RATE;
                }
                else if (uom.U_TYPE_ID == 3)
                {
                    row.AMOUNT = (row.QTY3 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1)) * row.RATE;
                }
                else
                {
                    row.AMOUNT = (row.QTY1 / (uom.P_UNIT_QTY > 1 ? uom.P_UNIT_QTY : 1)) * row.RATE;
                }
            }
            else
            {
                row.AMOUNT = row.QTY1 * row.RATE;
            }

            // Amounts are rounded to 2 decimals. A zero percent leaves the existing amount, which
            // cellValidated sets.
            if (row.LESS_PER != 0)
                row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2);
            if (row.ADD_PER != 0)
                row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2);



            // Taxes apply to the amount after add/less. Example: AMOUNT 200 and LESS_PER 10 give
            // LESS_AMT 20 and oAmt 180. TAX1_PER 9 and TAX2_PER 9 give 16.20 each, so NET_AMOUNT
            // is 212.40.
            var oAmt = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;
            row.TAX1_AMT = Math.Round((row.TAX1_PER * oAmt) / 100, 2);
            row.TAX2_AMT = Math.Round((row.TAX2_PER * oAmt) / 100, 2);
            row.TAX3_AMT = Math.Round((row.TAX3_PER * oAmt) / 100, 2);
            row.TAX4_AMT = Math.Round((row.TAX4_PER * oAmt) / 100, 2);
            row.TAX5_AMT = Math.Round((row.TAX5_PER * oAmt) / 100, 2);
            row.NET_AMOUNT = oAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
        }

        /// <summary>
        /// Shows BAL_QTY1, or BAL_QTY2 when BAL_QTY1 is null, from the first stock row for the item
        /// in the ITEM_ID column footer. The calls in this file pass no batch number, so no batch
        /// filter is added.
        /// </summary>
        private async void showItemStock(int itemID, string batchNo = "")
        {
            string cWhere = "";
            if (!batchNo.isEmpty())
            {
                cWhere = $"AND ITEM_BATCH_NO = {batchNo.toSql("C")}";
            }

            decimal? stocks = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID} {cWhere}");
            detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"].Value + " : " + stocks.toString();
        }

        /// <summary>
        /// Saves, or deletes, the bill according to PageLastStatus. Checks collect messages in
        /// error; the database work runs only when error is empty.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();
                // A delete skips the number check, the removal of blank lines and the paging
                // validation.
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    //check Vou No
                    if (!bindRow.TRANS_NO.isEmpty())
                    {
                        // A duplicate is another bill with the same voucher type, book, number and
                        // TRANS_CHR, with IS_OPEN = 0 and a date set.
                        var szSql = $"SELECT ID FROM @YEAR.T_SAL_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql()} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N")} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                        int nFind = _db.ExecScaler<int>(szSql);
                        // Only an add is offered a new number. In an edit, a duplicate always
                        // becomes an error.
                        if (nFind > 0 && paging.PageLastStatus == AEDVStatus.AddNew)
                        {
                            string sMsg = localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO] + "\n";
                            sMsg += localizer["Do you want generate new no.?"];
                            bool bln = await _js.InvokeAsync<bool>("confirm", sMsg);
                            if (bln)
                            {
                                // txt_TRANS_NO_Change returns without being awaited, so the 500 ms
                                // delay gives it time to set TRANS_NO before the save goes on.
                                txt_TRANS_NO_Change(null);
                                await Task.Delay(500);
                                nFind = 0;
                            }
                        }

                        if (nFind > 0)
                        {
                            error.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]);
                        }
                    }

                    // FindAll builds a separate list, so removing from detailRows does not change
                    // the list being looped over. Lines with no item are dropped before
                    // renumbering and before IDs are given.
                    detailRows.FindAll(x => x.ITEM_ID == 0).ForEach(itm => detailRows.Remove(itm));

                    error = paging.IsValid(error);
                }

                if (error.Count == 0)
                {
                    if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                        // New IDs come only for rows still below 1, so an edit updates the same
                        // rows.
                        if (bindRow.ID < 1) { bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                        short nSrNo = 1;
                        foreach (var dic in detailRows)
                        {
                            // SR_NO is renumbered from 1 after blank lines are dropped.
                            dic.SR_NO = nSrNo++;
                            if (dic.SAL_BILL_ID < 1) { dic.SAL_BILL_ID = bindRow.ID; }
                            if (dic.ID < 1) { dic.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                        }

                        foreach (var dic in alRows)
                        {
                            if (dic.SAL_BILL_ID < 1) { dic.SAL_BILL_ID = bindRow.ID; }
                            if (dic.ID < 1) { dic.ID = await _db.GetNewIDAsync("", "TRANS_ID"); }
                        }

                        // Header totals are sums of the lines. AVG_RATE is the plain mean of the
                        // line rates, not weighted by quantity. Example: rates 10 and 20 give 15.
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
                        // Example: line net amounts of 1200, plus an add row of 50 and a '-' row
                        // of 15.40, give a total of 1234.60.
                        decimal total = detailRows.Sum(x => x.NET_AMOUNT) + alRows.Where(x => x.AL_CAPTION != "Round Off").Sum(x => x.AL_TYPE == '-' ? -x.AL_AMT : x.AL_AMT);
                        // The signed add/less rows other than "Round Off" are added to the lines.
                        // Round-off applies only when add/less rows exist and one is captioned
                        // exactly "Round Off". Otherwise the net total is saved unrounded.
                        if (alRows.Count > 0)
                        {
                            // Example: 1234.60 rounds to 1235, so rAmt is -0.40 and Round Off
                            // becomes '+' 0.40, making the total 1235. A total of 1234.30 gives
                            // '-' 0.30 and 1234. Math.Round on decimal rounds halves to even, so
                            // 1234.50 becomes 1234.
                            decimal rAmt = total - Math.Round(total, 0);
                            var ocAmt = alRows.FindAll(x => x.AL_CAPTION == "Round Off");
                            if (ocAmt.Count > 0)
                            {
                                ocAmt[0].AL_TYPE = rAmt < 0 ? '+' : '-';
                                ocAmt[0].AL_AMT = Math.Abs(rAmt);
                                total -= rAmt;
                            }

                            foreach (var dic in ocAmt)
                            {
                                if (dic.SAL_BILL_ID < 1) { dic.SAL_BILL_ID = bindRow.ID; }
                            }
                        }

                        bindRow.TOT_NET_AMT = total;
                    }

                    string aOrder = "", aChln = "";
                    foreach (T_SAL_BILL_DET dic in detailRows)
                    {
                        if (bindRow.BASE_BY == 2 && dic.SAL_ORDR_DET_ID != 0)
                        {
                            aOrder += dic.SAL_ORDR_DET_ID + ",";
                        }
                        else if (dic.SAL_CHLN_DET_ID != 0)
                        {
                            aChln += dic.SAL_CHLN_DET_ID + ",";
                        }
                    }
                    aOrder = aOrder.TrimEnd(',', ' ');
                    aChln = aChln.TrimEnd(',', ' ');

                    // Stock balance calls. A delete adds one per line. An edit adds one for each
                    // old line whose item, company and batch are still present. The + "" makes a
                    // null batch equal an empty one. An add queues none.
                    List<string> szAdd = new();
                    if (paging.PageLastStatus == AEDVStatus.Delete)
                    {
                        foreach (var arRow in detailRows)
                        {
                            szAdd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {arRow.ITEM_ID}, {arRow.ITEM_COMP_ID}, {arRow.ITEM_BATCH_NO.toSql("C")}");
                        }
                    }
                    else
                    {
                        if (paging.PageLastStatus == AEDVStatus.Edit)
                        {
                            foreach (var arRow in curr_det)
                            {
                                if (detailRows.FindAll(x => x.ITEM_ID == arRow.ITEM_ID && x.ITEM_COMP_ID == arRow.ITEM_COMP_ID && (x.ITEM_BATCH_NO + "") == (arRow.ITEM_BATCH_NO + "")).Count > 0)
                                {
                                    szAdd.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {arRow.ITEM_ID}, {arRow.ITEM_COMP_ID}, {arRow.ITEM_BATCH_NO.toSql("C")}");
                                }
                            }
                        }
                    }

                    // VOU_TYPE is stamped before the update SQL is built from bindRow.
                    bindRow.VOU_TYPE = cVouType;
                    // Everything from here to End goes as one batch: header, lines and add/less
                    // rows, then the two journal procedures for this bill ID, then the stock calls
                    // joined by ';'. An empty result from End counts as success; any other text is
                    // shown as an error.
                    _db.Beging();
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
                    _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));
                    _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL] {cVouType.toSql()}, {bindRow.ID}");
                    _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql()}");
                    if (szAdd.Count > 0)
                    {
                        _db.AddSql(string.Join(";", szAdd));
                    }

                    string? szRet = await _db.End();

                    if (szRet.isEmpty())
                    {
                        // After an add, the new ID joins dataItems, the stock footer is cleared,
                        // and AddClick opens the next blank bill with the same book.
                        if (paging.PageLastStatus == AEDVStatus.AddNew)
                        {
                            dataItems.Add(bindRow.ID);
                            detColumns.GetColumn("ITEM_ID").FooterText = "";

                            paging.PageStatus = AEDVStatus.AddNew;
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
                        tSrv.ShowError(szRet);
                    }
                }
                else
                {
                    // Messages are joined into a numbered list, such as "1. ..." on one line and
                    // "2. ..." on the next.
                    int i = 1;
                    string ers = "";
                    foreach (var bind in error)
                    {
                        ers += $"{i++}. {bind.Value }{Environment.NewLine}";
                    }
                    tSrv.ShowError(ers);
                }
                loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Any exception is shown with the page title. loading is reset here without a
                // StateHasChanged call.
                tSrv.ShowError(title + " : " + ex.Message);
                loading = false;
            }
        }

        private void DeleteClick()
        {
        }

        #endregion Create, Edit, Delete
        private void CancelClick()
        {
            // Cancelling an add returns to the last listed entry. Cancelling an edit restores the
            // values kept in currRow and the lines kept in curr_det and curr_al.
            if (paging.PageLastStatus == AEDVStatus.AddNew)
            {
                if (dataItems.Count > 0)
                {
                    var aPage = new int[3] { 0, 0, dataItems[dataItems.Count - 1] };
                    PageChange(aPage);
                }
            }
            else if (paging.PageStatus == AEDVStatus.Edit)
            {
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass(curr_det);
                alRows = _db.CopyClass(curr_al);
            }

            paging.PageStatus = AEDVStatus.View;
            StateHasChanged();
        }

        #region Search

        /// <summary>
        /// Only on the first open with no results and no date set: the range defaults to today,
        /// then the search runs.
        /// </summary>
        void onSearchClick()
        {
            if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
            {
                searchFromDate = searchToDate = DateTime.Now;
                SearchClick();
            }
        }

        /// <summary>
        /// Builds the filter from whichever search fields are set, always limited to this voucher
        /// type and IS_OPEN = 0. A number range applies only when searchFromNo is above 0.
        /// </summary>
        private async void SearchClick()
        {
            loading = true;
            StateHasChanged();

            string szWhere = " AND S.VOU_TYPE = " + cVouType.toSql();
            if (!searchChr.isEmpty())
            {
                szWhere += " AND ISNULL(S.TRANS_CHR,'') = " + searchChr.toSql("C");
            }

            if (searchFromNo > 0)
            {
                szWhere += $" AND S.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
            }
            if (!srchMnth.isEmpty())
            {
                szWhere += " AND MONTH(S.TRANS_DATE) = " + srchMnth;
            }
            if (srchBookID > 0)
            {
                szWhere += " AND S.BOOK_ID = " + srchBookID.ToString();
            }

            // Dates filter only when searchFromDate's year is 2001 or later, so year 1 turns the
            // filter off.
            if (searchFromDate.Year >= 2001)
            {
                szWhere += " AND S.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D");
            }

            // CUSTOMER_NAME uses the delivery account, prefixed with a member code when one
            // matches. If no delivery account name exists, the concatenation is null under SQL
            // Server's default null handling, so the customer account code and name are used
            // instead.
            string szSql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[SALE_REF_NO], S.[DUE_DAYS], S.[TOT_QTY1], S.[TOT_QTY2], S.[TOT_QTY3],  S.[AVG_RATE], S.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(C.ACC_CODE) + '-','') + C.ACC_NAME) AS CUSTOMER_NAME, S.[BOOK_ID], S.[CUSTOMER_ID] "
                         + $" FROM @YEAR.T_SAL_BILL As S "
                         + $" LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] "
                         + $" LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] "
                         + $" LEFT JOIN @YEAR.M_ACCOUNT As M ON S.[DELIVERY_ID] = M.[ID] "
                         + $" LEFT JOIN @YEAR.M_MEMBER As MBR ON S.[DELIVERY_ID] = MBR.[ID] "
                         + $" WHERE S.IS_OPEN = 0 " + szWhere;
            searchViewRows = await _db.GetDataAsync<T_SAL_BILL>(szSql);
            loading = false;

            StateHasChanged();
        }

        void mnthClick(string mnth)
        {
            srchMnth = mnth;
            int nYear = 0;
            // Months 1 to 3 take the year after fyFromDate's year; other months take that year.
            // Example: with fyFromDate in year Y, "2" searches Y+1/2/01 to the last day of that
            // month, and "11" searches Y/11/01 to Y/11/30.
            if (srchMnth.toInteger() < 4)
            {
                nYear = 1;
            }
            searchFromDate = ((fyFromDate.Year + nYear).ToString() + "/" + srchMnth + "/01").toDateTime();
            searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
            SearchClick();
        }

        /// <summary>
        /// Resets the month, number range and dates to year 1, which turns off their filters.
        /// searchChr and srchBookID are kept.
        /// </summary>
        void SearchClearClick()
        {
            srchMnth = "";
            searchFromNo = searchToNo = 0;
            searchFromDate = searchToDate = "0001/01/01".toDateTime();
        }

        /// <summary>
        /// The chosen bill's ID is appended once, so the pager can reach it, and then the bill is
        /// loaded by ID.
        /// </summary>
        void onSearchRowClick(sRowEventArg e)
        {
            if (!(e.Row is T_SAL_BILL row))
            {
              return;
            }

            if (!dataItems.Contains(row.ID))
            {
              dataItems.Add(row.ID);
            }
            var aPage = new int[3] { 0, 0, row.ID };
            PageChange(aPage);
        }

        #endregion Search

        /// <summary>
        /// aPage with first value 0 and length above 2 loads the ID in aPage[2]. Otherwise aPage[0]
        /// is a 1-based position in dataItems. Example: {0, 0, 57} loads ID 57, and {1, ...} loads
        /// dataItems[0].
        /// </summary>
        async void PageChange(int[] aPage)
        {
            if (dataItems == null || dataItems.Count < 1)
            {
              return;
            }

            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2)
            {
              nId = aPage[2];
            }
            else
            {
              nId = dataItems[aPage[0] - 1];
            }

            // The header, lines and add/less rows are read by the same ID. A missing header leaves
            // bindRow blank while the line lists still hold what was found.
            string cSql = $"SELECT * FROM @YEAR.T_SAL_BILL WHERE ID = {nId}";
            var aRows = await _db.GetDataAsync<T_SAL_BILL>(cSql);
            cSql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET WHERE SAL_BILL_ID = {nId}";
            detailRows = await _db.GetDataAsync<T_SAL_BILL_DET>(cSql);

            cSql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET_AL WHERE SAL_BILL_ID = {nId}";
            alRows = await _db.GetDataAsync<T_SAL_BILL_DET_AL>(cSql);

            if (aRows != null && aRows.Count > 0)
            {
              _db.CopyClassValue(bindRow, aRows[0]);
            }
            else
            {
              _db.CopyClassValue(bindRow, new T_SAL_BILL());
            }

            // Recomputes equalState and the due date for the loaded bill. A customer not in
            // allPartyList passes null, so equalState keeps its previous value.
            partyChanged(allPartyList.Find(x => x.ID == bindRow.CUSTOMER_ID));
            dueDaysChanged();
            StateHasChanged();
        }

        /// <summary>
        /// Clears the lists and grid columns when the page goes away. partyList may be the same
        /// instance as allPartyList, in which case clearing it empties both.
        /// </summary>
        void IDisposable.Dispose()
        {
            #region Clear Object variable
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
            #endregion Clear Object variable

            GC.SuppressFinalize(this);
        }
    }
}
