/*
 * Holds a named pattern with integer Reference and Index and its list of sizes, which keeps
 * whatever list the setter was given and is null until one is assigned.
 */
using System.Collections.Generic;
using LorneDex.Common.Interfaces;
using static System.String;

namespace LorneDex.Windows.Models
{
    public class Pattern : IPattern
    {
        /// <inheritdoc />
        public int Reference { get; set; }

        /// <inheritdoc />
        public int Index { get; set; }

        /// <inheritdoc />
        public string Name { get; set; }

        ///<inheritdoc />
        public List<ISizeInfo> Sizes { get; set; }
    }
}
