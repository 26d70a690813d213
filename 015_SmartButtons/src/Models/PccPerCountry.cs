/*
 * Pairs a Pcc string with a Country string as plain settable properties.
 */
using Fenvato.TravelData;

namespace SmartButtons.Models
{
    public class PccPerCountry
    {
       public string Pcc {get;set;}
       public string Country {get;set;}
    }
}
