// Stand-in for the host's shared container (real Autofac): plug-ins register their modules on the builder
// when they are created; the host builds the container the first time it is used.
using Autofac;

namespace Fenvato.Smartpoint.Container
{
    public static class SmartpointContainer
    {
        private static IContainer instance;

        public static ContainerBuilder Builder { get; private set; } = new ContainerBuilder();

        public static IContainer Instance => instance ?? (instance = Builder.Build());

        /// <summary>A new host session: a new, empty builder.</summary>
        internal static void Reset()
        {
            instance = null;
            Builder = new ContainerBuilder();
        }
    }
}
