// Stand-in for the host application's own part: it holds the host's services, loads the plug-ins the way
// the host does and passes terminal entries through the host's pre-send event to the terminal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.Model;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework.Services;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.StandIn
{
    public static class StandInHost
    {
        public static SmartpointCoreService CoreService { get; private set; } = new SmartpointCoreService();

        public static EntriesBlockerService EntriesBlockerService { get; private set; } = new EntriesBlockerService();

        /// <summary>Plug-in handlers of host events that threw (a plug-in that needs WPF fails here), as the host logs them.</summary>
        public static List<string> Failures { get; } = new List<string>();

        /// <summary>
        /// Calls each handler on its own, as the host does, so that one failing plug-in does not stop the others;
        /// a plug-in that the host has disabled gets no events.
        /// </summary>
        public static void Raise<T>(EventHandler<T> handlers, object sender, T args)
        {
            foreach (EventHandler<T> handler in handlers?.GetInvocationList() ?? new Delegate[0])
            {
                if (handler.Target is HostPlugin plugin && !plugin.IsEnabled)
                {
                    continue;
                }
                try
                {
                    handler(sender, args);
                }
                catch (Exception error)
                {
                    Failures.Add($"{handler.Method.DeclaringType?.FullName}.{handler.Method.Name}: {error.GetType().Name}: {error.Message}" +
                        (NeedsWpf(error) ? " (it needs WPF, which does not run here)" : ""));
                }
            }
        }

        /// <summary>Whether an error is WPF missing here (its assemblies, or a type or member that only WPF has).</summary>
        public static bool NeedsWpf(Exception error) =>
            (error is System.IO.FileNotFoundException || error is TypeLoadException || error is MissingMemberException)
            && (error.Message.Contains("Presentation") || error.Message.Contains("System.Windows"));

        /// <summary>A new host session: fresh services, events, container and terminal.</summary>
        public static void Reset()
        {
            CoreService = new SmartpointCoreService();
            EntriesBlockerService = new EntriesBlockerService();
            Plugins.FareQuoteDisplay.Plugin.Reset();
            CoreHelper.Instance = new CoreHelper();
            CoreHelper.LastTerminalCommand = null;
            UIHelper.Instance = new UIHelper();
            AgentAlertsHelper.Instance = new AgentAlertsHelper();
            PnrHelper.Instance = new PnrHelper();
            TenantHelper.Instance = new TenantHelper();
            Properties.Settings.Default = new Properties.Settings();
            HostTerminal.Clear();
            Failures.Clear();
            // The session's application ends with it (the run-time stand-in's; WPF's own keeps its field elsewhere).
            typeof(System.Windows.Application).GetField("current", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            PnrAssistContainer.Reset();
            SmartpointContainer.Reset();
            HostSession.Reset();
            PolicyGateway.PolicyGateway.Instance = new PolicyGateway.PolicyGateway();
            Enterprise.Highlighting.Properties.Settings.Default = new Enterprise.Highlighting.Properties.Settings();
            Enterprise.Helpers.BookingFileHelper.Instance = new Enterprise.Helpers.BookingFileHelper();
            Enterprise.Helpers.TenantHelper.Instance = new Enterprise.Helpers.TenantHelper();
            Enterprise.Helpers.CommandHelper.Instance = new Enterprise.Helpers.CommandHelper();
            Enterprise.Helpers.CommonHelper.Instance = new Enterprise.Helpers.CommonHelper();
            RecentTripGateway.RecentTripGateway.Instance = new RecentTripGateway.RecentTripGateway();
            UnusedTicketGateway.UnusedTicketGateway.Instance = new UnusedTicketGateway.UnusedTicketGateway();
            TravelData.Factory.ContentBrokerFactory.ShopResponse = null;
            TravelData.Factory.ContentBrokerFactory.PriceResponse = null;
            TravelData.Factory.ContentBrokerFactory.Requests.Clear();
            SharedServicesHelper.Cache.ServiceCacheHelper.CachedBookingFile.ManualSsrs = new List<TravelData.BookingFileManualSsr>().AsReadOnly();
            SharedServicesHelper.ValidationHelper.ACHValidationHelper.DirectConnectCarriers.Clear();
            SmartPoint.SharedServices.RequiredFieldManager.ConfiguredFields.Clear();
            TravelData.IataLocation.Locations.Clear();
            DocumentationLibrary.PnrAssistDocumentationProvider.Options.Clear();
            Service.Data.WCF.Translators.AdvertisingServiceTranslator.Ads.Clear();
            Service.Data.WCF.Translators.AdvertisingServiceTranslator.Requests.Clear();
        }

        /// <summary>
        /// Creates each [SmartPointPlugin] HostPlugin class of the assemblies and calls Execute(), and each fare quote
        /// display (BaseFareQuoteDisplay) for the host's Fare Quote Display. A plug-in that fails to start is reported
        /// through <paramref name="failed"/> and the others go on.
        /// </summary>
        public static List<HostPlugin> LoadPlugins(IEnumerable<Assembly> assemblies, Action<Type, Exception> failed = null)
        {
            var loaded = new List<HostPlugin>();
            foreach (Type type in assemblies.SelectMany(LoadableTypes))
            {
                if (type.BaseType == typeof(BaseFareQuoteDisplay))
                {
                    Plugins.FareQuoteDisplay.Plugin.Displays.Add((BaseFareQuoteDisplay)Activator.CreateInstance(type));
                    continue;
                }
                if (!IsPluginClass(type, out Exception loadError))
                {
                    if (loadError != null)
                    {
                        failed?.Invoke(type, loadError);
                    }
                    continue;
                }
                try
                {
                    // A plug-in class whose fields need WPF cannot even be looked at here: that is reported as its failure.
                    if (!typeof(HostPlugin).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        continue;
                    }
                    var plugin = (HostPlugin)Activator.CreateInstance(type);
                    plugin.Execute();
                    CoreHelper.Instance.Plugins.Add(plugin);
                    loaded.Add(plugin);
                }
                catch (Exception error)
                {
                    failed?.Invoke(type, error is TargetInvocationException && error.InnerException != null ? error.InnerException : error);
                }
            }
            return loaded;
        }

        /// <summary>The types of an assembly that load here (those that need WPF do not), one by one.</summary>
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            var types = new List<Type>();
            foreach (Module module in assembly.GetModules())
            {
                for (int row = 1; ; row++)
                {
                    try
                    {
                        types.Add(module.ResolveType(0x02000000 | row));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        break;
                    }
                    catch (Exception)
                    {
                        // A type that needs WPF does not load here.
                    }
                }
            }
            return types;
        }

        /// <summary>A plug-in class whose own fields need WPF does not load here: that is reported as its error.</summary>
        private static bool IsPluginClass(Type type, out Exception loadError)
        {
            loadError = null;
            try
            {
                return type.GetCustomAttribute<SmartPointPluginAttribute>() != null;
            }
            catch (Exception error)
            {
                // A type that derives from a WPF type does not load here (nor do its attributes where they are WPF's).
                try
                {
                    if (type.GetCustomAttributesData().Any(a => a.AttributeType == typeof(SmartPointPluginAttribute)))
                    {
                        loadError = error;
                    }
                }
                catch (TypeLoadException)
                {
                }
                return false;
            }
        }

        /// <summary>The host has loaded every plug-in, built its container (where no plug-in did) and its window is ready.</summary>
        public static void Start()
        {
            CoreHelper.Instance.RaisePluginsLoaded();
            if (!PnrAssistContainer.IsInitialized)
            {
                PnrAssistContainer.Initialize();
            }
            CoreHelper.Instance.RaiseSmartpointReady();
            CoreService.RaiseSmartpointReady();
        }

        /// <summary>The host's WPF application runs on this thread, its dispatcher's (it has no main window here).</summary>
        public static void RunApplication()
        {
            _ = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            new System.Windows.Application();
        }

        /// <summary>The current terminal has connected to its host.</summary>
        public static void Connect() =>
            CoreHelper.Instance.TerminalCommunication.RaiseTerminalConnectionSuccessful(new TerminalEventArgs { TEControl = UIHelper.Instance.CurrentTEControl });

        /// <summary>
        /// An agent signs on in the current terminal: the agent's sign-on and workflow, the PCC and agency (identified by
        /// its PCC) of the connection, then the host's terminal-connection-changed events.
        /// </summary>
        public static void SignOn(string signOn, string pcc, string workflowId = null)
        {
            HostSession.AgentSignOn = signOn;
            HostSession.WorkflowId = workflowId;
            Connection connection = UIHelper.Instance.CurrentTEControl.Connection;
            connection.HostUserSettings.CurrentPcc = connection.CommunicationFactory.CurrentPcc = pcc;
            connection.HostUserSettings.CurrentAgencyInformation.Identifier = pcc;
            connection.CommunicationFactory.AgencyInformation = connection.HostUserSettings.CurrentAgencyInformation;
            connection.HostUserSettings.CurrentSession.ActiveArea.SignOnIdentifier = signOn;
            UIHelper.Instance.RaiseTerminalConnectionChanged();
            CoreService.RaiseTerminalConnectionChanged();
        }

        /// <summary>
        /// The host displays a booking: it is the current booking (of the PNR viewer and of PnrAssist's booking file
        /// service), the booking-displayed events follow and, where its record locator is another, PnrAssist's
        /// record-locator event.
        /// </summary>
        public static void DisplayBooking(BookingFile booking)
        {
            string previousRecordLocator = PnrHelper.Instance.CurrentBookingFile?.RecordLocator;
            PnrAssistHost.BookingFileService.CurrentBookingFile = booking;
            PnrHelper.Instance.RaiseBookingFileDisplayed(booking);
            CoreService.RaiseBookingFileDisplayed(booking);
            if (booking.RecordLocator != previousRecordLocator && PnrAssistContainer.IsInitialized
                && Autofac.ResolutionExtensions.TryResolve(PnrAssistContainer.Instance, out IPnrAssistCoreService pnrAssist))
            {
                ((PnrAssistCoreService)pnrAssist).RaiseRecordLocatorChanged(booking.RecordLocator);
            }
        }

        /// <summary>
        /// The agent answers the message boxes that follow with this button: Yes, No, OK or Cancel (named here: the
        /// run-time stand-in of WPF's enum has no names to parse).
        /// </summary>
        public static void AnswerMessageBoxes(string button) => HostSession.MessageBoxAnswer = button.ToUpperInvariant() switch
        {
            "YES" => System.Windows.MessageBoxResult.Yes,
            "NO" => System.Windows.MessageBoxResult.No,
            "OK" => System.Windows.MessageBoxResult.OK,
            "CANCEL" => System.Windows.MessageBoxResult.Cancel,
            _ => throw new ArgumentException($"no message box button {button}: Yes, No, OK or Cancel")
        };

        /// <summary>An agent's entry: the pre-send event first; where no plug-in handled it, it goes to the host.</summary>
        public static TerminalEventArgs Enter(string entry)
        {
            var args = new TerminalEventArgs { TerminalEntry = entry, TEControl = UIHelper.Instance.CurrentTEControl };
            CoreHelper.LastTerminalCommand = entry;
            CoreService.RaiseTerminalPreSend(args);
            if (!args.Handled)
            {
                CoreHelper.Instance.TerminalCommunication.RaiseTerminalPreSend(args);
            }
            if (!args.Handled && !string.IsNullOrEmpty(args.TerminalEntry))
            {
                string reply = HostTerminal.Send(args.TerminalEntry);
                HostTerminal.Output.Add(reply);
                CoreHelper.Instance.TerminalCommunication.RaiseTerminalResponse(new TerminalEventArgs
                {
                    TerminalEntry = args.TerminalEntry,
                    TEControl = args.TEControl,
                    TerminalResponse = new System.Collections.ObjectModel.ReadOnlyCollection<string>(reply.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
                });
                Plugins.FareQuoteDisplay.Plugin.HandleResponse(args);
            }
            return args;
        }
    }
}
