/*
 * Private state for the sales bill entry page: display and calculation flags, the current and
 * bound bill records, detail and adjustment rows, lookup lists, grid column sets, paging, search
 * text and a delivery label. Every field starts initialized, so no list here is null before it is
 * filled.
 */
using Microsoft.AspNetCore.Components;
using valbemexAccount.Model;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using zenlaFen.Model;
using System;
using System.Collections.Generic;

namespace zenlaFen.Pages.Transactions
{
    public partial class SaleMst : ComponentBase, IDisposable
    {
        #region private fields

        private string title = "Sales Entry";
        private List<int> dataItems = new();
        /// <summary>
        /// Starts true, so the page begins in its loading state.
        /// </summary>
        private bool loading = true;
        private bool autoAmtRound = true;
        private bool autoCalcTax = true;
        /// <summary>
        /// A byte, so the copy count can only range from 0 to 255; it defaults to two.
        /// </summary>
        private byte noOfCopy = 2;
        private int screenHeight = 450;
        private int detailHeight = 170;
        private string modelTitle = "";
        private string cVouType = "SLBL";
        private string cPrintChr = "";
        private string cPrintTrans = "";

        /// <summary>
        /// Three base types in a fixed order, with "Direct" at index 0.
        /// </summary>
        private List<string> recBaseTypes = new() { "Direct", "By Order", "By Challan" };

        #endregion

        #region data models

        /// <summary>
        /// Starts as a new, empty bill.
        /// </summary>
        private T_SAL_BILL currRow = new();
        /// <summary>
        /// A separate instance from currRow, so at start an edit to one does not change the other.
        /// </summary>
        private T_SAL_BILL bindRow = new();
        private List<T_SAL_BILL> itemViewRows = new();
        private List<T_SAL_BILL> searchViewRows = new();
        private List<T_SAL_BILL_DET> detailRows = new();
        private List<T_SAL_BILL_DET> curr_det = new();
        private List<T_ORDR_DET_VIEW> orderList = new();
        private List<T_CHLN_DET_VIEW> challanList = new();
        /// <summary>
        /// Kept apart from detailRows, which hold T_SAL_BILL_DET rather than T_SAL_BILL_DET_AL.
        /// </summary>
        private List<T_SAL_BILL_DET_AL> alRows = new();
        private List<T_SAL_BILL_DET_AL> curr_al = new();

        private List<AccList> bookList = new();
        private List<AccList> partyList = new();
        private List<AccList> allPartyList = new();
        private List<AccList> deliveryList = new();
        private List<M_STD_LIST> payTypeList = new();
        private List<M_DEPARTMENT> deptList = new();
        private List<AccList> agentList = new();
        private List<AccList> transportList = new();
        private List<M_ITEM_GROUP> itemGrpList = new();
        private List<M_ITEM> itemList = new();
        private List<M_ITEM> item2List = new();
        private List<M_ITEM> allItemList = new();
        private List<M_UOM> uomList = new();
        private List<M_ITEM_COMPANY> icompList = new();
        private List<VItemBatch> itemBatchList = new();
        private List<M_TAX_SETUP> taxSetup = new();
        private List<M_APP_SETTINGS> appSetting = new();

        #endregion

        #region datagrid paging

        /// <summary>
        /// Paging starts enabled, in Add status, with a page size of one.
        /// </summary>
        private DGPaging paging = new()
        {
            Enabled = true,
            PageSize = 1,
            PageStatus = AEDVStatus.Add
        };

        #endregion

        #region datagrid

        /// <summary>
        /// All five column lists start empty.
        /// </summary>
        private List<DGColumn> detColumns = new();
        private List<DGColumn> viewColumns = new();
        private List<DGColumn> alColumns = new();
        private List<DGColumn> orderDetColumns = new();
        private List<DGColumn> challanDetColumns = new();

        #endregion

        #region search

        /// <summary>
        /// Both search values start as empty strings.
        /// </summary>
        private string srchMnth = "";
        private string searchChr = "";

        #endregion

        #region delivery option

        /// <summary>
        /// The delivery option defaults to "Delivery".
        /// </summary>
        private string delivery = "Delivery";

        #endregion
    }
}
