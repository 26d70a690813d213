/*
 * Each test builds controls and commands, opens a form through the inherited session, then edits
 * or submits it and checks either the fields' values or the entries the host terminal received.
 * The booking's entries and passengers are set before the form is opened, because the fields are
 * checked as filled straight after opening. The filed-fare, passenger and ticket groups are built
 * directly from group definitions and checked through their child controls. The ticket group type
 * is looked up by name in the view models' namespace and created with Activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.PNRBuilderCustomModel;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    // FormVariablesManager: [NAME], [NAME.DESCRIPTION|VALUE], empty-field rules, e-mail mappings, and filling a new
    // form from the booking's entries (FillFormFromCommand, run by the form's prepopulation).
    public class FormVariablesTests : PnrAssistSession
    {
        /// <summary>
        /// A visible dropdown with the items AC/ACME CORP and BE/BETA; the tests map the
        /// description ACME CORP back to the value AC through it. Every control made here gets Id
        /// 900.
        /// </summary>
        private static Control Dropdown(string name) =>
            new Control
            {
                Id = 900, UniqueName = name, Type = eControlType.Dropdown, IsVisible = true,
                ControlSourceItems = new List<ControlSourceItem> { new ControlSourceItem { Value = "AC", Text = "ACME CORP" }, new ControlSourceItem { Value = "BE", Text = "BETA" } }
            };

        [Fact]
        public void AutocompleteThatValidatesFromItsListIsSubmittedOnlyWithADescriptionOfItsSuggestions()
        {
            // Built from the dropdown so that the autocomplete box carries the same two
            // suggestions; its type and textbox kind are then changed.
            Control autocomplete = Dropdown("CC");
            autocomplete.Type = eControlType.TextBox;
            autocomplete.TextboxType = eTextboxType.AutocompleteTextbox;
            autocomplete.ValidateFromList = true;
            var form = Open(Form(new[] { autocomplete }, Entries("RM.CC-[CC]/[CC.DESCRIPTION]")));
            var field = Field(form, "CC");

            // ZZ matches no suggestion, so submitting sends nothing.
            field.Value = field.Description = "ZZ";
            Submit(form);
            Assert.Empty(HostTerminal.SentEntries);

            // As the view's auto-complete box sets them when a suggestion is chosen.
            field.Description = "ACME CORP";
            field.Value = "AC";
            // Value and description now match an item, so [CC] gives AC and [CC.DESCRIPTION] gives
            // ACME CORP in the single entry.
            Submit(form);
            Assert.Equal(new[] { "RM.CC-AC/ACME CORP" }, HostTerminal.SentEntries);
        }

        [Fact]
        public void NewFormIsFilledFromTheBookingEntriesItsCommandsWouldWrite()
        {
            // Each entry fits one command's pattern: NP.SMITH fits NP.[NAME] and RM.CC-ACME CORP
            // fits RM.CC-[CC.DESCRIPTION].
            Booking.Entries[1] = "NP.SMITH";
            Booking.Entries[2] = "RM.CC-ACME CORP";

            var form = Open(Form(new[] { TextBox("NAME"), Dropdown("CC") },
                Action("A", Command("NP.[NAME]", eEditable.ExistingNotEditable), Command("RM.CC-[CC.DESCRIPTION]", eEditable.ExistingNotEditable))));

            Assert.Equal("SMITH", Field(form, "NAME").Value);
            // The description ACME CORP is found among the dropdown's items, so the field takes
            // that item's value, AC.
            Assert.Equal("AC", Field(form, "CC").Value);
        }

        [Fact]
        public void PlaceholdersTakeTheValueOrTheDescription()
        {
            Booking.Entries[2] = "RM.CC-ACME CORP";
            var form = Open(Form(new[] { Dropdown("CC") },
                Action("A", Command("RM.CC-[CC.DESCRIPTION]", eEditable.ExistingNotEditable), Command("RM.X-[CC]/[CC.VALUE]/[CC.DESCRIPTION]"))));

            // Only the second command's entry is expected: [CC] and [CC.VALUE] both give AC and
            // [CC.DESCRIPTION] gives ACME CORP.
            Submit(form);

            Assert.Equal(new[] { "RM.X-AC/AC/ACME CORP" }, HostTerminal.SentEntries);
        }

        /// <summary>
        /// With NAME SMITH, CITY empty and ZIP 123: with no rule, CITY's place stays empty
        /// (NP.SMITH//123); CONCATTOFIRST cuts at the empty [CITY] and keeps the slash before it
        /// (NP.SMITH/); CONCATTOLAST ends at NAME's value (NP.SMITH); when all three fields are
        /// empty, FULLCOMMAND and CONCATTOLAST send nothing.
        /// </summary>
        [Theory]
        [InlineData(null, "SMITH", "NP.SMITH//123")]
        [InlineData("FULLCOMMAND", null, null)]
        [InlineData("CONCATTOFIRST", "SMITH", "NP.SMITH/")]
        [InlineData("CONCATTOLAST", "SMITH", "NP.SMITH")]
        [InlineData("CONCATTOLAST", null, null)]
        public void EmptyFieldRuleShapesTheEntry(string emptyFieldAction, string name, string sent)
        {
            // ZIP is filled only when NAME is, so a null name leaves every field empty.
            string zip = name == null ? null : "123";
            var form = Open(Form(new[] { TextBox("NAME", name), TextBox("CITY"), TextBox("ZIP", zip) },
                Action("A", Command("NP.[NAME]/[CITY]/[ZIP]", emptyFieldAction: emptyFieldAction))));

            Submit(form);

            // An expected null means no entry at all and is compared as an empty array.
            Assert.Equal(sent == null ? new string[0] : new[] { sent }, HostTerminal.SentEntries);
        }

        [Fact]
        public void EmptyFieldThatMustBePopulatedBecomesMandatoryAndNothingIsSent()
        {
            var form = Open(Form(new[] { TextBox("NAME", "SMITH"), TextBox("CITY") },
                Action("A", Command("NP.[NAME]/[CITY]", emptyFieldAction: "NONPOPULATEDMANDATORY"))));

            // CITY is empty under NONPOPULATEDMANDATORY, so the submit sends nothing, turns CITY
            // mandatory and sets an error message.
            Submit(form);

            Assert.Empty(HostTerminal.SentEntries);
            Assert.True(Field(form, "CITY").IsMandatory);
            Assert.False(string.IsNullOrEmpty(form.ErrorMessage));
        }

        [Fact]
        public void FormStaysEnabledForCorrectionAfterAMissingMandatoryValue()
        {
            var form = Open(Form(new[] { TextBox("CITY") }, Action("A", Command("NP.[CITY]", emptyFieldAction: "NONPOPULATEDMANDATORY"))));

            Submit(form);

            // Both are checked together: the field has become mandatory and the form is still
            // enabled, so it can be filled in and submitted again.
            Assert.True(Field(form, "CITY").IsMandatory && form.IsEnabled);
        }

        [Fact]
        public void DropdownWithoutItemsKeepsTheDescriptionItIsGiven()
        {
            Booking.Entries[2] = "RM.CC-ACME CORP";
            Control cc = Dropdown("CC");
            // With no items, there is nothing to map the description to, so it is kept as the
            // booking entry gives it.
            cc.ControlSourceItems.Clear();
            var form = Open(Form(new[] { cc }, Action("A", Command("RM.CC-[CC.DESCRIPTION]", eEditable.ExistingNotEditable))));
            Assert.Equal("ACME CORP", Field(form, "CC").Description);

            ((DropdownViewModel)Field(form, "CC")).Description = "BETA";

            // Setting a new description on an item-less dropdown makes that description its value
            // as well.
            Assert.Equal("BETA", Field(form, "CC").Value);
        }

        [Fact]
        public void DateWithoutAFormatCanBeEnteredAndCleared()
        {
            Control date = TextBox("DATE");
            date.Type = eControlType.Calendar;
            // A calendar field with no format set.
            var field = (CalendarViewModel)Field(Open(Form(new[] { date })), "DATE");

            // The text parses to the matching date.
            field.Value = "3/14/2026";
            Assert.Equal(new DateTime(2026, 3, 14), field.SelectedTime);
            field.Value = string.Empty;

            // An empty value clears the selected date to null.
            Assert.Null(field.SelectedTime);
        }

        // Selectable groups are built directly: GroupHelper keeps the booking and ticket services of the
        // first host session it saw.
        private static AccountActivityGroup Group(eGroupType type, params string[] names) =>
            new AccountActivityGroup { Type = type, UniqueName = "G", Controls = names.Select(n => n == "FOPTYPE" ? Dropdown("G." + n) : TextBox("G." + n)).ToList() };

        [Theory]
        [InlineData(new[] { 1, 2 }, "P/S1.2")]
        [InlineData(new int[0], "P/S")]
        public void FiledFareWithoutPassengerInformationOrSegmentsLeavesThatPartEmpty(int[] segments, string paxAndSegments)
        {
            var fare = new AirFiledFareQuote { Number = 1, AdditionalPassengerInformation = new List<AdditionalPassengerInformation>(), SegmentNumbers = segments.ToList(), Fares = { new AirFiledFare() } };

            var group = new FiledFareGroupViewModel(Group(eGroupType.FiledFare, "FARENUM", "CARRIER", "PAXSEG", "CONSTR", "TOTAL", "CUR", "SEG", "PAX"), new List<AirFiledFareQuote> { fare }.AsReadOnly());

            // The quote has no additional passenger information, so PAXSEG is P/S followed by the
            // segment numbers joined by dots: segments 1 and 2 give P/S1.2, and no segments give
            // P/S.
            Assert.Equal(paxAndSegments, group.Controls.Single(c => c.UniqueName == "G.PAXSEG").Value);
        }

        [Fact]
        public void PassengerGroupKeepsTheNamesWhenItsSelectionIsCleared()
        {
            Booking.Passengers.Add(new Person { LastName = "SMITH", FirstName = "JANE" });
            var group = new PassengerGroupViewModel(Group(eGroupType.Passenger, "PASSENGERNAME"), PnrAssistHost.BookingFileService);

            group.SelectedValue = null;

            // G.LNAME is not among the defined controls, so the group supplies it itself. Clearing
            // the selection keeps the single booking passenger's last name in it.
            Assert.Equal("SMITH", group.Controls.Single(c => c.UniqueName == "G.LNAME").Value);
        }

        [Fact]
        public void TicketGroupShowsTheCardExpiryAsMonthAndYearAndCanBeCleared()
        {
            var ticket = new TicketInfo { TicketNumer = "0011234567890", FOPType = "CreditCard", Expiry = "2026-03-31" };
            var group = (SelectableGroupViewModel<TicketInfo>)Activator.CreateInstance(typeof(FiledFareGroupViewModel).Assembly.GetType(typeof(FiledFareGroupViewModel).Namespace + ".TicketGroupViewModel"),
                Group(eGroupType.Ticketing, "TICKETNUMBER", "FOPINVOICENUMBER", "PLATINGCARRIER", "VENDORLOCATOR", "TOTALAMOUNT", "TICKETINGPCC", "ENDORSEMENT",
                    "ASSOCIATEDSEGMENTS", "FOPTYPE", "FOPCARDVENDOR", "FOPCARDNUMBER", "FOPEXPIRATIONDATE", "FOPCARDHOLDERNAME", "TOURCODE"), new List<TicketInfo> { ticket });
            // The expiry, given as year-month-day, is shown as a two-digit month followed by a
            // two-digit year.
            Assert.Equal("0326", group.Controls.Single(c => c.UniqueName == "G.FOPEXPIRATIONDATE").Value);

            group.SelectedValue = null;

            // Clearing the selection empties FOPTYPE, which the Group helper makes a dropdown.
            Assert.Equal(string.Empty, group.Controls.Single(c => c.UniqueName == "G.FOPTYPE").Value);
        }

        [Fact]
        public void EmailFieldCharactersAreMappedForTheHostAndBackWhenFilling()
        {
            // For Gds 0, @ is mapped to // in both directions.
            PnrAssistHost.TenantService.EmailFieldsMappings.Add(new EmailFieldsMapping { Gds = 0, Character = "@", Mapping = "//" });
            Booking.Entries[1] = "MT.A//B.COM";
            var email = TextBox("MAIL");
            email.ValueType = "E";
            var other = TextBox("COPY", "C@D.COM");
            other.ValueType = "E";

            var form = Open(Form(new[] { email, other }, Action("A", Command("MT.[MAIL]", eEditable.ExistingNotEditable), Command("MT.[COPY]"))));
            Submit(form);

            Assert.Equal("A@B.COM", Field(form, "MAIL").Value);
            Assert.Equal(new[] { "MT.C//D.COM" }, HostTerminal.SentEntries);
        }
    }
}
