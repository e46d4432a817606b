using Microsoft.AspNetCore.Components;
using SwfDataAccess = zenlaFen.DataAccess;
using System;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using zenlaFen.Model;
using swfAccount.Model;
using swfCommon.Model;
using swfBlazor.Controls;

namespace ZenlaFen.Pages.Transactions
{
	public partial class SaleMst : ComponentBase, IDisposable
	{
		private string title = "Sales Entry"; // Title
		private List<Int32> dataItems = new(); //for Column selection
		private string modelTitle = "";
		private Int32 screenHeight = 450; //Just a default. it is calculated later
		private Int32 detailHeight = 170; //Just a default. to be adjusted on Form
		/// <summary>
		/// Starts true because nothing has been loaded when the component is created.
		/// </summary>
		private Boolean loading = true;
		private Boolean autoAmtRound = true;
		private Boolean autoCalcTax = true;
		/// <summary>
		/// Held as a byte, so the copy count can only range from 0 to 255.
		/// </summary>
		private byte noOfCopy = 2;
		private string cVouType = "SLBL";
		private string cPrintChr = "";
		private string cPrintTrans = "";
		private List<string> recBaseTypes = new() { "Direct", "By Order", "By Challan" }; // Bill Type
		/// <summary>
		/// Each row and list starts as an empty instance. This lets the page bind to it and
		/// enumerate it before the first load without null checks.
		/// </summary>
		private T_SAL_BILL currRow = new(); // On current Row, to view
		private T_SAL_BILL bindRow = new(); // To modify
		private List<T_SAL_BILL> itemViewRows = new(); //Data list
		private List<T_SAL_BILL> searchViewRows = new(); //Data list
		private List<T_SAL_BILL_DET> detailRows = new(); // Data List for Detail Data
		private List<T_SAL_BILL_DET> curr_det = new(); //Data List for Detail Data

		/// <summary>
		/// Kept apart from detailRows. These are pending sources a bill can draw its lines from.
		/// </summary>
		private List<T_ORDR_DET_VIEW> orderList = new(); // Pending Orders
		private List<T_CHLN_DET_VIEW> challanList = new(); // Pending Challan

		private List<T_SAL_BILL_DET_AL> alRows = new(); // Detail Data
		private List<T_SAL_BILL_DET_AL> curr_al = new(); //  Detail Data List
		private List<AccList> bookList = new(); //Book List
		private List<AccList> partyList = new(); // only c/s Type
		private List<AccList> allPartyList = new(); // All
		private List<AccList> deliveryList = new(); // Delivery Point

		private List<M_STD_LIST> payTypeList = new(); // From Account Data
		private List<M_DEPARTMENT> deptList = new(); // From Account Data
		private List<AccList> agentList = new(); // only c/s Type
		private List<AccList> transportList = new(); // only c/s Type

		private List<M_ITEM_GROUP> itemGrpList = new(); //From Item Data, To show in Tree
		private List<M_ITEM> itemList = new(); //For item Reference
		private List<M_ITEM> item2List = new(); // for Additional item
		private List<M_ITEM> allItemList = new();
		private List<M_UOM> uomList = new(); // From Item Data
		private List<M_ITEM_COMPANY> icompList = new(); // For a selected Item
		private List<VItemBatch> itemBatchList = new(); // Lot list for Item
		private List<M_TAX_SETUP> taxSetup = new();// Hidden Data
		private List<M_APP_SETTINGS> appSetting = new(); //Hidden Data
		/// <summary>
		/// Page size 1 makes each page hold a single invoice, so paging steps through invoices one
		/// at a time. It starts in view status, not edit.
		/// </summary>
		private DGPaging paging = new() { Enabled = true, PageSize = 1, PageStatus = AEDVStatus.View };
		// Detail Grid 
		private List<DGColumn> detColumns = new(); // Columns for Data Grid
		private List<DGColumn> viewColumns = new(); // Columns for Data Grid
		private List<DGColumn> alColumns = new(); // Columns for Data Grid
		private List<DGColumn> orderDetColumns = new(); // Columns for Data Grid
		private List<DGColumn> challanDetColumns = new(); // Columns for Data Grid
		private string srchMnth = "";
		private string searchChr = "";
		private string delivery = "Delivery";
	}
}
