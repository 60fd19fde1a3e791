/*
 * Lists the two length units, feet or meter, that dimension creation accepts.
 */
namespace LorneDex.Common.Enums
{
    public enum UnitTypes
    {
        Feet,
        Meter
    }
}
