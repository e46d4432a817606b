/*
 * Runs the save, cancel, search and bill-loading actions of a sale bill entry page, as one part of
 * a partial Blazor component. The bill header is edited in bindRow and its lines in detailRows and
 * alRows, while currRow, curr_det and curr_al hold the loaded values: SaveClick passes both sets
 * to GetUpdateSql, and CancelClick copies the loaded values back. SaveClick validates, assigns
 * IDs, serial numbers and totals, then queues header, line, journal, source-line and stock
 * statements between _db.Beging() and _db.End(). Search builds a filtered bill list, and choosing
 * a row or paging loads a bill by ID through PageChange. The order and challan pick dialogs copy
 * the chosen source lines into detailRows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using Microsoft.Extensions.Localization;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using zenlaFen.Model;
using valbemexCommon.Model;
using valbemexCommon.Resources;

namespace zenlaFen.Pages.Transactions
{
    public partial class SaleMst : ComponentBase, IDisposable
    {
        [Inject]
        private IJSRuntime _js { get; set; }
        [Inject]
        private IToastService tSrv { get; set; }
        [Inject]
        private IInventory_Services _dbInvtLst { get; set; }
        [Inject]
        private ICommon_Service _dbCmn { get; set; }
        [Inject]
        private IAccount_Services _dbAccLst { get; set; }
        [Inject]
        private ISqlDB _db { get; set; }
        [Inject]
        private IStringLocalizer<Resource> localizer { get; set; }


        /// <summary>
        /// Empties the page's lists and column sets when the component is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            dataItems.Clear();
            recBaseTypes.Clear();
            payTypeList.Clear();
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
        /// <summary>
        /// Handles New, Edit and Delete, read from paging.PageLastStatus. Errors are collected in a
        /// dictionary keyed by field name and shown as a numbered list instead of saving. Any
        /// exception is caught here and shown as a toast.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                this.loading = true;
                Dictionary<string, string> error = new Dictionary<string, string>();

                // A delete skips the duplicate check, line cleanup and validation, so error stays
                // empty and the delete goes straight to building SQL.
                if (paging.PageLastStatus != AEDVStatus.Delete)
                {
                    if (!bindRow.TRANS_NO.isEmpty())
                    {
                        // Looks for another bill, with a different ID, in the same book and
                        // voucher type that has the same prefix and number. A result above 0 means
                        // the number clashes.
                        int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_SAL_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql("S")} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N")} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0");
                        // Only a new bill is offered renumbering. In Edit a clash goes straight to
                        // the error list.
                        if (nFind > 0 && paging.PageLastStatus == AEDVStatus.New)
                        {
                            string message = $"{localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]}\n{localizer["Do you want generate new no.?"]}";
                            if (await _js.InvokeAsync<bool>("confirm", message))
                            {
                                var cWhere = $"VOU_TYPE = {cVouType.toSql()} AND BOOK_ID = {bindRow.BOOK_ID} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0";
                                // The replacement number comes from GetMaxNoAsync, using the same
                                // filter without the ID exclusion. nFind is then reset so no error
                                // is added.
                                bindRow.TRANS_NO = await _db.GetMaxNoAsync("@YEAR.T_SAL_BILL", "TRANS_NO", cWhere);
                                nFind = 0;
                            }
                        }
                        if (nFind > 0)
                        {
                            error.Add("txtTRANS_CHR", $"{localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]}");
                        }
                    }

                    // Drops lines with no item, such as the blank trailing row the grid keeps for
                    // input. FindAll returns a separate list, so removing from detailRows inside
                    // the loop does not disturb the iteration.
                    foreach (var rw in detailRows.FindAll(x => x.ITEM_ID == 0))
                    {
                        detailRows.Remove(rw);
                    }

                    // paging.IsValid receives the duplicate-number errors, and its result becomes
                    // the error set checked below.
                    Dictionary<string, string> dicError = paging.IsValid(error);
                    error = dicError;
                }

                if (error.Count == 0)
                {
                    if (paging.PageLastStatus != AEDVStatus.Delete)
                    {
                        // The header gets its real ID before the lines, so each line can point at
                        // it through SAL_BILL_ID.
                        if (bindRow.ID < 1) { bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1); }

                        // Lines are renumbered from 1 in grid order. For example, three lines left
                        // after removing blanks get 1, 2 and 3. Lines added from orders or
                        // challans carry negative temporary IDs, so the ID < 1 test replaces them
                        // with real ones.
                        Int16 nSrNo = 1;
                        foreach (T_SAL_BILL_DET rw in detailRows)
                        {
                            rw.SR_NO = nSrNo++;
                            if (rw.SAL_BILL_ID < 1)
                            {
                                rw.SAL_BILL_ID = bindRow.ID;
                            }
                            if (rw.ID < 1)
                            {
                                rw.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                            }
                        }
                        // Add/less rows get the same parent link and ID assignment as the lines,
                        // but no serial number.
                        foreach (T_SAL_BILL_DET_AL rw in alRows)
                        {
                            if (rw.SAL_BILL_ID < 1)
                            {
                                rw.SAL_BILL_ID = bindRow.ID;
                            }
                            if (rw.ID < 1)
                            {
                                rw.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
                            }
                        }

                        // Header quantities are the sums of the line quantities.
                        // calcNetAmtWithAddLess is called only after these totals are set.
                        bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
                        bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
                        bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
                        calcNetAmtWithAddLess();
                    }


                    string ordrIds = "", chlnIds = "", freeOrdr = "", freeChln = "";
                    foreach (T_SAL_BILL_DET det in detailRows)
                    {
                        if (bindRow.BASE_BY == 2 && det.SAL_ORDR_DET_ID != 0)
                        { ordrIds += $"{det.SAL_ORDR_DET_ID},"; }
                        else if (det.SAL_CHLN_DET_ID != 0)
                        { chlnIds += $"{det.SAL_CHLN_DET_ID},"; }
                    }
                    ordrIds = ordrIds.TrimEnd(new char[] { ',', ' ' });
                    chlnIds = chlnIds.TrimEnd(new char[] { ',', ' ' });

                    List<string> sqls = new List<string>();
                    // For a delete, the stock balance procedure is queued for each line's item,
                    // company and batch, and again for its ITEM2_ID.
                    if (paging.PageLastStatus == AEDVStatus.Delete)
                    {
                        foreach (T_SAL_BILL_DET det in detailRows)
                        {
                            sqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {det.ITEM_ID}, {det.ITEM_COMP_ID}, {det.ITEM_BATCH_NO.toSql("C")}");
                            sqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {det.ITEM2_ID}, null, null");
                        }
                    }
                    else if (paging.PageLastStatus == AEDVStatus.Edit)
                    {
                        // For an edit, each line as it was loaded has its item, company and batch
                        // balance recomputed only if the edited lines still contain that key. Its
                        // ITEM2_ID balance is recomputed in every case.
                        foreach (T_SAL_BILL_DET row in curr_det)
                        {
                            if (detailRows.FindAll(x => x.ITEM_ID == row.ITEM_ID && x.ITEM_COMP_ID == row.ITEM_COMP_ID && x.ITEM_BATCH_NO.toString() == row.ITEM_BATCH_NO.toString()).Count > 0)
                            {
                                sqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C")}");
                            }
                            sqls.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM2_ID}, null, null");
                            // An order or challan line taken off the bill goes back to its pick list.
                            if (row.SAL_ORDR_DET_ID > 0 && !detailRows.Exists(x => x.SAL_ORDR_DET_ID == row.SAL_ORDR_DET_ID)) freeOrdr += row.SAL_ORDR_DET_ID + ",";
                            if (row.SAL_CHLN_DET_ID > 0 && !detailRows.Exists(x => x.SAL_CHLN_DET_ID == row.SAL_CHLN_DET_ID)) freeChln += row.SAL_CHLN_DET_ID + ",";
                        }
                    }

                    // Sets the voucher type so the header row is written with this page's type.
                    bindRow.VOU_TYPE = cVouType;
                    _db.Beging();
                    // Each GetUpdateSql call gets the page status together with the edited and
                    // loaded values. Statements are queued in this order: header, lines, add/less
                    // rows, sale journal, source-line flags, journal BI and stock balances.
                    _db.AddSql(_db.GetUpdateSql<T_SAL_BILL>("@YEAR.[T_SAL_BILL]", paging.PageLastStatus, bindRow, currRow));
                    _db.AddSql(_db.GetUpdateSql<T_SAL_BILL_DET>("@YEAR.[T_SAL_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
                    _db.AddSql(_db.GetUpdateSql<T_SAL_BILL_DET_AL>("@YEAR.[T_SAL_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));

                    _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL] {cVouType.toSql("S")}, {bindRow.ID}");
                    if (!ordrIds.isEmpty())
                    {
                        // Linked source lines get IS_ACTIVE 0 when the bill is saved and 1 when it
                        // is deleted. Only one list is updated: when both are filled, the order
                        // lines win.
                        _db.AddSql($"UPDATE @YEAR.T_SAL_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({ordrIds})");
                    }
                    else if (!chlnIds.isEmpty())
                    {
                        _db.AddSql($"UPDATE @YEAR.T_SAL_CHLN_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({chlnIds})");
                    }
                    // Order or challan lines taken off the bill during an edit are set back to
                    // active.
                    if (!freeOrdr.isEmpty()) _db.AddSql($"UPDATE @YEAR.T_SAL_ORDR_DET SET IS_ACTIVE = 1 WHERE ID IN ({freeOrdr.TrimEnd(',')})");
                    if (!freeChln.isEmpty()) _db.AddSql($"UPDATE @YEAR.T_SAL_CHLN_DET SET IS_ACTIVE = 1 WHERE ID IN ({freeChln.TrimEnd(',')})");
                    _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql("S")}");

                    // The stock statements are joined with semicolons into one entry and added
                    // last, so they follow the line table changes in the batch.
                    if (sqls.Count > 0)
                    {
                        _db.AddSql(String.Join(";", sqls));
                    }

                    // End returns a message, and an empty one is treated as success. Any other
                    // text is shown as an error toast.
                    var retVal = await _db.End();
                    if (retVal.isEmpty())
                    {
                        if (paging.PageLastStatus == AEDVStatus.New)
                        {
                            // A new bill's ID is appended to dataItems so paging can reach it, and
                            // PrintClick is called. The item footer is cleared, and the status is
                            // set to New before the toast and to View after it.
                            dataItems.Add(bindRow.ID);
                            PrintClick();
                            detColumns.GetColumn("ITEM_ID").FooterText = "";
                            paging.PageStatus = AEDVStatus.New;
                            tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Save Successfully."]}");
                            paging.PageStatus = AEDVStatus.View;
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
                        tSrv.ShowError(retVal);
                    }
                }
                else
                {
                    // Numbers each message for the toast. For example, two errors give "1. …" and
                    // "2. …" on separate lines.
                    int i = 1;
                    string strErr = "";
                    foreach (var rw in error)
                    {
                        strErr += $"{i++}. {rw.Value}{Environment.NewLine}";
                    }
                    tSrv.ShowError(strErr);
                }
                this.loading = false;
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // Prefixes the message with the page title and clears the loading flag.
                tSrv.ShowError(title + " : " + ex.Message);
                this.loading = false;
            }
        }
        private void DeleteClick()
        {

        }
        private void CancelClick()
        {
            // Cancelling a new entry reloads the last bill in the list, if there is one.
            // Cancelling an edit copies the saved values from currRow back into bindRow, and the
            // saved lines from curr_det and curr_al.
            if (paging.PageLastStatus == AEDVStatus.New)
            {
                // Passing {0, 0, id} makes PageChange load that exact ID, here the last entry in
                // dataItems.
                if (dataItems.Count > 0)
                { PageChange(new int[] { 0, 0, dataItems[dataItems.Count - 1] }); }
            }
            else if (paging.PageStatus == AEDVStatus.Edit)
            {
                // Copies the loaded values into the existing bindRow object instead of replacing
                // it.
                _db.CopyClassValue(bindRow, currRow);
                detailRows = _db.CopyClass(curr_det);
                alRows = _db.CopyClass(curr_al);
            }
            paging.PageStatus = AEDVStatus.View;
            StateHasChanged();
        }
        /// <summary>
        /// The first time search opens with no results and no date set (a year before 2001 counts
        /// as no date), the range is filled from the stored S_DATE value through today.
        /// </summary>
        private async void onSearchClick()
        {
            if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
            {
                string s_Date = await Common.GetValue("S_DATE", _js, "");
                searchFromDate = s_Date.toDateTime();
                searchToDate = DateTime.Now;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Each filter is added only when it is set: a non-empty prefix, a from-number above 0
        /// (searchToNo is the upper bound), a month, a book, and a date whose year is 2001 or
        /// later. Only non-open bills are listed.
        /// </summary>
        private async void SearchClick()
        {
            loading = true;
            StateHasChanged();
            string strWhr = " AND S.VOU_TYPE = " + cVouType.toSql("S");
            if (!searchChr.isEmpty())
            {
                strWhr += " AND ISNULL(S.TRANS_CHR,'') = " + searchChr.toSql("C");
            }
            if (searchFromNo > 0)
            {
                strWhr += $" AND S.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
            }
            if (!srchMnth.isEmpty())
            {
                strWhr += " AND MONTH(S.TRANS_DATE) = " + srchMnth.toInteger().ToString();
            }
            if (srchBookID > 0)
            {
                strWhr += " AND S.BOOK_ID = " + srchBookID.ToString();
            }
            if (searchFromDate.Year >= 2001)
            {
                strWhr += " AND S.TRANS_DATE BETWEEN " + searchFromDate.toSql("D") + " AND " + searchToDate.toSql("D");
            }

            // The customer column shows the trimmed code, a dash and the name, so ACC_CODE "C01 "
            // with ACC_NAME "X" gives "C01-X". With lWithMember set, the member code and delivery
            // account name are used when present, falling back to the customer.
            string orderBy = "(ISNULL(RTRIM(C.ACC_CODE) + '-','') + C.ACC_NAME)";
            string joinTbl = "";
            if (lWithMember)
            {
                orderBy = "ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(C.ACC_CODE) + '-','') + C.ACC_NAME)";
                joinTbl = " LEFT JOIN @YEAR.M_MEMBER As MBR ON S.[DELIVERY_ID] = MBR.[ID] ";
            }

            string sql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[SALE_REF_NO], S.[DUE_DAYS], S.[TOT_QTY1], S.[TOT_QTY2], S.[TOT_QTY3],  S.[AVG_RATE], S.[TOT_NET_AMT], B.ACC_NAME BOOK_NAME, " + orderBy + " AS CUSTOMER_NAME, S.[BOOK_ID], S.[CUSTOMER_ID] " +
            " FROM @YEAR.T_SAL_BILL As S " +
            " LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
            " LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
            " LEFT JOIN @YEAR.M_ACCOUNT As M ON S.[DELIVERY_ID] = M.[ID] " + joinTbl +
            $" WHERE S.IS_OPEN = 0 " + strWhr;
            // The results replace the current search list.
            searchViewRows = await _db.GetDataAsync<T_SAL_BILL>(sql);

            loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Months below 4 fall in the calendar year after fyFromDate's year. For example, month
        /// "11" keeps that year and covers the 1st through the 30th, while month "02" moves to the
        /// next year and ends on February's last day. The range runs from the 1st to one day before
        /// the next month starts.
        /// </summary>
        private void mnthClick(string mnth)
        {
            srchMnth = mnth;
            int iPlus = 0;
            if (srchMnth.toInteger() < 4) { iPlus = 1; }
            searchFromDate = ((fyFromDate.Year + iPlus).ToString() + "/" + srchMnth + "/01").toDateTime();
            searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
            SearchClick();
        }
        /// <summary>
        /// Resets the dates to year 1, which turns the date filter off and lets onSearchClick fill
        /// the range again. The prefix and book filters are left as they are.
        /// </summary>
        private void SearchClearClick()
        {
            srchMnth = "";
            searchFromNo = searchToNo = 0;
            searchFromDate = searchToDate = "0001/01/01".toDateTime();
        }
        /// <summary>
        /// The clicked bill is added to dataItems first, because PageChange returns early when that
        /// list is empty, and is then loaded by ID.
        /// </summary>
        private void onSearchRowClick(sRowEventArg e)
        {
            var srcRow = e.Row as T_SAL_BILL;
            if (srcRow == null) { return; }
            if (!dataItems.Contains(srcRow.ID)) { dataItems.Add(srcRow.ID); }
            PageChange(new int[] { 0, 0, srcRow.ID });
        }

        /// <summary>
        /// When aPage[0] is 0 and the array has at least three entries, aPage[2] is the ID to load.
        /// Otherwise aPage[0] is a 1-based position in dataItems, so 3 loads dataItems[2].
        /// </summary>
        private async void PageChange(int[] aPage)
        {
            if (dataItems == null || dataItems.Count < 1) { return; }
            int nId = 0;
            if (aPage[0] == 0 && aPage.Length > 2)
            { nId = aPage[2]; }
            else
            { nId = dataItems[aPage[0] - 1]; }

            string sql = $"SELECT * FROM @YEAR.T_SAL_BILL WHERE ID = {nId}";
            List<T_SAL_BILL> aRows = await _db.GetDataAsync<T_SAL_BILL>(sql);
            sql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET WHERE SAL_BILL_ID = {nId}";
            detailRows = await _db.GetDataAsync<T_SAL_BILL_DET>(sql);
            sql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET_AL WHERE SAL_BILL_ID = {nId}";
            alRows = await _db.GetDataAsync<T_SAL_BILL_DET_AL>(sql);

            // When no header row matches, bindRow takes the values of a blank T_SAL_BILL, while
            // the lines come from whatever the queries returned.
            if (aRows != null && aRows.Count > 0)
            {
                _db.CopyClassValue(bindRow, aRows[0]);
            }
            else
            {
                _db.CopyClassValue(bindRow, new T_SAL_BILL());
            }
            // List.Find returns null when no party in allPartyList has the bill's customer ID, and
            // that null is what partyChanged receives.
            partyChanged(allPartyList.Find(x => x.ID == bindRow.CUSTOMER_ID));
            dueDaysChanged();
            StateHasChanged();
        }

        /// <summary>
        /// Closing the order dialog without choosing anything just clears the dialog flags.
        /// </summary>
        private void onModelClose(sEventArgs e)
        {
            fromChlnOrdr = false;
            showOrderList = false;
            StateHasChanged();
        }
        /// <summary>
        /// The dialog returns the chosen IDs as strings, and the matching order lines become bill
        /// lines. Blank lines are removed first. Temporary IDs count down from -(count+1); for
        /// example, two existing lines give -3 and -4, which SaveClick later replaces because they
        /// are below 1.
        /// </summary>
        private void onOkClicked(sEventArgs e)
        {
            var vals = e.Value as List<string>;
            List<T_ORDR_DET_VIEW> aList = orderList.FindAll(x => vals.Contains(x.ID.ToString()));
            foreach (var rw in detailRows.FindAll(x => x.ITEM_ID == 0))
            {
                detailRows.Remove(rw);
            }
            fromChlnOrdr = true;
            int negId = (detailRows.Count + 1) * -1;
            foreach (T_ORDR_DET_VIEW rw in aList)
            {
                T_SAL_BILL_DET newRow = new T_SAL_BILL_DET();
                newRow.ID = negId--;
                // This serial number is only provisional; SaveClick renumbers every line.
                newRow.SR_NO = (Int16)(detailRows.Count + 1);
                newRow.SAL_ORDR_DET_ID = rw.ID;
                newRow.SAL_ORDR_ID = rw.ORDER_ID;
                newRow.SAL_ORDR_NO = rw.ORDER_NO;
                newRow.ITEM_GRP_ID = rw.ITEM_GRP_ID;
                newRow.ITEM_ID = rw.ITEM_ID;
                newRow.RATE_ON = rw.RATE_ON;
                newRow.QTY1 = rw.QTY1;
                newRow.QTY2 = rw.QTY2;
                newRow.QTY3 = rw.QTY3;
                newRow.RATE = rw.RATE;

                newRow.AMOUNT = rw.AMOUNT;
                newRow.ADD_PER = rw.ADD_PER;
                newRow.ADD_AMT = rw.ADD_AMT;
                newRow.LESS_PER = rw.LESS_PER;
                newRow.LESS_AMT = rw.LESS_AMT;
                newRow.TAX1_PER = rw.TAX1_PER;
                newRow.TAX1_AMT = rw.TAX1_AMT;
                newRow.TAX2_PER = rw.TAX2_PER;
                newRow.TAX2_AMT = rw.TAX2_AMT;
                newRow.TAX3_PER = rw.TAX3_PER;
                newRow.TAX3_AMT = rw.TAX3_AMT;
                newRow.TAX4_PER = rw.TAX4_PER;
                newRow.TAX4_AMT = rw.TAX4_AMT;
                newRow.TAX5_PER = rw.TAX5_PER;
                newRow.TAX5_AMT = rw.TAX5_AMT;
                newRow.NET_AMOUNT = rw.NET_AMOUNT;

                newRow.ITEM_BATCH_NO = rw.ITEM_BATCH_NO;
                newRow.ITEM_SERIAL_NO = rw.ITEM_SERIAL_NO;
                newRow.MFG_DATE = rw.MFG_DATE;
                newRow.EXP_DATE = rw.EXP_DATE;
                newRow.ITEM_COMP_ID = rw.ITEM_COMP_ID;
                detailRows.Add(newRow);

                // Runs the same handling as a manual edit of the item cell, while fromChlnOrdr is
                // true.
                var eve = new sColumnEventArg();
                eve.Column = detColumns.GetColumn("ITEM_ID");
                eve.Row = newRow;
                cellValidated(eve);
            }
            // A blank row is put back at the end for further input. SaveClick drops it because its
            // ITEM_ID is 0.
            detailRows.Add(new T_SAL_BILL_DET());
            fromChlnOrdr = false;
            showOrderList = false;
            StateHasChanged();
        }
        private void onChallanModelClose(sEventArgs e)
        {
            fromChlnOrdr = false;
            showChallanList = false;
            StateHasChanged();
        }
        /// <summary>
        /// Works like onOkClicked, but copies challan lines: the new line also takes ITEM2_ID and
        /// links to the challan instead of an order.
        /// </summary>
        private void onChallanOkClicked(sEventArgs e)
        {
            var vals = e.Value as List<string>;
            // Only challan view rows whose IDs were ticked in the dialog are copied.
            List<T_CHLN_DET_VIEW> aList = challanList.FindAll(x => vals.Contains(x.ID.ToString()));
            foreach (var rw in detailRows.FindAll(x => x.ITEM_ID == 0))
            {
                detailRows.Remove(rw);
            }
            fromChlnOrdr = true;
            // Temporary IDs start below the existing line count, for example -1 and -2 when no
            // lines are left after the blank ones are removed.
            int negId = (detailRows.Count + 1) * -1;
            foreach (T_CHLN_DET_VIEW rw in aList)
            {
                T_SAL_BILL_DET newRow = new T_SAL_BILL_DET();
                newRow.ID = negId--;
                newRow.SR_NO = (Int16)(detailRows.Count + 1);
                newRow.SAL_CHLN_DET_ID = rw.ID;
                newRow.SAL_CHLN_ID = rw.CHALLAN_ID;
                newRow.SAL_CHLN_NO = rw.CHALLAN_NO;
                newRow.ITEM_GRP_ID = rw.ITEM_GRP_ID;
                newRow.ITEM2_ID = rw.ITEM2_ID;
                newRow.ITEM_ID = rw.ITEM_ID;
                newRow.RATE_ON = rw.RATE_ON;
                newRow.QTY1 = rw.QTY1;
                newRow.QTY2 = rw.QTY2;
                newRow.QTY3 = rw.QTY3;
                newRow.RATE = rw.RATE;

                newRow.AMOUNT = rw.AMOUNT;
                newRow.ADD_PER = rw.ADD_PER;
                newRow.ADD_AMT = rw.ADD_AMT;
                newRow.LESS_PER = rw.LESS_PER;
                newRow.LESS_AMT = rw.LESS_AMT;
                newRow.TAX1_PER = rw.TAX1_PER;
                newRow.TAX1_AMT = rw.TAX1_AMT;
                newRow.TAX2_PER = rw.TAX2_PER;
                newRow.TAX2_AMT = rw.TAX2_AMT;
                newRow.TAX3_PER = rw.TAX3_PER;
                newRow.TAX3_AMT = rw.TAX3_AMT;
                newRow.TAX4_PER = rw.TAX4_PER;
                newRow.TAX4_AMT = rw.TAX4_AMT;
                newRow.TAX5_PER = rw.TAX5_PER;
                newRow.TAX5_AMT = rw.TAX5_AMT;
                newRow.NET_AMOUNT = rw.NET_AMOUNT;

                newRow.ITEM_BATCH_NO = rw.ITEM_BATCH_NO;
                newRow.ITEM_SERIAL_NO = rw.ITEM_SERIAL_NO;
                newRow.MFG_DATE = rw.MFG_DATE;
                newRow.EXP_DATE = rw.EXP_DATE;
                newRow.ITEM_COMP_ID = rw.ITEM_COMP_ID;
                detailRows.Add(newRow);

                var eve = new sColumnEventArg();
                eve.Column = detColumns.GetColumn("ITEM_ID");
                eve.Row = newRow;
                cellValidated(eve);
            }
            detailRows.Add(new T_SAL_BILL_DET());
            fromChlnOrdr = false;
            showChallanList = false;
            StateHasChanged();
        }
    }
}
