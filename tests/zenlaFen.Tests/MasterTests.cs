/*
 * Opens each master page, drives the grid's add, edit and delete buttons and the modal's Save or
 * Cancel, and checks the toast text and the rows left in the database. Rows are picked out by the
 * text they show. Two tests open the page a second time and check the grid as it reads back from
 * the tables.
 */
using zenlaFen.Model;
using zenlaFen.Pages.Masters;

namespace zenlaFen.Tests;

/// <summary>The grid-and-modal masters: item companies, item categories, taxes and vehicles.</summary>
public class MasterTests : PageTest
{
    /// <summary>
    /// Renders the page and waits until the grid header has more than one column, before any test
    /// looks for buttons or rows.
    /// </summary>
    private IRenderedComponent<T> Open<T>() where T : Microsoft.AspNetCore.Components.IComponent
    {
        var page = Render<T>();
        page.WaitForState(() => page.FindAll("thead th").Count > 1);
        return page;
    }

    [Fact]
    public async Task An_item_company_is_added_with_the_next_code_edited_and_deleted()
    {
        Db.Execute("INSERT INTO @YEAR.M_ITEM_COMPANY (COMP_CODE, COMP_NAME, IS_ACTIVE) VALUES (7, 'Old Mills', 1)");
        var toasts = RenderToasts();
        var page = Open<ItemCompany>();

        // With code 7 already used, Add proposes 8, and the page asks the browser to focus the
        // name box through the setFocus interop call.
        await Press(page.Find(".dg-add"));
        page.WaitForAssertion(() => Assert.Equal("8", page.Find("#numITEM_CODE").GetAttribute("value")));
        page.WaitForAssertion(() => Assert.Equal("txtCOMP_NAME", JSInterop.VerifyInvoke("setFocus").Arguments[0]));
        await Set(page.Find("#txtCOMP_NAME"), "Sun Foods");
        await Set(page.Find("#txtADDRESS"), "Rajkot");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Company Add Successfully...", toasts.Markup));

        await Press(Row(page, "Sun Foods").QuerySelector(".dg-edit")!);
        await Set(page.Find("#txtADDRESS"), "Surat");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Company Edit Successfully...", toasts.Markup));
        // The edit keeps the code given on add, so the stored row holds 8 and the new address.
        Assert.Equal([((short)8, "Surat")], Db.Query<(short, string)>("SELECT COMP_CODE, ADDRESS FROM @YEAR.M_ITEM_COMPANY WHERE COMP_NAME = 'Sun Foods'"));

        // Delete opens the same modal, and the row goes only when Save is pressed, which leaves
        // the seeded company.
        await Press(Row(page, "Sun Foods").QuerySelector(".dg-delete")!);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Company Delete Successfully...", toasts.Markup));
        Assert.Equal(["Old Mills"], Db.Query<string>("SELECT COMP_NAME FROM @YEAR.M_ITEM_COMPANY"));
    }

    [Fact]
    public async Task An_item_category_keeps_its_parent_and_hsn_code_through_an_edit()
    {
        Db.Execute("INSERT INTO @YEAR.M_ITEM_GROUP (GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES ('G', 'Grocery', 1)");
        short grocery = Db.Query<short>("SELECT ID FROM @YEAR.M_ITEM_GROUP").Single();
        var toasts = RenderToasts();
        var page = Open<ItemGrpMst>();

        await Press(page.Find(".dg-add"));
        await Set(page.Find("#txtGROUP_CODE"), "SP");
        await Set(page.Find("#txtITEM_GROUP"), "Spices");
        // The parent combo takes the Grocery row's id.
        await Set(page.Find("#cmbpGrpId"), grocery.ToString());
        await Set(page.Find("#txtHSN_CODE"), "0910");
        await Set(page.Find("#cmbUSE_AS"), "1");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Category Add Successfully...", toasts.Markup));

        // Opened again, the grid shows the parent by name and USE_AS 1 as Stock Item.
        page = Open<ItemGrpMst>();
        var row = Row(page, "Spices");
        Assert.Contains("Grocery", row.TextContent);
        Assert.Contains("Stock Item", row.TextContent);
        await Press(row.QuerySelector(".dg-edit")!);
        // HSN 0910 comes back as 910, since the code is stored as the number 910.
        Assert.Equal("910", page.Find("#txtHSN_CODE").GetAttribute("value"));
        await Set(page.Find("#txtITEM_GROUP"), "Whole Spices");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Category Edit Successfully...", toasts.Markup));
        Assert.Equal([("Whole Spices", 910, (int)grocery)],
            Db.Query<(string, int, int)>("SELECT ITEM_GROUP, HSN_CODE, P_ITEM_GROUP_ID FROM @YEAR.M_ITEM_GROUP WHERE GROUP_CODE = 'SP'"));

        // A cancelled edit of another category leaves both rows as they were.
        await Press(Row(page, "Grocery").QuerySelector(".dg-edit")!);
        await Set(page.Find("#txtITEM_GROUP"), "Dry Grocery");
        await Press(page.Find("#btnCancel"));
        // The first cell of each row is the group code, still G and SP after the cancel.
        Assert.Equal(("G", "SP"), (Row(page, "Grocery").QuerySelector("td")!.TextContent, Row(page, "Whole Spices").QuerySelector("td")!.TextContent));
    }

    [Fact]
    public async Task An_item_category_with_a_code_or_name_already_used_is_refused()
    {
        Db.Execute("INSERT INTO @YEAR.M_ITEM_GROUP (GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES ('G', 'Grocery', 1)");
        var toasts = RenderToasts();
        var page = Open<ItemGrpMst>();

        await Press(page.Find(".dg-add"));
        // Both clash checks ignore case, so 'g' and 'GROCERY' each match the seeded row; the toast
        // numbers the two messages and nothing is inserted.
        await Set(page.Find("#txtGROUP_CODE"), "g");
        await Set(page.Find("#txtITEM_GROUP"), "GROCERY");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() =>
        {
            Assert.Contains("1. Code 'g' already exists!", toasts.Markup);
            Assert.Contains("2. Item Category 'GROCERY' already exists!", toasts.Markup);
        });
        Assert.Single(Db.Query<int>("SELECT ID FROM @YEAR.M_ITEM_GROUP"));
    }

    [Fact]
    public async Task A_tax_scheme_is_added_with_its_rates_and_dates_edited_and_deleted()
    {
        var toasts = RenderToasts();
        var page = Open<TaxMst>();

        await Press(page.Find(".dg-add"));
        await Set(page.Find("#txtNAME"), "GST 18");
        await Set(page.Find("#numTAX1_PER"), "9");
        await Set(page.Find("#numTAX2_PER"), "9");
        await Set(page.Find("#numTAX3_PER"), "18");
        // The apply dates are typed year first, and the grid shows them day-month-year.
        await Set(page.Find("#txtAPPLY_DATE"), "2026-04-01");
        await Set(page.Find("#txtAPPLY_DATE_to"), "2027-03-31");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Tax Master Add Successfully...", toasts.Markup));
        Assert.Contains("01-04-2026", Row(page, "GST 18").TextContent);

        await Press(Row(page, "GST 18").QuerySelector(".dg-edit")!);
        // The edit sets only TAX5_PER, and the stored row still has the rates and the end date
        // from the add.
        await Set(page.Find("#numTAX5_PER"), "1");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Tax Master Edit Successfully...", toasts.Markup));
        var tax = Db.Query<M_TAX>("SELECT * FROM @YEAR.M_TAX").Single();
        Assert.Equal((9m, 9m, 18m, 1m, new DateTime(2027, 3, 31)), (tax.TAX1_PER, tax.TAX2_PER, tax.TAX3_PER, tax.TAX5_PER, tax.APL_TO));

        await Press(Row(page, "GST 18").QuerySelector(".dg-delete")!);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Tax Master Delete Successfully...", toasts.Markup));
        Assert.Empty(Db.Query<M_TAX>("SELECT * FROM @YEAR.M_TAX"));
    }

    [Fact]
    public async Task A_vehicle_just_added_with_its_transport_and_driver_can_be_edited_and_deleted()
    {
        // Maps account names to ids from the accounts already in M_ACCOUNT, so the combos can be
        // set by name.
        var accounts = Db.Query<(short, string)>("SELECT ID, ACC_NAME FROM @YEAR.M_ACCOUNT").ToDictionary(a => a.Item2, a => a.Item1);
        var toasts = RenderToasts();
        var page = Open<VehicleMst>();

        await Press(page.Find(".dg-add"));
        // The transport list holds a blank entry and only one of the accounts.
        Assert.Equal(["", "City Transport"], page.FindAll("#cmbTRANSPORT_ID option").Select(o => o.TextContent));
        await Set(page.Find("#txtVEHICLE_NAME"), "Tata 407");
        await Set(page.Find("#txtVEHICLE_NO"), "GJ03AB1234");
        await Set(page.Find("#cmbVEHICLE_TYPE"), "2");
        await Set(page.Find("#cmbTRANSPORT_ID"), accounts["City Transport"].ToString());
        await Set(page.Find("#cmbDRIVER_ID"), accounts["Ramesh Driver"].ToString());
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Vehicle Add Successfully...", toasts.Markup));

        await Press(Row(page, "Tata 407").QuerySelector(".dg-edit")!);
        await Set(page.Find("#txtVEHICLE_NO"), "GJ03AB9999");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Vehicle Edit Successfully...", toasts.Markup));
        // VEHICLE_TYPE 2 and both account ids are stored as chosen.
        Assert.Equal([("GJ03AB9999", (short)2, accounts["City Transport"], accounts["Ramesh Driver"])],
            Db.Query<(string, short, short, short)>("SELECT VEHICLE_NO, VEHICLE_TYPE, TRANSPORT_ID, DRIVER_ID FROM @YEAR.M_VEHICLE"));

        page = Open<VehicleMst>();
        // Reopened, the grid row shows the driver by name.
        Assert.Contains("Ramesh Driver", Row(page, "Tata 407").TextContent);
        await Press(Row(page, "Tata 407").QuerySelector(".dg-delete")!);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Vehicle Delete Successfully...", toasts.Markup));
        Assert.Empty(Db.Query<M_VEHICLE>("SELECT * FROM @YEAR.M_VEHICLE"));
    }
}
