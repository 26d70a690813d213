/*
 * Turns a terminal availability display into an on-screen paragraph. The constructor reads the
 * departure date from the first line that matches the date pattern. It then sorts each terminal
 * line: lines before the first segment go to the header, segment lines become parsed flight
 * entries, and later lines go to the footer. Each parsed segment is kept in Lines and shown with
 * its own inline element.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
  public partial class LccInterceptorAvailabilityScreen : SmartParagraph
  {
    public string CrypticEntry { get; set; }

    public DateTime DepartureDate { get; set; }

    public ReadOnlyCollection<string> TerminalLines { get; set; }

    public Dictionary<int, LccInterceptorAvailabilityLine> Lines { get; private set; }

    public LccInterceptorAvailabilityScreen(string command, ReadOnlyCollection<string> terminalLines)
    {
      InitializeComponent();

      this.CrypticEntry = command;
      // The date is set before LoadTerminalLines runs, because each parsed flight copies
      // DepartureDate.
      this.DepartureDate = this.GetDepartureDate(terminalLines);
      this.TerminalLines = terminalLines;

      // Must exist before LoadTerminalLines, which adds to it.
      this.Lines = new Dictionary<int, LccInterceptorAvailabilityLine>();

      this.LoadTerminalLines();
    }

    private DateTime GetDepartureDate(ReadOnlyCollection<string> terminalLines)
    {
      // Stays at MinValue if no line matches.
      DateTime departureDate = DateTime.MinValue;

      // Group 3 is the day and month, such as "5JUN", and group 4 is an optional two-digit year.
      Regex regex = new Regex(@"^(\s*/CARRIER DISPLAY\*)?\s*" +
                              @"[a-z]{2,3}\s{1,2}(([0-9]{1,2}[a-z]{3})([0-9]{0,2}))",
                              RegexOptions.IgnoreCase);

      foreach (string line in terminalLines)
      {
        Match match = regex.Match(line);
        if (match.Success)
        {
          string datePart = match.Groups[3].ToString();
          // Pads a one-digit day, so "5JUN" becomes "05JUN" and fits the "dd" part of the format.
          datePart = datePart.Length < 5 ? "0" + datePart : datePart;
          string yearPart = match.Groups[4].ToString();
          // With no year shown, the current year's two digits are used, with "20" put in front
          // below.
          yearPart = string.IsNullOrEmpty(yearPart) ? DateTime.Today.ToString("yy") : yearPart;

          DateTime.TryParseExact(datePart + "20" + yearPart,
                                 "ddMMMyyyy",
                                 System.Globalization.CultureInfo.InvariantCulture,
                                 System.Globalization.DateTimeStyles.None,
                                 out departureDate);

          // A date already past, such as one from a display without a year, is moved one year
          // ahead.
          if (departureDate.Date < DateTime.Today.Date)
          {
            departureDate = departureDate.Date.AddYears(1);
          }

          // Only the first matching line is used.
          break;
        }
      }

      return departureDate;
    }

    private void LoadTerminalLines()
    {
      // Stays true until the first segment line, so text lines after any segment go to the footer.
      bool isHeaderLine = true;
      LccInterceptorAvailabilityLine lastLccInterceptorLine = null;

      for (int iterator = 0; iterator < this.TerminalLines.Count; iterator++)
      {
        string line = this.TerminalLines[iterator];
        // A line that starts with a digit is treated as a segment line.
        if (Regex.IsMatch(line, @"^([0-9])"))
        {
          lastLccInterceptorLine = this.AddSegmentLine(line, lastLccInterceptorLine);
          isHeaderLine = false;
        }
        else if (isHeaderLine)
        {
          this.HeaderLines.Inlines.Add(new Run(line));
          this.HeaderLines.Inlines.Add(new LineBreak());
        }
        else if (iterator != this.TerminalLines.Count - 1 ||
                 !line.Trim().Equals(">", StringComparison.OrdinalIgnoreCase))
        {
          this.FooterLines.Inlines.Add(new Run(line));
          this.FooterLines.Inlines.Add(new LineBreak());
        }
      }
    }

    private LccInterceptorAvailabilityLine AddSegmentLine(string line, LccInterceptorAvailabilityLine previousLine)
    {
      // Stays null when the line does not match, and the caller passes that null on as the
      // previous line.
      LccInterceptorAvailabilityLine item = null;

      var lineRegex = new Regex(@"^([0-9]{1,2})\s+" +                  // 1 - line number
                                 @"(([a-zA-Z]{3})|\s+)\s+" +          // 3 - origin city (only present when not connection line)
                                 @"([a-zA-Z]{3}\s+)" +                // 4 - destination city
                                 @"([0-9]{4}\s+)" +                   // 5 - departure time
                                 @"([0-9]{4})\s+" +                   // 6 - arrival time
                                 @"(@){0,1}" +                        // 7 - codeshare indicator
                                 @"([a-zA-Z0-9]{2})(\s*)" +           // 8 - carrier code
                                 @"([0-9]{1,4})" +                    // 10 - flight number
                                 @"((\s+[a-zA-Z]{1}[0-9a-zA-Z\s]?)+)" + // 12 - bookingclasses
                                 @"(#){0,1}\s*" +                     // 13 - more bookingclasses indicator
                                 @"([a-zA-Z0-9]{3})" +                // 14 - equipment code
                                 @"(.*)$");                          // 15 - ending codes
      Match lineMatch = lineRegex.Match(line);

      if (lineMatch.Success)
      {
        LccInterceptorFlight flight = new LccInterceptorFlight();
        flight.LineNumber = lineMatch.Groups[1].Value.Trim();
        // Group 3 fails when the origin column is blank. The flight is then a connection and takes
        // its origin from the previous segment's destination. With no previous segment, the origin
        // stays null.
        if (lineMatch.Groups[3].Success)
        {
          flight.OriginCode = lineMatch.Groups[3].Value.Trim();
        }
        else if (previousLine != null)
        {
          flight.ConnectingFromFlight = previousLine.Flight;
          flight.OriginCode = previousLine.Flight.DestinationCode;
        }
        flight.DestinationCode = lineMatch.Groups[4].Value.Trim();
        flight.DepartureDate = this.DepartureDate;
        flight.DepartureTime = lineMatch.Groups[5].Value.Trim();
        flight.ArrivalTime = lineMatch.Groups[6].Value.Trim();
        flight.CodeShareIndicator = lineMatch.Groups[7].Value.Trim();
        flight.CarrierCode = lineMatch.Groups[8].Value.Trim();
        flight.FlightNumber = lineMatch.Groups[10].Value.Trim();
        List<string> bookingClasses = new List<string>();
        // Group 12 repeats, so each of its captures is one class token, with its leading space
        // kept.
        foreach (Capture capture in lineMatch.Groups[12].Captures)
        {
          bookingClasses.Add(capture.Value.ToString());
        }
        flight.BookingClasses = bookingClasses.ToArray();
        flight.MoreBookingClasses = lineMatch.Groups[13].Value;
        flight.EquipmentCode = lineMatch.Groups[14].Value.Trim();
        flight.EndingCodes = lineMatch.Groups[15].Value;

        item = new LccInterceptorAvailabilityLine(flight);
        // Keys are 1-based and follow the order lines were added, not the line number text.
        this.Lines.Add(this.Lines.Count + 1, item);
        this.AvailLines.Inlines.Add(item);
        this.AvailLines.Inlines.Add(new LineBreak());
      }

      return item;
    }
  }
}
