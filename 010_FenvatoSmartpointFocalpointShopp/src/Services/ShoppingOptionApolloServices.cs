/*
 * Books a shopping option into the current Apollo booking file. It asks before touching existing
 * filed fares, sells the chosen air segments through a plugin command, then cancels manual and
 * filed fares. After that it reorders the itinerary, files fares again from the price entries
 * captured before selling, and shows the collected sell and filing responses on the terminal.
 * PerformBookInApollo drives the whole sequence, and each later step runs only while the previous
 * one returned true. The booking file is read again after each change on the host, and one lazily
 * created instance is shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Air;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Represents the Apollo services for the shopping option.
    /// </summary>
    public class ShoppingOptionApolloServices
    {
        /// <summary>
        /// Lock object that guards the one-time creation of the shared instance.
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Volatile, so a thread reading the field outside the lock sees it either null or fully
        /// constructed.
        /// </summary>
        private static volatile ShoppingOptionApolloServices instance;

        /// <summary>
        /// Gets the instance of ShoppingOptionApolloServices.
        /// </summary>
        public static ShoppingOptionApolloServices Instance
        {
            get
            {
                // This first check skips the lock once the instance exists; the second check
                // inside the lock stops two racing threads from both constructing it.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ShoppingOptionApolloServices();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Performs booking in Apollo.
        /// </summary>
        /// <param name="viewModel">ViewModel instance.</param>
        /// <param name="performRebook">Flag indicating whether to perform rebook or not.</param>
        /// <param name="itineraryIndex">itinerary index.</param>
        /// <param name="segments">Collection of air segments.</param>
        public void PerformBookInApollo(Plugins.FocalpointShopping.ViewModels.ShoppingOptionViewModelBase viewModel, bool performRebook, int itineraryIndex, Collection<AirSegment> segments)
        {
            // Starts true, so a booking file without filed fares goes ahead without any prompt.
            bool result = true;
            string errorDisplayString = string.Empty;
            var factory = (GalileoFactory)UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
            var bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile();
            var soldSegments = new Collection<AirSegment>();
            var screenView = new Plugins.FocalpointShopping.Views.BookResponseScreenView();
            var screenVM = new Plugins.FocalpointShopping.ViewModels.BookResponseScreenViewModel();
            var filedFareXmlIndexes = new List<int>();
            var inConflictCurrentFiledFaresWithManual = new Dictionary<Fenvato.TravelData.AirFiledFareQuote, List<AirSegment>>();

            // The user is asked only when filed fares exist, because later steps cancel them.
            // Answering No, which is the default button, ends the method without selling and
            // without showing a response.
            if (bookingFile.FiledFares.Any())
            {
                result = UIHelper.Instance.ShowMessageBox(Resources.REBOOK_QUESTION_MESSAGE, MessageBoxButton.YesNo,
                    MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            }

            if (result)
            {
                // On rebook, the existing itinerary first gets the booking file's segment numbers
                // so conflict detection can match them. Without a rebook, filedFareXmlIndexes
                // stays empty.
                if (performRebook)
                {
                    UpdateExistingItinerary(bookingFile, viewModel.ShopOption);
                    filedFareXmlIndexes = ApolloShoppingHelper.Instance.GetFiledFaresInConflict(bookingFile,
                        viewModel.ShopOption.ExistingItinerary.ToList());
                }

                // Price entries are captured before anything is sold or cancelled, since the fares
                // they describe are deleted below; FileFares later replays them by key.
                NameValueCollection originalPriceEntries = ApolloShoppingHelper.Instance.GetOriginalPriceEntries(bookingFile, factory,
                    filedFareXmlIndexes, NonLocalizableResources.NEWATFQINDICATOR, NonLocalizableResources.MANUALATFQINDICATOR);

                // Sell segments and add response
                result = SellSegmentsAndAddResponse(viewModel, segments, screenVM, performRebook,
                    out soldSegments);

                if (result)
                {
                    // File filed fares
                    if (bookingFile.FiledFares.Any())
                    {
                        // Manual fares are cancelled first. The booking file is then read again so
                        // the filed fare list used below no longer holds them.
                        inConflictCurrentFiledFaresWithManual = ApolloShoppingHelper.Instance.GetManualFares(bookingFile, factory);
                        if (inConflictCurrentFiledFaresWithManual.Keys.Any())
                        {
                            List<int> manualToDelete = inConflictCurrentFiledFaresWithManual.Keys.Select(p => p.Number).ToList();
                            result = ApolloShoppingHelper.Instance.CancelPricingRecords(factory, manualToDelete, out errorDisplayString);

                            if (!result)
                            {
                                UIHelper.Instance.ShowMessageBox(errorDisplayString, nameof(Smartpoint), MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            }
                            else
                            {
                                bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile();
                            }
                        }

                        if (result)
                        {
                            // Every filed fare still in the booking file is cancelled, not only
                            // the conflicting ones; the captured price entries are what restores
                            // them.
                            List<int> filedToDelete = bookingFile.FiledFares.Select(f => f.Number).ToList();
                            result = ApolloShoppingHelper.Instance.CancelFiledFares(factory, filedToDelete,
                                out errorDisplayString);
                            if (!result)
                            {
                                UIHelper.Instance.ShowMessageBox(errorDisplayString, nameof(Smartpoint), MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                            }
                        }
                    }

                    if (result)
                    {
                        // The file is read before reordering because the cancellations changed it,
                        // and read again afterwards so FileFares works on the new segment order.
                        bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile();
                        ItineraryHelper.Instance.ReorderItinerary(bookingFile, factory);
                        bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile();
                        FileFares(originalPriceEntries, soldSegments, inConflictCurrentFiledFaresWithManual, bookingFile, factory, screenVM, viewModel.ShopOption);
                        PnrHelper.Instance.RefreshCurrentBookingFile();
                    }
                }

                // Reached even when selling or cancelling failed, so whatever response was
                // collected up to that point is still shown.
                screenView.DataContext = screenVM;
                // Display response
                UIHelper.Instance.SetTerminalContent(UIHelper.Instance.CurrentTEControl, screenView, true);
            }
        }

        /// <summary>
        /// Matches each existing itinerary segment to a booked segment whose ToString text is equal
        /// and copies that booked segment's number onto it; unmatched segments keep their number.
        /// The segment objects are changed in place and then placed in a new collection.
        /// </summary>
        private void UpdateExistingItinerary(BookingFile bookingFile, Fenvato.Smartpoint.CommonLibrary.Shopping.FlightShopOption shopOption)
        {
            var existingSegments = new List<AirSegment>(shopOption.ExistingItinerary);
            foreach (AirSegment segment in existingSegments)
            {
                AirSegment bookedSegment = bookingFile.AirSegments.FirstOrDefault(s => s.ToString() == segment.ToString());
                if (bookedSegment != null)
                {
                    segment.SetSegmentNumber(bookedSegment.SegmentNumber);
                }
            }

            shopOption.ExistingItinerary = new Collection<AirSegment>(existingSegments);
        }

        /// <summary>
        /// Returns true without selling when every requested segment has provider code ACH and
        /// ItineraryHelper finds the rebook equal to the existing itinerary; an empty segments
        /// collection also passes the ACH test. Otherwise it optionally cancels the existing
        /// itinerary and then sells the view model's segment list. Desktop exceptions are logged
        /// and rethrown; any other exception is shown to the user and reported as false.
        /// </summary>
        private bool SellSegmentsAndAddResponse(Plugins.FocalpointShopping.ViewModels.ShoppingOptionViewModelBase
            viewModel,
            Collection<AirSegment> segments, Plugins.FocalpointShopping.ViewModels.BookResponseScreenViewModel
                screenViewModel,
            bool cancelExisting, out Collection<AirSegment> soldSegments)
        {
            bool result = true;
            soldSegments = null;

            try
            {
                var sellSpan = new Span();
                // Reset up front, so an exception before the final assignment leaves an empty
                // response rather than an earlier one.
                screenViewModel.SellSpan = new Span();
                var segmentsToSell =
                    new Collection<AirSegment>(viewModel.SegmentList.Select(x => x.Segment).ToList());
                bool rebookItineraryEquals = false;

                if (segments.All(s => !string.IsNullOrEmpty(s.ProviderCode) &&
                                      s.ProviderCode.Equals("ACH", StringComparison.InvariantCultureIgnoreCase)))
                {
                    rebookItineraryEquals = ItineraryHelper.Instance.RebookItineraryEqualsExistingItinerary(
                        viewModel.ShopOption.ExistingItinerary, segments);
                }

                if (!rebookItineraryEquals)
                {
                    if (cancelExisting)
                    {
                        result = CancelSegments(viewModel.ShopOption.ExistingItinerary);

                        if (!result)
                        {
                            // A failed cancellation is written into the response, and the sell
                            // step is skipped because result is now false.
                            sellSpan.Inlines.Add(NonLocalizableResources.CANCELLATION_FAILED);
                        }
                    }

                    if (result)
                    {
                        result = SellSegments(segmentsToSell, ((AirfareSearchCriteria)viewModel.ShopOption.OriginalSearchParameters).Passengers,
                            viewModel.FactoryName, out Span sellResponse, out soldSegments);

                        // ToList snapshots the response inlines before they are added to sellSpan.
                        sellResponse.Inlines.ToList().ForEach(i => sellSpan.Inlines.Add(i));
                    }
                }
                else
                {
                    // Nothing is sold here, so the view model's segments stand in as sold segments
                    // for the later fare filing.
                    soldSegments = segmentsToSell;
                }

                screenViewModel.SellSpan = sellSpan;
            }
            // Catching required exceptions for retry
            catch (DesktopUserNotSignedOnException)
            {
                Tracing.LogVerbose($"User not signed-on in [{ToString()}] in SellSegmentsAndAddResponse");
                throw;
            }
            catch (DesktopGeneralException)
            {
                Tracing.LogVerbose($"DesktopGeneralException on [{ToString()}] executing SellSegmentsAndAddResponse method");
                throw;
            }
            catch (DesktopKeyboardLockedException)
            {
                Tracing.LogVerbose($"DesktopKeyboardLockedException on [{ToString()}] executing SellSegmentsAndAddResponse method");
                throw;
            }
            catch (DesktopInvalidXmlOrVersionException)
            {
                Tracing.LogVerbose($"DesktopInvalidXmlOrVersionException on [{ToString()}] executing ***** method");
                throw;
            }
            catch (DesktopResponseNullException)
            {
                Tracing.LogVerbose($"DesktopResponseNullException on [{ToString()}] executing ***** method");
                throw;
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.Message);
                return false;
            }

            return result;
        }

        /// <summary>
        /// The segments are copied into a collection of the base Segment type that the factory's
        /// CancelSegments accepts. The cancellation runs on the current terminal's connection, and
        /// only its success flag is returned.
        /// </summary>
        private bool CancelSegments(Collection<AirSegment> segmentsToCancel)
        {
            var cancellable = new Collection<Segment>();
            foreach (AirSegment segment in segmentsToCancel)
            {
                cancellable.Add(segment);
            }
            var segmentCancellationResult = ((SessionedCommunicationFactory)(GalileoFactory)UIHelper.Instance
                .CurrentTEControl.Connection.CommunicationFactory).CancelSegments(cancellable);

            return segmentCancellationResult.SegmentCancellationSucceeded;
        }

        private bool SellSegments(Collection<AirSegment> segments, Collection<Person> passengers, string factoryName,
            out Span sellResponse, out Collection<AirSegment> soldAirSegments)
        {
            bool result;

            // Connection links pointing at segments outside this sell set are cleared through
            // reflection, so the sell sees only connections within the set. A null link is not
            // contained, so it is set to null again without effect.
            foreach (AirSegment segment in segments)
            {
                if (!segments.Contains(segment.ConnectingFromSegment))
                {
                    SetPrivatePropertyValue(segment, nameof(AirSegment.ConnectingFromSegment), null);
                }
                if (!segments.Contains(segment.ConnectingToSegment))
                {
                    SetPrivatePropertyValue(segment, nameof(AirSegment.ConnectingToSegment), null);
                }
            }

            result = false;
            int seats = GetNumberOfPassengersRequiringSeats(passengers);

            var sellSegmentsParameters = new Dictionary<string, object>
            {
                { "Segments", segments },
                { "NumberOfSeats", seats },
                { "Terminal", UIHelper.Instance.CurrentTEControl},
                {"DisplayResults", false },
                {"FactoryName", factoryName }
            };

            // The plugin returns a dictionary read by key: Segments, SellSuccess, SellResponse and
            // ExceptionMessage.
            var results = CoreHelper.Instance.InvokePluginCommand("SellAirSegments", sellSegmentsParameters, null);
            if (results != null)
            {
                soldAirSegments = (Collection<AirSegment>)results["Segments"];
                result = (bool)results["SellSuccess"];

                sellResponse = results["SellResponse"] as Span;

                string plugInExceptionMessage = results["ExceptionMessage"].ToString();
                if (!string.IsNullOrEmpty(plugInExceptionMessage))
                    throw new Exception(plugInExceptionMessage);
            }
            else
            {
                // With no plugin result, the sell reports false with an empty response and no sold
                // segments.
                sellResponse = new Span();
                soldAirSegments = new Collection<AirSegment>();
            }

            return result;
        }

        /// <summary>
        /// Sets a property whatever its accessibility, using InvokeMember with SetProperty. A
        /// property that doesn't exist on the runtime type raises ArgumentOutOfRangeException
        /// instead of failing silently.
        /// </summary>
        private void SetPrivatePropertyValue<T>(T item, string propName, object value) where T : class
        {
            var type = item.GetType();
            if (type.GetProperty(propName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
            {
                type.InvokeMember(propName, BindingFlags.Instance |
                                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty,
                    null, item, new[] { value });
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(propName),
                    string.Format("Property {0} was not found in Type {1}", propName, item.GetType().FullName));
            }
        }

        /// <summary>
        /// Counts every non-infant passenger without a specific type code. A passenger with a code
        /// counts only when it converts to NotApplicable or OwnSeat. A null or empty list yields 1.
        /// </summary>
        private int GetNumberOfPassengersRequiringSeats(Collection<Person> passengers)
        {
            int seats = 0;

            if (passengers != null && passengers.Any())
            {
                // Example: two adults without codes, one Infant-type passenger, and one passenger
                // whose code converts to another seating type give 2 seats.
                foreach (var person in passengers.Where(p => p.PassengerType != PassengerType.Infant))
                {
                    if (string.IsNullOrEmpty(person.SpecificPassengerTypeCode))
                    {
                        seats++;
                    }
                    else
                    {
                        var infantSeatingCode = EnumHelper.ConvertToInfantSeatingType(person.SpecificPassengerTypeCode);
                        switch (infantSeatingCode)
                        {
                            case InfantSeatingType.NotApplicable:
                            case InfantSeatingType.OwnSeat:
                                seats++;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                seats = 1;
            }

            return seats;
        }

        /// <summary>
        /// Walks the captured price entries in key order and re-files each kind differently. The
        /// new-fare key files a fare for the sold segments. Keys with the manual prefix re-file
        /// that manual fare. Every other key is re-filed as a non-conflicted fare, using its stored
        /// value as the routing data index.
        /// </summary>
        private void FileFares(NameValueCollection originalPriceEntries, Collection<AirSegment> soldSegments,
            Dictionary<Fenvato.TravelData.AirFiledFareQuote, List<AirSegment>> manualFares, BookingFile currentBookingFile, GalileoFactory currentFactory, Plugins.FocalpointShopping.ViewModels.BookResponseScreenViewModel screenVM, Fenvato.Smartpoint.CommonLibrary.Shopping.FlightShopOption shopOption)
        {
            foreach (var originalPriceEntryKey in originalPriceEntries.Keys)
            {
                string key = (string)originalPriceEntryKey;
                if (key == NonLocalizableResources.NEWATFQINDICATOR)
                {
                    ShoppingOptionServices.Instance.FileFareAndAddResponse(screenVM, soldSegments, shopOption);
                    // Read again so later entries work against the booking file that now holds the
                    // new fare.
                    currentBookingFile = PnrHelper.Instance.RetrieveCurrentBookingFile();
                }
                else if (key.StartsWith(NonLocalizableResources.MANUALATFQINDICATOR) && manualFares.Any())
                {
                    // The filed fare number follows the last '|' of the key; for example, a key
                    // ending in |3 re-files manual fare 3. The entry is skipped when the suffix
                    // isn't a number or when no manual fares were found, and any error message
                    // returned is not used.
                    if (int.TryParse(key.Split('|').Last(), out int filedFareNumber))
                    {
                        string errorMessage = "";
                        Fenvato.Smartpoint.Enterprise.Helpers.ApolloShoppingHelper.Instance.FileManualFare(currentFactory, currentBookingFile, manualFares, filedFareNumber, ref errorMessage);
                    }
                }
                else
                {
                    string fxfroutingDataIndex = originalPriceEntries[key];
                    Fenvato.Smartpoint.Enterprise.Helpers.ApolloShoppingHelper.Instance.FileNonConflictedFare(currentBookingFile, currentFactory,
                        key, fxfroutingDataIndex);
                }
            }
        }
    }
}
