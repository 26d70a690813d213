/*
 * Builds and shows the dynamic forms for account activities: BAR creation, PAR or PNR creation,
 * add-to-booking actions, and the global values window. Most builders run the same pipeline on a
 * new view model. It fills session variables, web services and string and list snippets, then sets
 * group visibilities and mandatory fields, and sets up bindings last. Each builder then adds a
 * submit button whose command validates the form and hands it to a client-file manager, a form
 * action manager or the global values store. Run-only-once activities build a GDS-specific mark:
 * the booking file is searched for it before the form is built, and the mark is sent to the
 * terminal on submit. The only mutable state is a flag that stops global values reappearing on
 * emulation once the user opts out.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.CommonLibrary;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.PNRBuilderCustomModel;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.MvvmHelper;
using Fenvato.SmartpointPro.Framework.Extensions;
using Fenvato.SmartpointPro.Utils.Logging;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
	/// <summary>
	/// Implements IActivityManager using injected services. It holds no per-form state apart from
	/// the avoidShowGlobalValues flag.
	/// </summary>
	public class ActivityManager : IActivityManager
	{
		private readonly IAutoPopupulateManager autoPopulateManager;
		private readonly IActivityService activityService;
		private readonly ITenantService tenantService;
		/// <summary>
		/// Holds the IValidationManager passed in as validationManager; every builder uses it only
		/// for SetUpMandatories.
		/// </summary>
		private readonly IValidationManager manager;
		private readonly Fenvato.SmartpointPro.Framework.Interfaces.ISmartpointCoreService smartpointCoreService;
		private readonly IGlobalValuesService globalValuesService;
		private readonly IClientFileManager clientFileManager;
		private readonly IQualityCheckManager qualityCheckManager;
		private readonly ITerminalPopupAlertService terminalPopupAlertService;
		private readonly ITraveldataService traveldataService;
		private readonly IBookingFileService bookingFileService;
		/// <summary>
		/// Becomes true after a global values window whose view model reports DontShowAgain.
		/// Nothing in this class sets it back to false after construction. It only blocks calls
		/// where fromEmulation is true.
		/// </summary>
		private bool avoidShowGlobalValues;
		private readonly ILoggingHandler loggingHandler;
		private readonly IFormVariablesManager formVariablesManager;
		private readonly IPnrAssistCoreService pnrAssistCoreService;
		
		public ActivityManager(IAutoPopupulateManager autoPopulateManager,
			IValidationManager validationManager,
			ITenantService tenantService,
			IClientFileManager clientClientFileManager,
			IActivityService activityService,
			ISmartpointCoreService smartpointCoreService,
			IGlobalValuesService globalValuesService,
			ITerminalPopupAlertService terminalPopupAlertService,
			ITraveldataService traveldataService,
			IBookingFileService bookingFileService,
			IQualityCheckManager qualityCheckManager,
			ILoggingHandler loggingHandler,
			IFormVariablesManager formVariablesManager,
			IPnrAssistCoreService pnrAssistCoreService)
			{
			this.autoPopulateManager = autoPopulateManager;
			this.tenantService = tenantService;
			this.manager = validationManager;
			this.smartpointCoreService = smartpointCoreService;
			this.globalValuesService = globalValuesService;
			this.clientFileManager = clientClientFileManager;
			this.activityService = activityService;
			this.terminalPopupAlertService = terminalPopupAlertService;
			this.traveldataService = traveldataService;
			this.bookingFileService = bookingFileService;
			this.qualityCheckManager = qualityCheckManager;
			this.avoidShowGlobalValues = false;
			this.loggingHandler = loggingHandler;
			this.formVariablesManager = formVariablesManager;
			this.pnrAssistCoreService = pnrAssistCoreService;
		}

		public void ShowFlowActivity(AccountActivity flowActivity)
		{
		}

		/// <summary>
		/// Shows the global values form in a minimizable window. It does so only when PNR Assist is
		/// authorized and the tenant enables global values for the current PCC and GDS.
		/// </summary>
		public void ShowGlobalValues(bool fromEmulation)
		{					
			// The GDS enum is cast to int for the tenant lookup. Both checks must pass before any
			// activity lookup happens.
			if (pnrAssistCoreService.IsAuthorizedPNRAssit
				&& tenantService.IsGlobalValuesDisplayed(smartpointCoreService.CurrentTEControl.Connection.HostUserSettings.CurrentPcc, (int)traveldataService.CurrentGds))
			{
				string activityType;
				// The global values form is the activity bound to the "#GLOB" trigger for the
				// current GDS. If no such activity exists, nothing is shown.
				Activity globalValuesActivity = activityService.GetActivityByTrigger("#GLOB", traveldataService.CurrentGds, out activityType);
				
				if (globalValuesActivity == null)
				{
					return;
				}

				// This runs after the activity lookup, so the opt-out flag only suppresses
				// emulation-driven calls; a call with fromEmulation false still shows the window.
				if (avoidShowGlobalValues && fromEmulation)
				{
					return;
				}

				// Null here means the activity has no default flow activity.
				MvvmHelper.ViewModels.ViewModelBase globalValuesViewModel = CreateGlobalValuesViewModel(globalValuesActivity);
				
				if (globalValuesViewModel == null)
				{
					return;
				}
				
				GlobalValuesView globalValuesView = new GlobalValuesView(false) { DataContext = globalValuesViewModel };
				// The cast holds because CreateGlobalValuesViewModel only ever builds a
				// GlobalValuesViewModel.
				globalValuesView.Loaded += ((GlobalValuesViewModel)globalValuesViewModel).OnViewLoaded;
				
				var windowCreationOptions = new Fenvato.SmartpointPro.Framework.SmartpointWindowCreationOptions()
				{
					Content = globalValuesView,
					Name = Resources.Global_values,
					Title = Resources.Global_values,
					Owner = smartpointCoreService.CurrentSmartpointWindow,
					AdditionalSetup = customizableWindow => { },
					SizableMode = ResizeMode.NoResize
				};
				
				Fenvato.Smartpoint.Common.ISmartpointWindow window = smartpointCoreService.CreateMinimizableWindow(windowCreationOptions);
				// Focus is moved to the first text box once the window content has rendered.
				window.ContentRendered += (sender, e) => FocusTextBox(sender, e, window);
				// Each call adds a new handler to this shared event and removes it when its window
				// closes. FocusTextBox checks the window's content, which keeps the handler from
				// acting on anything except a GlobalValuesView.
				void onTerminalWindowActivated(object activatedSender, EventArgs activatedArgs)
				{
					FocusTextBox(activatedSender, activatedArgs, window);
				}
				UIHelper.Instance.OnTerminalWindowActivated += onTerminalWindowActivated;
				// The Closed handler can only be attached when the window is a WPF Window. If it
				// is not, the activation handler stays subscribed.
				Window closableWindow = window as Window;
				if (closableWindow != null)
				{
					closableWindow.Closed += (closedSender, closedArgs) => UIHelper.Instance.OnTerminalWindowActivated -= onTerminalWindowActivated;
				}

				smartpointCoreService.ShowWindow(false, false, window);

				// DontShowAgain is read from the view model right after ShowWindow, and a true
				// value is latched into avoidShowGlobalValues.
				if (((GlobalValuesViewModel)globalValuesView.DataContext).DontShowAgain)
				{
					 avoidShowGlobalValues = true;
				}						
			}
		}

		/// <summary>
		/// Returns null when the current PNR is not empty; the user has already been shown an error
		/// box in that case, so callers must handle null.
		/// </summary>
		public DynamicFormViewModel CreateBarViewModel(AccountActivity flowActivity)
		{
			if (!IsPnrEmpty(true))
			{
				return null;
			}

			// The activity name becomes the form's title argument.
			string activityType = flowActivity.Activity.ActivityName;

			var viewModel = new ProfileCreationFormViewModel(flowActivity, tenantService.GetCurrentTenantImage(), activityType);

			// Variables and snippets are populated first, so the later visibility, mandatory and
			// binding steps see the filled controls.
			autoPopulateManager.PopulateSessionVariables(viewModel);
			autoPopulateManager.PopulateWebServices(viewModel);
			autoPopulateManager.PopulateStringCodeSnippets(viewModel);
			autoPopulateManager.PopulateListCodeSnippets(viewModel);
			this.SetVisibilities(viewModel);
			manager.SetUpMandatories(viewModel);
			autoPopulateManager.SetUpBindings(viewModel);

			// The submit command creates the BAR only after validation passes. It then closes the
			// window through the shared close command and shows a success popup.
			viewModel.Buttons.Add(new ButtonViewModel()
			{
				Command = new RelayCommand(o =>
				{
					if (viewModel.ValidateForm())
					{
						try
						{
							this.clientFileManager.CreateBar(viewModel);
							SmartpointCommands.CloseWindow.Execute(null, null);
							terminalPopupAlertService.ShowPopup(string.Empty, Resources.BarCreatedWithSuccess, 5);
						}
						catch (ValidationException)
						{
							// A ValidationException raised by CreateBar is turned back into
							// visible form errors. The window stays open so the user can correct
							// them.
							viewModel.ValidateForm();
						}
					}
				}),
				Name = string.IsNullOrEmpty(flowActivity.SubmitButtonLabel) ? Resources.CreateBar_Button_Default_lbl : flowActivity.SubmitButtonLabel,
				ToolTip = Resources.CreateBar_Button_Tooltip,
				IsDefault = true
			});

			return viewModel;
		}

		/// <summary>
		/// Refuses to open when the booking file already has a PAR client-file association, and
		/// shows a message box instead.
		/// </summary>
		public void ShowParCreation(AccountActivity flowPar, string parentBarName, string parentBarPcc, bool isPnrCreation)
		{
			if (bookingFileService.CurrentBookingFile.ClientFileAssociations.LastOrDefault(c => c.FileType == ClientFileType.PAR) != null)
			{
				smartpointCoreService.ShowMessageBox(Resources.PAR_IsAlreadyInPNR, MessageBoxButton.OK);
				return;
			}

			ProfileCreationForm profileCreationForm = new ProfileCreationForm();		
			// The window title and the view model title both come from GetParCreationTitle, so
			// they match.
			profileCreationForm.DataContext = CreateParViewModel(flowPar, parentBarName, parentBarPcc, isPnrCreation);

			string title = GetParCreationTitle(parentBarName, isPnrCreation);
			smartpointCoreService.CreateAndShowWindow(profileCreationForm, title, parentBarName, true, smartpointCoreService.CurrentSmartpointWindow);
		}

		/// <summary>
		/// createPnr chooses which button is added. In PNR mode the client file name is hidden and
		/// the button is the default. In PAR mode the name is visible and the button is not the
		/// default.
		/// </summary>
		public DynamicFormViewModel CreateParViewModel(AccountActivity flowActivity, string parentBarName, string parentBarPcc, bool createPnr)
		{
			string title = GetParCreationTitle(parentBarName, createPnr);
			var viewModel = new ProfileCreationFormViewModel(flowActivity, tenantService.GetCurrentTenantImage(), title);

			autoPopulateManager.PopulateSessionVariables(viewModel);
			autoPopulateManager.PopulateWebServices(viewModel);
			autoPopulateManager.PopulateStringCodeSnippets(viewModel);
			autoPopulateManager.PopulateListCodeSnippets(viewModel);
			this.SetVisibilities(viewModel);
			manager.SetUpMandatories(viewModel);
			autoPopulateManager.SetUpBindings(viewModel);
			
			if(createPnr)
			{
				viewModel.ClientFileNameVisibility = Visibility.Collapsed;
				viewModel.Buttons.Add(new ButtonViewModel()
				{
					Command = new RelayCommand(o =>
					{
						if (viewModel.ValidateForm())
						{
							try
							{
								this.clientFileManager.CreatePnr(parentBarName, viewModel);
								// Closes the window whose name matches the view model's
								// ActivityName, rather than using the generic close command.
								this.CloseWindowByName(viewModel.ActivityName);
							}
							catch (ValidationException)
							{
								viewModel.ValidateForm();
							}
						}
					}),
					Name = string.IsNullOrEmpty(flowActivity.SubmitButtonLabel) ? Resources.CreatePnr_Button_Default_lbl : flowActivity.SubmitButtonLabel,
					ToolTip = Resources.CreatePnr_Button_Tooltip,
					IsDefault = true
				});
			}
			else
			{
				viewModel.ClientFileNameVisibility = Visibility.Visible;
				viewModel.Buttons.Add(new ButtonViewModel()
				{
					Command = new RelayCommand(o =>
					{
						if (viewModel.ValidateForm())
						{
							try
							{
								// A false result from CreatePar leaves the window open and shows
								// no popup.
								if(this.clientFileManager.CreatePar(parentBarName, parentBarPcc, viewModel))
								{
									this.CloseWindowByName(viewModel.ActivityName);
									terminalPopupAlertService.ShowPopup(string.Empty, Resources.ParCreatedWithSuccess, 5);
								}
							}
							catch (ValidationException)
							{
								viewModel.ValidateForm();
							}
						}
					}),
					Name = string.IsNullOrEmpty(flowActivity.SubmitButtonLabel) ? Resources.CreatePar_Button_Default_lbl : flowActivity.SubmitButtonLabel,
					ToolTip = Resources.CreatePar_Button_Tooltip
				});
			}
			
			return viewModel;
		}

		public void CreateQualityCheckViewModel(AccountActivity flowActivity, IFormActionManager formActionManager, string trigger)
		{
			// Passes this manager through so the quality check window can build forms with it.
			qualityCheckManager.ShowQualityCheckWindow(flowActivity, this, formActionManager, trigger); 		
		}

		/// <summary>
		/// Runs two collapse passes over the groups. A group with no controls satisfies All and is
		/// collapsed unless its type is AnyFieldDate.
		/// </summary>
		public void SetVisibilities(DynamicFormViewModel accountActivityViewModel)
		{
			// First pass collapses non-contextual, non-AnyFieldDate groups where no control is
			// Visible. For example, a group with one Hidden and one Collapsed control is collapsed
			// here.
			foreach (ControlsGroupViewModel groupViewModel in accountActivityViewModel.GroupViewModels.Where(g => g.Controls.All(c => c.Visibility != System.Windows.Visibility.Visible) && g.Group.Type != eGroupType.AnyFieldDate && !(g is ContextualControlsGroupViewModel)))
			{
				groupViewModel.GroupVisibilityViewModel.OverridenVisibility = Visibility.Collapsed;
			}

			// Second pass also covers contextual groups, but only collapses them when every
			// control is Collapsed. A contextual group with a Hidden control therefore stays
			// visible.
			foreach (ControlsGroupViewModel groupViewModel in accountActivityViewModel.GroupViewModels.Where(groupViewModel => groupViewModel.Group.Type != eGroupType.AnyFieldDate && groupViewModel.Controls.All(c => c.Visibility == Visibility.Collapsed)))
			{
				groupViewModel.GroupVisibilityViewModel.OverridenVisibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Returns null and writes a message to the terminal when the run-only-once mark is already
		/// present in the booking file.
		/// </summary>
		public DynamicFormViewModel CreateAddTobookingViewModel(AccountActivity flowActivity, IFormActionManager formActionManager)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
		
			if (ValidateRunOnlyOnceMarking(flowActivity.Activity))
			{
				var viewModel = new DynamicFormViewModel(flowActivity, tenantService.GetCurrentTenantImage(), flowActivity.Activity.ActivityName);

				autoPopulateManager.PopulateSessionVariables(viewModel);
				autoPopulateManager.PopulateWebServices(viewModel);
				autoPopulateManager.PopulateStringCodeSnippets(viewModel);
				autoPopulateManager.PopulateListCodeSnippets(viewModel);
				// Prepopulation from commands runs after the snippets and before visibility,
				// read-only and mandatory setup.
				autoPopulateManager.PrepopulateFormFromCommands(viewModel, flowActivity);
				

				this.SetVisibilities(viewModel);
				// Read-only flags are set before mandatories and bindings are configured.
				this.SetReadOnlyControls(viewModel);
				manager.SetUpMandatories(viewModel);				
				autoPopulateManager.SetUpBindings(viewModel);

				viewModel.Buttons.Add(new ButtonViewModel()
				{
					Command = this.ExecuteActionsCommand(flowActivity, formActionManager, viewModel),
					Name = string.IsNullOrEmpty(flowActivity.SubmitButtonLabel) ? Resources.Action_Submit : flowActivity.SubmitButtonLabel,
					ToolTip = Resources.Tooltip_ClickToSubmit,
					IsDefault = true
				});

				// Attached to the view model so the form has access to the same action manager the
				// submit command uses.
				viewModel.FormActionManager = formActionManager;
				// Elapsed time covers everything from the start of this method up to this point.
				loggingHandler.Log(LogLevel.Information, string.Format("PNR Assist: Total time creating viewmodel: {0}ms", sw.ElapsedMilliseconds));

				return viewModel;
			}

			smartpointCoreService.SetMessageInCurrentTerminal(Resources.RUN_ONLY_ONCE_MESSAGE);
			return null;
		}
	
		/// <summary>
		/// Locks controls whose IsActive is true inside ticket, form of payment and filed fare
		/// groups. Controls with a null or false IsActive stay editable.
		/// </summary>
		public void SetReadOnlyControls(DynamicFormViewModel viewModel)
		{
			//get only groups that have controls that are by default readonly.
			var LeadPaxTicketGroups = viewModel.GroupViewModels.Where(x => x is TicketGroupViewModel || x is FormOfPaymentGroupViewModel || x is FiledFareGroupViewModel);
			foreach (var grp in LeadPaxTicketGroups)
			{
				foreach (var ctrl in grp.Controls.Where(x => x.control.IsActive.HasValue && x.control.IsActive.Value))
				{
					ctrl.IsReadOnly = true;
				}
			}
		}

		/// <summary>
		/// The command validates the form first. For run-once activities it then sends the mark
		/// before the actions run, so the mark is sent even if the actions later raise a
		/// ValidationException.
		/// </summary>
		private RelayCommand ExecuteActionsCommand(AccountActivity flowActivity, IFormActionManager formActionManager, DynamicFormViewModel viewModel)
		{
			return new RelayCommand(o =>
			{
				if (viewModel.ValidateForm())
				{
					if (flowActivity.Activity.RunOnceNotePad)
					{
						this.SetRunOnlyOnceNP(flowActivity.Activity);
					}

					try
					{
						// The form is disabled while actions run. A ValidationException re-enables
						// the form after revalidation.
						viewModel.IsEnabled = false;
						formActionManager.ExecuteActions(viewModel, flowActivity);
						viewModel.IsEnabled = true;
					}
					catch (ValidationException)
					{
						viewModel.ValidateForm();
						viewModel.IsEnabled = true;
					}
				}
			});
		}

		private bool IsPnrEmpty(bool showErrorInMessageBox)
		{
			// A null bookingFileService counts as an empty PNR. Only a non-empty booking file
			// returns false and, optionally, shows the error box.
			if (this.bookingFileService != null && !this.bookingFileService.CurrentBookingFile.IsPnrEmpty())
			{
				if (showErrorInMessageBox)
				{
					smartpointCoreService.ShowMessageBox(Resources.Error_MustEndPnrBeforeCreateParBar, MessageBoxButton.OK);
				}

				return false;
			}

			return true;
		}

		private void CloseWindowByName(string windowName)
		{
			// Any failure, including a missing window by that name, is logged rather than thrown,
			// so submit handlers continue.
			try
			{
				this.smartpointCoreService.GetWindowByName(windowName).Close();
			}
			catch (Exception ex)
			{
				this.loggingHandler.Log(ex);
			}
		}

		/// <summary>
		/// Sends the mark as a terminal command. An empty mark, from an unsupported GDS or a
		/// missing element, only logs a warning.
		/// </summary>
		private void SetRunOnlyOnceNP(Activity activity)
		{
			if (activity.RunOnceNotePad)
			{
				string mark = this.BuildMark(activity);

				if (!string.IsNullOrEmpty(mark))
				{
					smartpointCoreService.SendCommandInCurrentTE(mark, true, true);
				}
				else
				{
					this.loggingHandler.Log(LogLevel.Warning, Resources.Run_only_once_message_missing);
				}
			}
		}

		/// <summary>
		/// Returns false when the booking file already has any entry matching the mark; this is
		/// what blocks a second run.
		/// </summary>
		private bool ValidateRunOnlyOnceMarking(Activity activity)
		{
			if (activity.RunOnceNotePad)
			{
				string mark = this.BuildMark(activity);
				var lines = bookingFileService.GetEntriesFromPattern(mark);
				if(lines.Any())
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Returns an empty string for a null activity, for a GDS other than Apollo or Galileo, or
		/// when that GDS's element is empty. For Apollo, an element "A" and message "B@C" give
		/// "AB¤C", since '@' is replaced with '¤'. Galileo marks are concatenated unchanged.
		/// </summary>
		private string BuildMark(Activity activity)
		{
			string mark = string.Empty;

			if (activity != null)
			{
				if (this.traveldataService.CurrentGds == TravelData.Gds.Apollo && !string.IsNullOrEmpty(activity.RunOnceNotePadMessageApoElement))
				{
					mark = (activity.RunOnceNotePadMessageApoElement + activity.RunOnceNotePadMessageApo).Replace("@", "¤");
				}
				else if (this.traveldataService.CurrentGds == TravelData.Gds.Galileo && !string.IsNullOrEmpty(activity.RunOnceNotePadMessageGalElement))
				{
					mark = activity.RunOnceNotePadMessageGalElement + activity.RunOnceNotePadMessageGal;
				}
			}

			return mark;
		}

		private MvvmHelper.ViewModels.ViewModelBase CreateGlobalValuesViewModel(Activity activity)
		{
			// Without a default flow activity there is no form, so null is returned and
			// ShowGlobalValues stops.
			AccountActivity accountActivity = this.activityService.GetDefaultFlowActivity(activity);
			
			if (accountActivity == null)
			{
				return null;
			}

			PnrBuilderSetting globalValuesOnEmulationSetting = tenantService.GetGlobalValuesOnEmulationSetting();
			// showOnEmulation stays false when the setting is missing. bool.TryParse also yields
			// false for values that are not "true" or "false", such as "yes".
			bool showOnEmulation = false;

			if (globalValuesOnEmulationSetting != null)
			{
				bool.TryParse(globalValuesOnEmulationSetting.Value, out showOnEmulation);
			}

			var viewModel = new GlobalValuesViewModel(accountActivity, tenantService.GetCurrentTenantImage(), Resources.Global_values.ToUpper(), showOnEmulation);

			autoPopulateManager.PopulateSessionVariables(viewModel);
			autoPopulateManager.PopulateWebServices(viewModel);
			autoPopulateManager.PopulateStringCodeSnippets(viewModel);
			autoPopulateManager.PopulateListCodeSnippets(viewModel);
			this.SetVisibilities(viewModel);
			manager.SetUpMandatories(viewModel);
			// Saved values are copied into controls after mandatories are set and before bindings,
			// so the bindings start from the saved values.
			this.PopulateGlobalValues(viewModel);
			autoPopulateManager.SetUpBindings(viewModel);

			viewModel.Buttons.Add(new ButtonViewModel()
			{
				Command = new RelayCommand(o =>
				{
					if (viewModel.ValidateForm())
					{
						try
						{
							this.SaveGlobalValues(viewModel);
							// The window closes only after SaveGlobalValues returns without a
							// ValidationException.
							SmartpointCommands.CloseWindow.Execute(null, null);
						}
						catch (ValidationException)
						{
							viewModel.ValidateForm();
						}
					}
				}),
				Name = Resources.GlobalValues_Save_Button_Label,
				IsDefault = true
			});

			return viewModel;
		}


		/// <summary>
		/// Keys are built as "%GLOBAL." + UniqueName + "%", so a control named Agent is stored as
		/// "%GLOBAL.Agent%". ToDictionary throws ArgumentException if two controls across groups
		/// share a UniqueName.
		/// </summary>
		private void SaveGlobalValues(DynamicFormViewModel viewModel)
		{
			var GlobalValues = viewModel.GroupViewModels.SelectMany(g => g.Controls).ToDictionary(controlViewModel => "%GLOBAL." + controlViewModel.UniqueName + "%", controlViewModel => controlViewModel.Value);
			this.globalValuesService.WriteToXml(GlobalValues);
			terminalPopupAlertService.ShowPopup(Resources.Global_values, Resources.SaveSuccess, 5);
		}

		private string GetParCreationTitle(string barName, bool isPnrCreation)
		{
			if(!isPnrCreation)
			{
				return string.Format(Resources.CreatePAR_Title, barName);
			}
			else
			{
				return string.Format(Resources.CreatePNR_Title, barName);
			}
		}

		private void PopulateGlobalValues(DynamicFormViewModel viewModel)
		{
			// Strips the "%GLOBAL." prefix and every "%" in the key, ignoring case, which reverses
			// the key format used by SaveGlobalValues. For example, "%GLOBAL.Agent%" becomes
			// "Agent". The unescaped '.' matches any character.
			Regex rgx = new Regex("(\\%GLOBAL.|\\%)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			foreach (var globalvalue in globalValuesService.GlobalValues)
			{
				var controlViewmodel = formVariablesManager.GetViewModelByUniqueName(viewModel, rgx.Replace(globalvalue.Key, string.Empty));

				// Stored keys that match no control on the form are skipped.
				if (controlViewmodel != null)
				{
					controlViewmodel.Value = globalvalue.Value;
				}
			}
		}

		/// <summary>
		/// Acts only when the window hosts a GlobalValuesView. It activates the window if needed
		/// and focuses the first TextBox found in its visual tree, doing nothing when there are
		/// none.
		/// </summary>
		private void FocusTextBox(object sender, EventArgs e, ISmartpointWindow window)
		{
			GlobalValuesView content;

			if ((content = window?.Content as GlobalValuesView) != null)
			{
				if (!window.IsActive)
				{
					window.Activate();
				}

				IEnumerable<TextBox> txtBoxes = content?.FindVisualChildren<TextBox>();
				if (txtBoxes != null && txtBoxes.Any())
				{
					txtBoxes.First().Focus();
				}
			}
		}
	}
}
