// Stand-in for the maker's valbemexBlazor.Controls types: grid columns, the paging state shared by
// a page and its pager or grid, event arguments and enums.
namespace valbemexBlazor.Controls;

/// <summary>Entry mode of a page, its pager or its master grid.</summary>
public enum AEDVStatus { None, Add, Edit, Delete }

/// <summary>Which buttons a grid or pager offers.</summary>
[Flags]
public enum GridViewStatus { Add = 1, Edit = 2, Delete = 4, View = 8 }

public enum inputType { Text, Integer, CheckBox }

public enum CellAlignment { Left, Center }

public class DGColumn
{
    /// <summary>The row property shown in the column.</summary>
    public string? Name { get; set; }
    public string? Caption { get; set; }
    public string? Width { get; set; }
    public inputType InputType { get; set; }
    public CellAlignment CellAlignment { get; set; }
}

/// <summary>
/// Paging and entry state of a page. The pager or the master grid sets PageStatus and
/// PageLastStatus; controls given it are read-only unless it is adding or editing.
/// </summary>
public class DGPaging
{
    public bool Enabled { get; set; }
    public int PageSize { get; set; }
    public string? PageName { get; set; }
    public AEDVStatus PageStatus { get; set; }
    public AEDVStatus PageLastStatus { get; internal set; }
    internal bool ReadOnly => PageStatus is not (AEDVStatus.Add or AEDVStatus.Edit);
}

public class sRowEventArg
{
    public object? Row { get; set; }
}
