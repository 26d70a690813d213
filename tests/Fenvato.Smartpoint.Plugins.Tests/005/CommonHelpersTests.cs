/*
 * Checks static helpers of the SPPro common library with fixed inputs: the Galileo number-list
 * form, fare ids, passenger types from codes, time strings and markup rounding. Only the time test
 * touches host state, and it clears the connection first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part005
{
    /// <summary>The SPPro common library's helpers that the shopping modules use for entries, fare ids and markup.</summary>
    public class CommonHelpersTests
    {
        /// <summary>
        /// Consecutive runs collapse to "a-b" and other items join with dots. An empty list gives
        /// "1", and a descending list is not read as a run, so 3, 2, 1 stays "3.2.1".
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 2, 3, 5, 7, 8, 9 }, "1-3.5.7-9")]
        [InlineData(new int[0], "1")]
        [InlineData(new[] { 4 }, "4")]
        [InlineData(new[] { 3, 2, 1 }, "3.2.1")]
        public void NumbersAreWrittenInTheGalileoListForm(int[] numbers, string expected)
        {
            Assert.Equal(expected, UI.GetGalileoFormatFromListOfNumbers(new List<int>(numbers)));
        }

        [Theory]
        [InlineData("CNN", PassengerType.Adult, 8, "#/CNN08/2/#")]
        [InlineData(null, PassengerType.Child, null, "#/CNN/2/#")]
        public void FareIdNamesThePassengerTypeTheFirstPassengersAgeAndTheFaresPassengerCount(string code, PassengerType type, int? age, string expected)
        {
            // The fare's two passengers give the count 2, while the age comes from the separate
            // person list passed in: 8 is written as "08" and a null age is left out. With no
            // code, the Child type still gives "CNN".
            var fare = new Airfare { SpecificPassengerTypeCode = code, PassengerType = type, Passengers = { new Person(), new Person() } };

            Assert.Equal(expected, UI.GetFareId(fare, new Collection<Person> { new Person { Age = age } }));
        }

        /// <summary>
        /// Codes match case-sensitively, so "cnn" and null both fall back to adult.
        /// </summary>
        [Theory]
        [InlineData("CNN", PassengerType.ChildPassengerType)]
        [InlineData("INS", PassengerType.InfantPassengerType)]
        [InlineData("cnn", PassengerType.AdultPassengerType)]
        [InlineData(null, PassengerType.AdultPassengerType)]
        public void PassengerTypeComesFromTheCode(string code, PassengerType expected)
        {
            Assert.Equal(expected, UI.GetPassengerType(code));
        }

        [Fact]
        public void TimeIsInTheTwentyFourHourFormatWithoutTheHostsSettings()
        {
            StandInHost.Reset();
            UIHelper.Instance.CurrentTEControl.Connection = null;

            Assert.Equal("1430 ", UI.ToTimeString(new DateTime(2027, 1, 12, 14, 30, 0)));
        }

        [Theory]
        [InlineData(12.01, 13)]
        [InlineData(12.00, 12)]
        [InlineData(-3.5, -3)]
        public void SmartFeeMarkupIsRoundedUpToTheNextWholeUnit(double markup, double expected)
        {
            Assert.Equal(expected, SmartFeeHelper.ApplyRoundForMarkup(markup));
        }
    }
}
