/*
 * Saves, cancels and browses sale bills of one voucher type, and copies lines from picked sale
 * orders or challans into the bill grid. SaveClick validates, assigns IDs and totals, then queues
 * every statement between _db.Beging and _db.End: header, detail and add/less rows, journal
 * procedures, order or challan line flags and stock balance refreshes. PageChange loads a bill by
 * ID into bindRow, detailRows and alRows. dataItems holds the IDs the pager walks and is updated
 * by saves, deletes and search picks. The dialog handlers add lines with negative temporary IDs,
 * which SaveClick swaps for real ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using swfBlazor;
using swfCommon.Model;
using swfBlazor.Controls;
using zenlaFen.Model;
using System.Data;
using Microsoft.AspNetCore.Components;
using Blazored.Toast.Services;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using swfCommon.Resources;
using swfAccount.Model;

namespace ZenlaFen.Pages.Transactions
{
  public partial class SaleMst : IDisposable
  {
    #region " Declaration "

    [Inject] private IJSRuntime _js { get; set; }
    [Inject] private IToastService tSrv { get; set; }
    [Inject] private IInventory_Services _dbInvtLst { get; set; }
    [Inject] private ICommon_Service _dbCmn { get; set; }
    [Inject] private IAccount_Services _dbAccLst { get; set; }
    [Inject] private ISqlDB _db { get; set; }

    [Inject] private IStringLocalizer<Resource> localizer { get; set; }

    private bool showOrderList = false;
    private bool showChallanList = false;
    /// <summary>
    /// Set to true only while lines from an order or challan are being added and cellValidated runs
    /// on them, then set back to false.
    /// </summary>
    private bool fromChlnOrdr = false;
    private int searchFromNo = 0;
    private int searchToNo = 0;
    /// <summary>
    /// The default year-1 value means no date filter, since SearchClick filters dates only when the
    /// year is 2001 or later.
    /// </summary>
    private DateTime searchFromDate = new DateTime();
    private DateTime searchToDate = new DateTime();
    /// <summary>
    /// mnthClick takes the year from here to build a month's date range.
    /// </summary>
    private DateTime fyFromDate = DateTime.MinValue;
    /// <summary>
    /// Zero means no book filter in SearchClick.
    /// </summary>
    private Int16 srchBookID = 0;

    #endregion

    #region " PARENT - EVENTS "
    /// <summary>
    /// Runs as async void, so every failure is caught here and shown as a toast with the page
    /// title.
    /// </summary>
    private async void SaveClick()
    {
      try
      {
        loading = true;
        // Errors are keyed by control name and shown as a numbered list when any exist.
        Dictionary<string, string> error = [];
        if ((paging.PageLastStatus != AEDVStatus.Delete))
        {
          #region " Validation "
          if ((!bindRow.TRANS_NO.isEmpty()))
          {
            // Looks for another bill with the same voucher type, book, number and prefix that has
            // a date and is not an opening entry; a non-zero result is treated as a clash.
            int nFind = _db.ExecScaler<int>($"SELECT ID FROM @YEAR.T_SAL_BILL WHERE ID != {bindRow.ID} AND VOU_TYPE = {cVouType.toSql("S")} AND TRANS_DATE IS NOT NULL AND BOOK_ID = {bindRow.BOOK_ID.toSql("N")} AND TRANS_NO = {bindRow.TRANS_NO.toSql("N")} AND ISNULL(TRANS_CHR,'') = ISNULL({bindRow.TRANS_CHR.toSql("C")},'') AND IS_OPEN = 0");
            // Only in Add mode may the user take a new number; if they accept, txt_TRANS_NO_Change
            // runs and the clash is cleared without a second check.
            if ((nFind > 0 && paging.PageLastStatus == AEDVStatus.Add))
            {
              var res = localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO] + "\n" + localizer["Do you want generate new no.?"];
              if (await _js.InvokeAsync<bool>("confirm", res))
              {
                txt_TRANS_NO_Change(null);
                nFind = 0;
              }
            }
            if ((nFind > 0))
            {
              error.Add("txtTRANS_CHR", localizer["{0} {1} already exist!", localizer["Bill No."], bindRow.TRANS_CHR + " " + bindRow.TRANS_NO]);
            }
          }
          // Grid rows with no item, such as the blank row the dialog handlers append, are dropped
          // so they are neither validated nor saved.
          foreach (var obj in detailRows.FindAll(x => (x.ITEM_ID == 0)))
          {
            detailRows.Remove(obj);
          }
          // The validator gets the errors found so far and its result replaces them.
          error = paging.IsValid(error);
          #endregion
        }
        if ((error.Count == 0))
        {
          #region " Set Value "
          if ((paging.PageLastStatus != AEDVStatus.Delete))
          {
            if (bindRow.ID < 1)
              bindRow.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
            // Line numbers are rebuilt in grid order after blank rows are removed, so three rows
            // become 1, 2 and 3.
            Int16 nSrNo = 1;
            foreach (var row in detailRows)
            {
              row.SR_NO = nSrNo++;
              if ((row.SAL_BILL_ID < 1))
                row.SAL_BILL_ID = bindRow.ID;
              // Lines added from dialogs carry negative temporary IDs, which are below 1 and so
              // get real IDs here.
              if ((row.ID < 1))
                row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
            }
            foreach (var row in alRows)
            {
              if ((row.SAL_BILL_ID < 1))
                row.SAL_BILL_ID = bindRow.ID;
              if ((row.ID < 1))
                row.ID = await _db.GetNewIDAsync("", "TRANS_ID", 1);
            }
            // Totals are taken after blank rows are removed, just before the add/less net
            // calculation.
            bindRow.TOT_QTY1 = detailRows.Sum(x => x.QTY1);
            bindRow.TOT_QTY2 = detailRows.Sum(x => x.QTY2);
            bindRow.TOT_QTY3 = detailRows.Sum(x => x.QTY3);
            calcNetAmtWithAddLess();
          }
          #endregion
          // With BASE_BY 2 a line's order detail ID goes to js, otherwise its challan detail ID
          // goes to ch; order detail IDs 11 and 12 give "11,12" once the trailing comma is
          // trimmed.
          string js = "", ch = "";
          foreach (var row in detailRows)
          {
            if ((bindRow.BASE_BY == 2 && row.SAL_ORDR_DET_ID != 0))
            {
              js += (row.SAL_ORDR_DET_ID) + ",";
            }
            else if ((row.SAL_CHLN_DET_ID != 0))
            {
              ch += (row.SAL_CHLN_DET_ID) + ",";
            }
          }
          js = js.TrimEnd(',', ' ');
          ch = ch.TrimEnd(',', ' ');
          #region " DataBase "
          // Stock balance procedure calls: on delete one pair per current line, on update one pair
          // per line as it was loaded (curr_det).
          List<String> oList = [];
          if ((paging.PageLastStatus == AEDVStatus.Delete))
          {
            foreach (var row in detailRows)
            {
              oList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C")}");
              oList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM2_ID}, null, null");
            }
          }
          else if ((paging.PageLastStatus == AEDVStatus.Update))
          {
            foreach (var row in curr_det)
            {
              // The loaded line's item, company and batch are refreshed only if that combination
              // is still in the grid; its second item is refreshed either way.
              if ((detailRows.FindAll(x => (x.ITEM_ID == row.ITEM_ID) && (x.ITEM_COMP_ID == row.ITEM_COMP_ID) && (x.ITEM_BATCH_NO.toString() == row.ITEM_BATCH_NO.toString())).Count > 0))
              {
                oList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM_ID}, {row.ITEM_COMP_ID}, {row.ITEM_BATCH_NO.toSql("C")}");
              }
              oList.Add($"EXEC @YEAR.[UPDATE_ITEM_STK_BAL] {row.ITEM2_ID}, null, null");
            }
          }
          // Set before the SQL is built so the header row always carries this page's voucher type.
          bindRow.VOU_TYPE = cVouType;
          // Everything queued from here is sent by End, which returns an empty string on success
          // or an error message.
          _db.Beging();
          // GetUpdateSql compares the edited rows with the loaded copies (currRow, curr_det,
          // curr_al) under the page status.
          _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL]", paging.PageLastStatus, bindRow, currRow));
          _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL_DET]", paging.PageLastStatus, detailRows, curr_det));
          _db.AddSql(_db.GetUpdateSql("@YEAR.[T_SAL_BILL_DET_AL]", paging.PageLastStatus, alRows, curr_al));
          _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL] {cVouType.toSql("S")}, {bindRow.ID}");
          // If both lists have IDs, only the order lines are updated; saving sets IS_ACTIVE to 0
          // and deleting sets it back to 1.
          if (!js.isEmpty())
          {
            _db.AddSql($"UPDATE @YEAR.T_SAL_ORDR_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({js})");
          }
          else if (!ch.isEmpty())
          {
            _db.AddSql($"UPDATE @YEAR.T_SAL_CHLN_DET SET IS_ACTIVE = {(paging.PageLastStatus == AEDVStatus.Delete ? 1 : 0)} WHERE ID IN ({ch})");
          }
          _db.AddSql($"EXEC @YEAR.[UPDATE_SAL_JRNL_BI] {bindRow.ID}, 0, {cVouType.toSql("S")}");

          // Stock calls are joined with semicolons into one statement, queued after the journal
          // procedures.
          if ((oList.Count > 0))
            _db.AddSql(String.Join(";", oList));
          if (true)
          {
            #region " Save to DB "
            String res = await _db.End();
            #endregion
            #region " Success OR Error "
            if ((res.isEmpty()))
            {
              // A new bill's ID is appended to dataItems so the pager can reach it, then it is
              // printed and the page returns to idle.
              if ((paging.PageLastStatus == AEDVStatus.Add))
              {
                dataItems.Add(bindRow.ID);
                PrintClick();
                detColumns.GetColumn("ITEM_ID").FooterText = "";
                paging.PageStatus = AEDVStatus.Add;
                tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Save Successfully."]);
                paging.PageStatus = AEDVStatus.None;
              }
              else if ((paging.PageLastStatus == AEDVStatus.Delete && dataItems.Contains(bindRow.ID)))
              {
                dataItems.Remove(bindRow.ID);
                paging.PageStatus = AEDVStatus.None;
                tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Delete Successfully."]);
              }
              else
              {
                paging.PageStatus = AEDVStatus.None;
                tSrv.ShowSuccess(title + " " + localizer["No."] + " \n" + bindRow.TRANS_NO + " " + localizer["Entry Save Successfully."]);
              }
            }
            else
            {
              tSrv.ShowError(res);
            }
            #endregion
          }
          #endregion
        }
        else
        {
          // Two errors give "1. first" and "2. second", each on its own line.
          int x = 1;
          string msg = "";
          foreach (KeyValuePair<string, string> item in error)
          {
            msg += string.Empty + x++ + ". " + item.Value + Environment.NewLine;
          }
          tSrv.ShowError(msg);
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
    private void DeleteClick()
    {
    }
    /// <summary>
    /// After a cancelled add, the last ID in dataItems is reloaded; after a cancelled update, the
    /// loaded values are copied back into bindRow to undo the edits.
    /// </summary>
    private void CancelClick()
    {
      if ((paging.PageLastStatus == AEDVStatus.Add))
      {
        if ((dataItems.Count > 0))
        {
          // A first element of 0 with a third element makes PageChange load that ID directly.
          PageChange(new int[] { 0, 0, dataItems[dataItems.Count - 1] });
        }
      }
      else if ((paging.PageStatus == AEDVStatus.Update))
      {
        _db.CopyClassValue(bindRow, currRow);
      }
      paging.PageStatus = AEDVStatus.None;
      StateHasChanged();
    }
    /// <summary>
    /// On first opening with no results and no start date, fills the range from the stored S_DATE
    /// value through today.
    /// </summary>
    private async void onSearchClick()
    {
      if (searchViewRows.Count < 1 && searchFromDate.Year < 2001)
      {
        String SDATE = await swfBlazor.Common.GetValue("S_DATE", _js, "");
        searchFromDate = SDATE.toDateTime();
        searchToDate = DateTime.Now;
        StateHasChanged();
      }
    }
    /// <summary>
    /// Each filter is appended to a base clause that keeps only this voucher type and excludes
    /// opening entries.
    /// </summary>
    private async void SearchClick()
    {
      loading = true;
      StateHasChanged();
      String sSql = " AND S.VOU_TYPE = " + cVouType.toSql("S");

      if (!searchChr.isEmpty())
      {
        sSql += " AND ISNULL(S.TRANS_CHR,'') = " + searchChr.toSql("C");
      }
      if (searchFromNo > 0)
      {
        // The number range applies only when the start number is above 0; the end number is used
        // as given.
        sSql += $" AND S.TRANS_NO BETWEEN {searchFromNo} AND {searchToNo}";
      }
      if (!srchMnth.isEmpty())
      {
        sSql += " AND MONTH(S.TRANS_DATE) = " + srchMnth.toInteger();
      }
      if (srchBookID > 0)
      {
        sSql += " AND S.BOOK_ID = " + (srchBookID);
      }
      if (searchFromDate.Year >= 2001)
      {
        sSql += " AND S.TRANS_DATE BETWEEN " + (searchFromDate).toSql("D") + " AND " + (searchToDate).toSql("D");
      }
      String sql = "SELECT S.[ID], S.[TRANS_DATE], S.[TRANS_CHR], S.[TRANS_NO], S.[SALE_REF_NO], S.[DUE_DAYS], S.[TOT_QTY1], S.[TOT_QTY2], S.[TOT_QTY3],  S.[AVG_RATE], S.[TOT_NET_AMT], " +
                       "B.ACC_NAME BOOK_NAME, " +
                       "ISNULL(ISNULL(RTRIM(MBR.CODE_NO) + '-','') + M.ACC_NAME, ISNULL(RTRIM(C.ACC_CODE) + '-','') + C.ACC_NAME) AS CUSTOMER_NAME, " +
                       "S.[BOOK_ID], S.[CUSTOMER_ID] " +
                       " FROM @YEAR.T_SAL_BILL As S" +
                       " LEFT JOIN @YEAR.M_ACCOUNT As B ON S.[BOOK_ID] = B.[ID] " +
                       " LEFT JOIN @YEAR.M_ACCOUNT As C ON S.[CUSTOMER_ID] = C.[ID] " +
                       " LEFT JOIN @YEAR.M_ACCOUNT As M ON S.[DELIVERY_ID] = M.[ID] " +
                       " LEFT JOIN @YEAR.M_MEMBER As MBR ON S.[DELIVERY_ID] = MBR.[ID] " +
                       " WHERE S.IS_OPEN = 0 " + sSql;
      searchViewRows = await _db.GetDataAsync<T_SAL_BILL>(sql);
      loading = false;
      StateHasChanged();
    }

    /// <summary>
    /// Months 1 to 3 fall in the year after fyFromDate's year; with that year Y, month 2 gives
    /// Y+1/2/01 through the last day of February, while month 5 stays in Y.
    /// </summary>
    private void mnthClick(String mnth)
    {
      srchMnth = mnth;
      int nYear = 0;
      if ((srchMnth.toInteger() < 4))
        nYear = 1;
      searchFromDate = ((fyFromDate.Year + nYear).ToString() + "/" + srchMnth + "/01").toDateTime();
      searchToDate = searchFromDate.AddMonths(1).AddDays(-1);
      SearchClick();
    }
    /// <summary>
    /// Resetting the dates to year 1 turns off the date filter; the prefix and book filters are
    /// kept.
    /// </summary>
    private void SearchClearClick()
    {
      srchMnth = "";
      searchFromNo = searchToNo = 0;
      searchFromDate = searchToDate = "0001/01/01".toDateTime();
    }
    /// <summary>
    /// The picked bill's ID is added to dataItems if absent, so paging can return to it.
    /// </summary>
    private void onSearchRowClick(sRowEventArg e)
    {
      if ((!(e.Row is T_SAL_BILL row)))
        return;
      if ((!dataItems.Contains(row.ID)))
        dataItems.Add(row.ID);
      PageChange(new int[] { 0, 0, row.ID });
    }

    /// <summary>
    /// aPage[0] is a 1-based position in dataItems; when it is 0 and a third element exists, that
    /// element is the bill ID. Nothing loads while dataItems is empty.
    /// </summary>
    private async void PageChange(int[] aPage)
    {
      if ((dataItems == null || dataItems.Count < 1))
      {
        return;
      }
      int nId = 0;
      if ((aPage[0] == 0 && aPage.Length > 2))
      {
        nId = aPage[2];
      }
      else
      {
        nId = dataItems[aPage[0] - 1];
      }
      var sql = $"SELECT * FROM @YEAR.T_SAL_BILL WHERE ID = {nId}";
      List<T_SAL_BILL> aRows = await _db.GetDataAsync<T_SAL_BILL>(sql);
      sql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET WHERE SAL_BILL_ID = {nId}";
      detailRows = await _db.GetDataAsync<T_SAL_BILL_DET>(sql);
      sql = $"SELECT * FROM @YEAR.T_SAL_BILL_DET_AL WHERE SAL_BILL_ID = {nId}";
      alRows = await _db.GetDataAsync<T_SAL_BILL_DET_AL>(sql);
      // If no header row comes back, bindRow is filled from a new empty bill instead.
      if (aRows != null && aRows.Count > 0)
        _db.CopyClassValue(bindRow, aRows[0]);
      else
        _db.CopyClassValue(bindRow, new T_SAL_BILL());
      dueDaysChanged();
      StateHasChanged();
    }

    #endregion
    #region " AddItem - EVENTS "
    private void onModelClose(sEventArgs e)
    {
      fromChlnOrdr = false;
      showOrderList = false;
      StateHasChanged();
    }
    /// <summary>
    /// e.Value holds the picked IDs as strings, matched against orderList by the text of each row's
    /// ID.
    /// </summary>
    private void onOkClicked(sEventArgs e)
    {
      var Ids = e.Value as List<string>;
      List<T_ORDR_DET_VIEW> selRows = orderList.FindAll(x => (((Ids.Contains(x.ID.ToString())))));
      foreach (var obj in detailRows.FindAll(x => (x.ITEM_ID == 0)))
      {
        detailRows.Remove(obj);
      }
      fromChlnOrdr = true;
      // Temporary IDs count down from minus the row count plus one: with two rows left, new lines
      // get -3, -4 and so on, so they never match a saved ID.
      int nID = (detailRows.Count + 1) * -1;
      foreach (var row in selRows)
      {
        T_SAL_BILL_DET det = new T_SAL_BILL_DET();
        det.ID = nID--;
        det.SR_NO = (Int16)(detailRows.Count + 1);
        det.SAL_ORDR_DET_ID = row.ID;
        det.SAL_ORDR_ID = row.ORDER_ID;
        det.SAL_ORDR_NO = row.ORDER_NO;
        det.ITEM_GRP_ID = row.ITEM_GRP_ID;
        det.ITEM_ID = row.ITEM_ID;
        det.RATE_ON = row.RATE_ON;
        det.QTY1 = row.QTY1;
        det.QTY2 = row.QTY2;
        det.QTY3 = row.QTY3;
        det.RATE = row.RATE;
        det.AMOUNT = row.AMOUNT;
        det.ADD_PER = row.ADD_PER;
        det.ADD_AMT = row.ADD_AMT;
        det.LESS_PER = row.LESS_PER;
        det.LESS_AMT = row.LESS_AMT;
        det.TAX1_PER = row.TAX1_PER;
        det.TAX1_AMT = row.TAX1_AMT;
        det.TAX2_PER = row.TAX2_PER;
        det.TAX2_AMT = row.TAX2_AMT;
        det.TAX3_PER = row.TAX3_PER;
        det.TAX3_AMT = row.TAX3_AMT;
        det.TAX4_PER = row.TAX4_PER;
        det.TAX4_AMT = row.TAX4_AMT;
        det.TAX5_PER = row.TAX5_PER;
        det.TAX5_AMT = row.TAX5_AMT;
        det.NET_AMOUNT = row.NET_AMOUNT;
        det.ITEM_BATCH_NO = row.ITEM_BATCH_NO;
        det.ITEM_SERIAL_NO = row.ITEM_SERIAL_NO;
        det.MFG_DATE = row.MFG_DATE;
        det.EXP_DATE = row.EXP_DATE;
        det.ITEM_COMP_ID = row.ITEM_COMP_ID;
        detailRows.Add(det);
        var e1 = new sColumnEventArg
        {
          Column = detColumns.GetColumn("ITEM_ID"),
          Row = det
        };
        // cellValidated runs on the item column for each new line while fromChlnOrdr is true.
        cellValidated(e1);
      }
      // A blank row is added at the end for further typing; SaveClick drops it.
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
    /// Works like onOkClicked but links the line to the challan and also copies ITEM2_ID, which the
    /// order version does not.
    /// </summary>
    private void onChallanOkClicked(sEventArgs e)
    {
      var Ids = e.Value as List<string>;
      List<T_CHLN_DET_VIEW> selRows = challanList.FindAll(x => (((Ids.Contains(x.ID.ToString())))));
      foreach (var obj in detailRows.FindAll(x => (x.ITEM_ID == 0)))
      {
        detailRows.Remove(obj);
      }
      fromChlnOrdr = true;
      int nID = (detailRows.Count + 1) * -1;
      foreach (var row in selRows)
      {
        T_SAL_BILL_DET det = new T_SAL_BILL_DET();
        det.ID = nID--;
        det.SR_NO = (Int16)(detailRows.Count + 1);
        det.SAL_CHLN_DET_ID = row.ID;
        det.SAL_CHLN_ID = row.CHALLAN_ID;
        det.SAL_CHLN_NO = row.CHALLAN_NO;
        det.ITEM_GRP_ID = row.ITEM_GRP_ID;
        det.ITEM2_ID = row.ITEM2_ID;
        det.ITEM_ID = row.ITEM_ID;
        det.RATE_ON = row.RATE_ON;
        det.QTY1 = row.QTY1;
        det.QTY2 = row.QTY2;
        det.QTY3 = row.QTY3;
        det.RATE = row.RATE;
        det.AMOUNT = row.AMOUNT;
        det.ADD_PER = row.ADD_PER;
        det.ADD_AMT = row.ADD_AMT;
        det.LESS_PER = row.LESS_PER;
        det.LESS_AMT = row.LESS_AMT;
        det.TAX1_PER = row.TAX1_PER;
        det.TAX1_AMT = row.TAX1_AMT;
        det.TAX2_PER = row.TAX2_PER;
        det.TAX2_AMT = row.TAX2_AMT;
        det.TAX3_PER = row.TAX3_PER;
        det.TAX3_AMT = row.TAX3_AMT;
        det.TAX4_PER = row.TAX4_PER;
        det.TAX4_AMT = row.TAX4_AMT;
        det.TAX5_PER = row.TAX5_PER;
        det.TAX5_AMT = row.TAX5_AMT;
        det.NET_AMOUNT = row.NET_AMOUNT;
        det.ITEM_BATCH_NO = row.ITEM_BATCH_NO;
        det.ITEM_SERIAL_NO = row.ITEM_SERIAL_NO;
        det.MFG_DATE = row.MFG_DATE;
        det.EXP_DATE = row.EXP_DATE;
        det.ITEM_COMP_ID = row.ITEM_COMP_ID;
        detailRows.Add(det);
        var e1 = new sColumnEventArg
        {
          Column = detColumns.GetColumn("ITEM_ID"),
          Row = det
        };
        cellValidated(e1);
      }
      detailRows.Add(new T_SAL_BILL_DET());
      fromChlnOrdr = false;
      showChallanList = false;
      StateHasChanged();
    }
    #endregion

    /// <summary>
    /// Empties the page's lists when the component is disposed; GC.SuppressFinalize skips any
    /// finalizer for this object.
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
  }
}
