/*
 * Exercises the purchase order page through its rendered controls, then checks the year's tables
 * by querying them directly. AddOrder fills a new, unsaved order with a supplier and two lines,
 * and both tests start from it. The first test carries that order through save, edit, search by
 * month and delete. The second shows a second order refused first for having no lines and then for
 * reusing number 1. Toasts are rendered before the page so their messages can be waited on.
 */
using zenlaFen.Model;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>Purchase orders (/purchaseorder).</summary>
public class PurchaseOrderTests : PageTest
{
    private async Task AddOrder(IRenderedComponent<PurOrdrMst> page)
    {
        await Press(page.Find(".pg-add"));
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(page.Find("#cmbSupId"), Account("Shree Traders").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "10"));
        await Line(page, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "5"));
    }

    [Fact]
    public async Task An_order_is_added_with_two_lines_edited_found_and_deleted()
    {
        SeedItems();
        Db.Execute("INSERT INTO @YEAR.M_ITEM_GROUP (ID, GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES (2, 'T', 'Toiletry', 1); UPDATE @YEAR.M_ITEM SET GROUP_ID = 2 WHERE ID = 2");
        var toasts = RenderToasts();
        var page = Open<PurOrdrMst>();
        await AddOrder(page);
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        var order = Db.Query<T_PUR_ORDR>("SELECT * FROM @YEAR.T_PUR_ORDR").Single();
        Assert.Equal((1, Account("Purchase"), Account("Shree Traders")), (order.TRANS_NO, order.BOOK_ID, order.SUPPLIER_ID));
        // The lines' amounts, 400 and 100, make 500. Their taxes, 20 and 18, total 38 and are
        // split 19 and 19, giving 538 net.
        Assert.Equal((500m, 19m, 19m, 538m), (order.TOT_AMT, order.TOT_TAX1, order.TOT_TAX2, order.TOT_NET_AMT));
        var lines = Db.Query<T_PUR_ORDR_DET>("SELECT * FROM @YEAR.T_PUR_ORDR_DET ORDER BY SR_NO");
        Assert.Equal([(1, 400m, 420m, true), (2, 100m, 118m, true)], lines.Select(l => ((int)l.SR_NO, l.AMOUNT, l.NET_AMOUNT, l.IS_ACTIVE)));
        Assert.All(lines, l => Assert.Equal(order.ID, l.PUR_ORDR_ID));

        await Press(page.WaitForElement(".pg-edit"));
        await Line(page, "detGrid", 2, ("ITEM_GRP_ID", "2"), ("QTY1", "10"));
        // The category picked on the second line leaves the first line's item shown.
        Assert.Equal("1", page.Find("#detGrid tbody tr:first-child [name=ITEM_ID] option[selected]").GetAttribute("value"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Update Successfully.", toasts.Markup));
        // 656 is the first line's 420 plus the second line at twice its earlier 118, which is 236.
        Assert.Equal(656m, Db.Query<decimal>("SELECT TOT_NET_AMT FROM @YEAR.T_PUR_ORDR").Single());

        page = Open<PurOrdrMst>();
        await Press(page.Find(".pg-search"));
        // The search lists documents by month buttons, and pressing the current month finds the
        // order saved today.
        await Press(page.FindAll(".vx-search button").First(b => b.TextContent == DateTime.Now.Month.ToString()));
        page.WaitForState(() => page.FindAll(".vx-search .vx-grid tbody tr").Count == 1);
        await Press(page.Find(".vx-search .vx-grid tbody tr"));
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("#detGrid tbody tr").Count));

        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting removes the order and its lines, so the union over both tables comes back
        // empty.
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_ORDR UNION ALL SELECT ID FROM @YEAR.T_PUR_ORDR_DET"));
    }

    [Fact]
    public async Task An_order_needs_lines_and_a_number_of_its_own()
    {
        SeedItems();
        var toasts = RenderToasts();
        var page = Open<PurOrdrMst>();
        await AddOrder(page);
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        await Press(page.WaitForElement(".pg-add"));
        page.WaitForAssertion(() => Assert.Equal("2", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(page.Find("#cmbSupId"), Account("Shree Traders").ToString());
        await Press(page.Find(".pg-save"));
        // A second order with a supplier but no lines is refused before anything is written.
        toasts.WaitForAssertion(() => Assert.Contains("at least 1 line", toasts.Markup));

        // Reusing number 1 with a valid line now fails only on the number, and the table keeps the
        // single first order.
        await Set(page.Find("#txtTRANS_CHR_no"), "1");
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "1"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("already exist!", toasts.Markup));
        Assert.Single(Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_ORDR"));
    }
}
