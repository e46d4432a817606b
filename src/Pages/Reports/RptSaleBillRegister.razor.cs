/*
 * Routes /salebillsregister to the register page and builds its markup inside a ValbemexReport
 * host. The host gets the report title, page title and loading flag, and its load button is wired
 * to LoadData. The filter area binds the book, party, item group and item combos to the id lists
 * that LoadData reads. It also binds the date range two-way to fromDate and toDate, and binds the
 * view radio and grouping checkboxes to rptView and aGroupOn with change handlers that reload. The
 * report area draws one read-only grid over detailRows and aGroup, using sumColumns for view 1 and
 * detColumns otherwise.
 */
using Microsoft.AspNetCore.Components;
using valbemexBlazor.Controls;

namespace zenlaFen.Pages.Reports;

[Route("/salebillsregister")]
partial class RptSaleBillRegister
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Every parameter here is read again on each render, so the title, loading flag and page
        // title shown follow the fields set in the page code.
        __builder.OpenComponent<valbemexBlazor.Controls.ValbemexReport>(0);
        __builder.AddComponentParameter(1, "ReportTitle", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(reportTitle));
        __builder.AddComponentParameter(2, "PageTitle", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(pageTitle));
        __builder.AddComponentParameter(3, "Loading", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(loading));
        // The Load button calls LoadData directly; the loading guard inside it stops a second run
        // while a query is active.
        __builder.AddComponentParameter(4, "onLoadClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadData)));
        // The filter markup is passed to the host as a RenderFragment, so it is drawn inside the
        // report host's own layout.
        __builder.AddAttribute(5, "FilterArea", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(6, "table");
            __builder2.OpenElement(7, "tr");
            __builder2.OpenElement(8, "td");
            // Book filter: a multi-select over the branch accounts whose picked ids go into
            // aBookIds.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int16, valbemexAccount.Model.AccList>>(9);
            // No ValueChanged is given for the combos, so LoadData sees the choices only through
            // the same list instance passed here.
            __builder2.AddComponentParameter(10, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Int16>>(aBookIds));
            __builder2.AddComponentParameter(11, "Name", "cmbBOOK_IDs");
            __builder2.AddComponentParameter(12, "DataSource", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>(bookList));
            __builder2.AddComponentParameter(13, "FieldValue", "ID");
            __builder2.AddComponentParameter(14, "FieldText", "ACC_NAME");
            __builder2.AddComponentParameter(15, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Book"]));
            __builder2.AddComponentParameter(16, "Style", "width:90px|width:380px");
            __builder2.AddComponentParameter(17, "Multiselection", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(18, "\r\n                    ");
            // Party filter over accList, the customers followed by the suppliers, writing into
            // aAccIds.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int16, valbemexAccount.Model.AccList>>(19);
            __builder2.AddComponentParameter(20, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Int16>>(aAccIds));
            __builder2.AddComponentParameter(21, "Name", "cmbACC_IDs");
            __builder2.AddComponentParameter(22, "DataSource", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexAccount.Model.AccList>>(accList));
            __builder2.AddComponentParameter(23, "FieldValue", "ID");
            __builder2.AddComponentParameter(24, "FieldText", "ACC_NAME");
            __builder2.AddComponentParameter(25, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Customer"]));
            __builder2.AddComponentParameter(26, "Style", "width:90px|width:380px");
            __builder2.AddComponentParameter(27, "Multiselection", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(28, "\r\n                ");
            __builder2.OpenElement(29, "td");
            // Two-way bound range. Changing a date only stores it and does not reload; the next
            // Load or view change uses the new dates.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexDate_From_To>(30);
            __builder2.AddComponentParameter(31, "Type", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.inputType>(inputType.Date));
            __builder2.AddComponentParameter(32, "Name", "txtInftDate");
            __builder2.AddComponentParameter(33, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Date"]));
            __builder2.AddComponentParameter(34, "ToCaption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["To"]));
            __builder2.AddComponentParameter(35, "Style", "width:70px|width:120px|width:40px|width:120px");
            // The from date also decides whether any date filter applies, since LoadData skips it
            // for years up to 2000.
            __builder2.AddComponentParameter(36, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>(fromDate));
            __builder2.AddComponentParameter(37, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.DateTime>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => fromDate = __value, fromDate))));
            __builder2.AddComponentParameter(38, "ToValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.DateTime>(toDate));
            __builder2.AddComponentParameter(39, "ToValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.DateTime>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => toDate = __value, toDate))));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(40, "\r\n                    ");
            // View radio. Its values come from reportViewAs, so they follow the localized Summary
            // and Details captions set on first render.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexRadioB>(41);
            __builder2.AddComponentParameter(42, "Name", "rptView");
            __builder2.AddComponentParameter(43, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["View"]));
            __builder2.AddComponentParameter(44, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(reportViewAs));
            // RptViewChanged reads rptView, so it relies on the ValueChanged binding below having
            // stored the new value.
            __builder2.AddComponentParameter(45, "ItemChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Byte>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte>(this, RptViewChanged)));
            __builder2.AddComponentParameter(46, "Style", "width:70px|width:280px");
            __builder2.AddComponentParameter(47, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Byte>(rptView));
            __builder2.AddComponentParameter(48, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Byte>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => rptView = __value, rptView))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(49, "\r\n                ");
            __builder2.OpenElement(50, "td");
            // Grouping checkboxes over reportGroupBy, whose length is four in Summary and seven in
            // Details.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexRCheckB>(51);
            __builder2.AddComponentParameter(52, "Name", "rptGroup");
            __builder2.AddComponentParameter(53, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Group"]));
            __builder2.AddComponentParameter(54, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.String>>(reportGroupBy));
            // RptGroupChanged reloads right away, so ticking a grouping re-runs the query with the
            // new sort and group map.
            __builder2.AddComponentParameter(55, "ItemChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Byte[]>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte[]>(this, RptGroupChanged)));
            __builder2.AddComponentParameter(56, "Style", "width:70px|width:300px");
            __builder2.AddComponentParameter(57, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Byte[]>(aGroupOn));
            // Stores the ticked options as the byte array LoadData walks in order to build the
            // sort keys.
            __builder2.AddComponentParameter(58, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Byte[]>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Byte[]>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => aGroupOn = __value, aGroupOn))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(59, "\r\n                ");
            __builder2.OpenElement(60, "td");
            // Item group filter writing into aItemGrpIds. LoadData applies it only in the Details
            // view.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int32, zenlaFen.Model.M_ITEM_GROUP>>(61);
            __builder2.AddComponentParameter(62, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Int32>>(aItemGrpIds));
            __builder2.AddComponentParameter(63, "Name", "cmbITEM_GRP_IDs");
            __builder2.AddComponentParameter(64, "DataSource", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.M_ITEM_GROUP>>(itemGrpList));
            __builder2.AddComponentParameter(65, "FieldValue", "ID");
            __builder2.AddComponentParameter(66, "FieldText", "ITEM_GROUP");
            __builder2.AddComponentParameter(67, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Item Category"]));
            __builder2.AddComponentParameter(68, "Style", "width:100px|width:260px");
            __builder2.AddComponentParameter(69, "Multiselection", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(70, "\r\n                    ");
            // Item filter writing into aItemIds. Like the group filter, it has no effect in the
            // Summary view.
            __builder2.OpenComponent<valbemexBlazor.Controls.ValbemexCombo<System.Int32, zenlaFen.Model.M_ITEM>>(71);
            __builder2.AddComponentParameter(72, "Values", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<System.Int32>>(aItemIds));
            __builder2.AddComponentParameter(73, "Name", "cmbITEM_IDs");
            __builder2.AddComponentParameter(74, "DataSource", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<zenlaFen.Model.M_ITEM>>(itemList));
            __builder2.AddComponentParameter(75, "FieldValue", "ID");
            __builder2.AddComponentParameter(76, "FieldText", "ITEM_NAME");
            __builder2.AddComponentParameter(77, "Caption", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(localizer["Item"]));
            __builder2.AddComponentParameter(78, "Style", "width:60px|width:300px");
            __builder2.AddComponentParameter(79, "Multiselection", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
        ));
        // The report area picks the grid by rptView: value 1 gets the Summary columns, and any
        // other value gets the Details columns.
        __builder.AddAttribute(80, "ReportArea", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            if (rptView == 1)
            {
                // Both grids share detailRows and aGroup. Only the column list differs, and with
                // it which R_SAL_REG fields are shown.
                __builder2.OpenComponent<valbemexBlazor.Controls.DataGridComponent<RptSaleBillRegister.R_SAL_REG>>(81);
                __builder2.AddComponentParameter(82, "Name", "rptGrid");
                __builder2.AddComponentParameter(83, "DataItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<RptSaleBillRegister.R_SAL_REG>>(detailRows));
                __builder2.AddComponentParameter(84, "Columns", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>(sumColumns));
                // Height comes from the browser height measured on first render, less 350.
                __builder2.AddComponentParameter(85, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(screenHeight.ToString() + "px"));
                __builder2.AddComponentParameter(86, "GroupColumns", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.Dictionary<System.String, System.String>>(aGroup));
                // The grid is read-only, with search off and a footer row for the COUNT and SUM
                // totals named in the columns' FooterText.
                __builder2.AddComponentParameter(87, "Searching", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                __builder2.AddComponentParameter(88, "FooterVisible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder2.AddComponentParameter(89, "GVStatus", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(GridViewStatus.ReadOnly));
                __builder2.CloseComponent();
            }
            else
            {
                // This branch uses sequence numbers distinct from the Summary branch, so switching
                // view replaces the grid instead of updating the existing one with another column
                // list.
                __builder2.OpenComponent<valbemexBlazor.Controls.DataGridComponent<RptSaleBillRegister.R_SAL_REG>>(90);
                __builder2.AddComponentParameter(91, "Name", "rptGrid");
                __builder2.AddComponentParameter(92, "DataItems", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<RptSaleBillRegister.R_SAL_REG>>(detailRows));
                // detColumns also carries the SuppressOn settings, which key on the BILL_ID each
                // Details row carries.
                __builder2.AddComponentParameter(93, "Columns", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<valbemexBlazor.Controls.DGColumn>>(detColumns));
                __builder2.AddComponentParameter(94, "Height", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(screenHeight.ToString() + "px"));
                __builder2.AddComponentParameter(95, "GroupColumns", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.Dictionary<System.String, System.String>>(aGroup));
                __builder2.AddComponentParameter(96, "Searching", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
                __builder2.AddComponentParameter(97, "FooterVisible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                __builder2.AddComponentParameter(98, "GVStatus", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<valbemexBlazor.Controls.GridViewStatus>(GridViewStatus.ReadOnly));
                __builder2.CloseComponent();
            }
        }
        ));
        // Closes the ValbemexReport host opened at the top; the two fragments above are its only
        // content parameters.
        __builder.CloseComponent();
    }
}
