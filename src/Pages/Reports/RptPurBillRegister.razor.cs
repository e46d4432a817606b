/*
 * Purchase bill register report page that shows a filter panel and a grid of purchase bills,
 * either one row per bill (summary view) or one row per bill line (details view). The first render
 * fills the lookup lists, reads the default date range and the tax setup, and builds both column
 * sets once. After that, each load request, view change or grouping change runs LoadData. LoadData
 * turns the selected books, accounts, items, item groups, dates and group positions into a SQL
 * filter and sort order, runs the query for the current view and replaces detailRows. The loading
 * flag and the filled detColumns list gate every load: nothing is fetched before setup ends or
 * while a query runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;
using static valbemexBlazor.Common;
using static valbemexBlazor.Controls.AllExtension;

namespace zenlaFen.Pages.Reports
{
	/// <summary>
	/// Routable report component. It implements IDisposable so that its lists are emptied when the
	/// component is disposed.
	/// </summary>
	[Route("/purbillregister")]
	public class RptPurBillRegister : ComponentBase, IDisposable
	{
		[Inject] IJSRuntime js { get; set; }
		[Inject] IStringLocalizer<Resource> localizer { get; set; }
		/// <summary>
		/// The two list services fill the filter combos. The inventory service supplies items and
		/// item groups, and the account service supplies books, suppliers and agents.
		/// </summary>
		[Inject] IInventory_Services _dbInvtLst { get; set; }
		[Inject] IAccount_Services _dbAccLst { get; set; }
		[Inject] ICommon_Service _dbCmn { get; set; }
		/// <summary>
		/// Runs the tax setup query and both report queries, mapping each result row by column name
		/// onto the requested row type.
		/// </summary>
		[Inject] ISqlDB _db { get; set; }
		/// <summary>
		/// Set on first render, given a view suffix by RptViewChanged, and used both in pageTitle
		/// and as the prefix of the error alert.
		/// </summary>
		private string reportTitle { get; set; } = "";
		/// <summary>
		/// Rebuilt by every LoadData as the company name, a "|" separator, the report title and the
		/// date range in dd-MM-yyyy form.
		/// </summary>
		private string pageTitle { get; set; }
		/// <summary>
		/// True while first-render setup or a query runs. LoadData returns at once while it is set,
		/// so a load requested during a running query is dropped rather than queued.
		/// </summary>
		bool loading;
		/// <summary>
		/// Browser height minus 350, passed to the grid as its pixel height. It stays 0 until
		/// first-render setup reads the browser size.
		/// </summary>
		int screenHeight;
		int screenWidth;
		/// <summary>
		/// 1-based positions of the ticked entries in reportGroupBy, written back by the check box
		/// component. LoadData maps them to group columns in this order, so this order also sets
		/// the group nesting and the SQL sort order. When it is empty, nothing is grouped.
		/// </summary>
		private byte[] aGroupOn = Array.Empty<byte>();
		/// <summary>
		/// 1 selects the summary view and 2 the details view. It also serves as a 1-based index
		/// into reportViewAs for the title suffix.
		/// </summary>
		private byte rptView = 1;
		/// <summary>
		/// Both column lists are filled once on first render. A non-empty detColumns is what
		/// LoadData and RptViewChanged take as the sign that setup has finished.
		/// </summary>
		private List<DGColumn> sumColumns = new();
		private List<DGColumn> detColumns = new();
		/// <summary>
		/// Shared by both grid branches. LoadData clears it and then replaces it with each query
		/// result.
		/// </summary>
		private List<R_PUR_REG> detailRows = new();
		private List<AccList> bookList = new();
		/// <summary>
		/// Holds supplier accounts followed by agent accounts. The SQL filter matches the chosen
		/// ids against both the delivery and the supplier account of a bill.
		/// </summary>
		private List<AccList> accList = new();
		private List<M_ITEM> itemList = new();
		private List<M_ITEM_GROUP> itemGrpList = new();
		private List<M_TAX_SETUP> taxSetup = new();
		/// <summary>
		/// Each id list left empty adds no condition for its field. Item and item group ids are
		/// applied only in the details view.
		/// </summary>
		private List<int> aItemIds = new();
		private List<int> aItemGrpIds = new();
		private List<short> aBookIds = new();
		private List<short> aAccIds = new();
		/// <summary>
		/// Filled from the S_DATE and E_DATE values on first render. toDate is then capped at
		/// today.
		/// </summary>
		DateTime fromDate, toDate;
		/// <summary>
		/// Group column key mapped to the value passed to the grid's GroupColumns. Item and bill
		/// grouping give two comma-joined columns as the value. LoadData rebuilds it on every run.
		/// </summary>
		private Dictionary<string, string> aGroup = new();
		/// <summary>
		/// Replaced by localized labels on first render. The order must stay Summary then Details,
		/// because reportViewAs[rptView-1] picks the title suffix.
		/// </summary>
		private List<string> reportViewAs = new() { "Summary", "Details" };
		/// <summary>
		/// Placeholder list replaced on first render. Position+1 is the byte LoadData decodes: 1
		/// Book, 2 Date, 3 Supplier, 4 Area, and, in the details view only, 5 Item, 6 Item Category
		/// and 7 Bill.
		/// </summary>
		private List<string> reportGroupBy = new() { "X", "Date" };

		/// <summary>
		/// Renders the report shell with its title, page title, loading flag and load callback. Two
		/// render fragments are passed in: the filter panel and the grid for the current view.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenComponent<ValbemexReport>(0);
			__builder.AddAttribute(1, "ReportTitle", reportTitle);
			__builder.AddAttribute(2, "PageTitle", pageTitle);
			__builder.AddAttribute(3, "Loading", loading);
			// The shell's load action calls LoadData directly, so an explicit load follows the
			// same gating as view and group changes.
			__builder.AddAttribute(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));
			// The filter panel is one table row with four cells: books and suppliers; date range
			// and view; grouping check boxes; item categories and items.
			__builder.AddAttribute(5, "FilterArea", (RenderFragment)(__builder2 =>
			{
				__builder2.OpenElement(6, "table");
				__builder2.OpenElement(7, "tr");
				__builder2.OpenElement(8, "td");
				__builder2.OpenComponent<ValbemexCombo<short, AccList>>(9);
				__builder2.AddAttribute(10, "Values", aBookIds);
				__builder2.AddAttribute(11, "Name", "cmbBOOK_IDs");
				__builder2.AddAttribute(12, "DataSource", bookList);
				__builder2.AddAttribute(13, "FieldValue", "ID");
				__builder2.AddAttribute(14, "FieldText", "ACC_NAME");
				__builder2.AddAttribute(15, "Caption",
				(localizer)["Book"]);
				__builder2.AddAttribute(16, "Style", "width:90px|width:380px");
				__builder2.AddAttribute(17, "Multiselection", true);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(18, "\r\n                    ");
				__builder2.OpenComponent<ValbemexCombo<short, AccList>>(19);
				__builder2.AddAttribute(20, "Values", aAccIds);
				__builder2.AddAttribute(21, "Name", "cmbACC_IDs");
				__builder2.AddAttribute(22, "DataSource", accList);
				__builder2.AddAttribute(23, "FieldValue", "ID");
				__builder2.AddAttribute(24, "FieldText", "ACC_NAME");
				__builder2.AddAttribute(25, "Caption",
				(localizer)["Supplier"]);
				__builder2.AddAttribute(26, "Style", "width:90px|width:380px");
				__builder2.AddAttribute(27, "Multiselection", true);
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(28, "\r\n                ");
				__builder2.OpenElement(29, "td");
				__builder2.OpenComponent<ValbemexDate_From_To>(30);
				__builder2.AddAttribute(31, "Type", inputType.Date);
				__builder2.AddAttribute(32, "Name", "txtInftDate");
				__builder2.AddAttribute(33, "Caption",
				(localizer)["Date"]);
				__builder2.AddAttribute(34, "ToCaption",
				(localizer)["To"]);
				__builder2.AddAttribute(35, "Style", "width:70px|width:120px|width:40px|width:120px");
				__builder2.AddAttribute(36, "Value", fromDate);
				// These lambdas write the picked dates back to the fields. The next LoadData reads
				// them for both the date filter and the page title.
				__builder2.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => fromDate = __value));
				__builder2.AddAttribute(38, "ToValue", toDate);
				__builder2.AddAttribute(39, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => toDate = __value));
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(40, "\r\n                    ");
				__builder2.OpenComponent<ValbemexRadioB>(41);
				__builder2.AddAttribute(42, "Name", "rptView");
				__builder2.AddAttribute(43, "Caption",
				(localizer)["View"]);
				__builder2.AddAttribute(44, "Values", reportViewAs);
				// RptViewChanged reads rptView, so it depends on the ValueChanged update to
				// rptView having been applied before it runs.
				__builder2.AddAttribute(45, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
				__builder2.AddAttribute(46, "Style", "width:70px|width:280px");
				__builder2.AddAttribute(47, "Value", rptView);
				__builder2.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<byte>(this, __value => rptView = __value));
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(49, "\r\n                ");
				__builder2.OpenElement(50, "td");
				__builder2.OpenComponent<ValbemexRCheckB>(51);
				__builder2.AddAttribute(52, "Name", "rptGroup");
				__builder2.AddAttribute(53, "Caption",
				(localizer)["Group"]);
				__builder2.AddAttribute(54, "Values", reportGroupBy);
				// RptGroupChanged reloads at once, and LoadData reads aGroupOn, which is kept
				// current by the ValueChanged binding below.
				__builder2.AddAttribute(55, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, RptGroupChanged));
				__builder2.AddAttribute(56, "Style", "width:70px|width:300px");
				__builder2.AddAttribute(57, "Value", aGroupOn);
				__builder2.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, __value => aGroupOn = __value));
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.AddMarkupContent(59, "\r\n                ");
				__builder2.OpenElement(60, "td");
				__builder2.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(61);
				__builder2.AddAttribute(62, "Values", aItemGrpIds);
				__builder2.AddAttribute(63, "Name", "cmbITEM_GRP_IDs");
				__builder2.AddAttribute(64, "DataSource", itemGrpList);
				__builder2.AddAttribute(65, "FieldValue", "ID");
				__builder2.AddAttribute(66, "FieldText", "ITEM_GROUP");
				__builder2.AddAttribute(67, "Caption",
				(localizer)["Item Category"]);
				__builder2.AddAttribute(68, "Style", "width:100px|width:260px");
				__builder2.AddAttribute(69, "Multiselection", true);
				__builder2.CloseComponent();
				__builder2.AddMarkupContent(70, "\r\n                    ");
				__builder2.OpenComponent<ValbemexCombo<int, M_ITEM>>(71);
				__builder2.AddAttribute(72, "Values", aItemIds);
				__builder2.AddAttribute(73, "Name", "cmbITEM_IDs");
				__builder2.AddAttribute(74, "DataSource", itemList);
				__builder2.AddAttribute(75, "FieldValue", "ID");
				__builder2.AddAttribute(76, "FieldText", "ITEM_NAME");
				__builder2.AddAttribute(77, "Caption",
				(localizer)["Item"]);
				__builder2.AddAttribute(78, "Style", "width:60px|width:300px");
				__builder2.AddAttribute(79, "Multiselection", true);
				__builder2.CloseComponent();
				__builder2.CloseElement();
				__builder2.CloseElement();
				__builder2.CloseElement();
			}));
			// The two branches differ only in their column list and sequence numbers. Because the
			// sequence numbers differ, switching views makes the renderer replace the grid instead
			// of updating it in place.
			__builder.AddAttribute(80, "ReportArea", (RenderFragment)(__builder2 =>
			{
				if (rptView == 1)
				{
					__builder2.OpenComponent<DataGridComponent<R_PUR_REG>>(81);
					__builder2.AddAttribute(82, "Name", "rptGrid");
					__builder2.AddAttribute(83, "DataItems", detailRows);
					__builder2.AddAttribute(84, "Columns", sumColumns);
					__builder2.AddAttribute(85, "Height", (screenHeight).ToString() + "px");
					__builder2.AddAttribute(86, "GroupColumns", aGroup);
					__builder2.AddAttribute(87, "Searching", false);
					__builder2.AddAttribute(88, "FooterVisible", true);
					__builder2.AddAttribute(89, "GVStatus", GridViewStatus.None);
					__builder2.CloseComponent();
				}
				else
				{
					__builder2.OpenComponent<DataGridComponent<R_PUR_REG>>(90);
					__builder2.AddAttribute(91, "Name", "rptGrid");
					__builder2.AddAttribute(92, "DataItems", detailRows);
					__builder2.AddAttribute(93, "Columns", detColumns);
					__builder2.AddAttribute(94, "Height", (screenHeight).ToString() + "px");
					__builder2.AddAttribute(95, "GroupColumns", aGroup);
					__builder2.AddAttribute(96, "Searching", false);
					__builder2.AddAttribute(97, "FooterVisible", true);
					__builder2.AddAttribute(98, "GVStatus", GridViewStatus.None);
					__builder2.CloseComponent();
				}
			}));
			__builder.CloseComponent();
		}

		/// <summary>
		/// All setup runs once after the first render, when JavaScript interop calls can be made.
		/// No report data is fetched here; the first query waits for a load, view or group action.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				reportTitle = (localizer)["Purchase"] + " " + (localizer)["Register"];
				reportViewAs = new() { (localizer)["Summary"], (localizer)["Details"] };
				// First-render group choices cover only the four summary entries. RptViewChanged
				// widens them to seven for the details view.
				reportGroupBy = new() { (localizer)["Book"], (localizer)["Date"], (localizer)["Supplier"], (localizer)["Area"] };
				var z = await Common.GetValue("S_DATE", js); fromDate = z.toDateTime();
				z = await Common.GetValue("E_DATE", js); toDate = z.toDateTime();
				// An end date later than today is cut back to today's date, so an end value set at
				// the close of a year shows bills only up to today.
				if (toDate > DateTime.Now.Date) toDate= DateTime.Now.Date;
				// Keeps LoadData out while the lists and columns below are being filled.
				loading = true;
				// The browser dimensions arrive as [height, width]. For example, a height of 900
				// gives a grid height of 550px.
				var res = await js.InvokeAsync<int[]>("getBrowserDimension");
				this.screenHeight = res[0] - 350;
				this.screenWidth = res[1] - 20;
				bookList = await _dbAccLst.GetAccList(AccTypes.Book, "", false);
				accList = await _dbAccLst.GetAccList(AccTypes.Supplier, "", true); 
				// Agent accounts are appended after the suppliers, so a single combo offers both
				// kinds of account.
				var zList= await _dbAccLst.GetAccList(AccTypes.Agent, "", true);
				accList.AddRange(zList);
				itemList = await _dbInvtLst.GetItemList();
				itemGrpList = await _dbInvtLst.GetItemGroupList(true);
				// Reads the purchase tax captions that are shown at line level (D) or bill level
				// (M), ordered by level and then by index. The loops below use these rows to
				// rename and show matching columns.
				taxSetup = await _db.GetDataAsync<M_TAX_SETUP>($"SELECT AL_CAPTION, DB_FIELD_NAME, SHOW_IN FROM @YEAR.M_TAX_SETUP WHERE MENU_NAME = 'purchase' AND SHOW_IN IN ('D','M') ORDER BY SHOW_IN, INDEX_NO");
				//Summary Details Grid Columns
				sumColumns.AddRange(new DGColumn[] {
					new DGColumn { Name = "TRANS_DATE", Width = "100px", Caption = (localizer)["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
					new DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", Visible = false, CellAlignment = CellAlignment.Center },
					new DGColumn { Name = "TRANS_NO", Width = "80px", Caption = (localizer)["Bill"] +" " + (localizer)["No."], InputType = inputType.Link, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Center, FooterText = "COUNT" },
					new DGColumn { Name = "SUPPLIER", Width = "250px", Caption = (localizer)["Supplier"] },
					new DGColumn { Name = "SUPPLIER_AREA", Width = "100px", Caption = (localizer)["Area"], CellAlignment = CellAlignment.Center},
					new DGColumn { Name = "SUPPLIER_MOBILE", Width = "110px", Caption = (localizer)["Mobile"], CellAlignment = CellAlignment.Center},
					new DGColumn { Name = "DUE_DAYS", Width = "70px", Caption = (localizer)["Due Days"], CellAlignment = CellAlignment.Center},
					new DGColumn { Name = "TOT_QTY1", Width = "80px", Caption = (localizer)["Total"] +" " + (localizer)["Piece"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N0", FooterText = "SUM" },
					new DGColumn { Name = "TOT_QTY2", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Weight"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N3", FooterText = "SUM" },
					new DGColumn { Name = "TOT_QTY3", Width = "100px", Caption = (localizer)["Total"] +" " + (localizer)["Liter"], Visible = false, CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N3", FooterText = "SUM" },
					new DGColumn { Name = "AVG_RATE", Width = "100px", Caption = (localizer)["Avg. Rate"], Visible = false, CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2" },
					new DGColumn { Name = "TOT_AMT", Width = "140px", Caption = (localizer)["Total"] +" " + (localizer)["Amount"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_ADD", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Add"], Visible = false, CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_LESS", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Less"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAXABLE_AMT", Width = "140px", Caption = (localizer)["Total"] +" " + (localizer)["Taxable"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_TAX1", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Tax"]+" 1", CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_TAX2", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Tax"]+" 2" , CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_TAX3", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Tax"]+" 3", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_TAX4", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Tax"]+" 4", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_TAX5", Width = "120px", Caption = (localizer)["Total"] +" " + (localizer)["Tax"]+" 5", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "NET_AMOUNT", Width = "140px", Caption = (localizer)["Net"] +" " + (localizer)["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "ADLS1_AMT", Width = "100px", Caption = (localizer)["Round Off"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "ADLS2_AMT", Width = "100px", Caption = (localizer)["Add"], Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "ADLS3_AMT", Width = "100px", Caption = (localizer)["Less"], Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TOT_NET_AMT", Width = "140px", Caption = (localizer)["Total"] +" " + (localizer)["Net"] +" " + (localizer)["Amount"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "PAID_AMOUNT", Width = "120px", Caption = (localizer)["Received"] +" " + (localizer)["Amount"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
					new DGColumn { Name = "PUR_REF_NO", Width = "120px", Caption = (localizer)["Ref. No."] },
					new DGColumn { Name = "REMARKS", Width = "200px", Caption = (localizer)["Remarks"] },
					new DGColumn { Name = "TRANSPORT", Width = "200px", Caption = (localizer)["Transport"] , Visible = false},
					new DGColumn { Name = "TRANS_LR_NO", Width = "200px", Caption = (localizer)["LR"] + " " + (localizer)["No."], Visible = false },
					new DGColumn { Name = "TRANS_LR_DATE", Width = "200px", Caption = (localizer)["LR"] + " " + (localizer)["Date"], Visible = false, InputType = inputType.Date, Format = "dd-MM-yyyy" },
					new DGColumn { Name = "DRIVER_NAME", Width = "200px", Caption = (localizer)["Driver"], Visible = false },
					new DGColumn { Name = "VEHICLE_NO", Width = "150px", Caption = (localizer)["Vehicle"], Visible = false },
					new DGColumn { Name = "E_BILL_NO", Width = "150px", Caption = "e-" + (localizer)["Bill"]+(localizer)["No."], Visible = false },
					new DGColumn { Name = "E_BILL_DATE", Width = "120px", Caption = "e-" + (localizer)["Bill"]+(localizer)["Date"], Visible = false, InputType = inputType.Date, Format = "dd-MM-yyyy" },
					new DGColumn { Name = "BOOK", Width = "250px", Caption = (localizer)["Book"], Visible = false, CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID" }   
				});
				// For each tax row, the first summary column named TOT_<field> or <field>_AMT is
				// renamed to the localized caption and made visible. For example, a field TAX3
				// shows TOT_TAX3, and a field ADLS2 shows ADLS2_AMT; a bill-level (M) row gets "
				// (M)" appended. Columns that no tax row names keep their default caption and
				// visibility.
				foreach (var tax in taxSetup)
				{
					var _dgc = sumColumns.Find(x => x.Name == ("TOT_" + tax.DB_FIELD_NAME) || x.Name == (tax.DB_FIELD_NAME + "_AMT"));
					if (_dgc is not null)
					{
						_dgc.Caption = (localizer)[tax.AL_CAPTION] + (tax.SHOW_IN == "M" ? " (M)" : "");
						_dgc.Visible = true;
					}
				}
				// In the details view, bill-level values repeat on every line of a bill. Those
				// columns carry SuppressOn = BILL_ID, while the item and line amount columns do
				// not.
				detColumns.AddRange(new DGColumn[] {
					new DGColumn { Name = "TRANS_DATE", Width = "100px", Caption = (localizer)["Date"], InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID" },
					new DGColumn { Name = "TRANS_CHR", Width = "50px", Caption = ".", Visible = false, CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID" },
					new DGColumn { Name = "TRANS_NO", Width = "80px", Caption = (localizer)["Bill"]+" " + (localizer)["No."], InputType = inputType.Link, ValueMember = "REF_NO_LINK", CellAlignment = CellAlignment.Center, SuppressOn = "BILL_ID", FooterText = "COUNT" },
					new DGColumn { Name = "SUPPLIER", Width = "250px", Caption = (localizer)["Supplier"], SuppressOn = "BILL_ID" },
					new DGColumn { Name = "ITEM_CODE", Width = "60px", Caption = (localizer)["Code"], InputType = inputType.Number, Format = "N0" },
					new DGColumn { Name = "ITEM_NAME", Width = "230px", Caption = (localizer)["Item Name"] },
					new DGColumn { Name = "QTY1", Width = "100px", Caption = (localizer)["Piece"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N0", FooterText = "SUM" },
					new DGColumn { Name = "QTY2", Width = "120px", Caption = (localizer)["Weight"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N3", FooterText = "SUM" },
					new DGColumn { Name = "QTY3", Width = "90px", Caption = (localizer)["Meter"], Visible = false, CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2" },
					new DGColumn { Name = "RATE", Width = "110px", Caption = (localizer)["Rate"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2" },
					new DGColumn { Name = "RATE_ON", Width = "110px", Caption = (localizer)["Unit"], CellAlignment = CellAlignment.Center },
					new DGColumn { Name = "AMOUNT", Width = "140px", Caption = (localizer)["Amount"] +".", CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "ITEM_BATCH_NO", Width = "150px", Caption = (localizer)["Item"] +" " + (localizer)["Batch"] +" " + (localizer)["No."] },
					new DGColumn { Name = "ITEM_SERIAL_NO", Width = "100px", Caption = (localizer)["Item"] +" " + (localizer)["Serial"] +" " + (localizer)["No."] },
					new DGColumn { Name = "MFG_DATE", Width = "90px", Caption = (localizer)["Mfg.Date"], Visible = false, InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
					new DGColumn { Name = "EXP_DATE", Width = "90px", Caption = (localizer)["Exp.Date"], Visible = false, InputType = inputType.Date, Format = "dd-MM-yyyy", CellAlignment = CellAlignment.Center },
					new DGColumn { Name = "ADD_AMT", Width = "120px", Caption = (localizer)["Add"], Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "LESS_AMT", Width = "120px", Caption = (localizer)["Less"], CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAXABLE_AMT", Width = "140px", Caption = (localizer)["Total"] +" " + (localizer)["Taxable"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAX1_AMT", Width = "120px", Caption = (localizer)["Tax"]+" 1", CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAX2_AMT", Width = "120px", Caption = (localizer)["Tax"]+" 2", CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAX3_AMT", Width = "120px", Caption = (localizer)["Tax"]+" 3", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAX4_AMT", Width = "120px", Caption = (localizer)["Tax"]+" 4", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "TAX5_AMT", Width = "120px", Caption = (localizer)["Tax"]+" 5", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "NET_AMOUNT", Width = "140px", Caption = (localizer)["Net"] + " " + (localizer)["Amount"],  CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM" },
					new DGColumn { Name = "ADLS1_AMT", Width = "120px", Caption = (localizer)["Round Off"]+"(M)", CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID" },
					new DGColumn { Name = "ADLS2_AMT", Width = "100px", Caption = (localizer)["Add"]+"(M)", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID" },
					new DGColumn { Name = "ADLS3_AMT", Width = "100px", Caption = (localizer)["Less"]+"(M)", Visible = false, CellAlignment = CellAlignment.Right, InputType = inputType.Number, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID" },
					new DGColumn { Name = "TOT_NET_AMT", Width = "140px", Caption = (localizer)["Total"] +" " + (localizer)["Net"] +" " + (localizer)["Amount"], CellAlignment = CellAlignment.Right, InputType= inputType.Number, Format = "N2", FooterText = "SUM", SuppressOn = "BILL_ID" },
					new DGColumn { Name = "PUR_CHLN_NO", Width = "100px", Caption = (localizer)["Challan"] +" " + (localizer)["No."] , Visible = false},
					new DGColumn { Name = "PUR_ORDR_NO", Width = "100px", Caption = (localizer)["Order"] +" " + (localizer)["No."] , Visible = false}
				});
				// Detail columns match only <field>_AMT. A field TAX3 therefore shows TAX3_AMT,
				// and no TOT_ column is looked up here.
				foreach (var tax in taxSetup)
				{
					var _dgc = detColumns.Find(x => x.Name == (tax.DB_FIELD_NAME + "_AMT"));
					if (_dgc is not null)
					{
						_dgc.Caption = (localizer)[tax.AL_CAPTION] + (tax.SHOW_IN == "M" ? " (M)" : "");
						_dgc.Visible = true;
					}
				}
				// Clearing loading and calling StateHasChanged is needed because changes made in
				// OnAfterRenderAsync are not rendered on their own.
				loading = false;
				StateHasChanged();
			}
		}
		/// <summary>
		/// Reloads the report with the new grouping.
		/// </summary>
		private void RptGroupChanged()
		{
			// LoadData keeps its own loading flag (and skips while it is set).
			LoadData();
			// LoadData returns to this caller at its first await, so this render shows the loading
			// state and the cleared rows while the query runs.
			StateHasChanged();
		}
		/// <summary>
		/// Does nothing before setup ends. Otherwise it swaps the group choices for the chosen
		/// view, adds the view to the title and reloads. aGroupOn is kept as it is, and LoadData
		/// ignores positions 5 to 7 in the summary view.
		/// </summary>
		private void RptViewChanged()
		{
			if (detColumns.Count<1) return;
			if (rptView == 2)
			{
				reportGroupBy = new() { (localizer)["Book"], (localizer)["Date"], (localizer)["Supplier"], (localizer)["Area"], (localizer)["Item"], (localizer)["Item Category"], (localizer)["Bill"] };
			} else
			{
				reportGroupBy = new() { (localizer)["Book"], (localizer)["Date"], (localizer)["Supplier"], (localizer)["Area"] };
			}
			reportTitle = (localizer)["Purchase"] + " " + (localizer)["Register"];
			// For example, rptView 2 gives "Purchase Register ( Details ) " with the localized
			// words.
			reportTitle += " ( "+ reportViewAs[rptView-1] + " ) ";
			LoadData();
		}
		/// <summary>
		/// Flow: gate on setup and loading, reset columns and groups, decode the group positions,
		/// build the WHERE clause, pick the summary or details query, sort by the groups, then
		/// replace detailRows. Any failure from the SQL build or the query ends in an alert, and
		/// the rows are left empty.
		/// </summary>
		private async void LoadData()
		{
			// Returns when setup has not finished or when a query is already running, so
			// overlapping requests never run two queries at once.
			if (detColumns.Count < 1 | loading) return;
			loading = true;
			var details = rptView == 2;
			// Clearing the rows first means the grid shows no rows from the previous filter while
			// the new query runs.
			detailRows.Clear();
			pageTitle = $"{await Common.GetValue("CMP_NAME", js)}|"; 
			pageTitle += $"{reportTitle} - ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
			try
			{
				// grpcol collects the SQL sort columns, each followed by a comma, in the order of
				// aGroupOn.
				var grpcol = ""; aGroup.Clear(); 
				// Grouping hides the column it groups on. These lines make the view's key columns
				// visible again, so a group dropped since the last load shows its column once
				// more.
				if (details)
				{
					GetColumn(detColumns, "TRANS_NO").Visible = true;
					GetColumn(detColumns, "TRANS_DATE").Visible = true;
					GetColumn(detColumns, "SUPPLIER").Visible = true;
					GetColumn(detColumns, "ITEM_CODE").Visible = true;
					GetColumn(detColumns, "ITEM_NAME").Visible = true;
				}
				else
				{
					GetColumn(sumColumns, "TRANS_NO").Visible = true;
					GetColumn(sumColumns, "TRANS_DATE").Visible = true;
					GetColumn(sumColumns, "SUPPLIER").Visible = true;
					GetColumn(sumColumns, "SUPPLIER_AREA").Visible = true;
				}
				// For example, aGroupOn {3, 2} gives aGroup keys SUPPLIER then TRANS_DATE, hides
				// both columns and sets grpcol to "SUPPLIER,TRANS_DATE,". A repeated position
				// makes Dictionary.Add throw, and the catch below turns that into an alert.
				foreach (var st in aGroupOn)
				{
					if (st == 1) { aGroup.Add("BOOK", "BOOK"); grpcol += "BOOK,"; }
					else if (st == 2) { aGroup.Add("TRANS_DATE", "TRANS_DATE"); GetColumn(detColumns, "TRANS_DATE").Visible = false; GetColumn(sumColumns, "TRANS_DATE").Visible = false; grpcol += "TRANS_DATE,"; }
					else if (st == 3) { aGroup.Add("SUPPLIER", "SUPPLIER"); GetColumn(detColumns, "SUPPLIER").Visible = false; GetColumn(sumColumns, "SUPPLIER").Visible = false; grpcol += "SUPPLIER,"; }
					else if (st == 4) { aGroup.Add("SUPPLIER_AREA", "SUPPLIER_AREA"); GetColumn(sumColumns, "SUPPLIER_AREA").Visible = false; grpcol += "SUPPLIER_AREA,"; }
					else if (st == 5 & details) { aGroup.Add("ITEM_NAME", "ITEM_CODE,ITEM_NAME"); GetColumn(detColumns, "ITEM_NAME").Visible = false; grpcol += "ITEM_NAME,"; }
					else if (st == 6 & details) { aGroup.Add("ITEM_GROUP", "ITEM_GROUP"); grpcol += "ITEM_GROUP,"; }
					else if (st == 7 & details) { GetColumn(detColumns, "TRANS_NO").Visible = false; GetColumn(detColumns, "TRANS_DATE").Visible = false; aGroup.Add("TRANS_NO", "TRANS_NO,TRANS_DATE"); }
				}
				// Only purchase bill vouchers (PRBL) are listed, whatever else is selected.
				var strWhere = " AND SL.VOU_TYPE = 'PRBL'";
				// For example, book ids {3, 5} give " AND SL.BOOK_ID IN (3,5)".
				if (aBookIds.Count > 0 ) strWhere += " AND SL.BOOK_ID IN (" + String.Join(',',aBookIds) +")" ;
				if (aAccIds.Count > 0 ) strWhere += $" AND (SL.DELIVERY_ID IN ({String.Join(',',aAccIds)}) OR SL.SUPPLIER_ID IN ({String.Join(',',aAccIds)}))"; 
				// Item and item group filters refer to the SLD detail table, which only the
				// details query joins, so they are added only in the details view.
				if (aItemIds.Count > 0 & details) strWhere += " AND SLD.ITEM_ID IN ("+ String.Join(',', aItemIds) +")"; 
				if (aItemGrpIds.Count > 0 & details) strWhere += " AND SLD.ITEM_GRP_ID IN ("+ String.Join(',', aItemGrpIds) +")";
				// The date range is applied only when fromDate falls after the year 2000. A
				// default DateTime, year 1, therefore gives no date condition.
				if (fromDate.Year > 2000) strWhere += " AND SL.TRANS_DATE BETWEEN " + fromDate.toSql("D", true) + " AND " + toDate.toSql("D", true);

				var sql = "";
				if (details)
				{
					// Gives one row per bill line through the LEFT JOIN to the detail table. A
					// line's taxable amount is AMOUNT + ADD_AMT − LESS_AMT; for example, 1000 + 50
					// − 20 = 1030. Supplier name and area come from the delivery account when it
					// exists, otherwise from the supplier account. The OUTER APPLY pivots a bill's
					// allowance rows into ADLS1_AMT to ADLS5_AMT by SR_NO, signed by AL_TYPE
					// (default '+'): a row with SR_NO 1, type '-' and amount 0.40 gives ADLS1_AMT
					// = -0.40. Bills without allowance rows still appear, with NULL allowance
					// columns.
					sql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.PUR_REF_NO, BK.ACC_NAME AS BOOK, ISNULL(MA.ACC_NAME, CS.ACC_NAME) AS SUPPLIER," +
						" CAR.AREA_NAME SUPPLIER_AREA, SL.REMARKS, ((SLD.AMOUNT+ISNULL(SLD.ADD_AMT,0))-ISNULL(SLD.LESS_AMT,0)) TAXABLE_AMT, " +
						" SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, SL.TOT_NET_AMT, SL.RCVD_AMOUNT AS PAID_AMOUNT, " +
						" ITG.ITEM_GROUP, IT.ITEM_CODE, IT.ITEM_NAME, SLD.QTY1, SLD.QTY2, SLD.QTY3, SLD.RATE, UOM.U_NAME AS RATE_ON, SLD.AMOUNT, " +
						" SLD.ADD_AMT, SLD.LESS_AMT, SLD.TAX1_AMT, SLD.TAX2_AMT, SLD.TAX3_AMT, SLD.TAX4_AMT, SLD.TAX5_AMT, SLD.NET_AMOUNT, RO.*, " +
						" SLD.ITEM_BATCH_NO, SLD.ITEM_SERIAL_NO, SLD.MFG_DATE, SLD.EXP_DATE, SLD.PUR_ORDR_NO, SLD.PUR_CHLN_NO, SL.TRANS_LR_NO, SL.TRANS_LR_DATE," +
						" TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO, SL.E_BILL_NO, SL.E_BILL_DATE, SL.ID AS BILL_ID, 'purchase?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK " +
						" FROM @YEAR.T_PUR_BILL SL " +
						" LEFT JOIN @YEAR.T_PUR_BILL_DET SLD ON SL.ID = SLD.PUR_BILL_ID"+
						" LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
						" LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.SUPPLIER_ID = CS.ID " +
						" LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID " +
						" LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID " +
						" LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] " +
						" LEFT JOIN @YEAR.M_ITEM IT ON SLD.ITEM_ID = IT.ID " +
						" LEFT JOIN @YEAR.M_ITEM_GROUP ITG ON IT.GROUP_ID = ITG.ID " +
						" LEFT JOIN @YEAR.M_UOM UOM ON SLD.RATE_ON = UOM.ID " +
						" LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID " +
						" OUTER APPLY ( " +
						"     SELECT PT.ADLS1_AMT, PT.ADLS2_AMT, PT.ADLS3_AMT, PT.ADLS4_AMT, PT.ADLS5_AMT FROM ( " +
						"     	SELECT 'ADLS' + RTRIM(XAL.SR_NO) + '_AMT' ADLS, CAST(RTRIM(ISNULL(XAL.AL_TYPE,'+')) + RTRIM(XAL.AL_AMT) AS decimal(8,2)) ADLS_AMT " +
						"     	FROM @YEAR.T_PUR_BILL_DET_AL XAL WHERE XAL.PUR_BILL_ID = SL.ID  " +
						"     ) ER  " +
						"     PIVOT ( " +
						"     	SUM([ADLS_AMT]) FOR [ADLS] IN (ADLS1_AMT, ADLS2_AMT, ADLS3_AMT, ADLS4_AMT, ADLS5_AMT) " +
						"     ) AS PT " +
						"  ) RO "; 
				}
				else
				{
					// Gives one row per bill from the header totals, with taxable = TOT_AMT +
					// TOT_ADD − TOT_LESS. NET_AMOUNT removes the first allowance, shown as Round
					// Off: a TOT_NET_AMT of 1180.40 with ADLS1_AMT 0.40 gives 1180.00. The mobile
					// number is taken from the delivery account only, MOBILE_1 first, otherwise
					// MOBILE_2.
					sql = "SELECT SL.TRANS_DATE, SL.TRANS_CHR, SL.TRANS_NO, SL.PUR_REF_NO, BK.ACC_NAME AS BOOK, ISNULL(MA.ACC_NAME, CS.ACC_NAME) AS SUPPLIER," +
						" CAR.AREA_NAME SUPPLIER_AREA, ISNULL(MA.MOBILE_1,MA.MOBILE_2) AS SUPPLIER_MOBILE, SL.DUE_DAYS, " +
						" SL.REMARKS, SL.TOT_QTY1, SL.TOT_QTY2, SL.TOT_AMT, SL.TOT_ADD, SL.TOT_LESS, ((SL.TOT_AMT+ISNULL(SL.TOT_ADD,0))-ISNULL(SL.TOT_LESS,0)) TAXABLE_AMT, " +
						" SL.TOT_TAX1, SL.TOT_TAX2, SL.TOT_TAX3, SL.TOT_TAX4, SL.TOT_TAX5, (SL.TOT_NET_AMT-ISNULL(RO.ADLS1_AMT,0)) NET_AMOUNT, SL.TOT_NET_AMT, SL.RCVD_AMOUNT AS PAID_AMOUNT, " +
						" RO.*, SL.TRANS_LR_NO, SL.TRANS_LR_DATE, TRN.ACC_NAME TRANSPORT, SL.DRIVER_NAME, SL.VEHICLE_NO, SL.E_BILL_NO, SL.E_BILL_DATE, " +
						" SL.ID AS BILL_ID, 'purchase?entryid=' + RTRIM(SL.ID) AS REF_NO_LINK  " +
						" FROM @YEAR.T_PUR_BILL SL " + 
						" LEFT JOIN @YEAR.M_ACCOUNT BK ON SL.BOOK_ID = BK.ID " +
						" LEFT JOIN @YEAR.M_ACCOUNT CS ON SL.SUPPLIER_ID = CS.ID " +
						" LEFT JOIN @YEAR.M_ACCOUNT MA ON SL.DELIVERY_ID = MA.ID " +
						" LEFT JOIN @YEAR.M_AREA CAR ON ISNULL(MA.AREA_ID,CS.AREA_ID) = CAR.ID " +
						" LEFT JOIN @YEAR.M_MEMBER MBR ON SL.[DELIVERY_ID] = MBR.[ID] " +
						" LEFT JOIN @YEAR.M_ACCOUNT TRN ON SL.TRANSPORT_ID = TRN.ID " +
						" OUTER APPLY ( " +
						"     SELECT PT.ADLS1_AMT, PT.ADLS2_AMT, PT.ADLS3_AMT, PT.ADLS4_AMT, PT.ADLS5_AMT FROM ( " +
						"     	SELECT 'ADLS' + RTRIM(XAL.SR_NO) + '_AMT' ADLS, CAST(RTRIM(ISNULL(XAL.AL_TYPE,'+')) + RTRIM(XAL.AL_AMT) AS decimal(8,2)) ADLS_AMT " +
						"     	FROM @YEAR.T_PUR_BILL_DET_AL XAL WHERE XAL.PUR_BILL_ID = SL.ID  " +
						"     ) ER  " +
						"     PIVOT ( " +
						"     	SUM([ADLS_AMT]) FOR [ADLS] IN (ADLS1_AMT, ADLS2_AMT, ADLS3_AMT, ADLS4_AMT, ADLS5_AMT) " +
						"     ) AS PT " +
						"  ) RO ";
				}
				// grpcol always ends with a comma, so the bill number and ID follow it as the final
				// sort keys (the ID keeps apart the lines of two bills of one number, of two books or
				// prefixes). For example, Book then Date gives "ORDER BY BOOK,TRANS_DATE,
				// SL.TRANS_NO, SL.ID". With no groups it gives "ORDER BY  SL.TRANS_NO, SL.ID". Only
				// bills with IS_OPEN = 0 are listed.
				sql += $" WHERE SL.IS_OPEN = 0 {strWhere} ORDER BY {grpcol} SL.TRANS_NO, SL.ID";
				// The query result replaces the list reference. The grid receives the new list on
				// the render triggered below.
				detailRows = await _db.GetDataAsync<R_PUR_REG>(sql);
			}
			catch (Exception ex)
			{
				// The alert shows the report title and the exception message. detailRows stays as
				// cleared above.
				await js.InvokeVoidAsync("alert", reportTitle + ": " + ex.Message);
			}
			// Reached after both success and failure, so a failed query does not block later
			// loads.
			loading = false;
			StateHasChanged();

		}
		/// <summary>
		/// Empties the filter, lookup and result lists when the component is disposed.
		/// </summary>
		void IDisposable.Dispose()
		{
			detColumns.Clear();
			detailRows.Clear();
			bookList.Clear();
			accList.Clear();
			itemList.Clear();
			itemGrpList.Clear();
			aItemIds.Clear();
			aItemGrpIds.Clear();
			taxSetup.Clear();
			aBookIds.Clear();
			aAccIds.Clear();
			aGroup.Clear();
			reportViewAs.Clear();
			GC.SuppressFinalize(this);
		} 

		/// <summary>
		/// Row shape shared by both queries, with properties named after the SQL column aliases.
		/// Properties that the current view's query does not select keep their default values, such
		/// as the item fields in the summary view or DUE_DAYS in the details view.
		/// </summary>
		private class R_PUR_REG
		{
			/// <summary>
			/// SL.ID of the bill. It is the last sort key and the SuppressOn key of the details
			/// view.
			/// </summary>
			public int BILL_ID { get; set; }
			public string TRANS_CHR { get; set; }
			public int TRANS_NO { get; set; }
			public DateTime TRANS_DATE { get; set; }
			public string PUR_REF_NO { get; set; }
			public string BOOK { get; set; }
			public string SUPPLIER { get; set; }
			public string SUPPLIER_AREA { get; set; }
			public string SUPPLIER_MOBILE { get; set; }
			public short DUE_DAYS { get; set; }
			public string REMARKS { get; set; }
			public decimal TOT_QTY1 { get; set; }
			public decimal TOT_QTY2 { get; set; }
			public decimal TOT_QTY3 { get; set; }
			public decimal AVG_RATE { get; set; }
			public decimal TOT_AMT { get; set; }
			public decimal TOT_ADD { get; set; }
			public decimal TOT_LESS { get; set; }
			public decimal TOT_TAX1 { get; set; }
			public decimal TOT_TAX2 { get; set; }
			public decimal TOT_TAX3 { get; set; }
			public decimal TOT_TAX4 { get; set; }
			public decimal TOT_TAX5 { get; set; }
			public decimal TOT_NET_AMT { get; set; }
			/// <summary>
			/// Filled from the allowance pivot by serial number. ADLS1_AMT is shown as Round Off
			/// and, in the summary view, is subtracted from the net amount.
			/// </summary>
			public decimal ADLS1_AMT { get; set; }
			public decimal ADLS2_AMT { get; set; }
			public decimal ADLS3_AMT { get; set; }
			public decimal ADLS4_AMT { get; set; }
			public decimal ADLS5_AMT { get; set; }
			/// <summary>
			/// Built as "purchase?entryid=" plus the trimmed bill id, for example
			/// "purchase?entryid=42". It is the ValueMember of the bill number link column.
			/// </summary>
			public string REF_NO_LINK { get; set; }
			/// <summary>
			/// Taken from the bill's RCVD_AMOUNT column in both queries.
			/// </summary>
			public decimal PAID_AMOUNT { get; set; }
			public string TRANSPORT { get; set; }
			public string TRANS_LR_NO { get; set; }
			public DateTime TRANS_LR_DATE { get; set; }
			public string DRIVER_NAME { get; set; }
			public string VEHICLE_NO { get; set; }
			public string E_BILL_NO { get; set; }
			public DateTime E_BILL_DATE { get; set; }
			public string ITEM_GROUP { get; set; }
			public string ITEM_CODE { get; set; }
			public string ITEM_NAME { get; set; }
			public decimal QTY1 { get; set; }
			public decimal QTY2 { get; set; }
			public decimal QTY3 { get; set; }
			public decimal RATE { get; set; }
			public string RATE_ON { get; set; }
			public decimal AMOUNT { get; set; }
			public string ITEM_BATCH_NO { get; set; }
			public string ITEM_SERIAL_NO { get; set; }
			public DateTime MFG_DATE { get; set; }
			public DateTime EXP_DATE { get; set; }
			public decimal ADD_AMT { get; set; }
			public decimal LESS_AMT { get; set; }
			/// <summary>
			/// Per line in the details view (line amount plus add minus less) and per bill in the
			/// summary view (header totals).
			/// </summary>
			public decimal TAXABLE_AMT { get; set; }
			public decimal TAX1_AMT { get; set; }
			public decimal TAX2_AMT { get; set; }
			public decimal TAX3_AMT { get; set; }
			public decimal TAX4_AMT { get; set; }
			public decimal TAX5_AMT { get; set; }
			/// <summary>
			/// In the details view this is the line's own NET_AMOUNT. In the summary view it is the
			/// bill's TOT_NET_AMT minus ADLS1_AMT.
			/// </summary>
			public decimal NET_AMOUNT { get; set; }
			public string PUR_ORDR_NO { get; set; }
			public string PUR_CHLN_NO { get; set; }
		}
	}
}
