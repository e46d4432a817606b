// Stand-in for the maker's valbemexBlazor.Model.ExportInExcel: the GST register makes one and
// calls nothing on it (it writes its workbook with EPPlus itself).
namespace valbemexBlazor.Model;

public class ExportInExcel
{
}
