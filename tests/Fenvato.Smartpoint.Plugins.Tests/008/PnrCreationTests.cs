/*
 * Checks the PnrAssist plug-in right after a bare host start: what it registers in the shared
 * container, how its SHOWPARCREATION command rejects bad parameter sets, and how the validation
 * manager answers a mandatory-when code from the booking's segments. Unlike PnrAssistSession, this
 * class neither authorizes PnrAssist nor sets a GDS, so the authorization flag is checked at its
 * starting value. Each test builds its own host in the constructor, and tests then resolve the
 * plug-in's services from PnrAssistContainer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    // The plug-in's start, its command and the mandatory rules; the form jobs are in the other Part008 classes.
    public class PnrCreationTests
    {
        public PnrCreationTests()
        {
            // Reset comes before loading so that no plug-in or container state from another test
            // is present; the mismatch theory's log check expects to find only its own command.
            StandInHost.Reset();
            StandInHost.LoadPlugins(new[] { typeof(PnrAssist.PnrCreation.Plugin).Assembly });
            StandInHost.Start();
        }

        [Fact]
        public void PluginRegistersItsManagersAndTheHostPnrAssistServiceInTheSharedContainer()
        {
            Assert.True(PnrAssistContainer.IsInitialized);
            var pnrAssist = PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();
            Assert.IsType<PnrAssistCoreService>(pnrAssist);
            // Resolving twice and getting the same object shows that the core service is shared,
            // so a flag set on one resolution is seen by every other.
            Assert.Same(pnrAssist, PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>());
            // Nothing in this class sets authorization, so the flag is still false here.
            Assert.False(pnrAssist.IsAuthorizedPNRAssit);
            Assert.IsType<ActivityManager>(PnrAssistContainer.Instance.Resolve<IActivityManager>());
            Assert.IsType<FormActionManager>(PnrAssistContainer.Instance.Resolve<IFormActionManager>());
            Assert.IsType<ClientFileManager>(PnrAssistContainer.Instance.Resolve<IClientFileManager>());
        }

        /// <summary>
        /// Builds every bad case from one complete set: for each of its four keys it yields one
        /// copy without that key and one copy where that key holds the integer 1, so there are
        /// eight cases, each differing from the complete set in exactly one key.
        /// </summary>
        public static IEnumerable<object[]> WrongParCreationParameters()
        {
            var complete = new Dictionary<string, object> { ["FORM"] = new AccountActivity(), ["PNRCREATION"] = true, ["PARENTBAR"] = "ACME", ["PARENTBARPCC"] = "1AB2" };
            foreach (string key in complete.Keys)
            {
                // Each case gets its own copy; removing from complete itself would change the
                // dictionary while its Keys are being enumerated, which throws.
                var missing = new Dictionary<string, object>(complete);
                missing.Remove(key);
                yield return new object[] { missing };
                var wrongType = new Dictionary<string, object>(complete) { [key] = 1 };
                yield return new object[] { wrongType };
            }
        }

        [Theory]
        [MemberData(nameof(WrongParCreationParameters))]
        public void ShowParCreationRejectsMissingOrMistypedParameters(Dictionary<string, object> parameters)
        {
            // The command is reached through reflection, so the plug-in's ArgumentException
            // arrives wrapped in TargetInvocationException; the log still shows the call exactly
            // once even though it failed.
            var error = Assert.Throws<TargetInvocationException>(() => CoreHelper.Instance.InvokePluginCommand("SHOWPARCREATION", parameters));

            Assert.IsType<ArgumentException>(error.InnerException);
            Assert.Equal(new[] { "SHOWPARCREATION" }, CoreHelper.Instance.InvokedCommands);
        }

        [Fact]
        public void ShowParCreationWithoutParametersThrowsArgumentNull()
        {
            // With no dictionary at all the error is ArgumentNullException, not the
            // ArgumentException of the incomplete sets above.
            var error = Assert.Throws<TargetInvocationException>(() => CoreHelper.Instance.InvokePluginCommand("SHOWPARCREATION"));

            Assert.IsType<ArgumentNullException>(error.InnerException);
        }

        /// <summary>
        /// From these rows: AM holds with no segment at all; IA needs an air segment, IH a hotel,
        /// IR a ticketing time limit; IC is not met by air; NA is met by a car but not by air; NM,
        /// NH, an unknown code and null give false with the segment shown.
        /// </summary>
        [Theory]
        [InlineData("AM", null, true)]
        [InlineData("NM", SegmentType.Air, false)]
        [InlineData("IA", SegmentType.Air, true)]
        [InlineData("IA", SegmentType.Hotel, false)]
        [InlineData("IH", SegmentType.Hotel, true)]
        [InlineData("IC", SegmentType.Air, false)]
        [InlineData("IR", SegmentType.TicketingTimeLimit, true)]
        [InlineData("IR", SegmentType.Air, false)]
        [InlineData("NA", SegmentType.Car, true)]
        [InlineData("NA", SegmentType.Air, false)]
        [InlineData("NH", SegmentType.Hotel, false)]
        [InlineData("XX", SegmentType.Air, false)]
        [InlineData(null, SegmentType.Air, false)]
        public void MandatoryWhenRulesFollowTheBookingSegments(string mandatoryWhen, SegmentType? segment, bool mandatory)
        {
            // When no segment is given, none is added, which is how the AM row is checked without
            // any segment from the test.
            if (segment.HasValue)
            {
                PnrAssistHost.BookingFileService.CurrentBookingFile.Segments.Add(new Segment { SegmentType = segment.Value, SegmentNumber = 1 });
            }

            Assert.Equal(mandatory, PnrAssistContainer.Instance.Resolve<IValidationManager>().IsMandatory(mandatoryWhen));
        }
    }
}
