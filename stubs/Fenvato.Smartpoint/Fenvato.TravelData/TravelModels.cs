// Stand-in for the host's small travel models: carriers, vendors, class of service, car segments.
using System;
using System.Collections.Generic;

namespace Fenvato.TravelData
{
    public enum ClassOfService
    {
        Unknown,
        Economy,
        PremiumEconomy,
        Business,
        First
    }

    /// <summary>An airline: the vendor of air segments.</summary>
    public class Carrier : AirVendor
    {
    }

    public class CarRentalVendor
    {
        public string Code { get; set; }
    }

    public class HotelChain
    {
        public string Code { get; set; }
    }

    public class CarRentalSegment
    {
        public IataLocation Location { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public CarRentalVendor Vendor { get; set; }
        public IataLocation DropLocation { get; set; }
        public string CarType { get; set; }

        public override string ToString() => $"{Vendor?.Code} {Location?.Code} {CarType}";
    }

    public static class StringExtensions
    {
        /// <summary>Case-insensitive comparison that accepts null.</summary>
        public static bool IsEqual(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static string ToStringWithLineBreaks(this IEnumerable<string> lines) => string.Join(Environment.NewLine, lines);
    }
}
