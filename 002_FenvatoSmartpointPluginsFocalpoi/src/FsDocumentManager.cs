/*
 * Adds documentation-option entries to the context menu of flight shopping results and sends the
 * chosen entries for the selected itinerary. When the host signals it is ready, the constructor
 * passes a menu-building delegate to the host through the "DocumentOptionsMenuItem" plugin
 * command. The delegate stores each option's entries and the shopping view model in the menu
 * item's Tag. The click handler reads them back from the Tag, picks the itinerary by index,
 * flattens its segment groups and passes everything, with the fare quote, to EntriesManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvato.DocumentationLibrary;
using Fenvato.DocumentationLibrary.Model;
using Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using Fenvato.SmartpointPro.Business.Interfaces;

namespace Fenvato.Smartpoint.Plugins.FocalpointShoppingDocumentOptions
{
    public class FsDocumentManager
    {

        private IDocumentationFacade documentationFacade;

        private IDocumentOptionsProvider entriesProvider;

        private IPnrAssistCoreService pnrAssistCoreService;

        public FsDocumentManager(IDocumentationFacade documentationFacade, IDocumentOptionsProvider entriesProvider, IPnrAssistCoreService pnrAssistCoreService)
        {
            this.documentationFacade = documentationFacade;
            this.entriesProvider = entriesProvider;
            this.pnrAssistCoreService = pnrAssistCoreService;
            // The subscription is made here, so the host gets the delegate only from a ready event
            // raised after this object is constructed.
            CoreHelper.Instance.OnSmartpointReady += (sender, args) =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                // The host gets a delegate rather than this object, calls it with a shopping
                // option and receives the menu items to show.
                parameters.Add("CallBackFunction", new Func<ShoppingOptionViewModelBase, List<MenuItem>>(OnMenuItemRequested));

                CoreHelper.Instance.InvokePluginCommand("DocumentOptionsMenuItem", parameters);
            };
        }

        private List<MenuItem> OnMenuItemRequested(ShoppingOptionViewModelBase shopOption)
        {
            List<MenuItem> result = new List<MenuItem>();

            // If the IsAuthorizedPNRAssit flag is false, the option is null or it has no
            // itineraries, an empty list is returned rather than null.
            if (pnrAssistCoreService.IsAuthorizedPNRAssit &&
                shopOption?.ShopOption != null &&
                shopOption.ShopOption.GetItineraryOptions.Any())
            {
                foreach (DocumentationOption documentOptionMenu in entriesProvider.GetDocumentationOptions())
                {
                    // The Tag carries the entries and the view model together; the click handler
                    // finds each of them by type, not by position.
                    MenuItem menu = new MenuItem
                    {
                        Header = documentOptionMenu.Title.ToUpper(),
                        Tag = new List<object>
                        {
                            documentOptionMenu.Entries,
                            shopOption
                        }
                    };
                    menu.Click += OnClickMenuItem;

                    result.Add(menu);
                }
            }

            return result;
        }

        private void OnClickMenuItem(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = sender as MenuItem;

            if (mnu is not null &&
                mnu.Tag is not null)
            {
                List<object> tag = mnu.Tag as List<object>;

                if (tag is null)
                    return;

                ShoppingOptionViewModelBase shopOption = null;
                // Defaults to the first itinerary if no index is read below.
                int option = 0;


                // Two view model classes share the name ShoppingOptionViewModel in different
                // namespaces, and each is tested separately to read its ItineraryIndex. If the Tag
                // holds neither, shopOption stays null and nothing is sent.
                if (tag.Exists(new Predicate<object>(x => x is Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels.ShoppingOptionViewModel)))
                {
                    shopOption = tag.FirstOrDefault(o => o is Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels.ShoppingOptionViewModel) as ShoppingOptionViewModelBase;

                    if (shopOption is not null &&
                        shopOption as Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels.ShoppingOptionViewModel is not null)
                    {
                        option = (shopOption as Fenvato.Smartpoint.FocalpointShopping.Module.SharedServices.ViewModels.ShoppingOptionViewModel).ItineraryIndex;
                    }
                }
                else if (tag.Exists(new Predicate<object>(x => x is Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels.ShoppingOptionViewModel)))
                {
                    shopOption = tag.FirstOrDefault(o => o is Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels.ShoppingOptionViewModel) as ShoppingOptionViewModelBase;

                    if (shopOption is not null &&
                        shopOption as Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels.ShoppingOptionViewModel is not null)
                    {
                        option = (shopOption as Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels.ShoppingOptionViewModel).ItineraryIndex;
                    }
                }

                if (shopOption is not null)
                {
                    // If the stored entries are not a List<string>, this yields null and nothing
                    // is sent.
                    var entries = tag.FirstOrDefault(o => o is List<string>) as List<string>;

                    if (entries is not null &&
                        shopOption is not null &&
                        shopOption.ShopOption is not null)
                    {
                        // ItineraryIndex must be a valid index into GetItineraryOptions; an index
                        // outside that range throws here.
                        var itinerary = shopOption.ShopOption.GetItineraryOptions[option];

                        var finalItinerary = new List<TravelData.AirSegment>();

                        // Groups are concatenated in order; for example, groups of 2 and 1
                        // segments give one list of 3 segments.
                        foreach (var availableGroup in itinerary)
                        {
                            finalItinerary.AddRange(availableGroup);
                        }

                        // A new EntriesManager is created on each click, using the facade injected
                        // at construction.
                        new EntriesManager(documentationFacade).SendEntries(entries, shopOption.ShopOption.FareQuote, finalItinerary);
                    }
                }
            }
        }

    }
}
