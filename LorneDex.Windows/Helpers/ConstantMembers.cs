/*
 * Holds the process-wide Autofac container that the view models resolve their task services from.
 */
using Autofac;

namespace LorneDex.Windows.Helpers
{
    public static class ConstantMembers
    {
        public static IContainer IocContainer
        {
            get; set;
        }
    }
}
