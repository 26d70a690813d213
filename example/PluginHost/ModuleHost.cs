// The host's availability screens for the modules that replace its standard air, hotel and car availability
// modules: the screen creates the module's ContentRetrieve(r), sets the search request, lets the Policy Gateway
// answer with the given policies, calls Search() and the line factories, and prints each line's indicators.
// A Focalpoint Shopping module (a BaseShoppingAvail) gets the host's shopping screen (ModuleHost.Shopping.cs).
//
// usage: mono PluginHost.exe --module <module .dll> --request <request .json> --policies <policies .json>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenvato.PolicyGateway.Models;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.Helpers.AgentAlerts;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.Smartpoint.Plugins.CarAvailability.Models;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AirModule = Fenvato.Smartpoint.AirAvailability.Module.Std.ContentRetrieve;
using CarModule = CarAvailability.Module.Std.ContentRetrieve;
using HotelModule = HotelAvailability.Module.Std.ContentRetrieve;

namespace PluginHost
{
    public static partial class ModuleHost
    {
        /// <summary>What the Policy Gateway answers: ranking rules, risk warnings, messages and the provider's status.</summary>
        private class PoliciesFile
        {
            public ProviderStatus HighlightingStatus { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// Rankings, Warnings and Messages start as empty lists, so a policies file that leaves
            /// them out still gives the gateway empty collections rather than nulls.
            /// </summary>
            public List<HighlightingRankingRuleModel> Rankings { get; set; } = new List<HighlightingRankingRuleModel>();
            public List<HighlightingWarningRuleModel> Warnings { get; set; } = new List<HighlightingWarningRuleModel>();
            public List<PolicyMessageModel> Messages { get; set; } = new List<PolicyMessageModel>();
        }

        /// <summary>
        /// Returns 1 when the .dll holds no usable module, otherwise the shopping screen's result
        /// or 0; exceptions from Search that StandInHost.NeedsWpf rejects, and any from the line
        /// factories, leave this method uncaught.
        /// </summary>
        public static int Run(string moduleDll, string requestFile, string policiesFile)
        {
            // The gateway's response is set before the module is created or searched, so whatever
            // the module asks the Policy Gateway during Search() and line building already gets
            // these policies.
            var policies = JsonConvert.DeserializeObject<PoliciesFile>(File.ReadAllText(policiesFile));
            // Ranking rules are cast to their base type so that the warning rules can be appended
            // after them in one HighlightingRulesCollection, rankings first.
            Fenvato.PolicyGateway.PolicyGateway.Instance.Response = new PolicyResponseModel
            {
                HighlightingStatus = policies.HighlightingStatus,
                ErrorMessage = policies.ErrorMessage,
                HighlightingRulesCollection = policies.Rankings.Cast<HighlightingRuleModel>().Concat(policies.Warnings).ToList(),
                MessagesCollection = policies.Messages
            };

            // The full path lets a path relative to the current directory load the module;
            // dependencies are then probed next to it.
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(moduleDll));
            Type[] types;
            try
            {
                // GetTypes throws when any type of the assembly cannot be loaded, which would
                // otherwise end the run.
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException error)
            {
                // Types holds null for each type that failed to load, so only the loaded ones are
                // kept and searched.
                types = error.Types.Where(t => t != null).ToArray(); // its views need WPF
            }
            // The first non-abstract type with a public parameterless constructor that derives
            // from one of the three standard ContentRetrieve classes or from BaseShoppingAvail is
            // taken; if several qualify, the order GetTypes returns decides.
            Type moduleType = types.FirstOrDefault(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null &&
                (typeof(AirModule).IsAssignableFrom(t) || typeof(HotelModule).IsAssignableFrom(t) || typeof(CarModule).IsAssignableFrom(t) ||
                 typeof(BaseShoppingAvail).IsAssignableFrom(t)));
            if (moduleType == null)
            {
                Console.WriteLine($"{moduleDll}: no availability module (a ContentRetrieve of a standard module) found");
                return 1;
            }
            object module = Activator.CreateInstance(moduleType);
            Console.WriteLine($"host: screen created {moduleType.FullName}");

            JObject request = JObject.Parse(File.ReadAllText(requestFile));
            // A shopping module never reaches the Request, Search and Lines steps below;
            // RunShoppingScreen reads the request's own fields instead.
            if (module is BaseShoppingAvail shopping)
            {
                return RunShoppingScreen(shopping, request);
            }
            // The Request property is looked up on the concrete module type, and the JSON
            // "Request" is converted to that property's declared type, so each module kind gets
            // its own search model from the same file layout.
            PropertyInfo requestProperty = moduleType.GetProperty("Request");
            object search = request["Request"].ToObject(requestProperty.PropertyType);
            requestProperty.SetValue(module, search);
            Search(module);

            int lineNumber = 0;
            foreach (JToken line in request["Lines"])
            {
                lineNumber++;
                if (module is AirModule air)
                {
                    var model = line.ToObject<AvailabilityScreenModel>();
                    Print($"line {lineNumber} {model.Segment.Carrier.Code} {model.Segment.Origin.Code}-{model.Segment.Destination.Code}",
                        air.GetSpanLine(model, new AvailabilityScreenViewModel { SearchParameters = air.Request }));
                }
                else if (module is HotelModule hotel)
                {
                    var property = line.ToObject<HotelProperty>();
                    Print($"line {lineNumber} {property.Vendor.Code} {property.Name}", hotel.GetHotelLineSpan(property, lineNumber, null, hotel.Request, null, null));
                    Print($"index {lineNumber} {property.Vendor.Code} {property.Name}", hotel.GetIndexLineSpan(property, lineNumber, hotel.Request, null));
                    Print($"room rate {lineNumber} {property.Vendor.Code}", hotel.GetHotelRoomRateLineSpan(new HotelRoom(), 1, hotel.Request, property, null));
                }
                else if (module is CarModule car)
                {
                    var model = line.ToObject<CarAvailabilityLineModel>();
                    Print($"line {lineNumber} {model.Segment}", car.GetSpanAvailLine(model));
                    // The car index line needs a vendor location, built here from the availability
                    // segment's vendor and location.
                    var location = new CarVendorLocation { Vendor = model.Segment.Vendor, Location = model.Segment.Location };
                    Print($"index {lineNumber} {model.Segment.Vendor.Code}", car.GetSpanIndexLine(location, lineNumber, car.Request, null));
                }
            }

            // The screen is shown: the host tells the modules, which add their policy headers to it.
            CoreHelper.Instance.RaiseReceiveResponseInTE(UIHelper.Instance.CurrentTEControl);
            // Failures are read only after the response event, since that event is when the
            // modules add their policy headers.
            foreach (string failure in StandInHost.Failures)
            {
                Console.WriteLine($"  policy headers not added: {failure}");
            }
            return 0;
        }

        /// <summary>
        /// Only the cast that matches the module's type calls Search(); the other two are null and
        /// skipped.
        /// </summary>
        private static void Search(object module)
        {
            try
            {
                (module as AirModule)?.Search();
                (module as HotelModule)?.Search();
                (module as CarModule)?.Search();
                Console.WriteLine("host: Search() done");
            }
            catch (Exception error) when (StandInHost.NeedsWpf(error))
            {
                // A message box of the module (a policy provider error) is WPF: the screen goes on, as after the box.
                Console.WriteLine($"host: Search() failed: {error.GetType().Name}: {error.Message} (it needs WPF, which does not run here)");
            }
            // Agent alerts are printed after a successful Search() and after one that failed for
            // lack of WPF alike, since the module may have raised alerts before failing.
            foreach (var message in AgentAlertsHelper.Instance.MessagesCollection)
            {
                Console.WriteLine($"  agent alert [{message.Category}]: {message.Message}");
            }
        }

        private static void Print(string title, object line)
        {
            var policy = line.GetType().GetProperty("PolicyIndicatorViewModel")?.GetValue(line) as PolicyIndicatorViewModel;
            var risk = line.GetType().GetProperty("RiskIndicatorViewModel")?.GetValue(line) as RiskIndicatorViewModel;
            Console.WriteLine($"  {title}: {line.GetType().Name}" + (policy == null ? "" :
                $" policy [{policy.Indicators.Trim()}] risk [{risk.Indicator.Trim()}]"));
        }
    }
}
