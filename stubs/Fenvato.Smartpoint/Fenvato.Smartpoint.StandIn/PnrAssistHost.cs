// Stand-in for the host's PnrAssist services: one set per host session, registered in the shared PnrAssist
// container. The example or a test configures them (tenant, flows, client files, PNR) through these properties.
using Autofac;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Framework.Services;
using Fenvato.SmartpointPro.Utils.Logging;

namespace Fenvato.Smartpoint.StandIn
{
    public static class PnrAssistHost
    {
        public static ActivityService ActivityService { get; private set; }
        public static TenantService TenantService { get; private set; }
        public static FlowService FlowService { get; private set; }
        public static ClientFileService ClientFileService { get; private set; }
        public static BookingFileService BookingFileService { get; private set; }
        public static TraveldataService TraveldataService { get; private set; }
        public static PnrEditionService PnrEditionService { get; private set; }

        internal static void Register(ContainerBuilder builder)
        {
            builder.RegisterInstance(ActivityService = new ActivityService()).As<IActivityService>();
            builder.RegisterInstance(TenantService = new TenantService()).As<ITenantService>();
            builder.RegisterInstance(FlowService = new FlowService()).As<IFlowService>();
            builder.RegisterInstance(ClientFileService = new ClientFileService()).As<IClientFileService>();
            builder.RegisterInstance(new ClientProfileService(ClientFileService)).As<IClientProfileService>();
            builder.RegisterInstance(BookingFileService = new BookingFileService()).As<IBookingFileService>();
            builder.RegisterInstance(TraveldataService = new TraveldataService()).As<ITraveldataService>();
            builder.RegisterInstance(PnrEditionService = new PnrEditionService()).As<IPnrEditionService>();
            builder.RegisterType<ToolbarButtonService>().As<IToolbarButtonService>().SingleInstance();
            builder.RegisterType<TerminalPopupAlertService>().As<ITerminalPopupAlertService>().SingleInstance();
            builder.RegisterType<LoggingHandler>().As<ILoggingHandler>().SingleInstance();
        }
    }
}
