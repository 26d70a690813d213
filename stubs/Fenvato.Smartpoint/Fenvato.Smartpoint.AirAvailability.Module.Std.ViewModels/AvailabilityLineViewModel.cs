// Stand-in for the host's standard air availability line: the segment, its booking-class groups, status
// text and decode section.
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Helpers;
using Fenvato.Smartpoint.AirAvailability.Module.Std.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.Models;
using Fenvato.Smartpoint.Plugins.AirAvailability.ViewModels;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.AirAvailability.Module.Std.ViewModels
{
    public class AvailabilityLineViewModel : SpanAirSegmentViewModel
    {
        public AvailabilityLineViewModel(AvailabilityScreenModel model, AvailabilityScreenViewModel viewModel)
        {
            Model = model;
            ScreenViewModel = viewModel;
            Segment = model.Segment;
            FlightStatusSmartRun = model.Segment.FlightStatus == FlightStatus.UseAvailability ? string.Empty : model.Segment.FlightStatus.ToString().ToUpper();
        }

        public string FactoryName { get; set; }
        public AvailabilityScreenModel Model { get; }
        public AvailabilityScreenViewModel ScreenViewModel { get; }
        public BookingClassGroup BookingClassGroup1 { get; set; }
        public BookingClassGroup BookingClassGroup2 { get; set; }
        public BookingClassGroup BookingClassGroup3 { get; set; }
        public BookingClassGroup BookingClassGroup4 { get; set; }
        public bool IsRichContentAndBrandingAvailableVisible { get; set; }
        public bool VisibleLinkAndTicketIndicatorsSpan { get; set; }
        public string FlightStatusSmartRun { get; set; }
        public DecodeSectionModel DecodeSectionModel { get; } = new DecodeSectionModel();

        /// <summary>The booking classes of group <paramref name="groupNumber"/> (1-based, up to <paramref name="groupMax"/> each); null when it has none.</summary>
        public Collection<AirBookingClass> ProcessBookingClassGroup(int groupMax, int groupNumber, ReadOnlyCollection<AirBookingClass> classes)
        {
            var group = (classes ?? new ReadOnlyCollection<AirBookingClass>(new AirBookingClass[0])).Skip((groupNumber - 1) * groupMax).Take(groupMax).ToList();
            return group.Any() ? new Collection<AirBookingClass>(group) : null;
        }

        public void AddDataToLinesDecodeSectionLine(string line) => DecodeSectionModel.Lines.Add(line);
    }

    public static class CommandsExecuteAvailabilityLineViewModel
    {
        /// <summary>Shows the segment's equipment in the line's decode section.</summary>
        public static void EquipmentCommandExecute(DecodeSectionModel decodeSection, ref AirSegment segment, System.Action<string> addLine)
        {
            decodeSection.IsVisible = true;
            addLine(segment.EquipmentType?.Name);
        }
    }
}
