// Stand-in for IXTypesNET, the interop assembly of another component's type library, which can't
// be had here: the interfaces the data-access layer implements and the operator and aggregation
// codes its callers pass.
namespace IXTypesNET
{
    public interface IDAL { }
    public interface _IDAL { }
    public interface IIXLSet { }
    public interface _IIXLSet { }

    public enum DALOP
    {
        optNOT = 1,
        optMandatory,
        optLeftJoin,
        optIsNull,
        optDefaultValue,
        optADD,
        optSUBTRACT,
        optMULTIPLY,
        optDIVIDE,
        optAND,
        optOR,
        optEQ,
        optLT,
        optLTE,
        optGT,
        optGTE,
        optNE,
        optSW,
        optEW,
        optCONTAINS,
        optInList,
        optSql,
        optBetween,
        // The names the type library's older callers use.
        dalopNot = optNOT,
        dalopAnd = optAND,
        dalopBetween = optBetween,
        dalopRange = optBetween
    }

    /// <summary>
    /// How a column is aggregated: a measure is summed (datFirst is the older name of that),
    /// an attribute grouped by; datLast takes the attribute's last value, daMin its minimum.
    /// </summary>
    public enum DALAggrType
    {
        dalaggrSum = 0,
        dalaggrGroupBy = 1,
        datLast = 2,
        daMin = 3,
        datFirst = dalaggrSum
    }
}
