using System.Linq;
using Autofac;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Business.Services;
using Fenvato.SmartpointPro.Container;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.Tests.Part008
{
    /// <summary>
    /// A host session with part 008 loaded and started, PnrAssist authorized by the test's own call, on Apollo.
    /// Forms are built by the plug-in's activity manager, as its dispatcher does, and submitted through the
    /// command of their first button, as the agent's click does (the form windows themselves are WPF).
    /// </summary>
    public abstract class PnrAssistSession
    {
        private static long controlIds;

        protected PnrAssistSession()
        {
            StandInHost.Reset();
            StandInHost.LoadPlugins(new[] { typeof(PnrAssist.PnrCreation.Plugin).Assembly });
            StandInHost.Start();
            ((PnrAssistCoreService)PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>()).IsAuthorizedPNRAssit = true;
            PnrAssistHost.TraveldataService.CurrentGds = Gds.Apollo;
        }

        protected static IActivityManager Activities => PnrAssistContainer.Instance.Resolve<IActivityManager>();

        protected static BookingFile Booking => PnrAssistHost.BookingFileService.CurrentBookingFile;

        protected static Control TextBox(string name, string value = null) =>
            new Control { Id = ++controlIds, UniqueName = name, Type = eControlType.TextBox, IsVisible = true, DefaultValue = value };

        protected static AccountActivityActionCommand Command(string text, eEditable kind = eEditable.Repeatable, string emptyFieldAction = null) =>
            new AccountActivityActionCommand { Command = text, IsEditable = kind, EmptyFieldAction = emptyFieldAction };

        protected static AccountActivityAction Action(string code, params AccountActivityActionCommand[] commands) =>
            new AccountActivityAction { Action = code, Condition = "ALWAYS", AccountActivityActionCommand = commands.ToList() };

        protected static AccountActivityAction Entries(params string[] commands) => Action("A", commands.Select(c => Command(c)).ToArray());

        /// <summary>An add-to-booking form of the current flow: one group of the controls, the actions in order.</summary>
        protected static AccountActivity Form(Control[] controls, params AccountActivityAction[] actions)
        {
            var form = new AccountActivity { Activity = new Activity { ActivityName = "ADD TO BOOKING" }, AccountActivityAction = actions.ToList() };
            form.AccountActivityGroup.Add(new AccountActivityGroup { Type = eGroupType.Controls, UniqueName = "G", Controls = controls.ToList() });
            PnrAssistHost.ActivityService.CurrentFlowActivities.Add(form);
            return form;
        }

        protected static DynamicFormViewModel Open(AccountActivity form) =>
            Activities.CreateAddTobookingViewModel(form, PnrAssistContainer.Instance.Resolve<IFormActionManager>());

        protected static void Submit(DynamicFormViewModel form) => form.Buttons[0].Command.Execute(null);

        protected static ControlViewModelBase Field(DynamicFormViewModel form, string name) =>
            form.GroupViewModels.SelectMany(g => g.Controls).Single(c => c.UniqueName == name);
    }
}
