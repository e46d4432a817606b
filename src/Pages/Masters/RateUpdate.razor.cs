/*
 * Builds a Blazor form that averages the sales rate of one sales book over a date range and
 * applies a chosen rate to the purchase challans of one purchase book in that range. After the
 * first render, both book lists are loaded, and ResetClick narrows them by stored settings, picks
 * default books and proposes a date window that starts after the latest stored rate. GetRateClick
 * writes the sales average into bindRow, which the controls read and update through their
 * ValueChanged callbacks. SaveClick queues one batch on the shared _db object: the rate header,
 * link and update statements for each matching challan, and a final procedure call, all run by
 * End.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexBlazor.Controls;
using valbemexCommon.Model;
using valbemexCommon.Resources;
using zenlaFen.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace zenlaFen.Pages.Masters
{
    [Route("/rateupdate")]
    public class RateUpdate : ComponentBase, IDisposable
    {

        [Inject] private IToastService? tSrv { get; set; }
        [Inject] private IJSRuntime? js { get; set; }
        [Inject] private IStringLocalizer<Resource>? localizer { get; set; }
        [Inject] private ICommon_Service? _dbCmn { get; set; }
        [Inject] private IAccount_Services? _dbAccLst { get; set; }
        [Inject] private IInventory_Services? _dbInvtLst { get; set; }
        [Inject] private ISqlDB? _db { get; set; }

        /// <summary>
        /// Set to true while a save is running and cleared once the first load or a save has
        /// finished.
        /// </summary>
        private bool loading = true;
        private string title = "";
        /// <summary>
        /// The single row the form edits and SaveClick stores as the rate header; ResetClick swaps
        /// in a new instance, so the controls bind to it on the next render.
        /// </summary>
        M_PUR_RATE bindRow = new M_PUR_RATE {  };
        /// <summary>
        /// Filled on first render; ResetClick replaces it with a FindAll result, which keeps only
        /// the IDs listed in settings.
        /// </summary>
        List<AccList> purBookList = new();
        List<AccList> salBookList = new();
        /// <summary>
        /// Defaults for the "rateupdate" screen loaded by ResetClick; SaveClick reads RATE_ON from
        /// it, so a reset must have run before a save.
        /// </summary>
        List<M_APP_SETTINGS> appSetting = new();

        /// <summary>
        /// The sequence numbers passed to the builder are fixed literals and must stay unique and
        /// in the same order, because Blazor matches them between renders when it diffs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ValbemexForm>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddComponentParameter(2, "Width", "410px");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(formBuilder =>
            {
                formBuilder.OpenComponent<EditForm>(4);
                formBuilder.AddComponentParameter(5, "Model", bindRow);
                // The form has no submit: every button below is type "button" and calls its
                // handler directly, so EditForm does not validate or submit anything.
                formBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment<EditContext>)(context => content =>
                {
                    content.OpenElement(7, "div");
                    content.AddAttribute(8, "class", "container");

                    content.OpenElement(9, "div");
                    content.AddAttribute(10, "class", "row my-3");
                    content.OpenElement(11, "div");
                    content.AddAttribute(12, "class", "col");

                    content.OpenComponent<ValbemexCombo<short, AccList>>(13);
                    content.AddComponentParameter(14, "Name", "cmbSAL_BOOK_ID");
                    content.AddComponentParameter(15, "DataSource", salBookList);
                    content.AddComponentParameter(16, "FieldValue", "ID");
                    content.AddComponentParameter(17, "FieldText", "ACC_NAME");
                    content.AddComponentParameter(18, "Caption", localizer!["Sales"].Value);
                    content.AddComponentParameter(19, "Required", true);
                    content.AddComponentParameter(20, "Style", "width:80px|width:300px");
                    content.AddComponentParameter(21, "Value", bindRow.SAL_BOOK_ID);
                    content.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.SAL_BOOK_ID = value));
                    content.CloseComponent();

                    // One control edits both ends of the range, writing FROM_DATE and TO_DATE
                    // through separate callbacks.
                    content.OpenComponent<ValbemexDate_From_To>(24);
                    content.AddComponentParameter(25, "Type", inputType.date);
                    content.AddComponentParameter(26, "Name", "txtftDate");
                    content.AddComponentParameter(27, "Caption", localizer!["Date"].Value);
                    content.AddComponentParameter(28, "ToCaption", localizer!["To"].Value);
                    content.AddComponentParameter(29, "Style", "width:80px|width:130px|width:40px|width:130px");
                    content.AddComponentParameter(30, "Value", bindRow.FROM_DATE);
                    content.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.FROM_DATE = value));
                    content.AddComponentParameter(32, "ToValue", bindRow.TO_DATE);
                    content.AddComponentParameter(33, "ToValueChanged", EventCallback.Factory.Create<DateTime>(this, value => bindRow.TO_DATE = value));
                    content.CloseComponent();

                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(35, "div");
                    content.AddAttribute(36, "class", "row my-4");

                    content.OpenElement(37, "div");
                    content.AddAttribute(38, "class", "col");
                    content.OpenComponent<ValbemexCombo<short, AccList>>(39);
                    content.AddComponentParameter(40, "Name", "cmbPUR_BOOK_ID");
                    content.AddComponentParameter(41, "DataSource", purBookList);
                    content.AddComponentParameter(42, "FieldValue", "ID");
                    content.AddComponentParameter(43, "FieldText", "ACC_NAME");
                    content.AddComponentParameter(44, "Caption", localizer!["Purchase"].Value);
                    content.AddComponentParameter(45, "Required", true);
                    content.AddComponentParameter(46, "Style", "width:80px|width:300px");
                    content.AddComponentParameter(47, "Value", bindRow.PUR_BOOK_ID);
                    content.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<short>(this, value => bindRow.PUR_BOOK_ID = value));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(50, "div");
                    content.AddAttribute(51, "class", "col");
                    // Read-only display of the computed average; only GetRateClick sets AVG_RATE.
                    content.OpenComponent<ValbemexNum<decimal>>(52);
                    content.AddComponentParameter(53, "Name", "numAVG_RATE");
                    content.AddComponentParameter(54, "Caption", localizer!["Avg. Rate"].Value);
                    content.AddComponentParameter(55, "Type", inputType.number);
                    content.AddComponentParameter(56, "Style", "width:100px|width:110px");
                    content.AddComponentParameter(57, "Format", "N2");
                    content.AddComponentParameter(58, "Disabled", true);
                    content.AddComponentParameter(59, "Value", bindRow.AVG_RATE);
                    content.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => bindRow.AVG_RATE = value));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(62, "div");
                    content.AddAttribute(63, "class", "col");
                    // The rate that SaveClick actually applies; it starts equal to the average and
                    // the user may edit it before saving.
                    content.OpenComponent<ValbemexNum<decimal>>(64);
                    content.AddComponentParameter(65, "Name", "numAPPLY_RATE");
                    content.AddComponentParameter(66, "Caption", "માન્ય ભાવ");
                    content.AddComponentParameter(67, "Type", inputType.number);
                    content.AddComponentParameter(68, "Style", "width:100px|width:110px");
                    content.AddComponentParameter(69, "Format", "N2");
                    content.AddComponentParameter(70, "Value", bindRow.APPLY_RATE);
                    content.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => bindRow.APPLY_RATE = value));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenElement(73, "div");
                    content.AddAttribute(74, "class", "col");
                    content.OpenElement(75, "button");
                    content.AddAttribute(76, "class", "btn btn-info");
                    content.AddAttribute(77, "type", "button");
                    content.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetRateClick));
                    content.AddMarkupContent(79, "<i class=\"bi bi-arrow-repeat\"></i>");
                    content.CloseElement();
                    content.CloseElement();

                    content.CloseElement();

                    content.OpenElement(81, "div");
                    content.AddAttribute(82, "class", "row my-4");

                    content.OpenElement(83, "div");
                    content.AddAttribute(84, "class", "col");
                    content.OpenElement(85, "button");
                    content.AddAttribute(86, "class", "btn btn-primary");
                    content.AddAttribute(87, "type", "button");
                    content.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveClick));
                    content.OpenElement(89, "i");
                    content.AddAttribute(90, "class", "bi bi-save");
                    content.AddContent(91, "  " + localizer!["Apply"].Value);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(93, "div");
                    content.AddAttribute(94, "class", "col");
                    content.OpenElement(95, "button");
                    content.AddAttribute(96, "class", "btn btn-secondary");
                    content.AddAttribute(97, "type", "button");
                    content.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetClick));
                    content.AddMarkupContent(99, "<i class=\"bi bi-eraser\"></i>");
                    content.CloseElement();
                    content.CloseElement();

                    content.CloseElement();

                    content.CloseElement();
                }));
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The title joins two localized captions with a space and is passed to ValbemexForm on
        /// every render.
        /// </summary>
        protected override void OnInitialized()
        {
            title = localizer!["Sales"] + " " + localizer!["Avg. Rate"];
            base.OnInitialized();
        }

        /// <summary>
        /// Data loads after the first render, not during initialization, so the first paint shows
        /// empty combos. The book lists must be loaded before ResetClick runs, because ResetClick
        /// filters them.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender == true)
            {
                purBookList = await _dbAccLst!.GetAccList(AccTypes.PURCHASE, "", true);
                salBookList = await _dbAccLst!.GetAccList(AccTypes.SALE, "", true);
                // ResetClick is async void and is not awaited, so this StateHasChanged can run
                // before its settings and date queries finish; ResetClick calls StateHasChanged
                // again when it completes.
                ResetClick();
                loading = false;
                this.StateHasChanged();
            }
        }


        /// <summary>
        /// Fills the average and the proposed rate for the chosen sales book and range, together
        /// with the next entry number and today's date.
        /// </summary>
        private async void GetRateClick()
        {
            // A year below 2001 counts as no date chosen, which covers the default DateTime with
            // year 1.
            if (bindRow.FROM_DATE.Year < 2001 || bindRow.TO_DATE.Year < 2001)
            {
                tSrv!.ShowError("તારીખ સિલેક્ટ કરો!");
                return;
            }
            if (bindRow.SAL_BOOK_ID < 1)
            {
                tSrv!.ShowError("વેચાણ ખાતુ સિલેક્ટ કરો!");
                return;
            }

            // The average is total AMOUNT divided by total QTY2 for matching bills; NULLIF makes a
            // zero quantity total give NULL instead of a division error, and ISNULL turns that
            // into 0. Example: amounts summing to 5000 over QTY2 40 give 125.00. BETWEEN includes
            // both end dates.
            string sql = "SELECT CAST(ISNULL((SUM(AMOUNT)/NULLIF(SUM(QTY2),0)),0) AS decimal(8,2)) AVG_RATE " +
                " FROM @YEAR.T_SAL_BILL S " +
                " JOIN @YEAR.T_SAL_BILL_DET SD ON S.ID = SD.SAL_BILL_ID " +
                $" WHERE S.TRANS_DATE BETWEEN {bindRow.FROM_DATE.toSql()} AND {bindRow.TO_DATE.toSql()} " +
                $" AND S.BOOK_ID = {bindRow.SAL_BOOK_ID}";
            decimal avgrate = await _db!.ExecScalerAsync<decimal>(sql);
            bindRow.AVG_RATE = avgrate;
            // The applied rate is reset to the new average on each fetch, replacing any value
            // typed earlier.
            bindRow.APPLY_RATE = avgrate;
            // ENTRY_NO comes from GetMaxNoAsync on the M_PUR_RATE table; the entry date is today
            // with the time part dropped.
            bindRow.ENTRY_NO= await _db!.GetMaxNoAsync("@YEAR.M_PUR_RATE", "ENTRY_NO");
            bindRow.ENTRY_DATE = DateTime.Now.Date;
            this.StateHasChanged();
        }
        /// <summary>
        /// Starts a fresh row, reloads settings, narrows both book lists and picks default books
        /// from them, then proposes a date window.
        /// </summary>
        private async void ResetClick()
        {
            bindRow = new M_PUR_RATE { };

            appSetting = await _dbCmn!.GetDefValues("rateupdate");
            // Find returns null when no setting has this name; the null-forgiving operator only
            // silences the compiler, and the following test handles the null case.
            M_APP_SETTINGS s = appSetting.Find(x => x.NAME == "PUR_BOOK_ID")!;
            if (s != null && !s.VALUE.isEmpty())
            {
                // The setting holds comma-separated IDs that are compared as exact strings with
                // each ID.ToString(); for example "3,7" keeps books 3 and 7 and makes 3 the
                // default.
                string[] aTmpPur = s.VALUE.Split(',');
                purBookList = purBookList.FindAll(x => Array.IndexOf(aTmpPur, x.ID.ToString()) > -1);
                if (aTmpPur.Length > 0)
                {
                    bindRow.PUR_BOOK_ID = (short)aTmpPur[0].toInteger();
                }
            }

            // The sales setting follows the same rule as the purchase one: it filters salBookList
            // and takes its first ID as the default sales book.
            s = appSetting.Find(x => x.NAME == "SAL_BOOK_ID")!;
            if (s != null && !s.VALUE.isEmpty())
            {
                string[] aTmpSal = s.VALUE.Split(',');
                salBookList = salBookList.FindAll(x => Array.IndexOf(aTmpSal, x.ID.ToString()) > -1);
                if (aTmpSal.Length > 0)
                {
                    bindRow.SAL_BOOK_ID = (short)aTmpSal[0].toInteger();
                }
            }
            // The proposed end date is the day after the latest stored TO_DATE, or the current
            // date when the table has no rows. Example: a latest TO_DATE of the 10th gives dt1 the
            // 11th, so the range becomes the 6th to the 11th.
            DateTime dt1 = await _db!.ExecScalerAsync<DateTime>($"SELECT ISNULL(DATEADD(DAY, 1, MAX(TO_DATE)),GETDATE()) MAX_DT FROM @YEAR.M_PUR_RATE",
                commandType: CommandType.Text);
            // The range is set only when the query returned a real date; otherwise both dates stay
            // at their defaults, and GetRateClick will ask the user to choose them.
            if (dt1.Year > 2001)
            {
                bindRow.FROM_DATE = dt1.AddDays(-5);
                bindRow.TO_DATE = dt1;
            }
            this.StateHasChanged();
        }

        /// <summary>
        /// Stores the rate header, reprices every purchase challan of the chosen book in the range,
        /// and then runs the bill-creation procedure, all in one batch.
        /// </summary>
        private async void SaveClick()
        {
            try
            {
                // A zero applied rate is rejected. The message uses the "Avg. Rate" caption even
                // though APPLY_RATE is the value being tested.
                if (bindRow.APPLY_RATE == 0)
                {
                    tSrv!.ShowError(localizer!["Avg. Rate"].Value + " = 0");
                    return;
                }
                // The new ID is fetched before the batch starts, because the header insert and
                // every link row below need it.
                bindRow.ID = await _db!.GetNewIDAsync("@YEAR.M_PUR_RATE", "ID", 1);
                loading = true;
                // The challan IDs are read outside the batch, so the loop below covers exactly the
                // challans that existed at this point.
                string sql = "SELECT PC.ID FROM @YEAR.T_PUR_CHLN PC " +
                    $" WHERE PC.BOOK_ID = {bindRow.PUR_BOOK_ID} AND PC.TRANS_DATE BETWEEN {bindRow.FROM_DATE.toSql()} AND {bindRow.TO_DATE.toSql()}";
                var IDList = await _db.GetDataAsync<int>(sql, commandType: CommandType.Text);

                // RATE_ON defaults to 0 unless the settings give a value for it.
                byte   rateOn = 0;
                M_APP_SETTINGS s = appSetting.Find(x => x.NAME == "RATE_ON")!;
                if (s != null && !s.VALUE.isEmpty())
                {
                    rateOn = (byte)s.VALUE.toInteger();
                }

                // Beging opens a batch and AddSql queues statements; End runs them and returns a
                // message, which is empty on success.
                _db.Beging();
                _db.AddSql(_db.GetUpdateSql($"@YEAR.[M_PUR_RATE]", AEDVStatus.ADD, bindRow));
                // @AMT is declared once for the whole batch and reused for each challan's total.
                _db.AddSql($"DECLARE @AMT decimal(12,2)");
                foreach (int ID in IDList)
                {
                    // Links each repriced challan to this rate header.
                    _db.AddSql($"INSERT INTO @YEAR.M_PUR_RATE_DET ([PUR_RATE_ID], [PUR_CHLN_ID]) VALUES({bindRow.ID}, {ID})");
                    
                    // Every detail line of the challan gets the applied rate, and both amounts
                    // become QTY2 times that rate; for example QTY2 12.5 at rate 80 gives 1000.
                    _db.AddSql($"UPDATE @YEAR.T_PUR_CHLN_DET SET RATE = {bindRow.APPLY_RATE}, RATE_ON = {rateOn}, AMOUNT = (QTY2*{bindRow.APPLY_RATE}), NET_AMOUNT = (QTY2*{bindRow.APPLY_RATE}) WHERE PUR_CHLN_ID = {ID}");
                    // The challan's header totals are recomputed from its updated detail lines, so
                    // this statement must follow the detail update.
                    _db.AddSql($"SELECT @AMT = SUM(AMOUNT) FROM @YEAR.T_PUR_CHLN_DET WHERE PUR_CHLN_ID = {ID}; UPDATE @YEAR.T_PUR_CHLN SET AVG_RATE = {bindRow.APPLY_RATE}, TOT_AMT = @AMT, TOT_NET_AMT = @AMT WHERE ID = {ID}");
                    
                }
                // The procedure runs last, after all challans in the range carry the new rate, and
                // takes the same book and date range.
                _db.AddSql($"EXEC @YEAR.CREATE_PUR_BILL_BY_CHLN {bindRow.PUR_BOOK_ID}, {bindRow.FROM_DATE.toSql()}, {bindRow.TO_DATE.toSql()}");
                string msg = await _db.End();
                if (msg.isEmpty())
                {
                    this.tSrv!.ShowSuccess($"{localizer!["Entry Save Successfully."]}");
                    // On success the form resets, which reloads settings and proposes the window
                    // after the range just saved.
                    this.ResetClick();
                }
                else
                {
                    this.tSrv!.ShowError(msg);
                }
                loading = false;
                this.StateHasChanged();
            }
            catch (Exception ex)
            {
                tSrv!.ShowError(title + " : " + ex.Message);
                loading = false;
            }
        }
        /// <summary>
        /// Clears the three lists when the component is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            purBookList.Clear();
            salBookList.Clear();
            appSetting.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
