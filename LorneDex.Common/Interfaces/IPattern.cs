/*
 * A named pattern with a reference and an index, holding its list of ISizeInfo entries.
 */
using System.Collections.Generic;

namespace LorneDex.Common.Interfaces
{
    public interface IPattern
    {
        int Reference { get; set; }
        int Index { get; set; }
        string Name { get; set; }
        List<ISizeInfo> Sizes { get; set; }
    }
}
