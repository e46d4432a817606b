// Stand-in for the maker's valbemexBlazor.Controls types: grid columns, the paging state shared by
// a page and its pager or grid, event arguments and enums. The pages spell one value several ways;
// such names share the value.
using System.Collections;

namespace valbemexBlazor.Controls;

/// <summary>
/// Entry mode of a page, its pager or its master grid. The name shows in messages, so each value's
/// plain name is declared first and the names stay in value order: .NET then prints that name.
/// </summary>
public enum AEDVStatus
{
    None, Indifinate = None,
    Add, New = Add, AddNew = Add, Adding = Add, Insert = Add, NewAdd = Add, ADD = Add,
    Edit, Updating = Edit,
    Delete, Deleting = Delete,
    View, Print = View, Load = View, Find = View,
}

/// <summary>Which buttons a grid or pager offers; View is the pager's button to the search panel.</summary>
[Flags]
public enum GridViewStatus
{
    None = 0, Pagination = 0, canExcel = 0, gvsNone = 0, ReadOnly = 0, GVS_VISIBLE = 0,
    Add = 1, canAdd = 1, AddNew = 1, gvsAdd = 1,
    Edit = 2, canUpdate = 2, gvsEdit = 2,
    Delete = 4, gvsDelete = 4,
    AED = 7, AddEditDelete = 7, single_click_Expedit = 7,
    View = 8, canView = 8, Insert = 8,
    Search = 16, gvsSearch = 16,
    Print = 128, gvsPrint = 128,
    /// <summary>Save and Cancel stand for the whole entry set: Add, Edit, Delete, View and Print.</summary>
    Save = 143, Cancel = 143,
    All = 255,
}

/// <summary>
/// How a grid column shows and edits its value. A column left at the default is free text; Text
/// (set on purpose) and Button columns are cell buttons in a grid that handles CellButtonClick.
/// </summary>
public enum inputType
{
    Text = 1, TEXT = Text, Label = Text, text = Text,
    Number, Integer = Number, numeric = Number, number = Number, NUM = Number, Numeric = Number, Decimal = Number,
    DECIMAL = Number, integer = Number, NUMBER = Number,
    Date, tdate = Date, date = Date, DATE = Date, DateTime = Date, textDate = Date,
    combo, Combo = combo, COMBO = combo, Combobox = combo, List = combo, LIST = combo, Lookup = combo, DropDown = combo,
    CheckBox, Check = CheckBox, Checked = CheckBox, checkbox = CheckBox, SWITCH = CheckBox,
    Button, BUTTON = Button, ButtonText = Button, ButtonOnly = Button,
    /// <summary>A link to the address the row holds in the column's ValueMember.</summary>
    Link, link = Link, HyperLink = Link, Hyperlink = Link, Href = Link, LinkLabel = Link, LINKBUTTON = Link, GRID_BUTTON = Link,
}

public enum CellAlignment
{
    Left, CenterLeft = Left,
    Center, MiddleCenter = Center, TopCenter = Center, CENTER = Center, Middle = Center, MidCenter = Center,
    CenterAlign = Center, HorizontalCenter = Center, caCenter = Center,
    Right, MiddleRight = Right, TopRight = Right, RIGHT = Right, CenterRight = Right, MidRight = Right,
    RightAlign = Right, HorizontalRight = Right, right = Right,
}

/// <summary>How an entry grid edits; every page edits cell by cell.</summary>
public enum rowEditAt { Cell = 1, cell = 1, Row = 2, Bottom = 2, Inline = 2 }

/// <summary>Footer aggregates, as FooterText takes them by name.</summary>
public enum e_Aggregate { SUM, COUNT }

/// <summary>A pick grid's rows are chosen with check boxes.</summary>
public enum rowSelection { Multiple = 2 }

public class DGColumn
{
    /// <summary>The row property shown in the column.</summary>
    public string? Name { get; set; }
    public string? Caption { get; set; }
    public string? Width { get; set; }
    public inputType InputType { get; set; }
    public CellAlignment CellAlignment { get; set; }
    public string? Format { get; set; }
    public bool Visible { get; set; } = true;
    public bool AllowEdit { get; set; } = true;
    /// <summary>Each row must hold a value in the column (Paging.IsValid).</summary>
    public bool Required { get; set; }
    /// <summary>"SUM" totals the column and "COUNT" counts its rows; other text shows as it is.</summary>
    public string? FooterText { get; set; }
    public int MaxLength { get; set; }
    /// <summary>A combo column's items: ValueMember is the value, DisplayMember the text shown.</summary>
    public IEnumerable? DataSource { get; set; }
    public string? ValueMember { get; set; }
    public string? DisplayMember { get; set; }
    /// <summary>A row shows the value only when this field differs from the row before (one document's rows).</summary>
    public string? SuppressOn { get; set; }
}

/// <summary>
/// Paging and entry state of a page. The pager or the master grid sets PageStatus and
/// PageLastStatus; controls given it are read-only unless it is adding or editing, and the required
/// ones report through IsValid.
/// </summary>
public class DGPaging
{
    internal readonly Dictionary<string, Func<string?>> Checks = new();

    public bool Enabled { get; set; }
    public int PageSize { get; set; }
    public string? PageName { get; set; }
    public AEDVStatus PageStatus { get; set; }
    public AEDVStatus PageLastStatus { get; internal set; }
    /// <summary>The rights of the user on the page.</summary>
    public GridViewStatus UserCan { get; set; }
    public bool ReadOnly => PageStatus is not (AEDVStatus.Add or AEDVStatus.Edit);

    /// <summary>
    /// The errors given, with one more for each required control left empty and each entry grid
    /// short of rows or of required cells.
    /// </summary>
    public Dictionary<string, string> IsValid(Dictionary<string, string> errors, object? extra = null)
    {
        foreach (var (name, check) in Checks)
            if (check() is string message)
                errors.TryAdd(name, message);
        return errors;
    }
}

public class sEventArgs
{
    public object? Value { get; set; }
}

public class sRowEventArg
{
    public object? Row { get; set; }
}

public class sColumnEventArg
{
    public DGColumn? Column { get; set; }
    public object? Row { get; set; }
    /// <summary>The browser event behind it: the click of a cell button.</summary>
    public EventArgs? RealEventArg { get; set; }
}
