// Default namespaces.
global using global::System.Threading.Tasks;

// Default Blazor namespaces.
global using global::Microsoft.AspNetCore.Components;
global using global::Microsoft.AspNetCore.Components.Forms;
global using global::Microsoft.AspNetCore.Components.Routing;
global using global::Microsoft.AspNetCore.Components.Web;
global using global::Microsoft.AspNetCore.Components.Web.Virtualization;
global using global::Microsoft.JSInterop;

// Local namespace.
global using global::valbemexBlazor.Controls;
global using global::Blazored.Toast;
