/*
 * Drives the Units of Measurement page through bUnit as a user would, over the fresh database
 * PageTest creates for each test, and checks both the toast messages and the rows stored. Open
 * renders the page and waits for its grid, Fill types into the form's boxes, and Stored reads a
 * unit back by code. The tests cover adding a unit with a parent, editing it and deleting it,
 * refusing a duplicate name or code, editing a unit right after adding it, and paging the grid.
 */
using zenlaFen.Model;
using zenlaFen.Pages.Masters;

namespace zenlaFen.Tests;

/// <summary>The Units of Measurement master (/uom), as a user works it.</summary>
public class UomTests : PageTest
{
    /// <summary>
    /// Waits until more than one header cell is rendered, instead of for the enabled Add button
    /// that PageTest.Open waits for.
    /// </summary>
    private IRenderedComponent<UOMMst> Open()
    {
        var page = Render<UOMMst>();
        page.WaitForState(() => page.FindAll("thead th").Count > 1);
        return page;
    }

    /// <summary>
    /// Type and UQC take the select's option value as a string; a null parent or quantity leaves
    /// that box untouched.
    /// </summary>
    private static async Task Fill(IRenderedComponent<UOMMst> page, string code, string name, string type, string uqc,
                                   string? parent = null, string? qty = null)
    {
        await Set(page.Find("#txtU_CODE"), code);
        await Set(page.Find("#txtU_NAME"), name);
        await Set(page.Find("#cmbUType"), type);
        if (parent != null)
            await Set(page.Find("#cmbPUnitId"), parent);
        if (qty != null)
            await Set(page.Find("#txtP_UNIT_QTY"), qty);
        await Set(page.Find("#cmbUQC_ID"), uqc);
    }

    /// <summary>
    /// Single throws on no row or on two rows, so each call also asserts that the code is stored
    /// exactly once.
    /// </summary>
    private M_UOM Stored(string code) => Db.Query<M_UOM>("SELECT * FROM @YEAR.M_UOM WHERE U_CODE = @code", new { code }).Single();

    [Fact]
    public async Task A_unit_is_added_with_its_parent_edited_and_deleted()
    {
        var toasts = RenderToasts();
        var page = Open();
        await Press(page.Find(".dg-add"));
        await Fill(page, "KG", "Kilogram", "2", "20");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit of Measurement Add Successfully...", toasts.Markup));
        // The new unit's id is read back from the table because it is the option value the parent
        // box offers.
        short kg = Stored("KG").ID;

        // The parent choices are the units loaded when the page opened.
        page = Open();
        await Press(page.Find(".dg-add"));
        await Fill(page, "GM", "Gram", "2", "17", parent: kg.ToString(), qty: "0.001");
        await Press(page.Find("#btnSave"));
        // This save is checked by the modal closing rather than by its toast.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal")));
        var gm = Stored("GM");
        Assert.Equal((kg, 0.001m, (byte)17, true), (gm.P_UNIT_ID, gm.P_UNIT_QTY, gm.UQC_ID, gm.IS_ACTIVE));

        // Reopened, the grid shows the joined unit type and UQC code-name, and the form the parent.
        page = Open();
        var row = Row(page, "GM");
        Assert.Contains("Weight", row.TextContent);
        Assert.Contains("GMS-GRAMMES", row.TextContent);
        await Press(row.QuerySelector(".dg-edit")!);
        Assert.Equal(kg.ToString(), page.Find("#cmbPUnitId").GetAttribute("value"));
        Assert.Equal("17", page.Find("#cmbUQC_ID").GetAttribute("value"));
        await Set(page.Find("#txtU_NAME"), "Gramme");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit of Measurement Edit Successfully...", toasts.Markup));
        gm = Stored("GM");
        Assert.Equal(("Gramme", (byte)17, kg), (gm.U_NAME, gm.UQC_ID, gm.P_UNIT_ID));

        // A unit that is another's parent stays.
        await Press(Row(page, "KG").QuerySelector(".dg-delete")!);
        // A delete first shows a confirmation; pressing #btnSave on it confirms.
        Assert.Contains("AskDelete", page.Markup);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit already in use, You can't delete it!", toasts.Markup));
        Assert.Equal(kg, Stored("KG").ID);

        // Cancel closes the refused confirmation before the next delete is opened.
        await Press(page.Find("#btnCancel"));
        await Press(Row(page, "GM").QuerySelector(".dg-delete")!);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit of Measurement Delete Successfully...", toasts.Markup));
        Assert.Empty(Db.Query<M_UOM>("SELECT * FROM @YEAR.M_UOM WHERE U_CODE = 'GM'"));
        Assert.DoesNotContain(page.FindAll("tbody td"), td => td.TextContent == "GM");
    }

    [Fact]
    public async Task A_second_unit_with_the_same_name_or_code_is_refused()
    {
        // The seed collides with the first attempt on name only (PCS against PC) and with the
        // second on code only, so each check is tested alone.
        Db.Execute("INSERT INTO @YEAR.M_UOM (U_CODE, U_NAME, U_TYPE_ID, IS_ACTIVE) VALUES ('PC', 'Piece', 1, 1)");
        var toasts = RenderToasts();
        var page = Open();

        await Press(page.Find(".dg-add"));
        await Fill(page, "PCS", "Piece", "1", "30");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit Name 'Piece' already exist!", toasts.Markup));

        await Set(page.Find("#txtU_CODE"), "PC");
        await Set(page.Find("#txtU_NAME"), "Pieces");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Unit Code 'PC' already exist!", toasts.Markup));

        // Neither refusal stores a row, and the form stays open to be corrected.
        Assert.Single(Db.Query<M_UOM>("SELECT * FROM @YEAR.M_UOM"));
        Assert.NotEmpty(page.FindAll(".modal"));
    }

    [Fact]
    public async Task A_unit_just_added_can_be_edited_and_deleted_at_once_through_its_new_id()
    {
        // A second unit sits in the table so that an edit or delete reaching the wrong id would
        // show on X1.
        Db.Execute("INSERT INTO @YEAR.M_UOM (U_CODE, U_NAME, IS_ACTIVE) VALUES ('X1', 'Other', 1)");
        var toasts = RenderToasts();
        var page = Open();
        await Press(page.Find(".dg-add"));
        await Fill(page, "BOX", "Box", "1", "6");
        await Press(page.Find("#btnSave"));
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".modal")));

        await Press(Row(page, "BOX").QuerySelector(".dg-edit")!);
        await Set(page.Find("#txtU_NAME"), "Boxes");
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Edit Successfully", toasts.Markup));
        Assert.Equal("Boxes", Stored("BOX").U_NAME);
        Assert.Equal("Other", Stored("X1").U_NAME);

        await Press(Row(page, "BOX").QuerySelector(".dg-delete")!);
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Delete Successfully", toasts.Markup));
        Assert.Equal(["X1"], Db.Query<string>("SELECT U_CODE FROM @YEAR.M_UOM"));
    }

    [Fact]
    public async Task The_grid_shows_fourteen_units_a_page()
    {
        // Fifteen units at fourteen a page: the first page shows 14 rows, and the second page
        // button shows the one left.
        for (int i = 1; i <= 15; i++)
            Db.Execute("INSERT INTO @YEAR.M_UOM (U_CODE, U_NAME, U_TYPE_ID, IS_ACTIVE) VALUES (@code, @code, 1, 1)", new { code = $"U{i:00}" });
        var page = Open();
        Assert.Equal(14, page.FindAll("tbody tr").Count);

        await Press(page.FindAll(".pg-no")[1]);
        Assert.Single(page.FindAll("tbody tr"));
    }
}
