/*
 * Pairs a read-only list of Person objects with a total amount stored as a double. The property
 * itself can still be replaced.
 */
using System.Collections.ObjectModel;
using Fenvato.TravelData;

namespace SmartButtons.Models
{
    public class TotalAmontPerPax
    {      
       public ReadOnlyCollection<Person> PassangersList {get;set;}
       public double TotalAmountPerPax {get;set;}
    }
}
