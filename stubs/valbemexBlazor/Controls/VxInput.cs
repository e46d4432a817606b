// Part of the stand-in for the maker's valbemexBlazor.Controls: what the input controls share.
// Style holds '|'-separated CSS, one part per piece (caption|input); FormControls is the page's
// ordered list of control names, through which Enter moves to the next control. Given Paging, a
// control is read-only unless the page is adding or editing, and a Required one reports to
// Paging.IsValid while empty.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace valbemexBlazor.Controls;

public abstract class VxInput : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = null!;

    [Parameter] public string? Name { get; set; }
    [Parameter] public string? Caption { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public bool Required { get; set; }
    [Parameter] public int MaxLength { get; set; }
    [Parameter] public List<string>? FormControls { get; set; }
    [Parameter] public DGPaging? Paging { get; set; }

    protected bool IsDisabled => Disabled || Paging?.ReadOnly == true;

    protected int? MaxLengthAttr => MaxLength > 0 ? MaxLength : null;

    /// <summary>Whether the control holds a value, for Required.</summary>
    protected virtual bool HasValue => true;

    protected string Part(int index)
    {
        var parts = (Style ?? "").Split('|');
        return index < parts.Length ? parts[index] : "";
    }

    protected override void OnParametersSet()
    {
        if (Name != null && FormControls != null && !FormControls.Contains(Name))
            FormControls.Add(Name);
        if (Name != null && Paging != null && Required)
            Paging.Checks[Name] = () => HasValue ? null : $"{Caption} is required!!";
    }

    protected async Task KeyDown(KeyboardEventArgs e)
    {
        int i = e.Key == "Enter" && Name != null && FormControls != null ? FormControls.IndexOf(Name) : -1;
        if (i >= 0 && i + 1 < FormControls!.Count)
            await JS.InvokeVoidAsync("setFocus", FormControls[i + 1]);
    }

    public void Dispose()
    {
        if (Name != null && Paging != null && Required)
            Paging.Checks.Remove(Name);
    }
}
