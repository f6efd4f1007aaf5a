using CrystalDecisions.CrystalReports.Engine;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// 条码标签报表: prints the rows of the table bound by SetDataSource.
    /// </summary>
    public class CrystalReport1 : ReportClass
    {
    }
}
