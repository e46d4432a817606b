/*
 * Drives the item master page against the database and checks the rows it leaves in M_ITEM,
 * M_ITEM_OPEN_STOCK and M_ITEM_STK_DET, and calls the balance function UPDATE_ITEM_STK_BAL
 * directly. Seed lays down the unit, the groups and the tax an item needs, and returns their ids
 * with a department. The page tests type values through Set and Press and wait on the toast text
 * before reading the tables.
 */
using zenlaFen.Model;
using zenlaFen.Pages.Masters;

namespace zenlaFen.Tests;

/// <summary>The item master (/itemmst) and the stock balances its opening stock feeds.</summary>
public class ItemTests : PageTest
{
    /// <summary>
    /// Group X is inactive so the group list can be seen to leave it out; no department is inserted
    /// here, so the first one already in M_DEPARTMENT is used.
    /// </summary>
    private (short unit, int group, short tax, short dept) Seed()
    {
        Db.Execute("""
            INSERT INTO @YEAR.M_UOM (U_CODE, U_NAME, U_TYPE_ID, IS_ACTIVE) VALUES ('KG', 'Kilogram', 2, 1);
            INSERT INTO @YEAR.M_ITEM_GROUP (GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES ('G', 'Grocery', 1), ('X', 'Closed', 0);
            INSERT INTO @YEAR.M_TAX (NAME, TAX1_PER, TAX2_PER, TAX3_PER, TAX4_PER, TAX5_PER) VALUES ('GST 18', 9, 9, 0, 0, 0);
            """);
        return (Db.Query<short>("SELECT ID FROM @YEAR.M_UOM").Single(), Db.Query<int>("SELECT ID FROM @YEAR.M_ITEM_GROUP WHERE GROUP_CODE = 'G'").Single(),
                Db.Query<short>("SELECT ID FROM @YEAR.M_TAX").Single(), Db.Query<short>("SELECT ID FROM @YEAR.M_DEPARTMENT").First());
    }

    [Fact]
    public async Task An_item_is_added_with_its_rates_and_opening_stock_and_edited()
    {
        var (unit, group, tax, dept) = Seed();
        var toasts = RenderToasts();
        var page = Open<ItemMst>();
        // The group list is a blank entry, then CODE-NAME for each active group.
        Assert.Equal(["", "G-Grocery"], page.FindAll("#cmbGrpId option").Select(o => o.TextContent));

        await Press(page.Find(".pg-add"));
        // With no items yet, Add proposes code 1.
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#numITEM_CODE").GetAttribute("value")));
        await Set(page.Find("#txtITEM_NAME"), "Sugar");
        await Set(page.Find("#cmbGrpId"), group.ToString());
        await Set(page.Find("#cmbUnitId"), unit.ToString());
        await Set(page.Find("#cmbSUPPLY_TYPE"), "1");
        await Set(page.Find("#cmbTAX_ID"), tax.ToString());
        Assert.Equal("9", page.Find("#numTaxPerOne").GetAttribute("value"));
        // Rates are typed with tax and stored without it: with 9 + 9 percent, 50 / 1.18 = 42.37
        // and 118 / 1.18 = 100, as the assertions after the save check.
        await Set(page.Find("#numBuyRate"), "50");
        await Set(page.Find("#numSaleRate"), "118");
        await Press(page.Find("#detGrid .dg-add-row"));
        await Set(page.Find("#detGrid select[name=DEPT_ID]"), dept.ToString());
        await Set(page.Find("#detGrid input[name=OPEN_QTY2]"), "12.5");
        await Set(page.Find("#detGrid input[name=RATE]"), "40");
        await Set(page.Find("#detGrid select[name=RATE_ON]"), unit.ToString());
        // Amount is quantity times rate: 12.5 × 40 = 500.00.
        Assert.Equal("500.00", page.Find("#detGrid input[name=AMOUNT]").GetAttribute("value"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Add Successfully...", toasts.Markup));

        var item = Db.Query<M_ITEM>("SELECT * FROM @YEAR.M_ITEM").Single();
        Assert.Equal(("Sugar", 1, group, unit, (byte)1), (item.ITEM_NAME, item.ITEM_CODE, item.GROUP_ID, item.UNIT_ID, item.SUPPLY_TYPE));
        Assert.Equal((9m, 9m, 42.37m, 100m), (item.TAX1_PER, item.TAX2_PER, item.BUY_RATE, item.SALE_RATE));
        Assert.Equal([(dept, 12.5m, 500m)], Db.Query<(short, decimal, decimal)>("SELECT DEPT_ID, OPEN_QTY2, AMOUNT FROM @YEAR.M_ITEM_OPEN_STOCK"));
        // Saving opening stock also writes its balance: OPEN_QTY2 12.5 lands in BAL_QTY2 while
        // BAL_QTY1 stays null.
        Assert.Equal([(dept, (decimal?)null, 12.5m)], Db.Query<(short, decimal?, decimal)>("SELECT DEPT_ID, BAL_QTY1, BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET"));

        await Task.Delay(500); // the page reads the saved item back in the background
        await Press(page.Find(".pg-edit"));
        await Set(page.Find("#numSaleRate"), "236");
        await Set(page.Find("#detGrid input[name=OPEN_QTY2]"), "20");
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Edit Successfully...", toasts.Markup));
        // The edited sale rate is again stored without tax, 236 / 1.18 = 200, and the single
        // balance row follows the new opening quantity of 20.
        Assert.Equal(200m, Db.Query<decimal>("SELECT SALE_RATE FROM @YEAR.M_ITEM").Single());
        Assert.Equal([20m], Db.Query<decimal>("SELECT BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET"));
    }

    [Fact]
    public async Task An_item_needs_a_name_of_its_own_and_the_search_panel_opens_an_item()
    {
        var (unit, group, _, _) = Seed();
        Db.Execute("INSERT INTO @YEAR.M_ITEM (ID, ITEM_CODE, ITEM_NAME, GROUP_ID, UNIT_ID, IS_ACTIVE) VALUES (1, 1, 'Sugar', @group, @unit, 1), (2, 2, 'Salt', @group, @unit, 1)",
                   new { group, unit });
        var toasts = RenderToasts();
        var page = Open<ItemMst>();
        // The page opens on Salt, the second seeded item.
        page.WaitForAssertion(() => Assert.Equal("Salt", page.Find("#txtITEM_NAME").GetAttribute("value")));

        await Press(page.Find(".pg-search"));
        page.WaitForState(() => page.FindAll(".vx-search tbody tr").Count == 2);
        // Search rows show each item as code-name.
        await Press(page.FindAll(".vx-search tbody tr").Single(tr => tr.TextContent.Contains("1-Sugar")));
        page.WaitForAssertion(() => Assert.Equal("Sugar", page.Find("#txtITEM_NAME").GetAttribute("value")));

        await Press(page.Find(".pg-add"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Name is required!!", toasts.Markup));
        await Set(page.Find("#txtITEM_NAME"), "SUGAR");
        await Press(page.Find(".pg-save"));
        // The name check ignores case, so SUGAR clashes with Sugar and no third row is written.
        toasts.WaitForAssertion(() => Assert.Contains("Name 'SUGAR' already exists!", toasts.Markup));
        Assert.Equal(2, Db.Query<int>("SELECT ID FROM @YEAR.M_ITEM").Count);
    }

    [Fact]
    public async Task An_opening_row_removed_by_an_edit_leaves_no_balance()
    {
        var (unit, group, _, dept) = Seed();
        // Two batches of opening stock, 35 and 12, get their balance rows from the function called
        // with only the item id, with NULL company and batch covering every row of the item.
        Db.Execute("""
            INSERT INTO @YEAR.M_ITEM_COMPANY (ID, COMP_CODE, COMP_NAME, IS_ACTIVE) VALUES (3, 1, 'Acme', 1);
            INSERT INTO @YEAR.M_ITEM (ID, ITEM_CODE, ITEM_NAME, GROUP_ID, UNIT_ID, ITEM_COMP_ID, IS_ACTIVE) VALUES (1, 1, 'Soap', @group, @unit, 3, 1);
            INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO, OPEN_QTY1) VALUES (@dept, 1, 3, 'B1', 35), (@dept, 1, 3, 'B2', 12);
            SELECT @YEAR.UPDATE_ITEM_STK_BAL(1, NULL, NULL);
            """, new { group, unit, dept });
        var toasts = RenderToasts();
        var page = Open<ItemMst>();
        page.WaitForState(() => page.FindAll("#detGrid tbody tr").Count == 2);
        await Press(page.Find(".pg-edit"));
        // Removing the second grid row (batch B2) and saving drops its balance row as well.
        await Press(page.FindAll("#detGrid .dg-remove-row")[1]);
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Item Edit Successfully...", toasts.Markup));
        Assert.Equal([("B1", 35m)], Db.Query<(string, decimal)>("SELECT ITEM_BATCH_NO, BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET"));
    }

    [Fact]
    public void UPDATE_ITEM_STK_BAL_sums_opening_stock_and_document_lines_per_department_company_and_batch()
    {
        // The function takes item, company and batch. Item 5 is spread over two departments and
        // each kind of document line, while item 6 has only an opening row and a sale line whose
        // ITEM2_ID is 5.
        Db.Execute("""
            INSERT INTO @YEAR.M_DEPARTMENT (ID, DEPARTMENT) VALUES (20, 'Shop');
            INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO, EXP_DATE, OPEN_QTY1, OPEN_QTY2)
                VALUES (1, 5, 3, 'B1', '2027-01-31', 10, 0), (20, 5, 3, 'B1', NULL, 4, 0), (1, 6, NULL, NULL, NULL, 50, 0);
            INSERT INTO @YEAR.T_PUR_CHLN (ID, DEPARTMENT_ID) VALUES (100, 1);
            INSERT INTO @YEAR.T_PUR_CHLN_DET (ID, PUR_CHLN_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO, QTY1) VALUES (101, 100, 5, 3, 'B1', 6);
            INSERT INTO @YEAR.T_PUR_BILL (ID, DEPARTMENT_ID, VOU_TYPE) VALUES (110, 1, 'PRBL'), (120, 1, 'SLBLR');
            INSERT INTO @YEAR.T_PUR_BILL_DET (ID, PUR_BILL_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO, QTY1, PUR_CHLN_DET_ID)
                VALUES (111, 110, 5, 3, 'B1', 6, 101), (121, 120, 5, 3, 'B1', 1, 0);
            INSERT INTO @YEAR.T_SAL_BILL (ID, DEPARTMENT_ID, VOU_TYPE) VALUES (130, 1, 'SLBL');
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, ITEM_ID, ITEM_COMP_ID, ITEM_BATCH_NO, QTY1, QTY2, ITEM2_ID)
                VALUES (131, 130, 5, 3, 'B1', 2, 0, 0), (132, 130, 6, NULL, NULL, 3, 7.5, 5);
            """);
        // No item 0 is seeded, so nothing is written.
        Db.Execute("SELECT @YEAR.UPDATE_ITEM_STK_BAL(0, NULL, NULL)");
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.M_ITEM_STK_DET"));

        Db.Execute("SELECT @YEAR.UPDATE_ITEM_STK_BAL(5, 3, 'B1')");
        Assert.Equal([(1, 5, "B1", 15m, new DateTime(2027, 1, 31)), (1, 5, "", -3m, DateTime.MinValue), (20, 5, "B1", 4m, DateTime.MinValue)],
            Db.Query<(int, int, string, decimal, DateTime)>("SELECT DEPT_ID, ITEM_ID, COALESCE(ITEM_BATCH_NO, ''), BAL_QTY1, COALESCE(EXP_DATE, '0001-01-01') FROM @YEAR.M_ITEM_STK_DET ORDER BY DEPT_ID, BAL_QTY1 DESC"));

        Db.Execute("SELECT @YEAR.UPDATE_ITEM_STK_BAL(NULL, NULL, NULL)");
        Assert.Equal([(1, 5, 15m, 0m), (1, 5, -3m, 0m), (1, 6, 50m, -7.5m), (20, 5, 4m, 0m)],
            Db.Query<(int, int, decimal, decimal)>("SELECT DEPT_ID, ITEM_ID, BAL_QTY1, BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET ORDER BY DEPT_ID, ITEM_ID, COALESCE(ITEM_COMP_ID, 0) DESC"));
    }
}
