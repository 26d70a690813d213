// Stand-in for the host's PnrAssist services: one set per host session, registered in the shared PnrAssist
// container. The example or a test configures them (activities, tenant, flows, client files, PNR, connection) through
// these properties.
using Autofac;
using Fenvato.Smartpoint.Core.Interfaces.Services;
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
        public static GlobalValuesService GlobalValuesService { get; private set; }
        public static FlowService FlowService { get; private set; }
        public static CodeSnippetService CodeSnippetService { get; private set; }
        public static ClientFileService ClientFileService { get; private set; }
        public static TidParametersService TidParametersService { get; private set; }
        public static PnrValidationService PnrValidationService { get; private set; }
        public static GeneralVariableResolverService GeneralVariableResolverService { get; private set; }
        public static WebServiceService WebServiceService { get; private set; }
        public static BookingFileService BookingFileService { get; private set; }
        public static TraveldataService TraveldataService { get; private set; }
        public static TicketService TicketService { get; private set; }
        public static PnrEditionService PnrEditionService { get; private set; }

        internal static void Register(ContainerBuilder builder)
        {
            builder.RegisterInstance(ActivityService = new ActivityService()).As<IActivityService>();
            builder.RegisterInstance(TenantService = new TenantService()).As<ITenantService>();
            builder.RegisterInstance(GlobalValuesService = new GlobalValuesService()).As<IGlobalValuesService>();
            builder.RegisterInstance(FlowService = new FlowService()).As<IFlowService>();
            builder.RegisterInstance(CodeSnippetService = new CodeSnippetService()).As<ICodeSnippetService>();
            builder.RegisterInstance(ClientFileService = new ClientFileService()).As<IClientFileService>();
            builder.RegisterInstance(TidParametersService = new TidParametersService()).As<ITidParametersService>();
            builder.RegisterInstance(PnrValidationService = new PnrValidationService()).As<IPnrValidationService>();
            builder.RegisterInstance(GeneralVariableResolverService = new GeneralVariableResolverService()).As<IGeneralVariableResolverService>();
            builder.RegisterInstance(WebServiceService = new WebServiceService()).As<IWebServiceService>();
            builder.RegisterInstance(BookingFileService = new BookingFileService()).As<IBookingFileService>();
            builder.RegisterInstance(TraveldataService = new TraveldataService()).As<ITraveldataService>();
            builder.RegisterInstance(TicketService = new TicketService()).As<ITicketService>();
            builder.RegisterInstance(PnrEditionService = new PnrEditionService()).As<IPnrEditionService>();
            builder.RegisterInstance(new ClientProfileService(ClientFileService)).As<IClientProfileService>();
            builder.RegisterType<ToolbarButtonService>().As<IToolbarButtonService>().SingleInstance();
            builder.RegisterType<ExpressionEvaluatorService>().As<IExpressionEvaluatorService>().SingleInstance();
            builder.RegisterType<EntityVariablesResolver>().As<IEntityVariablesResolver>().SingleInstance();
            builder.RegisterType<TerminalPopupAlertService>().As<ITerminalPopupAlertService>().SingleInstance();
            builder.RegisterType<LoggingHandler>().As<ILoggingHandler>().SingleInstance();
            builder.RegisterType<UIAuthorizationService>().As<IUIAuthorizationService>().SingleInstance();
        }
    }
}
