// Stand-in for the maker's valbemexBlazor library: the attribute that marks a model property as a
// column that ISqlDB writes back (GetUpdateSql / UpdateAutoAsync).
namespace valbemexBlazor;

[AttributeUsage(AttributeTargets.Property)]
public class IsSaveAttribute : Attribute
{
}
