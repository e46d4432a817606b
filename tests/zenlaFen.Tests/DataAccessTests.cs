/*
 * Seeds or writes M_UOM rows in the year schema, runs them through the registered services, then
 * reads the results back with Db, so each assertion checks the stored rows and not the model
 * objects.
 */
using Microsoft.Extensions.DependencyInjection;
using valbemexBlazor;
using valbemexBlazor.Controls;
using zenlaFen.Model;

namespace zenlaFen.Tests;

/// <summary>
/// The rules the masters rest on, through the services as the host registers them: the T-SQL of
/// Inventory_Services run on PostgreSQL, and the rows ISqlDB writes from [Key] and [IsSave].
/// </summary>
public class DataAccessTests : PageTest
{
    [Fact]
    public async Task GetUOMList_joins_parent_type_and_uqc_and_lists_inactive_units_last()
    {
        // Unit 1 is inactive with UQC 20 and no parent, and unit 2 is active with unit 1 as its
        // parent and no UQC, so each join is seen both matching and missing.
        Db.Execute("""
            INSERT INTO @YEAR.M_UOM (ID, U_CODE, U_NAME, U_TYPE_ID, UQC_ID, IS_ACTIVE) VALUES (1, 'A', 'Old', 2, 20, 0);
            INSERT INTO @YEAR.M_UOM (ID, U_CODE, U_NAME, U_TYPE_ID, P_UNIT_ID, IS_ACTIVE) VALUES (2, 'B', 'Bag', 2, 1, 1);
            """);
        var units = await Services.GetRequiredService<IInventory_Services>().GetUOMList();

        Assert.Equal(["B", "A"], units.Select(u => u.U_CODE));
        // B comes first as the active unit: its parent name comes from unit 1, type 2 reads as
        // Weight, and with no UQC its CODE_NAME stays null.
        Assert.Equal(("Old", "Weight", null), (units[0].P_UNIT_NAME, units[0].U_TYPE_NAME, units[0].CODE_NAME));
        Assert.Equal(("KGS-KILOGRAMS", (byte)20, false), (units[1].CODE_NAME, units[1].UQC_ID, units[1].IS_ACTIVE));
    }

    [Fact]
    public async Task UpdateAutoAsync_writes_the_saved_columns_and_keys_edits_and_deletes_by_the_new_row()
    {
        var sql = Services.GetRequiredService<ISqlDB>();
        // P_UNIT_NAME holds text to show that a property which is not a saved column stays out of
        // the insert.
        var first = new M_UOM { U_CODE = "A", U_NAME = "One", P_UNIT_QTY = 2.5m, IS_ACTIVE = false, P_UNIT_NAME = "not a column" };
        await sql.UpdateAutoAsync("@YEAR.[M_UOM]", AEDVStatus.Add, first, new M_UOM { ID = 99 });
        first.ID = await sql.ExecScalerAsync<short>("SELECT IDENT_CURRENT('@YEAR.[M_UOM]')", null, System.Data.CommandType.Text);
        var second = new M_UOM { U_CODE = "B", U_NAME = "Two" };
        await sql.UpdateAutoAsync("@YEAR.[M_UOM]", AEDVStatus.Add, second, first);
        second.ID = await sql.ExecScalerAsync<short>("SELECT IDENT_CURRENT('@YEAR.[M_UOM]')");

        Assert.Equal(first.ID + 1, second.ID);
        var stored = Db.Query<(short, string, decimal, short)>("SELECT ID, U_NAME, P_UNIT_QTY, IS_ACTIVE FROM @YEAR.M_UOM ORDER BY ID");
        // Second never set P_UNIT_QTY or IS_ACTIVE, so it stores 0 and 1, while first's false
        // comes back as 0.
        Assert.Equal([(first.ID, "One", 2.5m, (short)0), (second.ID, "Two", 0m, (short)1)], stored);

        first.U_NAME = "First";
        // Edit passes first as the new row and second as the old one, and delete does the reverse,
        // so the survival of "First" alone shows that each keys on the new row's ID.
        await sql.UpdateAutoAsync("@YEAR.[M_UOM]", AEDVStatus.Edit, first, second);
        await sql.UpdateAutoAsync("@YEAR.[M_UOM]", AEDVStatus.Delete, second, first);
        Assert.Equal(["First"], Db.Query<string>("SELECT U_NAME FROM @YEAR.M_UOM"));
    }
}
