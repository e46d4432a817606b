using zenlaFen.Pages.Reports;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The purchase registers and the supplier summary, on documents saved through their pages.</summary>
public class PurchaseRegisterTests : RegisterTest
{
    [Fact]
    public async Task The_bill_register_shows_a_bill_with_its_add_less_columns_its_lines_and_groups_and_filters_by_book_and_date()
    {
        SeedItems();
        var toasts = RenderToasts();
        var bill = Open<PurMst>();
        await Press(bill.Find(".pg-add"));
        await Set(bill.Find("#cmbPAY_TYPE"), "3");
        await Set(bill.Find("#cmbSUPPLIER_ID"), Account("Shree Traders").ToString());
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Line(bill, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "12.5"));
        await Line(bill, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "3"));
        await Line(bill, "alGrid", 2, ("AL_AMT", "10"));
        await Press(bill.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        Db.Execute("UPDATE @YEAR.T_PUR_BILL SET RCVD_AMOUNT = 100");
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_BILL").Single();

        var page = OpenReport<RptPurBillRegister>();
        await Pick(page, "#cmbBOOK_IDs", Account("Purchase"));
        await Load(page, 1);
        var row = Shown(page)[0];
        Assert.Equal(("Shree Traders", "560.00", "17.90", "0.20", "10.00", "605.80", "606.00", "100"),
            (row["Supplier"], row["Total Amount"], row["CGST"], row["Round Off (M)"], row["Freight (M)"], row["Net Amount"],
             row["Total Net Amount"], row["Received Amount"]));
        Assert.Equal($"purchase?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal(("1", "606.00"), (Footer(page)["Bill No."], Footer(page)["Total Net Amount"]));

        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal([("Sugar", "525.00", "606.00"), ("Soap", "70.80", "")],
            Shown(page).Select(r => (r["Item Name"], r["Net Amount"], r["Total Net Amount"])));
        Assert.Equal(("595.80", "606.00"), (Footer(page)["Net Amount"], Footer(page)["Total Net Amount"]));

        await page.FindAll("#rptGroup input")[2].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Shree Traders"]));
        Assert.DoesNotContain("Supplier", page.FindAll("#rptGrid thead th").Select(th => th.TextContent));

        await Pick(page, "#cmbBOOK_IDs", Account("Sales"));
        await Load(page, 0);
        await Pick(page, "#cmbBOOK_IDs");
        await Set(page.Find("#txtInftDate"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        await Set(page.Find("#txtInftDate_to"), DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
        await Load(page, 0);
    }

    [Fact]
    public async Task The_order_register_counts_each_order_once_in_its_footer_and_shows_the_average_rate()
    {
        SeedItems();
        await SaveDocument<PurOrdrMst>("#cmbSupId", "Shree Traders", (1, "QTY2", "10"), (2, "QTY1", "5"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_ORDR").Single();

        // The register loads as it opens.
        var page = OpenReport<RptPurOrdrRegister>();
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal($"purchaseorder?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal(["Sugar", "Soap"], Shown(page).Select(r => r["Item Name"]));
        Assert.Equal(("538.00", "53.80"), (Footer(page)["Net Amount"], Footer(page)["Rate"]));
    }

    [Fact]
    public async Task The_challan_register_groups_by_book_and_in_details_by_challan()
    {
        SeedItems();
        await SaveDocument<PurChlnMst>("#cmbSUPPLIER_ID", "Shree Traders", (2, "QTY1", "5"));

        var page = OpenReport<RptPurChlnRegister>();
        await Load(page, 1);
        Assert.Equal(("Shree Traders", "118"), (Shown(page)[0]["Supplier"], Shown(page)[0]["Net Amount"]));
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Groups(page).Count == 2);
        Assert.Equal("Purchase", Groups(page)[0]);
        Assert.StartsWith("Shree Traders - ", Groups(page)[1]);
        Assert.Equal(("Soap", "118.00"), (Shown(page)[0]["Item Name"], Shown(page)[0]["Net Amount"]));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Purchase"]));
    }

    [Fact]
    public async Task The_return_register_lists_purchase_returns()
    {
        SeedItems();
        await SaveDocument<PurReturn>("#cmbSupId", "Shree Traders", (2, "QTY1", "4"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL").Single();

        var page = OpenReport<RptPurchaseReturn>();
        await Load(page, 1);
        Assert.Equal($"purchasereturn?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal("94", Footer(page)["Net Amount"]);
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
    }

    [Fact]
    public async Task The_credit_note_register_switches_between_summary_and_details()
    {
        SeedItems();
        await SaveDocument<CreditNote>("#cmbSUPPLIER_ID", "Krishna Stores", (2, "QTY1", "2"));

        var page = OpenReport<RptCreditNote>();
        await Load(page, 1);
        Assert.Equal("Krishna Stores", Shown(page)[0]["Supplier"]);
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 1 && !Shown(page)[0].ContainsValue("Soap"));
    }

    [Fact]
    public Task The_supplier_summary_sums_the_bills_by_supplier_month_group_item_and_area()
        => SummaryByEachView<RptPartyPurSummary>("PUR_BILL", "PRBL", "SUPPLIER_ID", "Purchase", "Supplier");
}
