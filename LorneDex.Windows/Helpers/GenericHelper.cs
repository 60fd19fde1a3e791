/*
 * Gets the calling assembly's folder by turning its CodeBase URI into a local file path.
 */
using System.IO;
using System.Reflection;

namespace LorneDex.Windows.Helpers
{
    public static class GenericHelper
    {
        public static string GetAssemblyDirectory()
        {
            return Path.GetDirectoryName(new System.Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
        }
    }
}
