// Stand-in for the maker's valbemexCommon.Resources.Resource: the type the pages' string localizer
// is keyed on. It carries no .resx, so each key shows as itself.
namespace valbemexCommon.Resources;

public class Resource
{
}
