// The host's Focalpoint Shopping screen for a shopping module (part 010): the agent's rail search runs from the
// host's rail panel, the content service answers with the given fares, the screen creates the module, sets the
// request, calls Search(), builds an option from each fare quote, orders them with the module's order and asks
// the module for each option's line.
//
// request file: { "RailEntry": "...", "Request": <fare search>, "Fares": <the content service's response> }
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.FocalpointShopping;
using Fenvato.Smartpoint.Plugins.SmartPanelPlus;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;
using Newtonsoft.Json.Linq;

namespace PluginHost
{
    public static partial class ModuleHost
    {
        private static int RunShoppingScreen(BaseShoppingAvail module, JObject request)
        {
            var fares = request["Fares"].ToObject<LowCostFareResponse>();
            foreach (Airfare fare in fares.FareQuotes.SelectMany(q => q.Fares).Where(f => f.ExtraDataContainer is JObject))
            {
                fare.ExtraDataContainer = ((JObject)fare.ExtraDataContainer).ToObject<ExtraDataContainer>();
            }
            ContentBrokerFactory.ShopResponse = fares;

            var panel = new RailSearchPanel();
            CoreHelper.Instance.Plugins.Add(panel);
            string railEntry = (string)request["RailEntry"];
            panel.Search(railEntry, new OperationModel { Type = OperationType.SHOP });
            Console.WriteLine($"host: rail search {railEntry}; rail content authorized: {TenantHelper.Instance.IsNonHostContentRailAuthorized()}");

            module.Request = request["Request"].ToObject<LowCostFareSearch>();
            module.Search();
            Console.WriteLine($"host: Search() done; response: {(module.Response == null ? "none" : module.Response.FareQuotes.Count + " fare quotes from " + module.Factory)}");
            foreach (string asked in ContentBrokerFactory.Requests)
            {
                Console.WriteLine($"  content service asked: {asked}");
            }

            var options = new Collection<FlightShopOption>(fares.FareQuotes.Select((quote, index) => new FlightShopOption(module.Request, quote, null,
                new Collection<AirSegment>(quote.OriginDestinations.SelectMany(od => od.Solutions.First().Segments).ToList()), "OPTION" + (index + 1), true)).ToList());
            foreach (string criterion in new[] { "PRICE", "JOURNEY TIME" })
            {
                Console.WriteLine($"  by {criterion}: " + string.Join(", ", module.SortingFunction(options, criterion).Select(o => $"{o.OptionKey} {o.FareQuote.TotalFareAmount:0.00} {o.FareQuote.TotalFareCurrency}")));
            }
            for (int line = 1; line <= options.Count; line++)
            {
                FlightShopOption option = options[line - 1];
                object view = module.DoIGetLine(option, line, module.Factory) ? module.GetSpanLine(option, false, false, false, 0, line, false, true) : null;
                Console.WriteLine($"  line {line} {option.OptionKey}: {(view == null ? "no line (no rail content)" : view.GetType().Name)}");
            }
            foreach (string command in CoreHelper.Instance.InvokedCommands)
            {
                Console.WriteLine($"  plug-in command: {command}");
            }
            return 0;
        }
    }
}
