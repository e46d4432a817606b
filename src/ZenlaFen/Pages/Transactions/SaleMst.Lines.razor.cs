/*
 * Prints sale bills and keeps a sale entry page's detail grid and bill totals current while the
 * user edits. PrintStart collects matching bill IDs with one SQL batch and hands them to
 * INVPrints. A validated grid cell goes to cellValidated, which fills item defaults, calls
 * setTotalValue for the line, and that calls calcNetAmtWithAddLess to roll every detail row and
 * add/less row into bindRow's header totals and round-off. The autoCalcTax and autoAmtRound flags
 * decide whether amounts the user typed survive a recalculation or are replaced by values derived
 * from the percentages.
 */
using System.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using swfBlazor.Controls;
using swfBlazor;
using swfAccount.Model;
using zenlaFen.Model;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Forms;
using Blazored.Toast.Services;
using System;
using Microsoft.Extensions.Localization;
using swfCommon.Resources;
using swfCommon.Model;
using System.Linq;
using zenlaFen.Prints;

namespace ZenlaFen.Pages.Transactions
{
    public partial class SaleMst : ComponentBase, IDisposable
    {
        /// <summary>
        /// listTop is the vertical position for the order and challan pickers; equalState picks the
        /// TAX1/TAX2 pair over TAX3 when item tax percents are copied into a line.
        /// </summary>
        private int listTop = 0; bool print = false, showOrderList = false, showChallanList = false, equalState = false; 
        /// <summary>
        /// Book whose bills PrintStart selects, and whose AccList entry supplies the tax type.
        /// </summary>
        private short printBookID = 0;
        /// <summary>
        /// Inclusive TRANS_NO range used only when cPrintTrans is empty.
        /// </summary>
        private int nPrintFrom = 1, nPrintTo = 0;

        /// <summary>
        /// Builds a single batch that joins every matching bill ID into one comma-separated string,
        /// then prints those bills through INVPrints with the chosen print type and copy count.
        /// </summary>
        async void PrintStart(byte nPrintType = 1)
        {
            // @X starts as '' and each selected row appends its trimmed ID plus a comma, so a
            // match on IDs 5 and 9 yields "5,9," and no match yields an empty string.
            string cSql = $"DECLARE @X VARCHAR(MAX) = ''; SELECT @X += RTRIM(S.ID) + ',' FROM @YEAR.T_SAL_BILL S " +
                $" WHERE ISNULL(S.TRANS_CHR,'') = {cPrintChr.toSql("C", false)} " +
                $" AND S.BOOK_ID = {printBookID} ";
            if (cPrintTrans.Length > 0)
            {
                // Only entries that parse as long are kept, so " 12, ab ,15" becomes "12,15"; when
                // none are left, IN (NULL) matches no row.
                string cTrans = string.Join(",", cPrintTrans.Split(',').Select(x => x.Trim()).Where(x => long.TryParse(x, out _)));
                cSql += $" AND S.TRANS_NO IN ({(cTrans.Length > 0 ? cTrans : "NULL")});";
            }
            else
                cSql += $" AND S.TRANS_NO BETWEEN {nPrintFrom} AND {nPrintTo};";
            // The trailing SELECT returns the accumulated string as the batch's scalar result.
            cSql += " SELECT @X;";
           
            // Drops the last comma, turning "5,9," into "5,9"; an empty result leads to the Data
            // Not Found message.
            string pSalID = _db.ExecScaler<string>(cSql).TrimEnd(',');
            if (!pSalID.isEmpty())
            {
                AccList acc = bookList.FirstOrDefault(x => x.ID == printBookID);
                INVPrints prints = new INVPrints(_db, _js);
                // The success message names bindRow.TRANS_NO, the bill on screen, not the printed
                // range.
                if (await prints.SaleBillPrint(pSalID, paging.PageName, printBookID, acc.TAX_TYPE, nPrintType, noOfCopy))
                    tSrv.ShowSuccess($"{title} {localizer["No."]} \n{bindRow.TRANS_NO} {localizer["Entry Print Successfully."]}");
                else
                    tSrv.ShowInfo(localizer["Settings Not Found!"]);
                // The print flag is cleared only after a non-empty lookup; when no bills are found
                // it stays set.
                print = false;
                StateHasChanged();
            }
            else
            {
                tSrv.ShowInfo(localizer["Data Not Found!"]);
            }
        }

        /// <summary>
        /// Narrows partyList to parties whose account types include the selected pay type, then
        /// picks a default customer for that pay type.
        /// </summary>
        private void payTypeChanged(Object row)
        {
            if (row == null) return;
            // In None or Delete status, the full party list is restored and the customer is left
            // untouched.
            if(paging.PageStatus == AEDVStatus.None || paging.PageStatus == AEDVStatus.Delete)
            {
                // The count check skips a re-render when the full list is already shown.
                if(partyList.Count != allPartyList.Count)
                {
                    partyList = allPartyList;
                    StateHasChanged();
                }
                return;
            }

            M_STD_LIST pty = payTypeList.Find(x => x.STD_ID == bindRow.PAY_TYPE)!;
            // ACC_TYPE_IDs is split on commas and compared whole, so NUM_VALUE 4 matches "2,4" but
            // not "14".
            partyList = allPartyList.FindAll(x => x.ACC_TYPE_IDs!.Split(',').Contains(pty.NUM_VALUE.toString()!));
            // The customer is reset first, so it stays 0 when no setting or party supplies a
            // default.
            bindRow.CUSTOMER_ID = 0;
            // Cash takes the CASH_ACC_ID setting and otherwise falls back to the first party in
            // the filtered list.
            if (bindRow.PAY_TYPE == 1)  // Cash
            {
                M_APP_SETTINGS sett = appSetting.Find(x => x.NAME == "CASH_ACC_ID")!;
                if (sett != null)
                    bindRow.CUSTOMER_ID = (Int16)sett.VALUE.toInteger();
                else if (partyList.Count > 0)
                    bindRow.CUSTOMER_ID = (Int16)partyList[0].ID;
            }
            else if(bindRow.PAY_TYPE == 2)  // Bank
            {
                // Bank follows the same rule with the BANK_ACC_ID setting.
                M_APP_SETTINGS sett = appSetting.Find(x => x.NAME == "BANK_ACC_ID")!;
                if (sett != null)
                    bindRow.CUSTOMER_ID = (Int16)sett.VALUE.toInteger();
                else if (partyList.Count > 0)
                    bindRow.CUSTOMER_ID = (Int16)partyList[0].ID;
            }
            else
            {
                // Other pay types use the setting whose FROM_VAL equals the book ID and take its
                // TO_VAL, with no fallback to the first party.
                M_APP_SETTINGS sett = appSetting.Find(x => x.FROM_VAL.toString()!.Equals(bindRow.BOOK_ID.toString()))!;
                if (sett != null)
                    bindRow.CUSTOMER_ID = (Int16)sett.TO_VAL.toInteger();
            }
            

            StateHasChanged();
        }
        /// <summary>
        /// BASE_BY 2 shows the order-number column and 3 the challan-number column; any other value
        /// hides both.
        /// </summary>
        private void baseTypeChanged(Byte val)
        {
            DGColumn col = detColumns.GetColumn("SAL_ORDR_NO");
            col.Visible = (bindRow.BASE_BY == 2);
            col = detColumns.GetColumn("SAL_CHLN_NO");
            col.Visible = (bindRow.BASE_BY == 3);
            StateHasChanged();
        }
        /// <summary>
        /// Loads pending order or challan lines for the current book and customer, drops those
        /// already linked to a detail row, positions the picker and opens it.
        /// </summary>
        private async void cellButtonClick(sColumnEventArg e)
        {
            
            if (e.Column.Name.Equals("SAL_ORDR_NO"))
            {
                orderList = await _dbInvtLst.GetSalOrderDet((Int16)bindRow.BOOK_ID, (Int16)bindRow.CUSTOMER_ID);
                
                // Lines whose ID already appears as SAL_ORDR_DET_ID on a detail row are removed,
                // so one order line cannot be picked twice.
                var aUsedid = detailRows.Select(x => x.SAL_ORDR_DET_ID).ToArray();
                var arrList = orderList!.Where(x => !aUsedid.Contains(x.ID)).ToArray();
                // The same list object is refilled rather than replaced.
                orderList!.Clear();
                orderList.AddRange(arrList);

                modelTitle = e.Column.Caption;
                if(e.RealEventArg != null)
                {
                    Microsoft.AspNetCore.Components.Web.MouseEventArgs? MS = e.RealEventArg as Microsoft.AspNetCore.Components.Web.MouseEventArgs;
                    if (MS != null)
                        listTop = (int)(MS.ScreenY - 83);
                    if (listTop < 1)
                        listTop = 300;
                }
                
                showOrderList = true;
                StateHasChanged();
            }
            else if (e.Column.Name.Equals("SAL_CHLN_NO"))
            {
                challanList = await _dbInvtLst.GetSalChallanDet((Int16)bindRow.BOOK_ID, (Int16)bindRow.CUSTOMER_ID);

                // Same filtering as for orders, keyed on SAL_CHLN_DET_ID.
                var aUsedid = detailRows.Select(x => x.SAL_CHLN_DET_ID).ToArray();
                var arrList = challanList!.Where(x => !aUsedid.Contains(x.ID)).ToArray();
                challanList!.Clear();
                challanList.AddRange(arrList);
                
                modelTitle = e.Column.Caption;
                if (e.RealEventArg != null)
                {
                    Microsoft.AspNetCore.Components.Web.MouseEventArgs? MS = e.RealEventArg as Microsoft.AspNetCore.Components.Web.MouseEventArgs;
                    if (MS != null)
                        listTop = (int)(MS.ScreenY - 83);
                    if (listTop < 1)
                        listTop = 300;
                }
                
                showChallanList = true;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Reacts to one edited detail cell by its column name, then re-renders once at the end.
        /// </summary>
        private async void cellValidated(sColumnEventArg e)
        {
            T_SAL_BILL_DET? row = e.Row as T_SAL_BILL_DET;
            if (row == null) return;
            switch (e.Column.Name)
            {
                case "ITEM_GRP_ID":
                    // With a positive group, the item dropdown lists only that group; otherwise it
                    // lists every item whose GROUP_ID differs from the row's value.
                    if (row.ITEM_GRP_ID > 0)
                        itemList = allItemList.FindAll(x => x.GROUP_ID == row.ITEM_GRP_ID);
                    else
                        itemList = allItemList.FindAll(x => x.GROUP_ID != row.ITEM_GRP_ID);
                    DGColumn colm = detColumns.GetColumn("ITEM_ID");
                    colm.DataSource = itemList;
                    break;
                case "ITEM_ID":
                case "ITEM2_ID":
                    {
                        // RATE_ON is forced to at least 1, and is replaced by the item's unit when
                        // the item is found.
                        if (row.RATE_ON < 1)
                            row.RATE_ON = 1;
                        // A second item takes precedence and is looked up in item2List; otherwise
                        // the search uses itemList, which may already be narrowed to a group.
                        M_ITEM? item = row.ITEM2_ID > 0 ? item2List.Find(x => x.ID == row.ITEM2_ID) : itemList.Find(x => x.ID == row.ITEM_ID);
                        if (item != null)
                        {
                            if (row.ITEM_GRP_ID < 1)
                                row.ITEM_GRP_ID = item.GROUP_ID;
                            if (row.RATE != item.SALE_RATE)
                                row.RATE = item.SALE_RATE;
                            row.RATE_ON = item.UNIT_ID;
                            // Lines based on a challan copy all five tax percents as stored on the
                            // item.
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
                                // An item with 9/9/18 percents gets 0/0/18 when equalState is
                                // false, and 9/9/0 when it is true.
                                if (!equalState && item.TAX3_PER > 0)
                                {
                                    row.TAX1_PER = 0;
                                    row.TAX2_PER = 0;
                                    row.TAX3_PER = item.TAX3_PER;
                                }
                                else
                                {
                                    row.TAX1_PER = item.TAX1_PER;
                                    row.TAX2_PER = item.TAX2_PER;
                                    row.TAX3_PER = 0;
                                }

                                row.TAX4_PER = item.TAX4_PER;
                                row.TAX5_PER = item.TAX5_PER;
                                row.LESS_PER = item.LESS_PER;
                                row.ADD_PER = item.ADD_PER;
                            }
                        }

                        // Batches are always loaded for ITEM_ID; exactly one batch fills the batch
                        // fields automatically, while several leave the choice to the user.
                        List<VItemBatch> itBatch = await _dbInvtLst.GetItemBatchList(row.ITEM_ID);
                        itemBatchList.Clear();
                        if (itBatch.Count > 0)
                            itemBatchList.AddRange(itBatch);
                        if(itemBatchList.Count == 1)
                        {
                            row.ITEM_BATCH_NO = itemBatchList[0].ITEM_BATCH_NO;
                            row.MFG_DATE = itemBatchList[0].MFG_DATE;
                            row.EXP_DATE = itemBatchList[0].EXP_DATE;
                            row.ITEM_SERIAL_NO = itemBatchList[0].ITEM_SERIAL_NO;
                            row.ITEM_COMP_ID = itemBatchList[0].ITEM_COMP_ID;
                        }

                        setTotalValue(row);
                        showItemStock(row.ITEM_ID, row.ITEM2_ID);
                    }
                    break;
                case "ITEM_BATCH_NO":
                    {
                        // Batch details are copied only when exactly one loaded batch carries the
                        // chosen number.
                        List<VItemBatch> itBatch = itemBatchList.FindAll(x => x.ITEM_BATCH_NO == row.ITEM_BATCH_NO);
                        if (itBatch.Count == 1)
                        {
                            row.ITEM_BATCH_NO = itBatch[0].ITEM_BATCH_NO;
                            row.MFG_DATE = itBatch[0].MFG_DATE;
                            row.EXP_DATE = itBatch[0].EXP_DATE;
                            row.ITEM_SERIAL_NO = itBatch[0].ITEM_SERIAL_NO;
                            row.ITEM_COMP_ID = itBatch[0].ITEM_COMP_ID;
                        }
                        // No batch number is passed, so the stock shown is for the item across
                        // batches.
                        showItemStock(row.ITEM_ID, row.ITEM2_ID);
                    }
                    break;
                case "RATE_ON":
                case "ADD_PER":
                case "ADD_AMT":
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
                case "RATE":
                case "QTY1":
                case "QTY2":
                case "QTY3":
                    // QTY2 is derived only while it is zero: QTY1 10 with AUTO_QTY2 12 gives 120,
                    // and a nonzero QTY2 is kept.
                    if(row.ITEM2_ID > 0 && row.QTY2 == 0)
                    {
                        M_ITEM? item = item2List.Find(x => x.ID == row.ITEM2_ID);
                        if (item != null)
                            row.QTY2 = row.QTY1 * item.AUTO_QTY2;
                    }
                    setTotalValue(row);
                    break;
            }
            StateHasChanged();
        }
        private async void addLessCellValidated(sColumnEventArg e)
        {
            // && binds tighter than ||, so the notice appears for the literal caption "Round Off"
            // regardless of autoAmtRound, and for the localized caption only when autoAmtRound is
            // on.
            if(e.Column.Name == "AL_TYPE" || e.Column.Name == "AL_PER" || e.Column.Name == "AL_AMT")
            {
                string cCaption = ((T_SAL_BILL_DET_AL)e.Row!).AL_CAPTION;
                if (autoAmtRound && cCaption.equals(localizer["Round Off"]) || cCaption.equals("Round Off"))
                    tSrv.ShowInfo("Auto Round On, We cannot change!");
                // The notice does not undo the edit; the recalculation rewrites the round-off
                // amount when autoAmtRound is on or the amount is zero.
                calcNetAmtWithAddLess();
            }
        }
        /// <summary>
        /// Computes one line's amount from the quantity chosen by its rate unit, then its add, less
        /// and tax amounts, its net, and finally the bill totals.
        /// </summary>
        private void setTotalValue(T_SAL_BILL_DET row)
        {
            // For a unit of type 2 with P_UNIT_QTY 12, QTY2 30 at rate 50 gives 30 / 12 * 50 =
            // 125.00; a P_UNIT_QTY of 1 or less divides by 1, and an unknown unit uses QTY1 *
            // RATE.
            M_UOM? rateOn = uomList.Find(x => x.ID == row.RATE_ON);
            if(rateOn != null)
            {
                if(rateOn.U_TYPE_ID == 2)   // Qty2
                    row.AMOUNT = Math.Round(((row.QTY2 / (rateOn.P_UNIT_QTY > 1 ? rateOn.P_UNIT_QTY : 1)) * row.RATE), 2, MidpointRounding.AwayFromZero);
                else if(rateOn.U_TYPE_ID == 3)   // Qty3
                    row.AMOUNT = Math.Round(((row.QTY3 / (rateOn.P_UNIT_QTY > 1 ? rateOn.P_UNIT_QTY : 1)) * row.RATE), 2, MidpointRounding.AwayFromZero);
                else
                    row.AMOUNT = Math.Round(((row.QTY1 / (rateOn.P_UNIT_QTY > 1 ? rateOn.P_UNIT_QTY : 1)) * row.RATE), 2, MidpointRounding.AwayFromZero);
            }
            else
                row.AMOUNT = Math.Round((row.QTY1 * row.RATE), 2, MidpointRounding.AwayFromZero);

            // With autoCalcTax off, a nonzero typed amount is kept; otherwise LESS_PER 5 on 125.00
            // gives 6.25.
            if (row.LESS_PER != 0 && (autoCalcTax || row.LESS_AMT == 0))
                row.LESS_AMT = Math.Round((row.LESS_PER * row.AMOUNT / 100), 2, MidpointRounding.AwayFromZero);
            if (row.ADD_PER != 0 && (autoCalcTax|| row.ADD_AMT == 0))
                row.ADD_AMT = Math.Round((row.ADD_PER * row.AMOUNT / 100), 2, MidpointRounding.AwayFromZero);
            // Taxes apply to the amount after add and less: 125.00 - 6.25 = 118.75, and TAX1_PER 9
            // gives 10.6875, rounded to 10.69.
            decimal nBase = row.AMOUNT + row.ADD_AMT - row.LESS_AMT;

            if (row.TAX1_PER != 0 && (autoCalcTax || row.TAX1_AMT == 0))
                row.TAX1_AMT = Math.Round((row.TAX1_PER * nBase / 100), 2, MidpointRounding.AwayFromZero);
            if (row.TAX2_PER != 0 && (autoCalcTax || row.TAX2_AMT == 0))
                row.TAX2_AMT = Math.Round((row.TAX2_PER * nBase / 100), 2, MidpointRounding.AwayFromZero);
            if (row.TAX3_PER != 0 && (autoCalcTax || row.TAX3_AMT == 0))
                row.TAX3_AMT = Math.Round((row.TAX3_PER * nBase / 100), 2, MidpointRounding.AwayFromZero);
            if (row.TAX4_PER != 0 && (autoCalcTax || row.TAX4_AMT == 0))
                row.TAX4_AMT = Math.Round((row.TAX4_PER * nBase / 100), 2, MidpointRounding.AwayFromZero);
            if (row.TAX5_PER != 0 && (autoCalcTax || row.TAX5_AMT == 0))
                row.TAX5_AMT = Math.Round((row.TAX5_PER * nBase / 100), 2, MidpointRounding.AwayFromZero);
            // The line net is the base plus all five tax amounts.
            row.NET_AMOUNT = nBase + (row.TAX1_AMT + row.TAX2_AMT + row.TAX3_AMT + row.TAX4_AMT + row.TAX5_AMT);
            calcNetAmtWithAddLess();
            StateHasChanged();
        }
        private void calcNetAmtWithAddLess()
        {
            decimal nAddLess = 0;
            foreach (T_SAL_BILL_DET_AL row in alRows)
            {
                // for re-calc auto amt
                if (autoAmtRound && row.AL_CAPTION.equals(localizer["Round Off"]))
                    continue;
                else if (row.AL_CAPTION.equals("Round Off"))
                    continue;

                // A row with a percentage takes it of the current line amount total, unless auto
                // tax is off and it already has an amount, so a typed amount wins over the percent.
                if (row.AL_PER != 0 && (autoCalcTax || row.AL_AMT == 0))
                {
                    // Only an empty base field or TOT_AMT is computed here, as a percent of the
                    // summed line amounts (2% of 1000.00 is 20.00); other base fields keep their
                    // amount.
                    if (row.AL_BASE_FIELD.isEmpty() || row.AL_BASE_FIELD == "TOT_AMT")
                        row.AL_AMT = Math.Round((detailRows.Sum(x => x.AMOUNT) * (row.AL_PER / 100)), 2, MidpointRounding.AwayFromZero);
                }
                // Type '-' subtracts and any other type adds.
                nAddLess += (row.AL_TYPE == '-' ? (-row.AL_AMT) : row.AL_AMT);
            }
            // Header totals are summed over all detail rows, and the net includes the add/less
            // total before any round-off.
            bindRow.TOT_AMT = detailRows.Sum(x => x.AMOUNT);
            bindRow.TOT_ADD = detailRows.Sum(x => x.ADD_AMT);
            bindRow.TOT_LESS = detailRows.Sum(x => x.LESS_AMT);
            bindRow.TOT_TAX1 = detailRows.Sum(x => x.TAX1_AMT);
            bindRow.TOT_TAX2 = detailRows.Sum(x => x.TAX2_AMT);
            bindRow.TOT_TAX3 = detailRows.Sum(x => x.TAX3_AMT);
            bindRow.TOT_TAX4 = detailRows.Sum(x => x.TAX4_AMT);
            bindRow.TOT_TAX5 = detailRows.Sum(x => x.TAX5_AMT);
            bindRow.TOT_NET_AMT = detailRows.Sum(x => x.NET_AMOUNT) + nAddLess;
            // The round-off row is matched by either the localized or the literal caption.
            T_SAL_BILL_DET_AL? rowRO = alRows.Find(x => x.AL_CAPTION.equals(localizer["Round Off"]) || x.AL_CAPTION.equals("Round Off"));
            if (rowRO != null)
            {
                // Without autoAmtRound, a round-off amount the user has entered is kept and is
                // applied to the net as entered.
                if (autoAmtRound || rowRO.AL_AMT == 0)
                {
                    // A net of 1234.56 rounds to 1235, giving -0.44, so the row becomes '+' 0.44
                    // and the net 1235.00; 1234.40 gives '-' 0.40 and a net of 1234.00, while
                    // 1234.50 rounds away from zero to 1235.
                    decimal calcRO = (bindRow.TOT_NET_AMT - Math.Round((bindRow.TOT_NET_AMT), 0, MidpointRounding.AwayFromZero));
                    rowRO.AL_TYPE = calcRO < 0 ? '+' : '-';
                    rowRO.AL_AMT = Math.Abs(calcRO);
                    bindRow.TOT_NET_AMT -= calcRO;
                }
                else
                    bindRow.TOT_NET_AMT += (rowRO.AL_TYPE == '-' ? (-rowRO.AL_AMT) : rowRO.AL_AMT);
            }
            StateHasChanged();
        }
        /// <summary>
        /// Shows stock balances in the item column footers; batchNo narrows the lookup only in the
        /// single-item case.
        /// </summary>
        private async void showItemStock(int itemID, int item2ID, string batchNo = "")
        {
            string cAdd = "";
            if(item2List.Count > 0)
            {
                // With second items loaded, the first item's footer shows BAL_QTY2 and the second
                // item's footer shows BAL_QTY1.
                decimal? bal_qty = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID}");
                detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " +localizer["Stock"] + " : " + bal_qty.toString();
                bal_qty = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {item2ID}");
                detColumns.GetColumn("ITEM2_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + bal_qty.toString();
            }
            else
            {
                // The batch filter is added only when a batch number is passed.
                if (!batchNo.isEmpty())
                    cAdd = $"AND ITEM_BATCH_NO = {batchNo.toSql("C", true)}";
                // BAL_QTY1 is used when present, otherwise BAL_QTY2.
                decimal? bal_qty = await _db.ExecScalerAsync<decimal?>($"SELECT TOP 1 ISNULL(BAL_QTY1, BAL_QTY2) BAL_QTY FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = {itemID} {cAdd}");
                detColumns.GetColumn("ITEM_ID").FooterText = "  >>  " + localizer["Stock"] + " : " + bal_qty.toString();
            }
           
            StateHasChanged();
        }
    }
}
