/*
 * Pairs a read-only list of Person objects with one PassengerType value.
 */
using System.Collections.ObjectModel;
using Fenvato.TravelData;

namespace SmartButtons.Models
{
    public class TotalPtcPerPax
    {
       public ReadOnlyCollection<Person> PassangersList {get;set;}
       public PassengerType Ptc { get; set; }  
    }
}
