/*
 * Wraps a JavaScript module that is imported on demand. The first Prompt call imports
 * exampleJsInterop.js, later calls reuse the same module reference, and DisposeAsync releases the
 * module only if it was imported.
 */
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace zenlaFen;

public class ExampleJsInterop : IAsyncDisposable
{
    /// <summary>
    /// Lazy holds a single import task, so repeated calls share one import.
    /// </summary>
    private readonly Lazy<Task<IJSObjectReference>> moduleTask;

    public ExampleJsInterop(IJSRuntime jsRuntime)
    {
        moduleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>(
            "import", "./_content/zenlaFen/exampleJsInterop.js").AsTask());
    }

    public async ValueTask<string> Prompt(string message)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<string>("showPrompt", message);
    }

    public async ValueTask DisposeAsync()
    {
        if (moduleTask.IsValueCreated)
        {
            var module = await moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
