// Stand-in for the host's shared PnrAssist container (real Autofac). The host registers its own services
// here before any plug-in is created.
using Autofac;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.SmartpointPro.Container
{
    public static class PnrAssistContainer
    {
        static PnrAssistContainer()
        {
            Reset();
        }

        public static ContainerBuilder Builder { get; private set; }

        public static IContainer Instance { get; private set; }

        public static bool IsInitialized => Instance != null;

        public static void Initialize()
        {
            if (Instance == null)
            {
                Instance = Builder.Build();
            }
        }

        /// <summary>A new host session: a new builder holding only the host's services.</summary>
        internal static void Reset()
        {
            Instance = null;
            Builder = new ContainerBuilder();
            Builder.RegisterInstance(StandInHost.CoreService).As<ISmartpointCoreService>();
            Builder.RegisterInstance(StandInHost.EntriesBlockerService).As<IEntriesBlockerService>();
            PnrAssistHost.Register(Builder);
        }
    }
}
