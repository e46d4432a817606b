/*
 * Runs the entry page for sale bills. On init it sets the page name, title and labels. On first
 * render it sizes the grids from the browser height and reads the session start date and company
 * state through JS. It then loads lookup lists and settings, builds the column definitions for the
 * list, detail, addition/less, order and challan grids, and either shows the bill from the query
 * string or starts a new one. The methods share bindRow (the bill on screen), currRow, detailRows
 * and alRows, with curr_det and curr_al holding copies taken before an add or edit.
 */
using Blazored.Toast;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using zenlaFen.Model;
using Microsoft.AspNetCore.Components;
using System.Data;
using EPPlus = OfficeOpenXml;

namespace zenlaFen.Pages.Transactions
{
    public partial class SaleMst
    {
        /// <summary>
        /// Read from the query string; a positive value is appended to dataItems on first render so
        /// the pager opens on that bill.
        /// </summary>
        [SupplyParameterFromQuery]
        public int EntryID { get; set; }


        /// <summary>
        /// The page name set here is the key LoadData uses for both the default settings lookup and
        /// the tax setup query, so it must be in place before the first render.
        /// </summary>
        protected override void OnInitialized()
        {
            paging.PageName = "sales";
            title = localizer["Sales"];
            // Labels for how a bill is based: directly, on an order or on a challan; AddClick sets
            // BASE_BY to 1 for every new bill.
            recBaseTypes = new List<string> { localizer["Direct"], localizer["By Order"], localizer["By Challan"] };
            // Default caption only; LoadData replaces it when the DELIVERY_AS setting has a value.
            delivery = localizer["Delivery"];
            base.OnInitialized();
        }
        

        #region Data Load
        /// <summary>
        /// Fills every lookup list and flag that the column definitions and the add/edit logic
        /// read, so it has to finish before any grid column is built. partyList is assigned the
        /// same list object as allPartyList, not a copy, so it holds both customer account types.
        /// </summary>
        private async Task LoadData()
        {
            appSetting = await _dbCmn.GetDefValues(paging.PageName);
            bookList = await _dbAccLst.GetAccList(AccTypes.SalesBook);
            allPartyList = await _dbAccLst.GetAccList(AccTypes.Customers);
            var oSupp = await _dbAccLst.GetAccList(AccTypes.CustRatansar);
            allPartyList.AddRange(oSupp);
            partyList = allPartyList;
            deliveryList = await _dbAccLst.GetAccList(AccTypes.Delivery);
            payTypeList = await _dbCmn.GetStdList("SAL_PAY_TYPE");
            agentList = await _dbAccLst.GetAccList(AccTypes.SalesAgent);
            deptList = await _dbAccLst.GetDepartmentList();
            // True when there are zero or one departments, i.e. nothing to choose between.
            lNotUseDept = deptList.Count < 2;
            transportList = await _dbAccLst.GetAccList(AccTypes.Courier);
            lNotUseTransport = transportList.Count < 1;
            // OBJECT_ID gives 0 through ISNULL when the table is absent, so any positive id means
            // it exists; lWithMember is only ever set to true here, never reset.
            var bTableExist = ((await _db.ExecScalerAsync<int>("SELECT ISNULL(OBJECT_ID('@YEAR.M_MEMBER'),0)")) > 0) ? true : false;
            if (bTableExist)
            {
                lWithMember = true;
            }
            itemGrpList = await _dbInvtLst.GetItemGroupList();
            // When ITEM1_FILTER has a value it is inserted as a condition on the item alias, e.g.
            // a value "X = 1" becomes " And (i.X = 1)"; allItemList and itemList then refer to the
            // same list.
            var oFilter = appSetting.Find(x => x.NAME == "ITEM1_FILTER");
            if (oFilter is null || oFilter.VALUE.isEmpty())
            {
                allItemList = itemList = await _dbInvtLst.GetItemList();
            }
            else
            {
                allItemList = itemList = await _dbInvtLst.GetItemList(0, true, $" And (i.{oFilter.VALUE})");
            }
            // item2List is filled only when ITEM2_FILTER has a value; otherwise it stays as it
            // was, and the main-item column remains hidden while it is empty.
            oFilter = appSetting.Find(x => x.NAME == "ITEM2_FILTER");
            if (oFilter != null && !oFilter.VALUE.isEmpty()) { item2List = await _dbInvtLst.GetItemList(0, true, $" And (i.{oFilter.VALUE})"); }
            uomList = await _dbInvtLst.GetUOMList();
            icompList = await _dbInvtLst.GetItemCompanyList();
            // Expiry and batch columns are dropped when no item companies exist.
            lNotUseExpire = icompList.Count < 1;
            // The INDEX_NO order decides the order of the tax columns in the detail grid and of
            // the rows taxDetUpdate adds.
            taxSetup = await _db.GetDataAsync<M_TAX_SETUP>("SELECT * FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = " + paging.PageName.toSql() + " ORDER BY INDEX_NO;");
            // A DELIVERY_AS value both renames the delivery caption and appends the supplier-agent
            // accounts to deliveryList.
            oFilter = appSetting.Find(x => x.NAME == "DELIVERY_AS");
            if (oFilter != null && !oFilter.VALUE.isEmpty())
            {
                delivery = oFilter.VALUE;
                var oDelivery = await _dbAccLst.GetAccList(AccTypes.SupplierAgent);
                deliveryList.AddRange(oDelivery);
            }
            // Each flag changes only when its setting row exists; "1" turns it on, any other value
            // turns it off, and a missing row keeps the field's default.
            oFilter = appSetting.Find(x => x.NAME == "ROUND_TOT_NET_AMT");
            if (oFilter != null)
            {
                autoAmtRound = oFilter.VALUE.toString() == "1";
            }
            oFilter = appSetting.Find(x => x.NAME == "AUTO_TAX_CALC");
            if (oFilter != null)
            {
                autoCalcTax = oFilter.VALUE.toString() == "1";
            }
        }
        #endregion

        #region OnPageRender
        /// <summary>
        /// Everything runs on the first render only, because JS interop is not available before the
        /// component has rendered.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                loading = true;
                int[] oDim = await _js.InvokeAsync<int[]>("getBrowserDimension");
                // Both heights come from the browser height oDim[0]; e.g. 900 gives 410 for the
                // screen and 260 for the detail grid, and any height under 710 leaves the detail
                // grid at the floor of 70.
                screenHeight = oDim[0] - 490;
                detailHeight = oDim[0] - 640;
                if (detailHeight < 70) detailHeight = 70;
                // The start date and the company state id are read through JS; the state id is
                // later compared with each chosen party's state in partyChanged.
                var date = await Common.GetValue("S_DATE", _js);
                fyFromDate = date.toDateTime();
                var state = await Common.GetValue("STATE_ID", _js);
                nCmpStateId = state.toInteger();
                // Lookup columns below take these lists as DataSource when constructed, so they
                // must already be loaded; a list replaced afterwards would not reach the column.
                await LoadData();

                // Columns for the bill list view; SUM footers total pieces, weight and net amount
                // over the shown bills.
                viewColumns.AddRange(new[] {
                    new DGColumn{ Name = "TRANS_CHR", Caption=localizer["Bill Chr."], Width = "50px", CellAlignment = CellAlignment.Center},
                    new DGColumn{ Name = "TRANS_NO", Caption=localizer["Bill No."], Width = "90px", InputType = inputType.Decimal, Format = "N0", CellAlignment = CellAlignment.Center},
                    new DGColumn{ Name = "TRANS_DATE", Caption=localizer["Date"], Width = "100px", InputType = inputType.DateTime, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center},
                    new DGColumn{ Name = "BOOK_NAME", Caption=localizer["Book"], Width = "240px"},
                    new DGColumn{ Name = "CUSTOMER_NAME", Caption=localizer["Customer"], Width = "330px"},
                    new DGColumn{ Name = "TOT_QTY1", Caption=localizer["Piece"], Width = "80px", InputType = inputType.Decimal, Format = "N0", FooterText = e_Aggregate.SUM.ToString()},
                    new DGColumn{ Name = "TOT_QTY2", Caption=localizer["Weight"]+"/"+localizer["Meter"], Width = "140px", InputType = inputType.Decimal, Format = "N3", FooterText = e_Aggregate.SUM.ToString()},
                    new DGColumn{ Name = "AVG_RATE", Caption=localizer["Rate"], InputType = inputType.Decimal, Format = "N2"},
                    new DGColumn{ Name = "TOT_NET_AMT", Caption=localizer["Total"]+" "+localizer["Amount"], Width = "140px", InputType = inputType.Decimal, Format = "N2", CellAlignment = CellAlignment.Right, FooterText = e_Aggregate.SUM.ToString()},
                    new DGColumn{ Name = "DUE_DAYS", Caption=localizer["Due Days"], Width = "70px", InputType = inputType.Decimal, Format = "N0", CellAlignment = CellAlignment.Center},
                    new DGColumn{ Name = "SALE_REF_NO", Caption=localizer["Ref. No."], Width = "150px", CellAlignment = CellAlignment.Center},
                });

                // The order, challan and category columns start hidden; the main-item column is
                // shown below only when item2List has rows.
                detColumns.AddRange(new[] {
                    new DGColumn{ Name = "SR_NO", Caption=localizer["Sr."], Width = "40px", AllowEdit = false, CellAlignment = CellAlignment.Center},
                    new DGColumn{ Name = "SAL_ORDR_NO", Width = "150px", Caption=localizer["Order"], Visible = false, InputType = inputType.Text},
                    new DGColumn{ Name = "SAL_CHLN_NO", Width = "150px", Caption=localizer["Challan"], Visible = false, InputType = inputType.Text},
                    new DGColumn{ Name = "ITEM_GRP_ID", Caption=localizer["Item Category"], Visible = false, InputType = inputType.Lookup, DataSource = itemGrpList, ValueMember = "ID", DisplayMember = "ITEM_GROUP", Width = "150px"},
                    new DGColumn{ Name = "ITEM2_ID", Caption=localizer["Main"]+" "+localizer["Item"], Visible = false, InputType = inputType.Lookup, DataSource = item2List, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required=true},
                    new DGColumn{ Name = "ITEM_ID", Caption=localizer["Item Name"], InputType = inputType.Lookup, DataSource = itemList, ValueMember = "ID", DisplayMember = "ITEM_NAME", Width = "350px", Required=true},
                    new DGColumn{ Name = "QTY1", Caption=localizer["Piece"], Width = "80px", InputType = inputType.Decimal, Format = "N0", FooterText = e_Aggregate.SUM.ToString()},
                    new DGColumn{ Name = "QTY2", Caption=localizer["Weight"]+"/"+localizer["Meter"], InputType = inputType.Decimal, Format = "N3", FooterText = e_Aggregate.SUM.ToString() },
                    new DGColumn{ Name = "RATE", Caption=localizer["Rate"], InputType = inputType.Decimal, Format = "N2" },
                    new DGColumn{ Name = "RATE_ON", Caption=localizer["Rate On"], Width = "120px", InputType = inputType.Lookup, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME"},
                    new DGColumn{ Name = "AMOUNT", Caption=localizer["Amount"], Width = "140px", InputType = inputType.Decimal, Format = "N2", FooterText = e_Aggregate.SUM.ToString()},
                });
                // Batch, manufacture and expiry columns are added only when item companies exist.
                if (!lNotUseExpire)
                {
                    detColumns.AddRange(new[] {
                        new DGColumn{ Name = "ITEM_BATCH_NO", Width = "200px", Caption = localizer["Item"]+" "+localizer["Batch"]+" "+localizer["No."], MaxLength=30, InputType = inputType.Lookup, DataSource = itemBatchList, ValueMember = "ITEM_BATCH_NO",  DisplayMember = "ITEM_BATCH_NO" },
                        new DGColumn{ Name = "MFG_DATE", Caption=localizer["Mfg.Date"], Width = "160px", InputType = inputType.DateTime, Format = "dd-MM-yyyy"},
                        new DGColumn{ Name = "EXP_DATE", Caption=localizer["Exp.Date"], Width = "160px", InputType = inputType.DateTime, Format = "dd-MM-yyyy"},
                        new DGColumn{ Name = "ITEM_COMP_ID", Caption = localizer["Item"]+" "+localizer["Company"], Width = "250px", InputType = inputType.Lookup, DataSource = icompList, ValueMember = "ID",  DisplayMember = "COMP_NAME"},
                   });
                }
                if (item2List.Count > 0)
                {
                    detColumns.GetColumn("ITEM2_ID").Visible = true;
                }
                // One _PER and _AMT column pair is added per distinct DB_FIELD_NAME among
                // detail-level taxes, e.g. a field TAX1 gives TAX1_PER and TAX1_AMT. NET_AMOUNT is
                // added only when at least one such tax exists, which is the same condition under
                // which bookChanged looks it up.
                var taxDet = taxSetup.FindAll(x => x.SHOW_IN == "D").DistinctBy(x => x.DB_FIELD_NAME).ToList();
                if (taxDet.Count > 0)
                {
                    foreach (M_TAX_SETUP taxRow in taxDet)
                    {
                        detColumns.Add(new DGColumn { Name = taxRow.DB_FIELD_NAME + "_PER", Caption = localizer[taxRow.AL_CAPTION] + " (%)", Width = "90px", InputType = inputType.Decimal, Format = "N2" });
                        detColumns.Add(new DGColumn { Name = taxRow.DB_FIELD_NAME + "_AMT", Caption = localizer[taxRow.AL_CAPTION] + " (" + taxRow.AL_TYPE + "₹)", Width = "100px", InputType = inputType.Decimal, Format = "N2", FooterText = e_Aggregate.SUM.ToString() });
                    }
                    detColumns.Add(new DGColumn { Name = "NET_AMOUNT", Caption = localizer["Net Amount"], Width = "140px", InputType = inputType.Decimal, Format = "N2", FooterText = e_Aggregate.SUM.ToString() });
                }
                // Clears only the filtered list made by ToList; taxSetup itself is left intact for
                // later use.
                taxDet.Clear();
                // Grid for the bill-level addition/less rows held in alRows.
                alColumns.AddRange(new[]{
                    new DGColumn { Name = "AL_CAPTION", Caption = localizer["Caption"], Width = "150px" },
                    new DGColumn { Name = "AL_TYPE", Caption = "+/-", Width = "35px"},
                    new DGColumn { Name = "AL_PER", Caption = "%", Width = "50px", InputType = inputType.Decimal, Format="N2"},
                    new DGColumn { Name = "AL_AMT", Caption = localizer["Amount"], Width = "150px", InputType = inputType.Decimal, Format="N2"},
                });

                // Grid used when the bill is based on orders; the COUNT footer shows how many
                // order lines are listed.
                orderDetColumns.AddRange(new[]{
                    new DGColumn { Name = "ORDER_NO", Width = "150px", Caption = localizer["Order"], FooterText = e_Aggregate.COUNT.ToString() },
                    new DGColumn { Name = "ORDER_DATE", Width = "130px", Caption = localizer["Date"], InputType = inputType.DateTime, Format = "dd-MM-yyyy" },
                    new DGColumn { Name = "ITEM_NAME", Width = "200px", Caption = localizer["Item Name"] },
                    new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.Decimal, Format = "N0" },
                    new DGColumn { Name = "QTY2", Caption = localizer["Weight"]+"/"+localizer["Meter"], InputType = inputType.Decimal, Format = "N3", },
                    new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType = inputType.Decimal, Format = "N2" },
                    new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType = inputType.Lookup, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                    new DGColumn { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.Decimal, Format = "N2", FooterText = e_Aggregate.SUM.ToString() },
                });

                // Same layout as the order grid, keyed by challan number and date.
                challanDetColumns.AddRange(new[]{
                    new DGColumn { Name = "CHALLAN_NO", Width = "150px", Caption = localizer["Challan"], FooterText = e_Aggregate.COUNT.ToString() },
                    new DGColumn { Name = "CHALLAN_DATE", Width = "130px", Caption = localizer["Date"], InputType = inputType.DateTime, Format = "dd-MM-yyyy" },
                    new DGColumn { Name = "ITEM_NAME", Width = "200px", Caption = localizer["Item Name"] },
                    new DGColumn { Name = "QTY1", Caption = localizer["Piece"], Width = "80px", InputType = inputType.Decimal, Format = "N0" },
                    new DGColumn { Name = "QTY2", Caption = localizer["Weight"]+"/"+localizer["Meter"], InputType = inputType.Decimal, Format = "N3", },
                    new DGColumn { Name = "RATE", Caption = localizer["Rate"], InputType = inputType.Decimal, Format = "N2" },
                    new DGColumn { Name = "RATE_ON", Caption = localizer["Rate On"], Width = "120px", InputType = inputType.Lookup, DataSource = uomList, ValueMember = "ID", DisplayMember = "U_NAME" },
                    new DGColumn { Name = "AMOUNT", Caption = localizer["Amount"], Width = "140px", InputType = inputType.Decimal, Format = "N2", FooterText = e_Aggregate.SUM.ToString() },
                });



                // A query-string bill id is added to the ids the pager can move through.
                if (EntryID > 0)
                {
                    dataItems.Add(EntryID);
                }

                if (dataItems.Count>0)
                {
                    // The pager is given the id count and the last id, so it opens on the final
                    // entry, which is the query-string bill when one was given. That bill is
                    // shown, not entered.
                    paging.PageStatus = AEDVStatus.None;
                    int[] nD = new int[] { dataItems.Count, dataItems[dataItems.Count - 1] };
                    PageChange(nD);
                }
                // Otherwise the page opens in Add mode with a new bill started.
                else AddClick();
                loading = false;
                StateHasChanged();
            }
        }
        #endregion

        #region Common Functions
        /// <summary>
        /// Keeps the bill on screen in currRow and copies of its detail and addition/less rows in
        /// curr_det and curr_al, then resets bindRow to an empty bill and clears both row lists.
        /// Book and department are carried over from the previous bill, falling back to the first
        /// list entry when the carried value is below 1.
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
            if (bookList.Count > 0 && bindRow.BOOK_ID < 1)
            {
                bindRow.BOOK_ID = bookList[0].ID;
            }
            if (deptList.Count > 0 && bindRow.DEPARTMENT_ID < 1)
            {
                bindRow.DEPARTMENT_ID = deptList[0].ID;
            }
            // Fetches the next bill number for the carried-over book; the call is not awaited, so
            // TRANS_NO is filled after this method continues and only while the page is in New
            // status.
            txt_TRANS_NO_Change(null);
            bindRow.TRANS_DATE = DateTime.Now.Date;
            bindRow.BASE_BY = 1;
            // The pay type always ends as 1 for a new bill, and the matching payTypeList row is
            // passed on to payTypeChanged.
            bindRow.PAY_TYPE = 1;
            
            var vRow = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE);
            payTypeChanged(vRow);
            // DUE_DAYS defaults from the settings when present, cast to short.
            var vSettings = appSetting.Find(x => x.NAME == "DUE_DAYS");
            if (vSettings != null)
            {
                bindRow.DUE_DAYS = (short)vSettings.VALUE.toInteger();
            }
            // Runs after alRows was cleared, so a new bill starts with one row for every
            // bill-level tax in the setup.
            taxDetUpdate();
            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Takes the same snapshots as AddClick but keeps the rows; taxDetUpdate then adds any
        /// bill-level tax rows missing from the loaded bill and syncs account ids with the current
        /// setup.
        /// </summary>
        private void EditClick()
        {
            _db.CopyClassValue(currRow, bindRow);
            curr_det = _db.CopyClass(detailRows);
            curr_al = _db.CopyClass(alRows);
            taxDetUpdate();
        }

        /// <summary>
        /// Matches existing addition/less rows to bill-level tax setup rows by caption only. A
        /// matched row gets the setup's account id; an unmatched one is appended with a negative ID
        /// and a SR_NO counting from 1 across the added rows only, e.g. two missing taxes give ID
        /// -1/SR_NO 1 and ID -2/SR_NO 2, whatever rows already exist.
        /// </summary>
        private void taxDetUpdate()
        {
            short addSrNo = 1;
            var taxDet = taxSetup.FindAll(x => x.SHOW_IN == "M");
            foreach (M_TAX_SETUP taxRow in taxDet)
            {
                var alRow = alRows.Find(x => x.AL_CAPTION == taxRow.AL_CAPTION);
                if (alRow != null)
                {
                    if (alRow.AL_ACC_ID != taxRow.AL_ACC_ID)
                    {
                        alRow.AL_ACC_ID = taxRow.AL_ACC_ID;
                    }
                }
                else
                {
                    alRows.Add(new T_SAL_BILL_DET_AL
                    {
                        ID = (short)(addSrNo * -1),
                        SR_NO = addSrNo++,
                        AL_ACC_ID = taxRow.AL_ACC_ID,
                        AL_CAPTION = taxRow.AL_CAPTION,
                        AL_BASE_FIELD = taxRow.AL_BASE_FIELD,
                        AL_PER = taxRow.AL_PER,
                        AL_AMT = taxRow.AL_AMT,
                        AL_TYPE = taxRow.AL_TYPE.toString().ToCharArray()[0]
                    });
                }
            }
        }

        /// <summary>
        /// Re-numbers the bill for the new book, then shows or hides the detail tax columns: a book
        /// counts as taxable only when its TAX_TYPE is 1, and a book not found in the list counts
        /// as non-taxable.
        /// </summary>
        private void bookChanged()
        {
            txt_TRANS_NO_Change(null);
            var oRow = bookList.Find(x => x.ID == bindRow.BOOK_ID);
            bool isTaxAble = (oRow != null && oRow.TAX_TYPE == 1);
            var taxDet = taxSetup.FindAll(x => x.SHOW_IN == "D");
            if (taxDet.Count > 0)
            {
                // Counts detail taxes whose field name contains ADD or LESS; their columns are
                // never hidden here, and NET_AMOUNT is toggled only when there are none of them.
                // E.g. fields TAX1 and TAX2 on a non-taxable book hide all four tax columns and
                // NET_AMOUNT.
                int addSrNo = 0;
                foreach (M_TAX_SETUP taxRow in taxDet)
                {
                    if (taxRow.DB_FIELD_NAME.Contains("ADD") || taxRow.DB_FIELD_NAME.Contains("LESS"))
                    {
                        addSrNo++;
                    }
                    else
                    {
                        detColumns.GetColumn(taxRow.DB_FIELD_NAME + "_PER").Visible = isTaxAble;
                        detColumns.GetColumn(taxRow.DB_FIELD_NAME + "_AMT").Visible = isTaxAble;
                    }
                }
                if (addSrNo == 0)
                {
                    detColumns.GetColumn("NET_AMOUNT").Visible = isTaxAble;

                }
            }
            // Here payTypeChanged receives the bill row itself, whereas AddClick passes the
            // matching payTypeList row.
            payTypeChanged(bindRow);
            StateHasChanged();
        }
        /// <summary>
        /// Gets the next number among rows with the same voucher type and book, IS_OPEN = 0 and the
        /// same bill character, where a null character and an empty one compare equal through
        /// ISNULL. Only a New bill is re-numbered, so editing keeps its saved number.
        /// </summary>
        private async void txt_TRANS_NO_Change(ChangeEventArgs? arg)
        {
            if (paging.PageStatus == AEDVStatus.New)
            {
                var cWhere = $"VOU_TYPE = {cVouType.toSql()} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_BILL", "TRANS_NO", cWhere);
                StateHasChanged();
            }
        }

        /// <summary>
        /// The due date is the bill date plus DUE_DAYS, e.g. 30 due days gives a date 30 days after
        /// the bill date.
        /// </summary>
        private void dueDaysChanged()
        {
            dueDate = bindRow.TRANS_DATE.AddDays(bindRow.DUE_DAYS);
        }

        /// <summary>
        /// equalState is true when the party's state equals the company state read on first render;
        /// a null row returns early and leaves the previous value.
        /// </summary>
        private void partyChanged(object row)
        {
            if (row is null) return;
            equalState = nCmpStateId == ((AccList)row).STATE_ID;
        }

        private void deliveryChanged(object row)
        {
        }

        /// <summary>
        /// Sets the print range to the current bill alone, with from and to both its number; when
        /// bindRow is null the earlier range values are kept and printing is still turned on.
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
        #endregion
    }
}
