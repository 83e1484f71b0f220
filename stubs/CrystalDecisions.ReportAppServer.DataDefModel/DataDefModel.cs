// Stand-in for the report engine's CrystalDecisions.ReportAppServer.DataDefModel assembly, which
// can't be had here: the one field interface this program reads.
namespace CrystalDecisions.ReportAppServer.DataDefModel
{
    public interface ISCRField
    {
        string Name { get; }
        string FormulaForm { get; }
    }
}
