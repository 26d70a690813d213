/*
 * Holds one fare family choice for display: its name, cabin, price, selection and private-fare
 * flags, plus optional flight-pass or mixed-family data. Setting TotalAmount also refreshes
 * TotalAmountString using en-US number formatting. MixedName builds the display label from
 * whichever data applies, checked in order: a flight pass ID first, then the mixed flag, then the
 * plain family name. The full constructor replaces a null account program name with an empty
 * string, so the flight-pass label never calls Contains on null.
 */
namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.ViewModels;

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Properties;
using Fenvato.TravelData.ContentBroker.Models;

public class CustomFamily
{
    public string FamilyName { get; set; }

    public string Cabin { get; set; }

    /// <summary>
    /// Keeps at most the first 10 characters, e.g. "Economy Flex Plus" gives "Economy Fl"; shorter
    /// names come back unchanged.
    /// </summary>
    public string TrimmedName
    {
        get
        {
            if (FamilyName.Length > 10)
            {
                return FamilyName.Substring(0, 10);
            }

            return FamilyName;
        }
    }

    public bool IsSelected { get; set; }

    public string Currency { get; set; }

    public string CurrencyCode { get; set; }

    public string FamilyTitle { get; set; }

    public TokenAry Token { get; set; }

    private double totalAmount;
    /// <summary>
    /// Fixed en-US formatting, so prices show the same separators whatever the machine's current
    /// culture is.
    /// </summary>
    private NumberFormatInfo usaNumberFormat = new CultureInfo("en-US", false).NumberFormat;
    public double TotalAmount
    {
        get { return totalAmount; }
        // TotalAmountString changes only here, so after a direct assignment to TotalAmountString
        // it keeps that value until TotalAmount is set again.
        set
        {
            totalAmount = value;
            this.TotalAmountString = string.Format(usaNumberFormat, NonLocalizableResources.AMOUNTS_FORMAT, totalAmount);
        }
    }

    public string TotalAmountString { get; set; }

    public string BookingCode { get; set; }

    public bool IsMixed { get; set; }

    public string AccountProgramNameFlightPass { get; set; }

    public List<MixedFamilyCombination> MixedFamilyCombinations { get; set; }

    /// <summary>
    /// Every branch ends with the en-US formatted amount and CurrencyCode; neither constructor sets
    /// CurrencyCode, only Currency.
    /// </summary>
    public string MixedName
    {
        get
        {
            if (!string.IsNullOrEmpty(FlightPassId))
            {
                // Cuts the program name at the character before the first dash, e.g. "Corp Pass -
                // Gold" has the dash at index 10, so Substring(0, 9) gives "Corp Pass", then " - "
                // and the pass ID are appended.
                if (AccountProgramNameFlightPass.Contains('-'))
                {
                    return $"{AccountProgramNameFlightPass.Substring(0, AccountProgramNameFlightPass.IndexOf("-") - 1) + " - " + FlightPassId} {string.Format(usaNumberFormat, NonLocalizableResources.AMOUNTS_FORMAT, TotalAmount)} {this.CurrencyCode}";
                }
                else
                {
                    return $"{AccountProgramNameFlightPass + " - " + FlightPassId} {string.Format(usaNumberFormat, NonLocalizableResources.AMOUNTS_FORMAT, TotalAmount)} {this.CurrencyCode}";

                }

            }
            else if (IsMixed)
            {
                // Joins the first combination's name and the last combination whose name is not
                // empty, so trailing blank entries are skipped.
                return $"{MixedFamilyCombinations.First().Name} - {MixedFamilyCombinations.Last(x => x.Name != string.Empty).Name} {string.Format(usaNumberFormat, NonLocalizableResources.AMOUNTS_FORMAT, TotalAmount)} {this.CurrencyCode}";
            }

            return $"{FamilyName} {string.Format(usaNumberFormat, NonLocalizableResources.AMOUNTS_FORMAT, TotalAmount)} {this.CurrencyCode}";
        }
    }

    public string FlightPassId { get; set; }

    public bool IsFlightPass
    {
        get
        {
            return !string.IsNullOrEmpty(this.FlightPassId);
        }
    }

    /// <summary>
    /// Sets only the name and title; TotalAmountString and AccountProgramNameFlightPass stay null.
    /// </summary>
    public CustomFamily(string name, string title)
    {
        this.FamilyName = name;
        this.FamilyTitle = title;
    }

    public CustomFamily(string name, string title, TokenAry token, double totalAmount, string currency, string flightPassId, string accountProgramName, bool isMixed, string cabin, bool isDefaultSelection, bool privateFareUsed, string privatefareAccCode)
    {
        this.FamilyName = name;
        this.FamilyTitle = title;
        this.Token = token;
        this.TotalAmount = totalAmount;
        this.Currency = currency;
        this.FlightPassId = flightPassId;
        this.IsMixed = isMixed;
        this.AccountProgramNameFlightPass = accountProgramName != null ? accountProgramName : string.Empty;
        this.Cabin = cabin;
        this.IsDefaultSelection = isDefaultSelection;
        this.PrivateFareUsed = privateFareUsed;
        this.PrivateFareAccountCode = privatefareAccCode;
    }

    public bool IsDefaultSelection { get; set; }

    public bool PrivateFareUsed { get; set; }

    public string PrivateFareAccountCode { get; set; }
}
