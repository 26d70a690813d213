/*
 * Lets the user pick a passenger of the current booking file and copies the chosen person's full
 * text, last name and first name into the group's controls. The constructor adds the hidden
 * last-name and first-name boxes before any selection, because setting SelectedValue calls
 * PopulateGroupControls, which writes into them.
 */
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData;
using ModelControl = Fenvato.Smartpoint.Enterprise.Model.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class PassengerGroupViewModel : SelectableGroupViewModel<Person>
    {
        /// <summary>
        /// These suffixes already carry the dot, so they are added straight to the group name.
        /// </summary>
        private const string LNAME = ".LNAME";
        private const string FNAME = ".FNAME";

        public PassengerGroupViewModel(AccountActivityGroup group, IBookingFileService bookingFileService)
            : base(group)
        {
            SetUpAdditionalVars();

            var bookingFile = bookingFileService.CurrentBookingFile;

            Items = bookingFile.Passengers.Select(f => new ComboboxItem<Person>(f)).ToList();
            var firstItem = Items.FirstOrDefault();
            // A passenger is chosen only when the booking file has exactly one; with several,
            // nothing is selected and the controls are not populated until the user picks one.
            if (Items.Any() && Items.Count == 1 && firstItem != null)
                SelectedValue = firstItem.Value;
        }

        private void SetUpAdditionalVars()
        {
            TextBoxViewModel lname = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + LNAME, IsVisible = false });
            TextBoxViewModel fname = new TextBoxViewModel(new ModelControl() { UniqueName = group.UniqueName + FNAME, IsVisible = false });

            Controls.Add(lname);
            Controls.Add(fname);
        }

        protected override void SelectedTextChanged(string value)
        {
        }

        /// <summary>
        /// Null arrives when the selection is cleared; the controls then keep the names of the
        /// last passenger, as the fare group keeps its fare.
        /// </summary>
        protected sealed override void PopulateGroupControls(Person person)
        {
            if (person == null)
                return;

            // The combined name is person.ToString(), used for both the shown description and the
            // value.
            ControlViewModelBase passengerName = GetChildByUniqueNameEnding(".PASSENGERNAME");
            passengerName.Description = person.ToString();
            passengerName.Value = person.ToString();

            var lname = GetChildByUniqueNameEnding(LNAME);
            lname.Value = person.LastName;

            var fname = GetChildByUniqueNameEnding(FNAME);
            fname.Value = person.FirstName;
        }
    }
}
