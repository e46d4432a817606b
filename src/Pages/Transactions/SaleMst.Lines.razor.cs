/*
 * Handles the line editing and printing side of the sale bill page: it prints the bills chosen by
 * a list or a range, reacts to pay type and base type changes, and recomputes each detail line and
 * the bill totals as grid cells are validated. A cell edit goes through cellValidated, which fills
 * item defaults and batch data and then calls setTotalValue. setTotalValue works out the line
 * amount, add, less and five taxes, then calls calcNetAmtWithAddLess, which sums every line into
 * bindRow and applies the add/less rows and the round off. The shared state is bindRow for the
 * header, detailRows for the lines and alRows for the add/less rows, and the autoCalcTax and
 * autoAmtRound flags decide whether stored amounts are recomputed.
 */
using valbemexAccount.Model;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using zenlaFen.Prints;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Data;
using System.Linq;

namespace zenlaFen.Pages.Transactions
{
    public partial class SaleMst
    {
        /// <summary>
        /// Builds one T-SQL batch that joins the IDs of the matching bills into a single comma
        /// string, filtered by print character, book and voucher type, then by either the typed
        /// list of trans numbers or the from/to range, and hands that string to the bill print.
        /// </summary>
        private async void PrintStart(byte nPrintType = 1)
        {
            // @X gains "id," for each row found, so three bills give "7,8,9," before the trailing
            // comma is trimmed after the query.
            string cScrpt = "DECLARE @X VARCHAR(MAX) = ''; " +
                "SELECT @X += RTRIM(S.ID) + ',' " +
                $" FROM @YEAR.{nameof(T_SAL_BILL)} S " +
                " WHERE ISNULL(S.TRANS_CHR,'') = " + cPrintChr.toSql("C", false) + " " +
                $" AND S.BOOK_ID = {printBookID} AND S.VOU_TYPE = {cVouType.toSql("S")} ";

            if (cPrintTrans.Length > 0)
            {
                // Entries that are not integers are dropped, and DefaultIfEmpty gives "0" so the
                // IN list is never empty; "12, 15,abc" becomes IN (12,15).
                var transNos = cPrintTrans.Split(',').Select(x => x.Trim()).Where(x => int.TryParse(x, out _)).DefaultIfEmpty("0");
                cScrpt += $" AND S.TRANS_NO IN ({string.Join(",", transNos)});";
            }
            else cScrpt += $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};";
            // The last SELECT returns the built string as the single scalar value that ExecScaler
            // reads.
            cScrpt += " SELECT @X;";

            // The trailing comma is trimmed, so "101,102," is passed on as "101,102".
            string cIds = _db.ExecScaler<string>(cScrpt, null!, CommandType.Text).TrimEnd(',');
            if (!cIds.isEmpty())
            {
                // The selected book must be in bookList, because its TAX_TYPE is read without a
                // null check.
                var pSales = bookList.FirstOrDefault(x => x.ID == printBookID)!;
                var prints = new INVPrints(_db, _js);
                var suc = await prints.SaleBillPrint(cIds, paging!.PageName, printBookID, pSales.TAX_TYPE, nPrintType, noOfCopy);

                // The success message shows the trans number of the bill on screen, not the
                // printed range.
                if (suc) tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Print Successfully."]}");
                else tSrv.ShowInfo(localizer["Settings Not Found!"]);
                // The print flag is cleared and the page redrawn only when IDs were found; on no
                // data the flag keeps its value.
                print = false;
                StateHasChanged();
            }
            else tSrv.ShowInfo(localizer["Data Not Found!"]);
        }

        /// <summary>
        /// Only the argument is checked for null; the pay type itself is read from
        /// bindRow.PAY_TYPE.
        /// </summary>
        private void payTypeChanged(object row)
        {
            if (row == null) return;

            // Outside Add or undecided mode the full party list is restored and the customer is left as
            // it is. Only in Add or undecided mode is the list filtered by pay type and the customer reset.
            if (paging!.PageStatus != AEDVStatus.Add && paging!.PageStatus != AEDVStatus.Indifinate)
            {
                // Comparing counts detects a filtered list cheaply, and the full list is put back
                // and redrawn only then.
                if (partyList.Count != allPartyList.Count)
                {
                    partyList = allPartyList;
                    StateHasChanged();
                }
                return;
            }

            // The pay type must exist in payTypeList; parties are kept when their comma-split
            // ACC_TYPE_IDs contain its NUM_VALUE, so for value 3 "1,3" matches but "13" does not.
            var pty = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE)!;
            partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs.Split(',').Contains(pty.NUM_VALUE.toString()));
            //party list change akare, customer id set akare
            bindRow.CUSTOMER_ID = 0;
            //pay_type == cash hole, party setting theke cash_acc_id return korbe,           
            //pay_type == bank hole, party setting theke bank_acc_id return korbe,           
            if (bindRow.PAY_TYPE == 1) //cash
            {
                // The configured account ID is cast to short and used as the customer; with no
                // setting, the first party of the filtered list is taken.
                var pCash = appSetting.Find(x => x.NAME == "CASH_ACC_ID");
                if (pCash is not null) bindRow.CUSTOMER_ID = (short)pCash.VALUE.toInteger();
                else if (partyList.Count > 0) bindRow.CUSTOMER_ID = partyList[0].ID;
            }
            else if (bindRow.PAY_TYPE == 2) //bank
            {
                var pBank = appSetting.Find(x => x.NAME == "BANK_ACC_ID");
                if (pBank is not null) bindRow.CUSTOMER_ID = (short)pBank.VALUE.toInteger();
                else if (partyList.Count > 0) bindRow.CUSTOMER_ID = partyList[0].ID;
            }
            else //bank card/bkash/nagad
            {
                // Other pay types use the setting whose FROM_VAL equals the book ID and take its
                // TO_VAL; with no match there is no fallback and the customer stays 0.
                var pOther = appSetting.Find(x => x.FROM_VAL.toString().Equals(bindRow.BOOK_ID.toString()));
                if (pOther is not null) bindRow.CUSTOMER_ID = (short)pOther.TO_VAL.toInteger();
            }
            StateHasChanged();
        }

        /// <summary>
        /// The argument is not used; visibility follows bindRow.BASE_BY, so a new bill (1) hides
        /// both the order and the challan columns.
        /// </summary>
        private void baseTypeChanged(byte val)
        {
            //BILL New = 1, BILL AginstOrder = 2, BILL AginstChallan = 3
            detColumns.GetColumn("SAL_ORDR_NO").Visible = bindRow.BASE_BY == 2;
            detColumns.GetColumn("SAL_CHLN_NO").Visible = bindRow.BASE_BY == 3;
            StateHasChanged();
        }

        /// <summary>
        /// For the order or challan column, this loads the pending lines for the book and customer,
        /// drops those already linked to a detail row and opens the matching pick list.
        /// </summary>
        private async void cellButtonClick(sColumnEventArg e)
        {
            if (e.Column.Name.Equals(nameof(T_SAL_BILL_DET.SAL_ORDR_NO)))
            {
                orderList = await _dbInvtLst.GetSalOrderDet(bindRow.BOOK_ID, bindRow.CUSTOMER_ID);
                var usedInvDetIds = detailRows.Select(x => x.SAL_ORDR_DET_ID).ToArray();
                var usedlessOrdr = orderList.Where(x => !usedInvDetIds.Contains(x.ID)).ToArray();
                // The filtered lines are copied with ToArray before Clear, because the lazy Where
                // would otherwise read the list being emptied; the list is then refilled in place.
                orderList.Clear();
                orderList.AddRange(usedlessOrdr);

                modelTitle = e.Column.Caption;
                if (e.RealEventArg != null)
                {
                    // The popup opens 83 pixels above the click's screen Y; a click at ScreenY 50
                    // gives -33, so 300 is used, and a non-mouse event keeps the previous top
                    // unless it is below 1.
                    if (e.RealEventArg is MouseEventArgs evnt) listTop = (int)(evnt.ScreenY - 83);
                    if (listTop < 1) listTop = 300;
                }
                showOrderList = true;
                StateHasChanged();
            }
            else if (e.Column.Name.Equals(nameof(T_SAL_BILL_DET.SAL_CHLN_NO)))
            {
                // Same steps as for orders, with linked lines matched on SAL_CHLN_DET_ID.
                challanList = await _dbInvtLst.GetSalChallanDet(bindRow.BOOK_ID, bindRow.CUSTOMER_ID);
                var usedInvDetIds = detailRows.Select(x => x.SAL_CHLN_DET_ID).ToArray();
                var usedlessChln = challanList.Where(x => !usedInvDetIds.Contains(x.ID)).ToArray();
                challanList.Clear();
                challanList.AddRange(usedlessChln);

                modelTitle = e.Column.Caption;
                if (e.RealEventArg != null)
                {
                    if (e.RealEventArg is MouseEventArgs evnt) listTop = (int)(evnt.ScreenY - 83);
                    if (listTop < 1) listTop = 300;
                }
                showChallanList = true;
                StateHasChanged();
            }
        }

        private async void cellValidated(sColumnEventArg e)
        {
            var row = e.Row as T_SAL_BILL_DET;
            if (row == null) return;

            switch (e.Column.Name)
            {
                case nameof(T_SAL_BILL_DET.ITEM_GRP_ID):
                    // A group above 0 limits the items to that group; otherwise items whose group
                    // differs from the row's value are kept, and the ITEM_ID column gets the new
                    // list.
                    if (row.ITEM_GRP_ID > 0) itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                    else itemList = allItemList.FindAll(x => x.GROUP_ID != row.ITEM_GRP_ID);
                    detColumns.GetColumn("ITEM_ID").DataSource = itemList;
                    break;
                case nameof(T_SAL_BILL_DET.ITEM_ID):
                case nameof(T_SAL_BILL_DET.ITEM2_ID):
                    if (row.RATE_ON < 1) row.RATE_ON = 1; //tender ok korar por rate on 0 jate na hoy
                    // A second item takes priority and is looked up in item2List; otherwise the
                    // item must be in the current, possibly group-filtered itemList.
                    var pItem = row.ITEM2_ID > 0 ? item2List.Find(x => x.ID == row.ITEM2_ID) : itemList.Find(x => x.ID == row.ITEM_ID);
                    if (pItem != null)
                    {
                        // The previous item's amounts go, so a percent the new item lacks leaves none.
                        row.LESS_AMT = row.ADD_AMT = row.TAX1_AMT = row.TAX2_AMT = row.TAX3_AMT = row.TAX4_AMT = row.TAX5_AMT = 0;
                        // The group is filled from the item only while the row has none, so a
                        // chosen group is kept.
                        if (row.ITEM_GRP_ID < 1) row.ITEM_GRP_ID = pItem.GROUP_ID;
                        // A line picked from an order or a challan keeps its rate.
                        if (!fromChlnOrdr && row.RATE != pItem.SALE_RATE) row.RATE = pItem.SALE_RATE;
                        // When the item is found, this replaces the RATE_ON of 1 set above with
                        // the item's unit.
                        row.RATE_ON = pItem.UNIT_ID;
                        // A bill against a challan (3) copies every percent from the item; other
                        // bills choose per item between tax3 and tax1/tax2, depending on
                        // equalState.
                        if (bindRow.BASE_BY == 3)
                        {
                            row.TAX1_PER = pItem.TAX1_PER;
                            row.TAX2_PER = pItem.TAX2_PER;
                            row.TAX3_PER = pItem.TAX3_PER;
                            row.TAX4_PER = pItem.TAX4_PER;
                            row.TAX5_PER = pItem.TAX5_PER;
                            row.LESS_PER = pItem.LESS_PER;
                            row.ADD_PER = pItem.ADD_PER;
                        }
                        else
                        {
                            row.TAX1_PER = 0;
                            row.TAX2_PER = 0;
                            row.TAX3_PER = 0;
                            if (!equalState && pItem.TAX3_PER > 0) row.TAX3_PER = pItem.TAX3_PER;
                            else { row.TAX1_PER = pItem.TAX1_PER; row.TAX2_PER = pItem.TAX2_PER; }

                            //item tax3_per only pabe, tax1,2 pabena
                            //else tax1,2 pabe, tax3 pabena
                            row.TAX4_PER = pItem.TAX4_PER;
                            row.TAX5_PER = pItem.TAX5_PER;
                            row.LESS_PER = pItem.LESS_PER;
                            row.ADD_PER = pItem.ADD_PER;
                        }
                    }

                    // Batches are always loaded for ITEM_ID and replace the previous list; one
                    // batch fills the row at once, while several are left for the user to pick in
                    // ITEM_BATCH_NO.
                    var bList = await _dbInvtLst.GetItemBatchList(row.ITEM_ID);
                    itemBatchList.Clear();
                    if (bList.Count > 0) itemBatchList.AddRange(bList);
                    if (itemBatchList.Count == 1) //only one batch/serial
                    {
                        row.ITEM_BATCH_NO = itemBatchList[0].ITEM_BATCH_NO;
                        row.MFG_DATE = itemBatchList[0].MFG_DATE;
                        row.EXP_DATE = itemBatchList[0].EXP_DATE;
                        row.ITEM_SERIAL_NO = itemBatchList[0].ITEM_SERIAL_NO;
                        row.ITEM_COMP_ID = itemBatchList[0].ITEM_COMP_ID;
                    }
                    // Totals are recomputed before the stock lookup; showItemStock is not awaited,
                    // so its footer text arrives later.
                    setTotalValue(row);
                    showItemStock(row.ITEM_ID, row.ITEM2_ID);
                    break;
                case nameof(T_SAL_BILL_DET.ITEM_BATCH_NO):
                    // Details are copied only when exactly one batch matches; several entries with
                    // the same batch number leave the row as typed.
                    var xItems = itemBatchList.FindAll(x => x.ITEM_BATCH_NO == row.ITEM_BATCH_NO);
                    if (xItems.Count == 1) //select item batch
                    {
                        row.ITEM_BATCH_NO = xItems[0].ITEM_BATCH_NO;
                        row.MFG_DATE = xItems[0].MFG_DATE;
                        row.EXP_DATE = xItems[0].EXP_DATE;
                        row.ITEM_SERIAL_NO = xItems[0].ITEM_SERIAL_NO;
                        row.ITEM_COMP_ID = xItems[0].ITEM_COMP_ID;
                    }
                    showItemStock(row.ITEM_ID, row.ITEM2_ID, row.ITEM_BATCH_NO);
                    break;
                case nameof(T_SAL_BILL_DET.RATE_ON):
                case nameof(T_SAL_BILL_DET.ADD_PER):
                case nameof(T_SAL_BILL_DET.ADD_AMT):
                case nameof(T_SAL_BILL_DET.LESS_PER):
                case nameof(T_SAL_BILL_DET.LESS_AMT):
                case nameof(T_SAL_BILL_DET.TAX1_PER):
                case nameof(T_SAL_BILL_DET.TAX1_AMT):
                case nameof(T_SAL_BILL_DET.TAX2_PER):
                case nameof(T_SAL_BILL_DET.TAX2_AMT):
                case nameof(T_SAL_BILL_DET.TAX3_PER):
                case nameof(T_SAL_BILL_DET.TAX3_AMT):
                case nameof(T_SAL_BILL_DET.TAX4_PER):
                case nameof(T_SAL_BILL_DET.TAX4_AMT):
                case nameof(T_SAL_BILL_DET.TAX5_PER):
                case nameof(T_SAL_BILL_DET.TAX5_AMT):
                case nameof(T_SAL_BILL_DET.RATE):
                case nameof(T_SAL_BILL_DET.QTY1):
                case nameof(T_SAL_BILL_DET.QTY2):
                case nameof(T_SAL_BILL_DET.QTY3):
                    //auto calculate QTY2
                    if (row.ITEM2_ID > 0 && row.QTY2 == 0) //item2 select korle ei code a ashbe.
                    {
                        var pItem2 = item2List.Find(x => x.ID == row.ITEM2_ID);
                        if (pItem2 != null) row.QTY2 = row.QTY1 * pItem2.AUTO_QTY2;
                    }
                    setTotalValue(row);
                    break;
            }
            StateHasChanged();
        }

        /// <summary>
        /// An edit to the Round Off row only shows a notice and the totals are still recomputed;
        /// with auto round on, its amount is then overwritten.
        /// </summary>
        private async void addLessCellValidated(sColumnEventArg e)
        {
            switch (e.Column.Name)
            {
                case nameof(T_SAL_BILL_DET_AL.AL_TYPE):
                case nameof(T_SAL_BILL_DET_AL.AL_PER):
                case nameof(T_SAL_BILL_DET_AL.AL_AMT):
                    var caption = ((T_SAL_BILL_DET_AL)e.Row).AL_CAPTION;
                    // A caption of exactly "Round Off" gives the notice even when auto round is
                    // off.
                    if ((autoAmtRound && caption.equals(localizer["Round Off"])) || caption.equals("Round Off"))
                    {
                        tSrv.ShowInfo("Auto Round On, We cannot change!");
                    }
                    calcNetAmtWithAddLess();
                    break;
            }
        }

        /// <summary>
        /// The quantity is chosen by the unit type of RATE_ON (QTY2, QTY3 or QTY1) and divided by
        /// P_UNIT_QTY when above 1; QTY1 24, P_UNIT_QTY 12 and RATE 50 give 100, and with no unit
        /// found it is QTY1 times RATE.
        /// </summary>
        private void setTotalValue(T_SAL_BILL_DET row)
        {
            var pUom = uomList.Find(x => x.ID == row.RATE_ON);
            if (pUom != null)
            {
                if (pUom.U_TYPE_ID == 2) row.AMOUNT = Math.Round((row.QTY2 / (pUom.P_UNIT_QTY > 1 ? pUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
                else if (pUom.U_TYPE_ID == 3) row.AMOUNT = Math.Round((row.QTY3 / (pUom.P_UNIT_QTY > 1 ? pUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
                else row.AMOUNT = Math.Round((row.QTY1 / (pUom.P_UNIT_QTY > 1 ? pUom.P_UNIT_QTY : 1)) * row.RATE, 2, MidpointRounding.AwayFromZero);
            }
            else row.AMOUNT = Math.Round(row.QTY1 * row.RATE, 2, MidpointRounding.AwayFromZero);

            // A percent amount is recomputed when auto tax is on or the amount is still 0, so with
            // auto tax off a typed amount wins; LESS_PER 10 on 100 gives 10.
            if (row.LESS_PER != 0 & (autoCalcTax || row.LESS_AMT == 0)) row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);
            if (row.ADD_PER != 0 & (autoCalcTax || row.ADD_AMT == 0)) row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT) / 100, 2, MidpointRounding.AwayFromZero);
            // Taxes apply to the amount after the line add and less; 100 + 0 - 10 = 90, and
            // TAX1_PER 5 gives 4.50, for a NET_AMOUNT of 94.50.
            var pAmt = (row.AMOUNT + row.ADD_AMT - row.LESS_AMT); //tax,disc calculation

            if (row.TAX1_PER != 0 & (autoCalcTax || row.TAX1_AMT == 0)) row.TAX1_AMT = Math.Round((row.TAX1_PER * pAmt) / 100, 2, MidpointRounding.AwayFromZero);
            if (row.TAX2_PER != 0 & (autoCalcTax || row.TAX2_AMT == 0)) row.TAX2_AMT = Math.Round((row.TAX2_PER * pAmt) / 100, 2, MidpointRounding.AwayFromZero);
            if (row.TAX3_PER != 0 & (autoCalcTax || row.TAX3_AMT == 0)) row.TAX3_AMT = Math.Round((row.TAX3_PER * pAmt) / 100, 2, MidpointRounding.AwayFromZero);
            if (row.TAX4_PER != 0 & (autoCalcTax || row.TAX4_AMT == 0)) row.TAX4_AMT = Math.Round((row.TAX4_PER * pAmt) / 100, 2, MidpointRounding.AwayFromZero);
            if (row.TAX5_PER != 0 & (autoCalcTax || row.TAX5_AMT == 0)) row.TAX5_AMT = Math.Round((row.TAX5_PER * pAmt) / 100, 2, MidpointRounding.AwayFromZero);

            //get net amount
            row.NET_AMOUNT = pAmt + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
            // Each line change re-sums the whole bill, so the header totals always follow
            // detailRows.
            calcNetAmtWithAddLess();
            StateHasChanged();
        }

        private void calcNetAmtWithAddLess()
        {
            decimal addLess = 0;
            // With auto round on, the Round Off row is skipped here so its own amount is never
            // counted into the sum it is meant to round; a Round Off typed with auto round off
            // counts as entered.
            foreach (var item in alRows)
            {
                if (autoAmtRound && item.AL_CAPTION.equals(localizer["Round Off"])) continue;
                if (autoAmtRound && item.AL_CAPTION.equals("Round Off")) continue;

                // A percent row takes its percent of the current line amount total, unless auto
                // tax is off and it already has an amount, so a typed amount wins over the percent.
                if (item.AL_PER != 0 && (autoCalcTax || item.AL_AMT == 0))
                {
                    // Only rows based on TOT_AMT, or with no base field, are recomputed, using the
                    // sum of line AMOUNT before line add, less and tax; rows with other bases keep
                    // their entered amount.
                    if (item.AL_BASE_FIELD.isEmpty() || item.AL_BASE_FIELD == nameof(T_SAL_BILL.TOT_AMT))
                        item.AL_AMT = Math.Round((detailRows.Sum(x => x.AMOUNT) * item.AL_PER) / 100, 2, MidpointRounding.AwayFromZero);
                }
                // A type of '-' subtracts and any other type adds.
                addLess += item.AL_TYPE == '-' ? -item.AL_AMT : item.AL_AMT;
            }

            bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
            bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
            bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
            bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
            bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
            bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
            bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
            bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
            // The net is the sum of the line nets plus the add/less rows, before rounding.
            bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + addLess;

            var pRoundoff =
                    alRows.Find(x => x.AL_CAPTION.equals(localizer["Round Off"]) || x.AL_CAPTION.equals("Round Off"));
            if (pRoundoff != null)
            {
                // The round off is recomputed when auto round is on or its amount is still 0;
                // 1234.60 gives diff -0.40, so the row becomes '+' 0.40 and the net 1235, while
                // 1234.40 becomes '-' 0.40 and 1234.
                if ((autoAmtRound || pRoundoff.AL_AMT == 0))
                {
                    var diff = bindRow.TOT_NET_AMT - Math.Round(bindRow.TOT_NET_AMT, 0, MidpointRounding.AwayFromZero);
                    pRoundoff.AL_TYPE = diff < 0 ? '+' : '-';
                    pRoundoff.AL_AMT = Math.Abs(diff);
                    bindRow.TOT_NET_AMT -= diff;
                }
            }
            StateHasChanged();
        }

        //show item stock
        private async void showItemStock(int itemID, int item2ID, string batchNo = "")
        {
            // With a second-item list, the ITEM_ID footer shows BAL_QTY2 of the item and the
            // ITEM2_ID footer shows BAL_QTY1 of the second item, and the batch is ignored;
            // otherwise BAL_QTY1, or BAL_QTY2 when that is null, is read, filtered by batch when
            // one is given.
            string cBatch = "";
            if (item2List.Count > 0) //caton
            {
                var stk = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY2 FROM @YEAR.{nameof(M_ITEM_STK_DET)} WHERE ITEM_ID = {itemID}", null!, CommandType.Text);
                detColumns.GetColumn("ITEM_ID").FooterText = $"  >>  {localizer["Stock"]} : {stk.toString()}";
                var stk2 = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY1 FROM @YEAR.{nameof(M_ITEM_STK_DET)} WHERE ITEM_ID = {item2ID}", null!, CommandType.Text);
                detColumns.GetColumn("ITEM2_ID").FooterText = $"  >>  {localizer["Stock"]} : {stk2.toString()}";
            }
            else
            {
                if (!batchNo.isEmpty()) cBatch = "AND ITEM_BATCH_NO = " + batchNo.toSql("C", true);
                var stk = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.{nameof(M_ITEM_STK_DET)} WHERE ITEM_ID = {itemID} {cBatch}", null!, CommandType.Text);
                detColumns.GetColumn("ITEM_ID").FooterText = $"  >>  {localizer["Stock"]} : {stk.toString()}";
            }
            // The footers are set after the awaited queries, so a redraw is needed for them to
            // show.
            StateHasChanged();
        }
    }
}
