/*
 * Decides whether a terminal command entry is handled by the plugin. The constructor matches the
 * entry once against two supported patterns and a list of unsupported patterns. IsSupportedCommand
 * combines those results. CanHandle may first check that a referenced segment exists in the
 * booking file, then passes the extracted command to the conversion factory's validation.
 * IsSegmentCommand is set only as a side effect of CanHandle.
 */
using System.Linq;
using Caliburn.Micro;
using Fenvato.Core.Helpers;
using Fenvato.Core.Tracking;
using Fenvato.CrypticConverter;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointClient.Factories.Interfaces;
using Fenvato.Tracking.Telemetry;

namespace Fenvato.Smartpoint.Plugin
{
    public class TerminalEntryValidator
    {
        /// <summary>
        /// The Match objects are kept so that CanHandle can read their named groups later.
        /// </summary>
        private readonly System.Text.RegularExpressions.Match supportedHoaSearchCommandMatch;
        private readonly System.Text.RegularExpressions.Match supportedHocSearchCommandMatch;
        private readonly bool notSupportedCommand;

        public TerminalEntryValidator(string commandEntry)
        {
            supportedHoaSearchCommandMatch = CommandRegularExpressions.SupportedHoaSearchCommand.Match(commandEntry);
            supportedHocSearchCommandMatch = CommandRegularExpressions.CommandHocSearch.Match(commandEntry);
            // A match with any unsupported pattern vetoes the entry, even when a supported pattern
            // also matches.
            notSupportedCommand = CommandRegularExpressions.NotSupportedHoaCommands.Any(c => c.IsMatch(commandEntry));
        }

        public bool IsSupportedCommand => !notSupportedCommand && (supportedHoaSearchCommandMatch.Success || supportedHocSearchCommandMatch.Success);

        /// <summary>
        /// Stays false until CanHandle finds the referenced segment, and is never reset afterwards.
        /// </summary>
        public bool IsSegmentCommand { get; private set; }

        /// <summary>
        /// Returns false if the command is unsupported or its segment is missing. If the factory
        /// throws one of the two caught cryptic-entry exceptions, it returns true and sets the
        /// message. Otherwise it returns the factory's result, and the message stays null.
        /// </summary>
        public bool CanHandle(out string handleMessageToDisplay, bool refreshBookingFile = true)
        {
            handleMessageToDisplay = null;
            if (!IsSupportedCommand)
            {
                return false;
            }

            string commandToConvert;

            // When both patterns match, the Hoa branch takes precedence.
            if (supportedHoaSearchCommandMatch.Success)
            {
                var segmentGroup = supportedHoaSearchCommandMatch.Groups["segment"];
                if (segmentGroup.Success)
                {
                    var segmentNumberString = segmentGroup.Value;
                    // If the segment group is not numeric, the segment check is skipped and the
                    // command is still converted.
                    if (int.TryParse(segmentNumberString, out var segmentNumber))
                    {
                        // refreshBookingFile chooses between refreshing the booking file and
                        // reading the current one. Both calls are wrapped for dependency tracking.
                        var bookingFile = refreshBookingFile
                            ? Tracker.TrackDependency(TrackingDependencyTypes.Smartpoint.ToString(),
                                "Smartpoint SDK: Refresh Current Booking File",
                                () => PnrHelper.Instance.RefreshCurrentBookingFile())
                            : Tracker.TrackDependency(TrackingDependencyTypes.Smartpoint.ToString(), "Smartpoint SDK: Get Current Booking File",
                                () => PnrHelper.Instance.RetrieveCurrentBookingFileInfo());
                        // A null booking file gives a null segment, so the method returns false.
                        var segment = bookingFile?.Segments.FirstOrDefault(s => s.SegmentNumber == segmentNumber);

                        if (segment == null)
                        {
                            return false;
                        }

                        IsSegmentCommand = true;
                    }
                }

                // Only the "main" group is converted, so the segment part is left out of
                // validation.
                commandToConvert = supportedHoaSearchCommandMatch.Groups["main"].Value;
            }
            else
            {
                commandToConvert = supportedHocSearchCommandMatch.Value;
            }

            try
            {
                // The factory is resolved from the IoC container on each call.
                return IoC.Get<IConversionFactory>().ValidateTerminalCommand(commandToConvert);
            }
            catch (UnsupportedCrypticEntryException ex)
            {
                handleMessageToDisplay = ex.Message;
            }
            catch (InvalidCrypticEntryException ex)
            {
                handleMessageToDisplay = ex.Message;
            }
            // Reached only after one of the caught exceptions, so the caller handles the entry and
            // displays the message.
            return true;
        }
    }
}
