/*
 * Builds a purchase order register report. On first render it reads the date range, loads the
 * lookup lists for books, parties, items and item groups, and defines the grid columns.
 * RptViewChanged then reloads the data and shows the line-level columns only when rptView is 2.
 * LoadData turns the selected filter IDs and the date range into one SQL query and fetches
 * R_PUR_REG rows. It blanks repeated order totals so footer sums count each order once, and in
 * Details it sets an average rate footer. The filter ID lists, rptView and the dates are shared
 * state that LoadData reads on each run.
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
using valbemexCommon.Resources;
using zenlaFen.Model;
using static valbemexBlazor.Common;

namespace zenlaFen.Pages.Reports {
	[Route("/purordrregister")]
	public partial class RptPurOrdrRegister {
		[Inject] private IJSRuntime js { get; set; }
		[Inject] private IStringLocalizer<Resource> localizer { get; set; } 
		[Inject] private IInventory_Services _dbInvtLst { get; set; }
		[Inject] private IAccount_Services _dbAccLst { get; set; }
		[Inject] private ICommon_Service _dbCmn { get; set; }
		[Inject] private ISqlDB _db { get; set; }

		/// <summary>
		/// Filled from localized words on first render and later used as the second part of
		/// pageTitle.
		/// </summary>
		private string reportTitle { get; set; } = "";
		/// <summary>
		/// Built by LoadData as the company name, a "|" separator, reportTitle and the date range
		/// formatted dd-MM-yyyy.
		/// </summary>
		private string pageTitle { get; set; }

		/// <summary>
		/// Column definitions stay empty until first render fills them, and RptViewChanged uses
		/// that empty state as its guard.
		/// </summary>
		private List<DGColumn> detColumns = new List<DGColumn>();
		private List<R_PUR_REG> detailRows = new List<R_PUR_REG> ();
		private List<AccList> bookList = new List<AccList>();
		private List<AccList> accList = new List<AccList>();
		private List<M_ITEM> itemList = new List<M_ITEM>();
		private List<M_ITEM_GROUP> itemGrpList = new List<M_ITEM_GROUP> ();

		/// <summary>
		/// Selected filter IDs. An empty list adds no condition, so every book, party, item or
		/// group is included.
		/// </summary>
		private List<int> aItemIds = new List<int>();
		private List<int> aItemGrpIds = new List<int>();
		private List<short> aBookIds = new List<short>();
		private List<short> aAccIds = new List<short>();
		private Dictionary<string, string> aGroup = new Dictionary<string, string>();
		private bool loading = false;
		/// <summary>
		/// LoadData and RptViewChanged treat 2 as Details and every other value as Summary, so the
		/// default 1 starts in Summary.
		/// </summary>
		private byte rptView = 1;
		/// <summary>
		/// Set once on first render from the browser dimensions, with fixed margins subtracted.
		/// </summary>
		private int screenHeight;
		private int screenWidth;
		/// <summary>
		/// Both bounds go into a BETWEEN clause, so orders on either end date are included.
		/// </summary>
		private DateTime fromDate;
		private DateTime toDate;

		/// <summary>
		/// Replaced with localized captions on first render. The English list only holds until
		/// then.
		/// </summary>
		private List<string> reportViewAs = new List<string>() {
			"Summary", "Details"
		};

		/// <summary>
		/// All setup runs once, on the first render, because it depends on JS interop calls such as
		/// GetValue and getBrowserDimension.
		/// </summary>
		protected override async Task OnAfterRenderAsync ( bool firstRender ) {
			if ( firstRender ) {
				reportTitle = localizer["Purchase"] + " " + localizer["Order"] + " " + localizer["Register"];
				reportViewAs = new List<string> () {
				localizer["Summary"],localizer["Details"]
				};
				fromDate = (await GetValue("S_DATE",js)).toDateTime();
				toDate = (await GetValue("E_DATE",js)).toDateTime();

				// Clamps the end of the range to today. A period end later than today becomes
				// today's date.
				if(toDate > DateTime.Now.Date) {
					toDate = DateTime.Now.Date;
				}
				loading = true;
				// The code reads element 0 as height and element 1 as width.
				int[] dim = await js.InvokeAsync<int[]>("getBrowserDimension");
				screenHeight = dim[0] - 350;
				screenWidth = dim[1] - 20;

				bookList = await _dbAccLst.GetAccList ( AccTypes.Book, "", false );
				accList = await _dbAccLst.GetAccList ( AccTypes.Supplier, "", true );
				// Customers are appended to suppliers, so the party filter offers both kinds. The
				// selected IDs are still tested against PR.SUPPLIER_ID.
				List<AccList> accList1 = await _dbAccLst.GetAccList ( AccTypes.Customer, "", true );
				accList.AddRange ( accList1 );

				itemList = await _dbInvtLst.GetItemList ( 0 );
				itemGrpList = await _dbInvtLst.GetItemGroupList ();

				// Each Name matches a column alias in LoadData's SELECT. Order-level fields carry
				// SuppressOn "BILL_ID", while item-level fields and IS_ACTIVE do not.
				detColumns.AddRange ( new List<DGColumn> () 
				{
					new DGColumn () { Name = "TRANS_DATE", Width = "100px", Caption =localizer["Date"], InputType = inputType.DATE,Format="dd-MM-yyyy", CellAlignment = CellAlignment.Center,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TRANS_CHR", Width = "50px", Caption = @"."+ "|" + localizer["Order"], CellAlignment = CellAlignment.Center,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TRANS_NO", Width = "80px", Caption = localizer["No."] + "|" + localizer["Order"], InputType = inputType.LINKBUTTON, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Center,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "ORDER_REF_NO", Width = "120px", Caption = localizer["Ref. No."],SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "SUPPLIER", Width = "250px", Caption = localizer["Supplier"],SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "ITEM_GROUP", Width = "120px", Caption = localizer["Item Category"] },
					new DGColumn () { Name = "ITEM_NAME", Width = "200px", Caption = localizer["Item Name"] },
					new DGColumn () { Name = "QTY1", Width = "100px", Caption = localizer["Piece"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N0", FooterText = "SUM" },
					new DGColumn () { Name = "QTY2", Width = "100px", Caption = localizer["Weight"] + "/" + localizer["Meter"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N3", FooterText = "SUM" },
					new DGColumn () { Name = "RATE", Width = "110px", Caption = localizer["Rate"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2" },
					new DGColumn () { Name = "RATE_ON", Width = "110px", Caption = localizer["Rate On"], CellAlignment = CellAlignment.Center },
					new DGColumn () { Name = "AMOUNT", Width = "110px", Caption = localizer["Amount"] +".", CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "ADD_AMT", Width = "90px", Caption = localizer["Add"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "LESS_AMT", Width = "90px", Caption = localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "TAX1_AMT", Width = "90px", Caption = localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "TAX2_AMT", Width = "90px", Caption = localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "TAX3_AMT", Width = "90px", Caption = localizer["IGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "TAX4_AMT", Width = "90px", Caption = localizer["Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "TAX5_AMT", Width = "90px", Caption = localizer["A.Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "NET_AMOUNT", Width = "110px", Caption = localizer["Net Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM" },
					new DGColumn () { Name = "IS_ACTIVE", Width = "60px", Caption = localizer["Active"], InputType = inputType.SWITCH },
					new DGColumn () { Name = "DUE_DAYS", Width = "70px", Caption = localizer["Due Days"], CellAlignment = CellAlignment.Center,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_AMT", Width = "120px", Caption = localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N0", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_ADD", Width = "90px", Caption = localizer["Total"] + " " + localizer["Add"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_LESS", Width = "90px", Caption = localizer["Total"] + " " + localizer["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_TAX1", Width = "90px", Caption = localizer["Total"] + " "  + localizer["SGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_TAX2", Width = "90px", Caption = localizer["Total"] + " " + localizer["CGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_TAX3", Width = "90px", Caption = localizer["Total"] + " " + localizer["IGST"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_TAX4", Width = "90px", Caption = localizer["Total"] + " " + localizer["Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_TAX5", Width = "90px", Caption = localizer["Total"] + " " + localizer["A.Vat"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N2", FooterText = "SUM",SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "TOT_NET_AMT", Width = "120px", Caption = localizer["Total"] + "." + localizer["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.DECIMAL, Format = "N0", FooterText = "SUM" ,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "BOOK", Width = "250px", Caption = localizer["Book"], CellAlignment = CellAlignment.Center,SuppressOn = "BILL_ID" },
					new DGColumn () { Name = "REMARKS", Width = "200px", Caption = localizer["Remarks"],SuppressOn = "BILL_ID" },


				} );
				// First data load, made only now because RptViewChanged returns early while
				// detColumns is empty.
				RptViewChanged ();
				loading = false;
				StateHasChanged ();
			}
		}
		/// <summary>
		/// Reloads the rows and toggles the line-level columns for the current rptView. LoadData is
		/// async void, so it returns at its first await and the visibility flags below are set
		/// before the rows arrive. LoadData's final StateHasChanged renders both together.
		/// </summary>
		private void RptViewChanged () {
			// Skips both the load and the GetColumn lookups until the column list has been built.
			if ( detColumns.Count < 1 ) return;
			LoadData ();
			bool Visible = (rptView == 2);
			detColumns.GetColumn ( "ITEM_GROUP" ).Visible = Visible;
			detColumns.GetColumn ( "ITEM_NAME" ).Visible = Visible;
			detColumns.GetColumn ( "QTY1" ).Visible = Visible;
			detColumns.GetColumn ( "QTY2" ).Visible = Visible;
			detColumns.GetColumn ( "RATE" ).Visible = Visible;
			detColumns.GetColumn ( "RATE_ON" ).Visible = Visible;
			detColumns.GetColumn ( "AMOUNT" ).Visible = Visible;
			detColumns.GetColumn ( "ADD_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "LESS_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "TAX1_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "TAX2_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "TAX3_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "TAX4_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "TAX5_AMT" ).Visible = Visible;
			detColumns.GetColumn ( "NET_AMOUNT" ).Visible = Visible;
			detColumns.GetColumn ( "IS_ACTIVE" ).Visible = Visible;
		}

		/// <summary>
		/// Each call rebuilds the whole query from the current filters and view, replaces
		/// detailRows, and recomputes the RATE footer.
		/// </summary>
		private async void LoadData () {
			loading = true;
			// Empties the grid right away, so the old rows do not show while the new query runs.
			detailRows.Clear ();
			pageTitle = await GetValue("CMP_NAME",js) + "|";
			pageTitle += reportTitle + $" - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
			StateHasChanged ();
			string s = "";
			// The IDs are numbers joined by commas. For example, books 3 and 7 give " AND
			// PR.BOOK_ID IN (3,7)".
			if ( aBookIds.Count > 0 ) {
				s += " AND PR.BOOK_ID IN ("+ string.Join ( ',', aBookIds ) + ")";
			}
			if ( aAccIds.Count > 0 ) {
				// The same party filter covers suppliers and customers, since accList merges both.
				s += " AND PR.SUPPLIER_ID IN (" + string.Join ( ',', aAccIds ) + ")";
			}

			// In Summary the lines are not joined, so the item filters test the order's lines.
			string detIn = rptView == 2 ? " AND {0} IN ({1})" : " AND PR.ID IN (SELECT PRD.PUR_ORDR_ID FROM @YEAR.T_PUR_ORDR_DET PRD JOIN @YEAR.M_ITEM IT ON PRD.ITEM_ID = IT.ID WHERE {0} IN ({1}))";
			// In Details the condition tests the joined PRD and IT columns directly. Because it
			// sits in the WHERE clause, it drops non-matching lines, so an order shows only its
			// matching lines. Item 5 gives " AND PRD.ITEM_ID IN (5)".
			if ( aItemIds.Count > 0 ) {
				s += string.Format ( detIn, "PRD.ITEM_ID", string.Join ( ',', aItemIds ) );
			}
			if ( aItemGrpIds.Count > 0 ) {
				// Group filtering works like the item filter but tests IT.GROUP_ID. When both
				// filters are set, a line or order must satisfy both.
				s += string.Format ( detIn, "IT.GROUP_ID", string.Join ( ',', aItemGrpIds ) );
			}
			// The date condition is added only when fromDate is after the year 2000. A default
			// DateTime of year 1 therefore lists orders of every date.
			if ( fromDate.Year > 2000 ) {
				s += " AND PR.TRANS_DATE BETWEEN " + fromDate.toSql ( "D" ) + " AND " + toDate.toSql ( "D" );
			}
			// The detail join carries "rptView = 2", so in Summary it never matches. Each order
			// then yields one row with empty item columns. In Details, an order yields one row per
			// detail line, each repeating the order totals. The ORDER BY, which ends with the
			// order's ID, keeps the rows of one order next to each other, which the loop below
			// depends on.
			string sql = 
				@"SELECT PR.TRANS_DATE, PR.TRANS_CHR, PR.TRANS_NO, PR.ORDER_REF_NO, BK.ACC_NAME AS BOOK, CS.ACC_NAME AS SUPPLIER, PR.DUE_DAYS,  PR.REMARKS, PR.TOT_AMT, PR.TOT_ADD, PR.TOT_LESS, PR.TOT_TAX1, PR.TOT_TAX2, PR.TOT_TAX3, PR.TOT_TAX4, PR.TOT_TAX5, PR.TOT_NET_AMT, " +
				@" ITG.ITEM_GROUP, IT.ITEM_NAME, PRD.QTY1, PRD.QTY2, PRD.QTY3, PRD.RATE, UOM.U_NAME AS RATE_ON, PRD.AMOUNT, " +
				@" PRD.ADD_AMT, PRD.LESS_AMT, PRD.TAX1_AMT, PRD.TAX2_AMT, PRD.TAX3_AMT, PRD.TAX4_AMT, PRD.TAX5_AMT, PRD.NET_AMOUNT, " +
				$" PRD.IS_ACTIVE, PR.ID AS BILL_ID, 'purchaseorder?entryid=' + RTRIM(PR.ID) AS REF_NO_LINK " +

				$" FROM { "@YEAR.T_PUR_ORDR"} PR " +
				$" LEFT JOIN { "@YEAR.T_PUR_ORDR_DET"} PRD ON PR.ID = PRD.PUR_ORDR_ID AND { rptView} = 2 " +
				$" LEFT JOIN { "@YEAR.M_ACCOUNT"} BK ON PR.BOOK_ID = BK.ID " +
				$" LEFT JOIN { "@YEAR.M_ACCOUNT"} CS ON PR.SUPPLIER_ID = CS.ID " +
				$" LEFT JOIN { "@YEAR.M_ITEM"} IT ON PRD.ITEM_ID = IT.ID " +
				$" LEFT JOIN { "@YEAR.M_ITEM_GROUP"} ITG ON IT.GROUP_ID = ITG.ID " +
				$" LEFT JOIN { "@YEAR.M_UOM"} UOM ON PRD.RATE_ON = UOM.ID " +
				$" WHERE 1=1 { s} ORDER BY PR.TRANS_DATE, PR.TRANS_NO, PR.ID";
			// Rows are mapped onto R_PUR_REG by column alias, so each alias in the SELECT needs a
			// matching property name.
			detailRows = await _db.GetDataAsync<R_PUR_REG> ( sql );

			// Keeps the order totals only on the first row of each order. An order with three
			// lines and TOT_NET_AMT 1,000 would otherwise add 3,000 to the SUM footer. After this
			// loop its rows hold 1,000, 0 and 0. Starting at 0 keeps the first row's totals unless
			// its BILL_ID is 0.
			int bill_id = 0;
			for ( int i = 0 ; i < detailRows.Count ; i++ ) {
				if ( bill_id == detailRows[i].BILL_ID ) {
					detailRows[i].TOT_AMT = decimal.Zero;
					detailRows[i].TOT_ADD = decimal.Zero;
					detailRows[i].TOT_LESS = decimal.Zero;
					detailRows[i].TOT_TAX1 = decimal.Zero;
					detailRows[i].TOT_TAX2 = decimal.Zero;
					detailRows[i].TOT_TAX3 = decimal.Zero;
					detailRows[i].TOT_TAX4 = decimal.Zero;
					detailRows[i].TOT_TAX5 = decimal.Zero;
					detailRows[i].TOT_NET_AMT = decimal.Zero;
				} else {
					bill_id = detailRows[i].BILL_ID;
				}
			}
			aGroup.Clear ();

			// Clears the RATE footer on every load, so Summary or an empty result never shows an
			// average left from an earlier Details load.
			if ( detColumns.Count > 0 ) detColumns.GetColumn ( "RATE" ).FooterText = null;
			// The average needs line quantities, which are present only in Details. The view check
			// keeps the footer empty in Summary.
			if ( detColumns.Count > 0 && detailRows.Count > 0 && rptView == 2 ) {
				// A total QTY2 of zero would make the division below throw. In that case the RATE
				// footer stays empty.
				if ( detailRows.Sum ( x => x.QTY2 ).toDecimal () != decimal.Zero ) {
					// Average rate = total line net amount of the shown lines / total QTY2. For
					// example, lines with nets 600 and 400 and QTY2 30 and 20 give 1,000 / 50 = 20.00.
					detColumns.GetColumn ( "RATE" ).FooterText = (detailRows.Sum ( x => x.NET_AMOUNT ).toDecimal () / detailRows.Sum ( x => x.QTY2 ).toDecimal ()).ToString ( "N2" );
				}
			}
			// Ends the loading state set at the start, and the call below renders the new rows and
			// footer.
			loading = false;
			StateHasChanged ();
		}

		/// <summary>
		/// Clears every list and the dictionary so their contents are released with the page.
		/// SuppressFinalize then tells the runtime not to run a finalizer for this instance.
		/// </summary>
		void IDisposable.Dispose () {
			detColumns.Clear ();
			detailRows.Clear ();
			bookList.Clear ();
			accList.Clear ();
			itemList.Clear ();
			itemGrpList.Clear ();
			
			aItemIds.Clear ();
			aItemGrpIds.Clear ();
			aBookIds.Clear ();
			aAccIds.Clear ();
			aGroup.Clear ();
			reportViewAs.Clear ();

			GC.SuppressFinalize ( this );
		}

		/// <summary>
		/// One grid row, whose property names match the SELECT aliases used by GetDataAsync.
		/// BILL_ID is the order's ID, which the total-blanking loop groups on. REF_NO_LINK holds
		/// the purchaseorder link used by the TRANS_NO link button. In Summary the item-level
		/// properties come back empty, because the detail join never matches.
		/// </summary>
		private class R_PUR_REG {
			public int BILL_ID { get; set; }
			public string TRANS_CHR { get; set; }
			public int TRANS_NO { get; set; }
			public DateTime TRANS_DATE { get; set; }
			public string ORDER_REF_NO { get; set; }
			public string BOOK { get; set; }
			public string SUPPLIER { get; set; }
			public short DUE_DAYS { get; set; }
			public string REMARKS { get; set; }
			public decimal TOT_AMT { get; set; }
			public decimal TOT_ADD { get; set; }
			public decimal TOT_LESS { get; set; }
			public decimal TOT_TAX1 { get; set; }
			public decimal TOT_TAX2 { get; set; }
			public decimal TOT_TAX3 { get; set; }
			public decimal TOT_TAX4 { get; set; }
			public decimal TOT_TAX5 { get; set; }
			public decimal TOT_NET_AMT { get; set; }

			public string ITEM_GROUP { get; set; }
			public string ITEM_NAME { get; set; }
			public decimal QTY1 { get; set; }
			public decimal QTY2 { get; set; }
			public decimal QTY3 { get; set; }
			public decimal RATE { get; set; }
			public string RATE_ON { get; set; }
			public decimal AMOUNT { get; set; }
			public decimal ADD_AMT { get; set; }
			public decimal LESS_AMT { get; set; }
			public decimal TAX1_AMT { get; set; }
			public decimal TAX2_AMT { get; set; }
			public decimal TAX3_AMT { get; set; }
			public decimal TAX4_AMT { get; set; }
			public decimal TAX5_AMT { get; set; }
			public decimal NET_AMOUNT { get; set; }
			public bool IS_ACTIVE { get; set; }
			public string REF_NO_LINK { get; set; }
		}
	}
}
