using Autodesk.Revit.UI;

namespace LorneDex.Tools.Helpers
{
    public static class ConstantMembers
    {
        /// <summary>
        /// The document of the last Dimension or Edit command; the dimension and selection models
        /// read it.
        /// </summary>
        public static UIDocument ActiveDocument
        {
            get; set;
        }
    }
}
