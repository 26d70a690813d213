/*
 * Wraps a collection of CustomFamily children for data binding and exposes a selected child plus a
 * display name derived from it. ChildFamilySelected falls back to the first child when nothing is
 * selected, and CustomName reads that child. Setters raise PropertyChanged so bound views refresh.
 */
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    public class CustomFamilyHelper : INotifyPropertyChanged
    {
        private ObservableCollection<CustomFamily> childFamilies;

        private CustomFamily childFamilySelected;

        private bool hasFlighpassSimilar;

        private bool isSelected;


        public CustomFamily ChildFamilySelected
        {
            get
            {
                // With an empty collection this stays null and the fallback is tried again on the
                // next read. Picking the default this way raises no PropertyChanged.
                if (childFamilySelected == null)
                {
                    childFamilySelected = ChildFamilies.FirstOrDefault();
                }

                return childFamilySelected;
            }

            set
            {
                childFamilySelected = value;
                OnPropertyChanged("ChildFamilySelected");
            }
        }

        public string CustomName
        {
            get
            {
                if (this.ChildFamilySelected == null)
                {
                    return string.Empty;
                }
                // Reading CustomName sets HasFlighpassSimilar to true when the child has a
                // FlightPassId. Nothing here ever sets it back to false.
                if (!string.IsNullOrEmpty(this.ChildFamilySelected.FlightPassId))
                {
                    this.HasFlighpassSimilar = true;
                    return this.ChildFamilySelected.TrimmedName;
                }
                if (this.ChildFamilySelected.IsMixed)
                {
                    // The format is first combination name, last non-empty combination name, total
                    // and currency, e.g. "Economy - Business 450 USD". First and Last throw
                    // InvalidOperationException if there are no combinations or every name is
                    // empty.
                    return string.Format("{0} - {1} {2} {3}", this.ChildFamilySelected.MixedFamilyCombinations.First().Name,
                        this.ChildFamilySelected.MixedFamilyCombinations.Last(x => x.Name != string.Empty).Name,
                        this.ChildFamilySelected.TotalAmount, this.ChildFamilySelected.CurrencyCode);
                }
                return this.ChildFamilySelected.TrimmedName;
            }

        }

        public ObservableCollection<CustomFamily> ChildFamilies
        {
            get
            {
                // Assigns through the setter, so the first read after the field was null, such as
                // after a constructor call with a null collection, raises ChildFamilies
                // PropertyChanged.
                return childFamilies ?? (ChildFamilies = new ObservableCollection<CustomFamily>());
            }

            set
            {
                childFamilies = value;
                OnPropertyChanged("ChildFamilies");
            }
        }

        public string LongName { get; set; }

        public string FamilyName { get; set; }

        public bool HasFlighpassSimilar
        {
            get
            {
                return this.hasFlighpassSimilar;
            }
            set
            {
                // Notifies only on an actual change, so setting the same value again raises
                // nothing.
                if (this.hasFlighpassSimilar != value)
                {
                    this.hasFlighpassSimilar = value;
                    this.OnPropertyChanged("HasFlighpassSimilar");
                }
            }
        }


        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// if this is mixed cabin the total amount of first leg and the second leg.
        /// </summary>
        public double MixedAmount { get; set; }

        public bool IsMixed { get; set; }

        /// <summary>
        /// The family name starts empty and the mixed amount starts at zero.
        /// </summary>
        public CustomFamilyHelper()
        {
            this.ChildFamilies = new ObservableCollection<CustomFamily>();
            this.FamilyName = string.Empty;
            this.MixedAmount = 0.0;
        }

        /// <summary>
        /// The given collection is stored as-is. If it is null, the ChildFamilies getter later
        /// replaces it with an empty one.
        /// </summary>
        public CustomFamilyHelper(string familyName, double mixedAmount, ObservableCollection<CustomFamily> customFamilies)
        {
            this.ChildFamilies = customFamilies;
            this.FamilyName = familyName;
            this.MixedAmount = mixedAmount;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null test and
            // the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
