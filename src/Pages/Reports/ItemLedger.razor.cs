/*
 * Renders the item ledger report page at /itemledger: a filter area with a date range, a summary
 * or detail view choice, multi-select item, category and company pickers and grouping checkboxes,
 * above a grid of ledger rows. On first render it reads the start date through Common.GetValue,
 * sizes the grid from the browser, loads the picker lists, builds the grid columns and starts
 * LoadData. LoadData sends the filters to the GET_ITEM_LEDGER stored procedure as comma-joined id
 * lists, then turns each item's rows into a running balance. groupChanged turns the ticked
 * grouping options into grid group keys and hidden columns, and changing the view reloads the
 * data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System.Data;
using static Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;

namespace zenlaFen.Pages.Reports
{

  [Route("/itemledger")]
  public class RptItemLedger : ComponentBase, IDisposable
  {

    /// <summary>
    /// One grid row. It is filled from the stored procedure result in LoadData, and BAL_QTY is then
    /// overwritten there with the running balance.
    /// </summary>
    public class RPT_ITEM_LEDGER
    {
      public int ID { get; set; }
      public DateTime VOU_DATE { get; set; }
      public string VOU_TYPE { get; set; }
      public string VOU_NO { get; set; }
      public string ITEM_CODE { get; set; }
      public string ITEM_NAME { get; set; }
      public string ITEM_GROUP { get; set; }
      public string ITEM_UNIT { get; set; }
      public string DEPARTMENT { get; set; }
      public string NARRATION { get; set; }
      public decimal REC_QTY { get; set; }
      public decimal ISS_QTY { get; set; }
      public decimal BAL_QTY { get; set; }
      /// <summary>
      /// Used as the ValueMember of the VOU_NO link column, so the voucher number cell links
      /// through this value.
      /// </summary>
      public string REF_NO_LINK { get; set; }
    }


    //General parameters
    string pageTitle { get; set; }
    /// <summary>
    /// Passed to ValbemexReport as Loading; LoadData sets it before the query and clears it
    /// afterwards.
    /// </summary>
    bool loading;
    /// <summary>
    /// Set on first render from the S_DATE value; both dates are sent to the procedure as
    /// yyyy-MM-dd.
    /// </summary>
    DateTime fromDate;
    DateTime toDate;
    [Inject] IJSRuntime js { get; set; }
    [Inject] IStringLocalizer<Resource> localizer { get; set; }
    [Inject] IAccount_Services _dbAccLst { get; set; }
    [Inject] IInventory_Services _dbInvtLst { get; set; }
    [Inject] ISqlDB? _db { get; set; }
    //___________________
    string reportTitle { get; set; } = "";
    /// <summary>
    /// 1 is the first option in the view radio (Summary). LoadData sends show_detail = true only
    /// when this is 2 (Details).
    /// </summary>
    byte rptView = 1;
    /// <summary>
    /// Replaced on first render by the browser height less 270 and passed to the grid as a pixel
    /// height.
    /// </summary>
    int screenHeight = 450;
    int screenWidth = 250;
    /// <summary>
    /// Ticked grouping options. It starts as [1], so the first load groups by item category.
    /// </summary>
    byte[] aGroupOn = [1];
    /// <summary>
    /// Selected ids from the item combo, sent as a comma list such as "3,7"; an empty selection is
    /// sent as an empty string.
    /// </summary>
    List<int> aItemId = [];
    List<int> aItemGrpId = [];
    List<short> aItemCmpIds { get; set; } = [];
    List<int> aGrpIds { get; set; } = [];
    List<M_DEPARTMENT> deptList = [];
    List<M_ITEM> itemList = [];
    List<M_ITEM_GROUP> grpList = [];
    List<M_ITEM_COMPANY> itemCmpList = [];
    /// <summary>
    /// Joined into dept_ids for the query.
    /// </summary>
    List<short> aDeptIds { get; set; } = [];
    /// <summary>
    /// Captions for the grouping checkboxes. On first render they become Item Category and Item
    /// Name, in the order that groupChanged reads as 1 and 2.
    /// </summary>
    List<string> grpFields = ["Department","Category"];
    List<string> reportViewAs =["Summary","Details"];
    /// <summary>
    /// Empty until first render fills it. RptViewChanged and groupChanged do nothing to columns
    /// while it is empty.
    /// </summary>
    List<DGColumn> detColumns = [];
    List<RPT_ITEM_LEDGER> detailRows = [];

    //Options
    Dictionary<string, string> aGroup = [];
    /// <summary>
    /// Builds the page by hand: the frame sequence numbers must be unique and stay fixed per call
    /// site for diffing to match frames, and every Open call needs its matching Close. The
    /// FilterArea and ReportArea fragments are slots of ValbemexReport.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
      //Report,Page Title
      __builder.OpenComponent<ValbemexReport>(0);
      __builder.AddComponentParameter(1, "ReportTitle", TypeCheck<string>(reportTitle));
      __builder.AddComponentParameter(2, "PageTitle", TypeCheck<string>(pageTitle));
      __builder.AddComponentParameter(3, "Loading", TypeCheck<bool>(loading));
      // The report's load button runs LoadData with whatever the filter fields hold at that
      // moment.
      __builder.AddComponentParameter(4, "onLoadClick", EventCallback.Factory.Create(this, LoadData));

      //Options
      __builder.AddAttribute(5, "FilterArea", TypeCheck<RenderFragment>((__builder2) =>
      {
        // One table row with three cells: dates and view, then item and grouping, then category
        // and company.
        __builder2.OpenElement(6, "table");
        __builder2.OpenElement(7, "tr");
        __builder2.OpenElement(8, "td");
        //Date: From and To
         __builder2.OpenComponent<ValbemexDate_From_To>(9);
        __builder2.AddComponentParameter(10, "Type", inputType.date);
        __builder2.AddComponentParameter(11, "Name", "txtInftDate");
        __builder2.AddComponentParameter(12, "Caption", (string)localizer["Date"]);
        __builder2.AddComponentParameter(13, "ToCaption", (string)localizer["To"]);
        __builder2.AddComponentParameter(14, "Style", "width:70px|width:130px|width:40px|width:130px");
        __builder2.AddComponentParameter(15, "Value", fromDate);
        // These callbacks write the picked dates back into the fields that LoadData reads; without
        // them the picks would never reach the query.
        __builder2.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<System.DateTime>(this, __value => fromDate = __value));
        __builder2.AddComponentParameter(17, "ToValue", toDate);
        __builder2.AddComponentParameter(18, "ToValueChanged", EventCallback.Factory.Create<System.DateTime>(this, __value => toDate = __value));
        __builder2.CloseComponent();

        __builder2.AddMarkupContent(19, @"
                    ");
        __builder2.OpenComponent<ValbemexRadioB>(20);
        __builder2.AddComponentParameter(21, "Name", "rptView");
        __builder2.AddComponentParameter(22, "Caption", (string)localizer["View"]);
        __builder2.AddComponentParameter(23, "Values", TypeCheck<List<string>>(reportViewAs));
        // A new view choice reloads the data through RptViewChanged, while ValueChanged stores the
        // choice in rptView.
        __builder2.AddComponentParameter(24, "ItemChanged", EventCallback.Factory.Create<byte>(this, RptViewChanged));
        __builder2.AddComponentParameter(25,"Style","width:70px|width:280px");
        __builder2.AddComponentParameter(26, "Value", rptView);
        __builder2.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<byte>(this, __value => rptView = __value));
        __builder2.CloseComponent();
        __builder2.CloseElement();

        __builder2.AddMarkupContent(28, @"
                ");
        __builder2.OpenElement(29, "td");

        // items   
        __builder2.OpenComponent<ValbemexCombo<int, M_ITEM>>(30);
        // The list instance is passed as is, and no ValueChanged callback is set here; LoadData
        // reads aItemId directly.
        __builder2.AddComponentParameter(31, "Values", TypeCheck<List<int>>(aItemId));
        __builder2.AddComponentParameter(32, "Name", "cmbITEM_IDs");
        __builder2.AddComponentParameter(33, "DataSource", TypeCheck<List<M_ITEM>>(itemList));
        __builder2.AddComponentParameter(34, "FieldValue", "ID");
        __builder2.AddComponentParameter(35, "FieldText", "ITEM_NAME");
        __builder2.AddComponentParameter(36, "Caption", (string)localizer["Item"]);
        __builder2.AddComponentParameter(37, "Multiselection", TypeCheck<bool>(true));
        __builder2.AddComponentParameter(38, "Style", "width:60px|width:450px");
        __builder2.CloseComponent();

        __builder2.AddMarkupContent(39, @"
                    ");
        __builder2.OpenComponent<ValbemexRCheckB>(40);
        __builder2.AddComponentParameter(41, "Name", "radGROUP");
        __builder2.AddComponentParameter(42, "Caption", (string)localizer["Group"]);
        __builder2.AddComponentParameter(43, "Values",TypeCheck<List<string>>(grpFields));
        __builder2.AddComponentParameter(44, "Style", "width:80px|width:300px");
        // Ticking or unticking a grouping option regroups the grid columns without querying again.
        __builder2.AddComponentParameter(45, "ItemChanged", EventCallback.Factory.Create<byte[]>(this, groupChanged));
        __builder2.AddComponentParameter(46, "Value", aGroupOn);
        __builder2.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<byte[]>(this, __value => aGroupOn = __value));
        __builder2.CloseComponent();

        __builder2.CloseElement();

        __builder2.AddMarkupContent(48, @"
                ");
        __builder2.OpenElement(49, "td");

        __builder2.OpenComponent<ValbemexCombo<int, M_ITEM_GROUP>>(50);
        __builder2.AddComponentParameter(51, "Values", TypeCheck<List<int>>(aItemGrpId));
        __builder2.AddComponentParameter(52, "Name", "cmbGROUP_IDs");
        __builder2.AddComponentParameter(53, "DataSource", TypeCheck<List<M_ITEM_GROUP>>(grpList));
        __builder2.AddComponentParameter(54, "FieldValue", "ID");
        __builder2.AddComponentParameter(55, "FieldText", "ITEM_GROUP");
        __builder2.AddComponentParameter(56, "Caption", (string)localizer["Category"]);
        __builder2.AddComponentParameter(57, "Multiselection", TypeCheck<bool>(true));
        __builder2.AddComponentParameter(58, "Style", "width:110px|width:350px");
        __builder2.CloseComponent();

        __builder2.AddMarkupContent(59, @"
                    ");

        __builder2.OpenComponent<ValbemexCombo<short, M_ITEM_COMPANY>>(60);
        __builder2.AddComponentParameter(61, "Values", TypeCheck<List<short>>(aItemCmpIds));
        __builder2.AddComponentParameter(62, "Name", "cmbITEM_CMP_IDs");
        __builder2.AddComponentParameter(63, "DataSource", TypeCheck<List<M_ITEM_COMPANY>>(itemCmpList));
        __builder2.AddComponentParameter(64, "FieldValue", "ID");
        __builder2.AddComponentParameter(65, "FieldText", "COMP_NAME");
        __builder2.AddComponentParameter(66, "Caption", (string)localizer["Company"]);
        __builder2.AddComponentParameter(67, "Style", "width:110px|width:350px");
        __builder2.AddComponentParameter(68, "Multiselection", TypeCheck<bool>(true));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.CloseElement();
        __builder2.CloseElement();
      }));

      //Report Area options
      __builder.AddAttribute(69, "ReportArea", TypeCheck<RenderFragment>((__builder2) =>
      {
                  //Item Data Grid
                  __builder2.OpenComponent<DataGridComponent<RPT_ITEM_LEDGER>>(70);
                  __builder2.AddComponentParameter(71, "Name", "rptGrid");
                  // LoadData replaces detailRows with a new list, so the grid picks up new rows
                  // only on the next render.
                  __builder2.AddComponentParameter(72, "DataItems", TypeCheck<List<RPT_ITEM_LEDGER>>(detailRows));
                  __builder2.AddComponentParameter(73, "Columns", TypeCheck<List<DGColumn>>(detColumns));
                  __builder2.AddComponentParameter(74, "Height", TypeCheck<string>(screenHeight.ToString() + "px"));
                  __builder2.AddComponentParameter(75, "Width", "100%");
                  __builder2.AddComponentParameter(76, "Searching", TypeCheck<bool>(false));
                  __builder2.AddComponentParameter(77, "FooterVisible", TypeCheck<bool>(true));
                  // The keys are the row fields the grid groups by; groupChanged fills them.
                  __builder2.AddComponentParameter(78, "GroupColumns", TypeCheck<Dictionary<string, string>>(aGroup));
                  __builder2.AddComponentParameter(79, "GVStatus", TypeCheck<GridViewStatus>(GridViewStatus.gvsNone));
                  __builder2.CloseComponent();
     
      }));
      __builder.CloseComponent();
    }

    //Methods
    //Screen Events
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
      // The setup runs once. JS interop calls such as Common.GetValue and getBrowserDimension are
      // made here, after the first render, rather than earlier.
      if (firstRender)
      {
        reportTitle = (string)localizer["Item"] + " " + (string)localizer["Ledger"];
        grpFields = [(string)localizer["Item Category"],(string)localizer["Item Name"]];
        reportViewAs = [(string)localizer["Summary"], (string)localizer["Details"]];
        string sfDate=await Common.GetValue("S_DATE", js);
        fromDate = sfDate.toDateTime();
        // Ends the range today when today is after the start; otherwise it ends one day before the
        // same calendar date a year later.
        toDate = (DateTime.Now.Date > fromDate ? DateTime.Now.Date : ( fromDate.AddYears(1)).AddDays(-1));
        loading = true;

        // Element 0 sets the grid height; with 900 it becomes 630px.
        int[] nfMargin = await js.InvokeAsync<int[]>("getBrowserDimension");
        screenHeight = nfMargin[0] - 270;
        screenWidth = nfMargin[1] - 20;

        //load initial data
        itemList = await _dbInvtLst.GetItemList(0,true);
        deptList = await _dbAccLst.GetDepartmentList(0);
        grpList = await _dbInvtLst.GetItemGroupList(true);
        itemCmpList = await _dbInvtLst.GetItemCompanyList();
        
        // Receive and Issue footers are summed. Closing uses LAST, since each row already holds a
        // running total.
        detColumns.AddRange([
                    new DGColumn { Name = "VOU_DATE", Width = "110px", Caption = (string)localizer["Date"], InputType = inputType.date,Format="dd/MM/yyyy" },
                    new DGColumn { Name = "VOU_NO", Width = "110px", Caption = (string)localizer["Voucher No."], InputType = inputType.link,ValueMember="REF_NO_LINK",
                      CellAlignment =CellAlignment.caCenter },
                    new DGColumn { Name = "ITEM_GROUP", Width = "300px", Caption = (string)localizer["Item Category"] },
                    new DGColumn { Name = "ITEM_NAME", Width = "300px", Caption = (string)localizer["Item Name"] },
                    new DGColumn { Name = "NARRATION", Width = "300px", Caption = (string)localizer["Narration"] },
                    new DGColumn { Name = "REC_QTY", Width = "140px", Caption = (string)localizer["Receive"], InputType = inputType.number, Format = "N2", FooterText="SUM" },
                    new DGColumn { Name = "ISS_QTY", Width = "140px", Caption = (string)localizer["Issue"], InputType = inputType.number, Format = "N2", FooterText = "SUM" },
                    new DGColumn { Name = "BAL_QTY", Width = "140px", Caption = (string)localizer["Closing"], InputType = inputType.number, Format = "N2" ,FooterText="LAST"}
                    ]);
        
        // LoadData is async void, so control comes back here at its first await and the query
        // finishes later; LoadData clears loading and redraws itself when done.
        LoadData();
        loading = false;
        StateHasChanged();
      }
    }

    //Methods
    private async void LoadData()
    {
      // The redraw here shows the loading state and the cleared grid before the query starts.
      loading = true;
      StateHasChanged();
      detailRows.Clear();
     
      try
      {
        // Applies the current grouping to columns and group keys before the rows are fetched.
        groupChanged();
        // Builds a title of the form company|Item Ledger (dd-MM-yyyy - dd-MM-yyyy) for the page
        // header.
        pageTitle = await Common.GetValue("CMP_NAME", js) + "|" + reportTitle+ $" ({fromDate.ToString("dd-MM-yyyy")} - {toDate.ToString("dd-MM-yyyy")})";
        string sDeptIDs = string.Join(",", aDeptIds);

        // Dates are sent as yyyy-MM-dd strings and the filters as comma-joined ids. The result
        // replaces detailRows, and the grid gets the new list on the final redraw.
        detailRows =
        await _db.GetDataAsync<RPT_ITEM_LEDGER>("@YEAR.GET_ITEM_LEDGER",
          new
          {
            date_from = fromDate.ToString("yyyy-MM-dd"),
            date_to = toDate.ToString("yyyy-MM-dd"),
            item_ids = string.Join(",", aItemId),
            item_grp_ids = string.Join(",", aItemGrpId),
            item_compIds = string.Join(",", aItemCmpIds),
            dept_ids = sDeptIDs,
            show_detail = (rptView == 2 ? true : false),
          }, CommandType.StoredProcedure);

        // Running balance per item: it restarts whenever ITEM_NAME differs from the previous row,
        // so rows for one item must arrive together.
        string sItemName = "";
        decimal dOpen = 0;

        //Include opening
        foreach (var row in detailRows)
        {
          if (sItemName != row.ITEM_NAME)
          {
            dOpen = 0;
            sItemName = row.ITEM_NAME;
          }
          // A row dated before 1900 is the item's opening line: it is shown on fromDate, labelled
          // Opening, and its REC_QTY is the starting balance.
          if (row.VOU_DATE.Year < 1900)
          {
            row.VOU_DATE = fromDate;
            row.NARRATION= (string)localizer["Opening"];
            dOpen = row.REC_QTY;
            
          }
          else
          {
            dOpen += row.REC_QTY;
            dOpen -= row.ISS_QTY;
          }
          // With an opening of 10, a receipt of 5 and an issue of 3, the rows show 10, 15 and 12.
          row.BAL_QTY = dOpen;
        }
      }
      catch (Exception ex)
      {
        // A failed load is shown, as the other registers do, before the grid is redrawn.
        await js.InvokeVoidAsync("alert", ex.Message);
      }
      loading = false;
      StateHasChanged();
    }

    /// <summary>
    /// Reloads when the view changes. Before first render has built the columns it returns, so no
    /// query runs before setup.
    /// </summary>
    void RptViewChanged()
    {
      if (detColumns.Count < 1)
        return;
      LoadData();
    }

    /// <summary>
    /// Resets both grouping columns to visible, then hides and groups by each ticked option. The
    /// grid sees the new state on the redraw at the end.
    /// </summary>
    void groupChanged()
    {
      // The group keys are cleared first, so the Add calls below never meet a key from an earlier
      // call.
      aGroup.Clear();

      if (detColumns.Count < 1)
        return;
      detColumns.GetColumn("ITEM_GROUP").Visible = true;
      detColumns.GetColumn("ITEM_NAME").Visible= true;
      foreach (byte rg in aGroupOn)
      {
        switch(rg)
        {
          // Option 1 groups by category. Its column is hidden because the group header already
          // shows it, and the rows are sorted so each group stays together.
          case 1:
            aGroup.Add("ITEM_GROUP", "ITEM_GROUP");
            detColumns.GetColumn("ITEM_GROUP").Visible = false;
            detailRows=detailRows.OrderBy(x=> x.ITEM_GROUP).ToList();
          break;
          // Option 2 does the same for the item name. With both options ticked, both columns are
          // hidden and the item sort is applied last.
          case 2:
            aGroup.Add("ITEM_NAME", "ITEM_NAME");
            detColumns.GetColumn("ITEM_NAME").Visible = false;
            detailRows= detailRows.OrderBy(x => x.ITEM_NAME).ToList();
          break;
        }
      }
      StateHasChanged();
    }

    /// <summary>
    /// Empties the component's lists and the group dictionary when the page is disposed;
    /// GC.SuppressFinalize skips finalization of this instance.
    /// </summary>
    void IDisposable.Dispose()
    {
      deptList.Clear();
      itemList.Clear();
      grpList.Clear();
      aDeptIds.Clear();
      grpFields.Clear();
      reportViewAs.Clear();
      detColumns.Clear();
      detailRows.Clear();
      aGroup.Clear();
      GC.SuppressFinalize(this);

    }


  }
}
