/*
 * Backs a WPF client-profile search window. The constructor builds a search control view model
 * whose callbacks come back here to search business files, preview the selected tree item, expand
 * a company into its personal files and move profiles into the current booking file. A move
 * collects the selected files, any parent BAR named in the business file and the files already on
 * the booking, and finds lines that share a PNR element prefix. The user picks winners in a modal
 * window, remove commands are queued and the remaining lines are moved. Previews cache lines in
 * two hashtables, and the latest service responses live in the shared cfr and pcfr fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Fenvato.ClientProfileViewer.Models;
using Fenvato.ClientProfileViewer.ViewModels;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Commands;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Models;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Views;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Logging;
using Fenvato.SmartpointPro.Utils.Proxies;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Person = Fenvato.ClientProfileViewer.Models.Person;

namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels
{
    /// <summary>
    /// Holds the caches, the names of the last selection and the last service responses; terminal
    /// and profile work goes through the injected services and UIHelper.
    /// </summary>
    internal class ClientProfileManagerViewModel : ViewModelBase
    {        
        /* The maximum number of client files to retrieve when listing the personal files of a business file. */
        private const int MaxClientFilesCount = 4000;
        /// <summary>
        /// Popup lifetime passed to ShowPopup for error alerts and the move success alert; the
        /// error-list popup in WriteLogErrorResponseAddClientFileLinesInPnr uses a literal 2
        /// instead.
        /// </summary>
        private const int DefaultPopupTimeOutSeconds = 5;

        private ReadOnlyCollection<ClientFileLine> selectedLines;
        private ReadOnlyCollection<ClientFileLine> selectedLinesPersonal;
        /// <summary>
        /// Running total of personal file names fetched for one company expansion;
        /// GetClientsFromBar resets it to zero, and ListAllClientFiles adds each page and stops
        /// paging once the total reaches MaxClientFilesCount.
        /// </summary>
        private int totalClientFilesCount;
        /// <summary>
        /// Placeholder company returned by SearchClientFile when the search finds no names;
        /// SelectedItemChanged checks for it, and for its resource name, before doing any lookup.
        /// </summary>
        private readonly Company defaultNotFoundCompany = new Company(Properties.Resource.No_client_files_found, null, null);
        private bool isClosingAutomatically;
        /// <summary>
        /// Raw ClientFileLine lists, keyed three ways: by business name; by business and personal
        /// name joined with "-" (PopulateOptionalLines); and by business, pcc and personal name
        /// (PreviewClientFile). AddAdditionalButtons reads the business-name entries.
        /// </summary>
        private Hashtable loadedClientFiles = new Hashtable();
        /// <summary>
        /// Converted preview lines (List&lt;LineClientFile&gt;), keyed by business name and pcc
        /// joined with "-", with "-" and the personal name appended for personal files;
        /// PreviewClientFile fills an entry only the first time it is needed.
        /// </summary>
        private Hashtable loadedProfiles = new Hashtable();
        private static List<string> overrideStringList;
        /// <summary>
        /// Backing field for ChildDataContext; the ProfileCreated handler reads this field when the
        /// event fires, so it refreshes whichever search control is current at that moment.
        /// </summary>
        private ClientProfileSearchControlViewModel childDataContext;
        private CommunicationFactory factoryUnique;
        private bool profileHasParentBar;
        private bool isBusyTreeView;
        /// <summary>
        /// Same instance as childDataContext after construction; MoveClientFile and
        /// GetClientsFromBar read this reference, so replacing ChildDataContext later leaves them
        /// pointing at the original search control.
        /// </summary>
        private ClientProfileSearchControlViewModel searchControlDataContext;
        /// <summary>
        /// Names of the last selected company and person, written by SelectedItemChanged and
        /// substituted into the third-party URL; the person name is written only when a Person is
        /// selected, so it keeps its previous value while a company is selected.
        /// </summary>
        private string selectedCompanyName = string.Empty;
        private string selectedPersonName = string.Empty;
        private ITraveldataService traveldataService;
        private ITenantService tenantService;
        private IClientProfileService clientProfileService;
        private IBookingFileService bookingFileService;
        private IClientFileService clientFileService;
        private IFlowService flowService;
        private ISmartpointCoreService smartpointCoreService;
        private IPnrEditionService pnrEditionService;
        private IActivityService activityService;
        /// <summary>
        /// Last business file response, overwritten by every RetrieveBusinessClientFiles call.
        /// </summary>
        private ClientFileResponse cfr;
        /// <summary>
        /// Last personal file response, overwritten by every RetrievePersonalClientFiles call;
        /// GetAllClientFiles calls that for the selected person and again for each associated
        /// personal file, so pcfr ends up holding the last one fetched.
        /// </summary>
        private ClientFileResponse pcfr;
        private List<FileLine> selectedFilesLines = new List<FileLine>();
        private List<FileLine> notSelectedFilesLines = new List<FileLine>();
        private List<ClientFileLine> listRemoved = new List<ClientFileLine>();

        /// <summary>
        /// Initializes a new instance of the ClientProfileManagerViewModel class with Dependency Injection.
        /// </summary>
        /// <param name="traveldataService">The implementation of the ITraveldataService interface.</param>
        /// <param name="tenantService">The implementation of the ITenantService interface.</param>
        /// <param name="clientProfileService">The implementation of the IClientProfileService interface.</param>
        /// <param name="bookingFileService">The implementation of the IBookingFileService interface.</param>
        /// <param name="clientFileService">The implementation of the IClientFileService interface.</param>
        /// <param name="flowService">The implementation of the IFlowService interface.</param>
        /// <param name="smartpointCoreService">The implementation of the ISmartpointCoreService interface.</param>
        /// <param name="pnrEditionService">The implementation of the IPnrEditionService interface.</param>
        /// <param name="activityService">The implementation of the IActivityService interface.</param>
        /// <param name="popupAlertService">The implementation of the ITerminalPopupAlertService interface.</param>
        /// <param name="loggingHandler">The implementation of the ILoggingHandler interface.</param>
        /// <param name="unusedTicketsProxy">The implementation of the IUnusedTicketsProxy interface.</param>
        public ClientProfileManagerViewModel(ITraveldataService traveldataService, ITenantService tenantService, IClientProfileService clientProfileService, IBookingFileService bookingFileService, IClientFileService clientFileService, IFlowService flowService, ISmartpointCoreService smartpointCoreService, IPnrEditionService pnrEditionService, IActivityService activityService, ITerminalPopupAlertService popupAlertService, ILoggingHandler loggingHandler , IUnusedTicketsProxy unusedTicketsProxy)
        {
            this.traveldataService = traveldataService;
            this.tenantService = tenantService;
            this.clientProfileService = clientProfileService;
            this.bookingFileService = bookingFileService;
            this.clientFileService = clientFileService;
            this.flowService = flowService;
            this.smartpointCoreService = smartpointCoreService;
            this.pnrEditionService = pnrEditionService;
            this.activityService = activityService;

            // The search control calls back into this class: ClientFileSearchFunc runs
            // SearchClientFile, TreeViewItemChangedFunc runs SelectedItemChanged and
            // PersonalFilesSearchFunc runs ExpandItem. The additional buttons start empty and are
            // rebuilt for each selected company by AddAdditionalButtons.
            searchControlDataContext = new ClientProfileSearchControlViewModel()
            {
                AdditionalButtonsList = new ObservableCollection<ClientProfileButton>(),
                IsOptionalsVisible = true,
                ClientFileSearchFunc = SearchClientFile,
                TreeViewItemChangedFunc = SelectedItemChanged,
                PersonalFilesSearchFunc = ExpandItem,
                MarVisibility = Visibility.Collapsed,
                BarSetIsSelected = true,
                SncfVisibility = Visibility.Collapsed
            };            
            // MoveClientFile is the command's action; it expects its argument to be a search
            // control view model, which is also what OpenPARPNRForm passes when it triggers a move
            // itself.
            searchControlDataContext.MoveClientProfileClick = new MoveProfileCommand(searchControlDataContext, MoveClientFile, NotFoundCompany);
            // Set through the property so the change notification is raised and both fields refer
            // to the same search control.
            ChildDataContext = searchControlDataContext;
            

            overrideStringList = new List<string>();

            TerminalPopupAlertService = popupAlertService;
            LoggingHandler = loggingHandler;
            UnusedTicketsProxy = unusedTicketsProxy;
            // Each profile created through the client file service makes the tree reload; the
            // lambda reads childDataContext when the event fires, not when it is subscribed.
            this.clientFileService.ProfileCreated += (sender, args) => { childDataContext.RefreshProfilesTree(); };
        }

        /// <summary>
        /// Gets or sets the ChildDataContext that is used in order to create the PDC.
        /// </summary>
        public ClientProfileSearchControlViewModel ChildDataContext
        {
            get 
            { 
                return this.childDataContext; 
            }

            set
            {
                this.childDataContext = value;
                this.OnPropertyChanged("ChildDataContext");
            }
        }

        /// <summary>
        /// Gets the loaded command.
        /// </summary>
        /// <value>
        /// The loaded command.
        /// </value>
        public ICommand LoadedCommand
        {
            get
            {
                // A new RelayCommand is built on each read; executing it fills the heading and the
                // logo through SearchWindowLoaded.
                return new RelayCommand((o) => this.SearchWindowLoaded());
            }
        }

        /// <summary>
        /// Gets or sets the LoadedProfiles
        /// </summary>
        public Hashtable LoadedProfiles
        {
            get
            {
                return this.loadedProfiles;
            }
            
            internal set
            {
                this.loadedProfiles = value;
            }
        }

        /// <summary>
        /// Gets or sets the loaded client files
        /// </summary>
        public Hashtable LoadedClientFiles
        {
            get
            {
                return this.loadedClientFiles;
            }

            internal set
            {
                this.loadedClientFiles = value;
            }
        }

        /// <summary>
        /// Gets or sets the IsClosingAutomatically
        /// </summary>
        public bool IsClosingAutomatically
        {
            get
            {
                return this.isClosingAutomatically;
            }

            set
            {
                // Notification is raised only when the value changes; MoveClientFile copies this
                // flag from the search control at the start of every move.
                if (this.isClosingAutomatically != value)
                {
                    this.isClosingAutomatically = value;
                    this.OnPropertyChanged("IsClosingAutomatically");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the treeview is busy.
        /// </summary>
        public bool IsBusyTreeView
        {
            get
            {
                return this.isBusyTreeView; 
            }

            set
            {
                this.isBusyTreeView = value;
                this.OnPropertyChanged("IsBusyTreeView");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tenant is was not null.
        /// </summary>
        public bool HaveTenant
        {
            // Asks the tenant service on every read; the result is not cached.
            get { return this.tenantService.GetCurrentTenant() != null; }
        }

        /// <summary>
        /// Gets Company to describe when there are not clientfiles.
        /// </summary>
        private Company NotFoundCompany
        {
            get { return this.defaultNotFoundCompany; }
        }

        private ITerminalPopupAlertService TerminalPopupAlertService { get; set; }
        private ILoggingHandler LoggingHandler { get; set; }

        private IUnusedTicketsProxy UnusedTicketsProxy { get; set; }

        /// <summary>
        /// Use the current flow to get the information of the AccountActivity that is needed to create PAR PNR
        /// </summary>
        /// <param name="lines">clients files lines</param>
        /// <returns>The AccountActivity</returns>
        private AccountActivity GetAccountActivity(IEnumerable<ClientFileLine> lines)
        {
            // Stays null, and null is returned, unless the flow of these lines allows PAR creation
            // or non-profile travellers; AddAdditionalButtons shows the PNR and PAR buttons only
            // when this returns non-null.
            AccountActivity accountActivity = null;
            CorporateAccount currentCorporateAccount = flowService.GetFlowFromClientFileLines(lines.ToList());

            // Both flags are nullable, so a null value counts the same as false here.
            if (currentCorporateAccount.AllowParCreation == true || currentCorporateAccount.AllowNonProfileTraveller == true)
            {
                string triggerComand;
                // The default activity is looked up by its trigger for the current GDS; the
                // trigger command returned through the out parameter is not used afterwards.
                Activity activityDefault = activityService.GetActivityByTrigger("#CPAR", traveldataService.CurrentGds, out triggerComand);
                try
                {
                    accountActivity = activityService.GetActivityByFlow(activityDefault, currentCorporateAccount);
                }
                catch (InvalidOperationException ex)
                {
                    // A duplicate match surfaces as InvalidOperationException. It is logged and
                    // shown, accountActivity stays null, and the default-activity fallback below
                    // can still supply one.
                    LoggingHandler.Log(ex);
                    this.TerminalPopupAlertService.ShowPopup("ERROR", "A DUPLICATED ACCOUNT ACTIVITY HAS BEEN FOUND. PLEASE CONTACT WITH SUPPORT.", DefaultPopupTimeOutSeconds);
                }

                // The fallback applies only when the flow opts in with UseDefaultNonConfigItem;
                // otherwise null means there is no configured activity.
                if (accountActivity == null && currentCorporateAccount.UseDefaultNonConfigItem == true)
                {
                    accountActivity = activityService.GetDefaultFlowActivity(activityDefault);
                }
            }
            
            return accountActivity;
        }

        /// <summary>
        /// The names found land in company.PersonCollection through GetClientsFromBar, called with
        /// flagBothSearched set; the method itself returns null.
        /// </summary>
        private IEnumerable<object> ExpandItem(Company company, string personName)
        {            
            GetClientsFromBar(personName, true, company.Name, company);
            return null;
        }

        /// <summary>
        /// Returns the factory from the current terminal
        /// </summary>        
        /// <returns>Communication factory</returns>
        private CommunicationFactory GetFactory()
        {
            // Read from the current terminal control on every call, so it follows whichever
            // terminal is active.
            return UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
        }

        /// <summary>
        /// Converts a lis of TravelData Client File Line intro a list of Profile Viewer File Lines
        /// </summary>
        /// <param name="lines">The lines to convert</param>
        /// <returns>The converted lines</returns>
        private List<LineClientFile> ConvertClientFileLines(ReadOnlyCollection<ClientFileLine> lines)
        {
            // IsOptional is true for every indicator except Active, so Optional and Passive lines
            // both appear as optional; the line text is copied unchanged.
            return lines.Select(line => new LineClientFile { IsOptional = ClientFileMoveIndicator.Active != line.MoveIndicator, Line = line.Text }).ToList();
        }

        /// <summary>
        /// Method that is executed on the MoveClientProfileCommand
        /// </summary>
        /// <param name="selectedItem">Selected item to move</param>
        /// <returns>true of false depending of the success of the operation</returns>
        private bool MoveClientFile(object selectedItem)
        {
            // Steps run in a fixed order: collect files, find conflicts, split off false
            // conflicts, ask the user about the real ones, send remove commands, filter optional
            // lines, move, then queue follow-up commands. Both returns hide the busy indicator
            // again.
            CommonHelper.Instance.ShowBusy("Moving client file");

            object selectdTreeItem = null;
            if (selectedItem != null)
            {
                // The argument must be a ClientProfileSearchControlViewModel, whose
                // SelectedTreeItem decides what is moved; a null argument leaves the names and the
                // pcc empty.
                selectdTreeItem = ((ClientProfileSearchControlViewModel)selectedItem).SelectedTreeItem;
            }

            string businessFile = string.Empty;
            string personalFile = string.Empty;
            this.IsClosingAutomatically = this.searchControlDataContext.IsClosingAutomatically;
            string pcc = string.Empty;

            if (selectdTreeItem != null)
            {
                // A Company moves its business file. Any other item is cast to Person, which moves
                // that personal file together with its company, whose name serves as the business
                // file.
                if (selectdTreeItem is Company)
                {
                    Company company = (Company)selectdTreeItem;
                    businessFile = company.Name;
                    pcc = company.AditionalInfo;
                }
                else
                {
                    Person person = (Person)selectdTreeItem;
                    personalFile = person.Name;
                    businessFile = person.Company;
                    pcc = person.AditionalInfo;
                }
            }

            this.factoryUnique = this.GetFactory();
            // After the reversal inside GetAllClientFiles, the order is: associated booking files,
            // then the parent BAR, the selected business file and the selected personal file.
            List<CustomClientFile> allClientFiles = this.GetAllClientFiles(pcc, businessFile, personalFile);
            // Conflicts are found only against the business-only file named businessFile; with no
            // such file the list is empty and the window is skipped.
            List<Conflict> allConflicts = GetConflicts(allClientFiles, businessFile);
            // ExcludeFalseConflicts removes the entries it returns from allConflicts in place, so
            // from here on allConflicts holds only the conflicts the user has to resolve.
            List<Conflict> falseConflicts = ExcludeFalseConflicts(allConflicts, allClientFiles);

            // Remove commands are collected with the booking entry number they target, and are
            // sent together once every conflict has been decided.
            List<KeyValuePair<int, string>> commandsToRempve = new List<KeyValuePair<int, string>>();
            if (allConflicts.Any())
            {
                ConflictSelectorViewModel conflictSelector = CreateConflictSelectorViewModel(allConflicts);
                bool isAccepted = false;
                // The accept button sets isAccepted and closes the window; closing the window any
                // other way leaves isAccepted false.
                conflictSelector.AcceptConflictResolutionClick = new RelayCommand((o) =>
                {
                    isAccepted = true;
                    this.smartpointCoreService.CloseWindowByWindowID("ConflictsManagerWindow");
                });
                ConflictSelectorView conflictSelectorView = new ConflictSelectorView { DataContext = conflictSelector };

                this.smartpointCoreService.CreateAndShowWindow(conflictSelectorView, "ConflictsManagerWindow", Properties.Resource.ConflictsManagerWindow, true, this.smartpointCoreService.CurrentSmartpointWindow, ResizeMode.NoResize, false, false);
                // isAccepted is read as soon as CreateAndShowWindow returns, so the move goes on
                // only if the accept command ran while the window was shown. Otherwise nothing has
                // been sent yet and the method returns.
                if (!isAccepted)
                {
                    CommonHelper.Instance.HideBusy();
                    return false;
                }

                this.RemoveConflics(conflictSelector.ConflictViewModels, allClientFiles, commandsToRempve);
            }

            // False conflicts are settled without asking, even when there is no real conflict.
            RemoveFalseConflics(falseConflicts, allClientFiles, commandsToRempve);
            // Sent only after both conflict passes have queued their commands.
            this.SendRemoveCommands(commandsToRempve);

            // Optional filtering runs before the move, so lines the user unchecked in the grid are
            // removed from LinesToMove first.
            this.HandleOptionals(allClientFiles);
            this.MoveClientFiles(allClientFiles);
            this.AdditionalInformationAfterMove();
            CommonHelper.Instance.HideBusy();

            return false;
        }

        private void SendRemoveCommands(List<KeyValuePair<int, string>> commandsToRempve)
        {
            // Commands go out from the highest entry number down: for keys 3, 7 and 5 the order is
            // 7, 5, 3. Equal keys keep the order in which they were added.
            foreach (var removeCommand in commandsToRempve.OrderByDescending(k => k.Key).Select(k => k.Value))
            {
                this.traveldataService.SendTerminalCommand(removeCommand);
            }
        }

        private void RemoveFalseConflics(List<Conflict> falseConflicts, List<CustomClientFile> allClientFiles, List<KeyValuePair<int, string>> commandsToRempve)
        {
            // Builds one view model per conflict type without showing any window, then picks a
            // winner in each group automatically.
            var falseConflictSelector = CreateConflictSelectorViewModel(falseConflicts);
            var falseConflictModels = falseConflictSelector.ConflictViewModels;
            falseConflictModels.ForEach(c =>
            {
                // OrderBy on IsMoved puts false first, so the winner is the first line from a file
                // not yet on the booking, or the first line overall when every file in the group
                // is already moved.
                c.SelectedConflict = c.Conflicts.OrderBy(sc => sc.IsMoved).First();
            });

            RemoveConflics(falseConflictModels, allClientFiles, commandsToRempve);
        }

        private List<Conflict> ExcludeFalseConflicts(List<Conflict> conflicts, List<CustomClientFile> allClientFiles)
        {
            List<Conflict> falseConflictsList = new List<Conflict>();
            // Groups conflicts by exact, case-sensitive line text and keeps only texts that occur
            // more than once.
            var falseOnFalse = conflicts.GroupBy(c => c.Value.Text).Where(g => g.Count() > 1);
            foreach (var conflictGroup in falseOnFalse)
            {
                // A text group is a false conflict only when it covers every conflict of its type,
                // that is, when all colliding lines of that type are identical. Example: two lines
                // reading "AB" of one type form a false conflict; add a line "AC" of the same type
                // and the group holds 2 of 3, so the type stays a real conflict.
                if (conflictGroup.Count() >=
                    conflicts.Count(c => c.ConflictType == conflictGroup.First().ConflictType))
                {
                    falseConflictsList.AddRange(conflictGroup);

                    // ToList copies the group before its members are removed from conflicts.
                    foreach (var conflict in conflictGroup.ToList())
                    {
                        conflicts.Remove(conflict);
                    }
                }
            }

            return falseConflictsList;
        }

        private void HandleOptionals(List<CustomClientFile> allClientFiles)
        {
            // Only files not yet on the booking are filtered; files already moved keep all their
            // lines.
            foreach (var customClientFile in allClientFiles.Where(c => !c.IsMoved))
            {
                // Grid entries the user left unchecked (Move false) supply the texts to drop; this
                // list is the same for every file.
                List<string> optionalToRemove = this.ChildDataContext.OptionalClientFiles.Where(c => !c.Move).Select(c => c.Content).ToList();
                // A line survives if its text matches no unchecked entry (compared
                // case-insensitively), or if its indicator is Active. Matching is by text alone,
                // so an entry's FileName does not limit which file loses the line.
                customClientFile.LinesToMove = customClientFile.LinesToMove
                    .Where(c => optionalToRemove.All(o => !o.Equals(c.Text, StringComparison.InvariantCultureIgnoreCase)) ||
                       ((int)ClientFileMoveIndicator.Active).Equals((int)c.MoveIndicator)).ToList();
            }
        }

        private bool MoveClientFiles(List<CustomClientFile> allClientFiles)
        {            
            string messageText = string.Empty;
            // Files flagged IsMoved are already associated with the booking and are skipped.
            foreach (CustomClientFile customClientFile in allClientFiles.Where(cf => !cf.IsMoved))
            {
                // A business file has no personal title; the resulting empty string selects the
                // BAR error text below.
                string personalFile = customClientFile.OriginalClientFile.PersonalTitle.EmptyIfNull();
                string businessFile = customClientFile.OriginalClientFile.BusinessTitle;
                // Passive lines are never sent; Active lines and the Optional lines left by
                // HandleOptionals are moved by line number.
                int[] lineNumbers = customClientFile.LinesToMove.Where(l => (int)ClientFileMoveIndicator.Passive != (int)l.MoveIndicator).Select(l => l.LineNumber).ToArray();
                string pcc = customClientFile.Pcc;
                ClientFileResponse cfrMove = this.clientFileService.MoveClientFileLinesToBookingFile(pcc, businessFile, personalFile, lineNumbers);
                // Only the first error of each failed file goes into the message, and the loop
                // carries on with the next file.
                if (cfrMove.Errors.Any())
                {
                    if (string.IsNullOrEmpty(personalFile))
                    {
                        messageText += string.Format(Properties.Resource.ErrorMovingBAR, businessFile, cfrMove.Errors.First(), Environment.NewLine);
                    }
                    else
                    {
                        messageText += string.Format(Properties.Resource.ErrorMovingPAR, personalFile, cfrMove.Errors.First(), Environment.NewLine);
                    }                    
                }
            }

            // One message box lists all failures and the success popup is skipped; the success
            // popup appears only when no file reported an error.
            if (!string.IsNullOrEmpty(messageText))
            {
                this.smartpointCoreService.ShowMessageBox(messageText, MessageBoxButton.OK);
                return false;
            }

            this.TerminalPopupAlertService.ShowPopup(Properties.Resource.Client_profile_move_window, Properties.Resource.Action_MoveClientFileSuccess, DefaultPopupTimeOutSeconds);
            return true;
        }

        private void RemoveConflics(List<ConflictViewModel> conflictViewModels, List<CustomClientFile> allClientFiles, List<KeyValuePair<int, string>> commandsToRemove)
        {
            // One winner per conflict type; a winner can be null, which is why the filter further
            // down checks for null.
            List<Conflict> allSelectedConflits = conflictViewModels.Select(c => c.SelectedConflict).ToList();
            // Losers are all conflicts of the listed types that are not winners.
            List<Conflict> allNotSelectedConflits = conflictViewModels.SelectMany(c => c.Conflicts).Except(allSelectedConflits).ToList();

            foreach (var customClientFile in allClientFiles)
            {
                // Losers are matched to their file by comparing ClientFile with ==.
                List<Conflict> currentCfConflicts = allNotSelectedConflits.Where(c => c.ClientFile == customClientFile.OriginalClientFile).ToList();
                // Losers from a file already on the booking are already in the PNR, so remove
                // commands are queued for them and that file's winners are re-entered if missing.
                // Losers from other files are simply left out of LinesToMove.
                if (customClientFile.IsMoved)
                {
                    DeleteClientFileLineInBooking(currentCfConflicts, commandsToRemove);
                    var needToEnsure = allSelectedConflits.Where(c => c != null && c.ClientFile != null && c.ClientFile == customClientFile.OriginalClientFile).ToList();
                    this.EnsureClientFileLineInPnr(needToEnsure);
                }
                else
                {
                    // Except compares ClientFileLine values with their default equality and also
                    // drops duplicate lines from LinesToMove.
                    customClientFile.LinesToMove = customClientFile.LinesToMove.Except(currentCfConflicts.Select(c => c.Value)).ToList();
                }
            }
        }

        private void EnsureClientFileLineInPnr(List<Conflict> conflictsToCheck)
        {
            foreach (var conflictToCheck in conflictsToCheck)
            {
                // The line text is searched for among the booking entries; it is sent as a
                // terminal command only when nothing matches.
                var entries = this.bookingFileService.GetEntriesFromPattern(conflictToCheck.Value.Text);
                if (!entries.Any())
                {
                    // With Gds.Apollo, AtSymbol is swapped for PillowSymbol before sending; other
                    // GDS values send the text unchanged.
                    string commandToEnqueue = this.traveldataService.CurrentGds == Gds.Apollo ? conflictToCheck.Value.Text.Replace(ClientProfileManagerViewModelConstants.AtSymbol, ClientProfileManagerViewModelConstants.PillowSymbol) : conflictToCheck.Value.Text;
                    this.traveldataService.SendTerminalCommand(commandToEnqueue);
                }
            }
        }

        private string ReplaceCommandsPrefixesForApoloHost(string originalCommand)
        {
            // A null command yields null because of the null-conditional call. Example: "A@B'C_D"
            // becomes "A¤B*27C*5FD".
            return originalCommand?.Replace(ClientProfileManagerViewModelConstants.AtSymbol, ClientProfileManagerViewModelConstants.PillowSymbol)
                            .Replace("'", "*27")
                            .Replace("_", "*5F");
        }

        private void DeleteClientFileLineInBooking(List<Conflict> currentCfConflicts, List<KeyValuePair<int, string>> commandsToRemove)
        {
            // Each losing line is rewritten this way first, and the rewritten text serves both as
            // the search pattern and as the input for building the remove command.
            foreach (var cfConflict in currentCfConflicts.Select(c => c.Value.Text))
            {
                string cfConflictNormalized = ReplaceCommandsPrefixesForApoloHost(cfConflict);
                var entriesNumberAndTextDictionary = this.bookingFileService.GetEntriesFromPattern(cfConflictNormalized);
                string removeRemarksCommand = this.pnrEditionService.GetRemoveRemarksCommand(cfConflictNormalized, this.bookingFileService.CurrentBookingFile);

                // A line for which no remove command can be built is skipped.
                if (!string.IsNullOrEmpty(removeRemarksCommand))
                {
                    // The entry number only decides the send order. It defaults to 1 when the
                    // pattern matches no entry; otherwise it is the key of the first match.
                    int entryNumber = 1;
                    if (entriesNumberAndTextDictionary.Any())
                    {
                        entryNumber = entriesNumberAndTextDictionary.First().Key;
                    }

                    commandsToRemove.Add(new KeyValuePair<int, string>(entryNumber, removeRemarksCommand));
                }
            }
        }        

        private ConflictSelectorViewModel CreateConflictSelectorViewModel(List<Conflict> conflicts)
        {
            List<ConflictViewModel> conflictViewModels = new List<ConflictViewModel>();
            // One ConflictViewModel per ConflictType, in order of first appearance; an empty list
            // gives a selector with no view models.
            foreach (var conflictGroup in conflicts.GroupBy(c => c.ConflictType))
            {
                ConflictViewModel conflictViewModel = new ConflictViewModel();
                conflictViewModel.Conflicts = conflictGroup.ToList();
                conflictViewModels.Add(conflictViewModel);
            }

            return new ConflictSelectorViewModel(conflictViewModels);
        }

        private List<Conflict> GetConflicts(List<CustomClientFile> allClientFiles, string businessFile)
        {
            List<Conflict> conflictsList = new List<Conflict>();
            // The reference file is the first business-only file whose title equals businessFile,
            // ignoring case. Because of the reversal, an already-associated copy of the selected
            // business file is found before the freshly retrieved one.
            CustomClientFile mergeCustomClientFile = allClientFiles.FirstOrDefault(c => !string.IsNullOrEmpty(c.OriginalClientFile.BusinessTitle) && string.IsNullOrEmpty(c.OriginalClientFile.PersonalTitle) && c.OriginalClientFile.BusinessTitle.Equals(businessFile, StringComparison.CurrentCultureIgnoreCase));
            if (mergeCustomClientFile != null)
            {            
                CorporateAccount currentCorporateAccount;
                // Flow choice: when lines are present, the flow derived from them is used,
                // replaced by CurrentFlow when it is null or equals the default flow; when there
                // are no lines, the default flow is used.
                CorporateAccount defaultCorporateAccount = this.flowService.GetDefaultFlow();

                if (mergeCustomClientFile.OriginalClientFile.Lines != null)
                {
                    currentCorporateAccount = this.flowService.GetFlowFromClientFileLines(mergeCustomClientFile.OriginalClientFile.Lines.ToList());
                    if (currentCorporateAccount == null || currentCorporateAccount == defaultCorporateAccount)
                    {                        
                        //Try to get current flow from the client file from top of the profiles - #MARX comes like this.
                        currentCorporateAccount = this.flowService.CurrentFlow;
                    }
                }
                else
                {
                    currentCorporateAccount = defaultCorporateAccount;
                }

                
                // The flow supplies the element prefixes that may not appear twice; the hardcoded
                // patterns are appended after them.
                List<ProfileMoveElement> conflicts = this.flowService.GetClientFileOverwrites(currentCorporateAccount);

                //Adding hardcoded default conflicts
                this.AddDefaultConflictOverrides(conflicts);

                List<Conflict> allConflits = new List<Conflict>();
                foreach (var customClientFile in allClientFiles)
                {
                    ClientFile clientFile = customClientFile.OriginalClientFile;
                    // Every file is scanned, moved or not; empty lines and Passive lines never
                    // count toward a conflict.
                    foreach (var line in clientFile.Lines.Where(x => !string.IsNullOrEmpty(x.Text) && x.MoveIndicator != ClientFileMoveIndicator.Passive))
                    {
                        // The first pattern that prefixes the line wins, so flow patterns take
                        // precedence over the hardcoded ones appended after them.
                        ProfileMoveElement cf = conflicts.FirstOrDefault(c => line.Text.StartsWith(c.PNRElement));
                        if (cf != null)
                        {
                            allConflits.Add(new Conflict
                            {
                                ClientFile = clientFile,
                                Value = line,
                                ConflictType = cf,
                                IsMoved = customClientFile.IsMoved
                            });
                        }
                    }
                }
            
                // A type with a single matching line is not a conflict; only types with two or
                // more lines are returned, with all their lines. Example: a BAR line and a PAR
                // line starting with the same pattern give two conflicts of one type.
                conflictsList = allConflits.GroupBy(c => c.ConflictType).Where(g => g.Count() > 1).SelectMany(g => g).ToList();
            }

            return conflictsList;
        }

        private void AddDefaultConflictOverrides(List<ProfileMoveElement> conflictPatterns)
        {
            // Gds.Apollo gets the colon and hyphen forms and every other GDS value gets the dot
            // forms, five patterns either way. Each pattern is a new object, so each forms its own
            // conflict type.
            if (this.traveldataService.CurrentGds == Gds.Apollo)
            {
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.TcolonT });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.Rcolon });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.FHyphen });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.WHyphen });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.DHyphen });
            }
            else
            {
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.TdotT });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.Rdot });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.FHyphenDot });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.Wdot });
                conflictPatterns.Add(new ProfileMoveElement() { PNRElement = ClientProfileManagerViewModelConstants.Ddot });
            }
        }

        private List<CustomClientFile> GetAllClientFiles(string pcc, string businessFile, string personalFile)
        {
            List<CustomClientFile> allClientFiles = new List<CustomClientFile>();

            // The personal file is fetched only when a person was selected; if the fetch reports
            // errors, they are shown and the file is left out.
            if (!string.IsNullOrEmpty(personalFile))
            {
                this.RetrievePersonalClientFiles(pcc, businessFile, personalFile);

                if (this.pcfr.Errors != null && this.pcfr.Errors.Any())
                {
                    this.WriteLogErrorResponseAddClientFileLinesInPnr(this.pcfr);
                }
                else
                {
                    allClientFiles.Add(new CustomClientFile(this.pcfr.PersonalFile, pcc));
                }
            }

            // The business response is retrieved for the selected company on every move.
            this.RetrieveBusinessClientFiles(pcc, businessFile);

            // A failed business retrieval also skips the parent BAR lookup, since the parent name
            // is read from the business file's lines.
            if (this.cfr.Errors != null && this.cfr.Errors.Any())
            {
                this.WriteLogErrorResponseAddClientFileLinesInPnr(this.cfr);
            }
            else
            {
                allClientFiles.Add(new CustomClientFile(this.cfr.BusinessFile, pcc));
                string parentBarPcc;
                string parentBarName;
                this.FindInParMarkingParentBarName(out parentBarPcc, out parentBarName, this.cfr);

                // The parent name and its pcc must both be non-empty.
                if (!string.IsNullOrEmpty(parentBarName) && !string.IsNullOrEmpty(parentBarPcc))
                {
                    // Called on the service directly, so cfr keeps the selected business response.
                    ClientFileResponse cfrData = this.clientFileService.RetrieveBusinessClientFiles(parentBarPcc, parentBarName);

                    // The parent BAR is added when Errors is null or an empty collection.
                    if (cfrData.Errors == null || !cfrData.Errors.Any())
                    {
                        // A successful response without a business file means the parent was not
                        // found; the user is told and the move continues without it.
                        if (cfrData.BusinessFile != null)
                        {
                            allClientFiles.Add(new CustomClientFile(cfrData.BusinessFile, parentBarPcc));
                        }
                        else
                        {
                            this.smartpointCoreService.ShowMessageBox(string.Format("The parent BAR '{0}' does not exist.", parentBarName.Trim()), MessageBoxButton.OK);
                        }
                    }
                    else
                    {
                        this.WriteLogErrorResponseAddClientFileLinesInPnr(cfrData);
                    }
                }
            }

            // Files already associated with the booking are added with IsMoved set, so they take
            // part in conflict detection but are not moved again.
            if (this.bookingFileService.CurrentBookingFile != null && this.bookingFileService.CurrentBookingFile.ClientFileAssociations != null)
            {
                foreach (ClientFileAssociation item in this.bookingFileService.CurrentBookingFile.ClientFileAssociations)
                {                    
                    // Associations of any type other than Business are retrieved as personal
                    // files, which overwrites pcfr.
                    if (item.FileType == ClientFileType.Business)
                    {
                        ClientFileResponse cfrExisting =
                            this.clientFileService.RetrieveBusinessClientFiles(item.AgencyTitle, item.BusinessTitle);
                        if ((cfrExisting.Errors != null) && (cfrExisting.Errors.Any()))
                        {
                            this.WriteLogErrorResponseAddClientFileLinesInPnr(cfrExisting);
                        }
                        else
                        {
                            allClientFiles.Add(new CustomClientFile(cfrExisting.BusinessFile, item.AgencyTitle) { IsMoved = true });
                        }
                    }
                    else
                    {
                        this.RetrievePersonalClientFiles(item.AgencyTitle, item.BusinessTitle, item.PersonalTitle);
                        if ((this.pcfr.Errors != null) && (this.pcfr.Errors.Any()))
                        {
                            this.WriteLogErrorResponseAddClientFileLinesInPnr(this.pcfr);
                        }
                        else
                        {
                            allClientFiles.Add(new CustomClientFile(this.pcfr.PersonalFile, item.AgencyTitle) { IsMoved = true });
                        }                        
                    }
                }
            }

            // Example: personal P, business B, parent X and associations A1 then A2 are collected
            // as P, B, X, A1, A2 and returned as A2, A1, X, B, P.
            allClientFiles.Reverse();
            return allClientFiles;
        }

        private void WriteLogErrorResponseAddClientFileLinesInPnr(ClientFileResponse response)
        {
            // Does nothing for an empty error list; every caller checks Errors for null before
            // calling.
            if (response.Errors.Any())
            {
                var message = new StringBuilder();

                // Each error is formatted with a newline through the PARFileToBookingError
                // resource, and all of them go into a single popup.
                foreach (string error in response.Errors)
                {
                    message.AppendFormat(Properties.Resource.PARFileToBookingError, Environment.NewLine, error.ToString());
                }

                this.TerminalPopupAlertService.ShowPopup(string.Empty, message.ToString(), 2);
            }
        }

        private void HandleDotCommands()
        {
            // Runs only when the GDS is not Gds.Apollo and a booking file is loaded.
            if(traveldataService.CurrentGds != Gds.Apollo)
            {
                if (bookingFileService.CurrentBookingFile != null)
                {
                    BookingFile currentBookingFile = bookingFileService.CurrentBookingFile;
                    // Only remarks containing both the escaped greater-than and the tilde are
                    // re-sent; ToList takes a snapshot before sending.
                    foreach (BookingFileRemark remark in currentBookingFile.InvoiceRemarks.Where(s => s.Text.Contains(ClientProfileManagerViewModelConstants.GreaterHTML)
                        && s.Text.Contains(ClientProfileManagerViewModelConstants.TildaSign)).ToList())
                    {
                        // Example: invoice remark 4 with category "X" and text "A&gt;B~C" becomes
                        // "DI.4@X-A>B·C".
                        string response =
                            $"{ClientProfileManagerViewModelConstants.DIdot}{remark.Number}{ClientProfileManagerViewModelConstants.AtSymbol}{remark.Category}{ClientProfileManagerViewModelConstants.Hyphen}{remark.Text.Replace(ClientProfileManagerViewModelConstants.GreaterHTML, ClientProfileManagerViewModelConstants.GreaterSign).Replace(ClientProfileManagerViewModelConstants.TildaSign, ClientProfileManagerViewModelConstants.dot)}";
                        this.smartpointCoreService.SendCommandInCurrentTE(response, true, true);
                    }

                    foreach (BookingFileRemark remark in currentBookingFile.Remarks.Where(s => s.Text.Contains(ClientProfileManagerViewModelConstants.GreaterHTML)
                        && s.Text.Contains(ClientProfileManagerViewModelConstants.TildaSign)).ToList())
                    {
                        // Stars are removed from the category, and a single star then separates it
                        // from the text. Example: remark 2 with category "*G" and text "A~B"
                        // becomes "NP.2@G*A·B".
                        string response =
                            $"{ClientProfileManagerViewModelConstants.NPdot}{remark.Number}{ClientProfileManagerViewModelConstants.AtSymbol}{remark.Category.Replace(ClientProfileManagerViewModelConstants.StarSymbol, string.Empty)}{ClientProfileManagerViewModelConstants.StarSymbol}{remark.Text.Replace(ClientProfileManagerViewModelConstants.GreaterHTML, ClientProfileManagerViewModelConstants.GreaterSign).Replace(ClientProfileManagerViewModelConstants.TildaSign, ClientProfileManagerViewModelConstants.dot)}";
                        this.smartpointCoreService.SendCommandInCurrentTE(response, true, true);
                    }
                }
            }
        }
            
        private void PopulateGridSource(string fileName, List<ClientFileLine> lines)
        {
            // A line is added only if the grid has no entry with the same line number and the same
            // file name (ignoring case), so selecting an item again does not duplicate rows.
            foreach (var line in lines)
            {
                if (!ChildDataContext.OptionalClientFiles.Any(c => line.LineNumber == c.LineNumber && fileName.Equals(c.FileName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    ChildDataContext.OptionalClientFiles.Add(new GridClientFileLine { FileName = fileName, Content = line.Text, LineNumber = line.LineNumber });
                }
            }
        }

        private void PopulateOptionalLines(string pcc, string businessFile, string personalFile)
        {
            // Entries belonging to neither the current business name nor the personal name are
            // removed first. Personal entries are stored under "business-personal", which matches
            // neither name, so they are removed here and added back below when a person is
            // selected.
            var uselessOptions = ChildDataContext.OptionalClientFiles.Where(c => !c.FileName.Equals(businessFile, StringComparison.InvariantCultureIgnoreCase) && !c.FileName.Equals(personalFile, StringComparison.InvariantCultureIgnoreCase)).ToList();
            uselessOptions.ForEach(p => ChildDataContext.OptionalClientFiles.Remove(p));
            this.GetFactory();
            // The business file is fetched only when no lines are cached under its name; the fetch
            // replaces cfr.
            if (this.LoadedClientFiles[businessFile] == null)
            {
                this.RetrieveBusinessClientFiles(pcc, businessFile);
            }

            // For a business-only selection, only the business file's optional lines reach the
            // grid.
            if (personalFile.Equals(string.Empty))
            {
                if (this.LoadedClientFiles[businessFile] == null)
                {
                    // With nothing cached and no business response at all, the grid stays as
                    // trimmed above.
                    if (this.cfr == null)
                    {
                        return;
                    }

                    if (this.cfr.BusinessFile != null)
                    {
                        this.LoadedClientFiles[businessFile] = this.cfr.BusinessFile.Lines.ToList();
                    }
                }

                if (this.LoadedClientFiles[businessFile] != null)
                {
                    // Only lines marked Optional become grid rows.
                    List<ClientFileLine> lines = ((List<ClientFileLine>)this.LoadedClientFiles[businessFile]).Where(s => s.MoveIndicator == ClientFileMoveIndicator.Optional).ToList();
                    this.PopulateGridSource(businessFile, lines);
                }
            }
            else
            {
                // For a personal selection, the business file's optional lines are loaded as
                // above, then the personal file's under the combined key.
                if (this.LoadedClientFiles[businessFile] == null)
                {
                    if (this.cfr == null)
                    {
                        return;
                    }

                    if (this.cfr.BusinessFile != null)
                    {
                        this.LoadedClientFiles[businessFile] = this.cfr.BusinessFile.Lines.ToList();
                    }
                }

                if (this.LoadedClientFiles[businessFile] != null)
                {
                    List<ClientFileLine> lines = ((List<ClientFileLine>)this.LoadedClientFiles[businessFile]).Where(s => s.MoveIndicator == ClientFileMoveIndicator.Optional).ToList();
                    this.PopulateGridSource(businessFile, lines);
                }

                if (this.LoadedClientFiles[businessFile + "-" + personalFile] == null)
                {
                    // The personal file is fetched here only when no personal response exists yet;
                    // otherwise the pcfr left by the last retrieval is used.
                    if (this.pcfr == null)
                    {
                        this.RetrievePersonalClientFiles(pcc, businessFile, personalFile);
                    }

                    if (this.pcfr.PersonalFile != null)
                    {
                        this.LoadedClientFiles[businessFile + "-" + personalFile] = this.pcfr.PersonalFile.Lines.ToList();
                    }
                }

                if (this.LoadedClientFiles[businessFile + "-" + personalFile] != null)
                {
                    List<ClientFileLine> lines = ((List<ClientFileLine>)this.LoadedClientFiles[businessFile + "-" + personalFile]).Where(s => s.MoveIndicator == ClientFileMoveIndicator.Optional).ToList();
                    this.PopulateGridSource(businessFile + "-" + personalFile, lines);
                }
            }
        }

        /// <summary>
        /// Open the PNR window for PAR and CPAR Creation.
        /// </summary>
        /// <param name="isPARCreation">indicates if the flow is for PAR or for #CPAR </param>
        private void OpenPARPNRForm(bool isPARCreation)
        {
            // Without a selected tree item, only a popup is shown.
            if (ChildDataContext.SelectedTreeItem == null)
            {
                this.TerminalPopupAlertService.ShowPopup(string.Empty, ClientProfileManagerViewModelConstants.BARSelectionFirst, DefaultPopupTimeOutSeconds);
            }
            else
            {
                AccountActivity accountActivity = null;
                // Only a Company selection looks up an activity; a Person selection leaves
                // accountActivity null, so nothing further happens.
                Company companyBAr = ChildDataContext.SelectedTreeItem as Company;

                if (this.clientFileService != null && companyBAr != null)
                {
                    ClientFileResponse cmResponse = this.clientFileService.RetrieveBusinessClientFiles(companyBAr.AditionalInfo, companyBAr.Name);
                    // A null response ends the method silently.
                    if (cmResponse == null)
                    {
                        return;
                    }

                    ReadOnlyCollection<ClientFileLine> lines = cmResponse.BusinessFile.Lines;
                    accountActivity = this.GetAccountActivity(lines);
                }

                if (accountActivity != null)
                {
                    // PNRCREATION is the inverse of isPARCreation, and the selected company's name
                    // and pcc are passed as the parent BAR.
                    var activityParameters = new Dictionary<string, object>
                    {
                        { "FORM", accountActivity },
                        { "PNRCREATION", !isPARCreation },
                        { "PARENTBAR", companyBAr.Name },
                        { "PARENTBARPCC", companyBAr.AditionalInfo },
                    };

                    // The booking file reference is compared before and after the plugin command;
                    // only when it is a different object is the selected profile moved into the
                    // booking and the booking re-read.
                    BookingFile before = this.bookingFileService.CurrentBookingFile;

                    this.smartpointCoreService.InvokePluginCommand("SHOWPARCREATION", activityParameters);

                    BookingFile now = this.bookingFileService.CurrentBookingFile;

                    if (before != now)
                    {
                        this.MoveClientFile(this.childDataContext);
                        this.bookingFileService.RetrieveCurrentBookingFile();

                        // Afterwards the window closes only when the search control's auto-close
                        // flag is set.
                        if (this.ChildDataContext.IsClosingAutomatically)
                        {
                            this.smartpointCoreService.CloseWindowByWindowID("Client Profile Manager");
                        }             
                    }
                }
            }
        }

        private ReadOnlyCollection<string> ListAllClientFiles(string pcc, string businessFile, string personalFile)
        {
            // The first page comes from the client file service; further pages come from the
            // factory, cast to GalileoFactory.
            List<string> allClientFiles = this.clientFileService.ListPersonalClientFiles(businessFile, personalFile, pcc);

            this.totalClientFilesCount += allClientFiles.Count;

            // A page of 500 or more names counts as full and triggers another page, but only while
            // the running total is below MaxClientFilesCount.
            if ((allClientFiles.Count() >= 500) && (this.totalClientFilesCount < MaxClientFilesCount))
            {
                List<string> newList = ((GalileoFactory)this.GetFactory()).ListMoreClientFiles().ClientFileNames.ToList();
                // Example: pages of 500, 500 and 120 give totals of 500, 1000 and 1120, the last
                // partial page being added after the loop. The cap is checked after adding, so the
                // total can pass 4000 by up to one page: 3900 plus 500 gives 4400, and then
                // nothing more is fetched.
                while (newList.Count() >= 500)
                {
                    allClientFiles.AddRange(newList);
                    this.totalClientFilesCount += newList.Count;
                    if (this.totalClientFilesCount >= MaxClientFilesCount)
                    {
                        newList = new List<string>();
                        break;
                    }

                    newList = ((GalileoFactory)this.GetFactory()).ListMoreClientFiles().ClientFileNames.ToList();
                }

                if (newList.Any())
                {
                    allClientFiles.AddRange(newList);
                    this.totalClientFilesCount += newList.Count;
                }
            }

            return allClientFiles.AsReadOnly();
        }

        private ClientFileResponse GetClientFileResponseByType(ClientFileAssociation clientFileAssociation)
        {
            // Business and Personal associations map to the matching service call; any other type
            // returns null.
            ClientFileType type = clientFileAssociation.FileType;
            ClientFileResponse response = null;
            switch (type)
            {
                case ClientFileType.Business:
                    response = this.clientFileService.RetrieveBusinessClientFiles(clientFileAssociation.AgencyTitle, clientFileAssociation.BusinessTitle);
                    break;
                case ClientFileType.Personal:                    
                    response = this.clientFileService.RetrievePersonalClientFiles(clientFileAssociation.AgencyTitle, clientFileAssociation.BusinessTitle, clientFileAssociation.PersonalTitle);
                    break;
            }

            return response;
        }

        private void FindInParMarkingParentBarName(out string pcc, out string barName, ClientFileResponse response)
        {
            // Both outputs stay empty unless a business line carries the tenant's parent BAR
            // marking.
            pcc = string.Empty;
            barName = string.Empty;
            string barMarkingFinal;
            Tenant tenant = this.tenantService.GetCurrentTenant();

            // Gds.Galileo uses the Galileo marking settings; every other GDS value uses the Apollo
            // ones.
            if (this.traveldataService.CurrentGds == Gds.Galileo)
            {
                barMarkingFinal = tenant.GalileoParentBarMarkingElement + tenant.GalileoParentBarMarkingText;
            }
            else
            {
                barMarkingFinal = tenant.ApolloParentBarMarkingElement + tenant.ApolloParentBarMarkingText;
            }

            // An empty marking disables the search.
            if (!string.IsNullOrEmpty(barMarkingFinal))
            {
                barMarkingFinal = barMarkingFinal.ToUpper();
                foreach (ClientFileLine clientLine in response.BusinessFile.Lines)
                {
                    // Line text is compared case-sensitively against the upper-case marking, and
                    // must contain it without consisting of the marking alone; when several lines
                    // qualify, the last one wins.
                    if (clientLine.Text != null && clientLine.Text.Contains(barMarkingFinal.ToUpper()) && !clientLine.Text.Equals(barMarkingFinal.ToUpper()))
                    {
                        // Every occurrence of the marking is removed and the rest is split on ':'
                        // into pcc and name, ignoring any text after a second colon. Example:
                        // marking "MK" and line "MKABC:CORP" give pcc "ABC" and name "CORP".
                        // Without a colon, the pcc comes from the current booking's agency.
                        barName = clientLine.Text.Replace(barMarkingFinal, string.Empty);
                        if (barName.Contains(":"))
                        {
                            var parts = barName.Split(':');
                            pcc = parts[0];
                            barName = parts[1];
                        }
                        else
                        {
                            pcc = bookingFileService.CurrentBookingFile.CurrentAgencyPcc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// It preview the client file information
        /// </summary>
        /// <param name="businessFile">company name</param>
        /// <param name="personalFile">person name</param>
        /// <param name="pcc">agency pcc</param>
        /// <param name="isBar">is company indicator</param>
        /// <returns>dictionary wich contain the nfo important</returns>
        private Dictionary<TypeLine, List<LineClientFile>> PreviewClientFile(string businessFile, string personalFile, string pcc, bool isBar)
        {
            List<LineClientFile> allLines = new List<LineClientFile>();            
            // Business previews are cached under "business-pcc" and personal previews under
            // "business-pcc-personal".
            string key = businessFile + "-" + pcc;

            if (isBar)
            {
                // The first preview of a company fetches its business file. When BusinessFile is
                // null nothing is cached, so the preview is empty and the fetch is repeated next
                // time.
                if (this.LoadedProfiles[key] == null)
                {
                    this.RetrieveBusinessClientFiles(pcc, businessFile);
                    if (cfr == null)
                    {
                        return new Dictionary<TypeLine, List<LineClientFile>>();
                    }

                    if (this.cfr.BusinessFile != null)
                    {
                        this.LoadedProfiles[key] = this.ConvertClientFileLines(this.cfr.BusinessFile.Lines);
                    }
                }

                if (this.LoadedProfiles[key] != null)
                {                    
                    List<LineClientFile> data = this.LoadedProfiles[key] as List<LineClientFile>;
                    if (data != null)
                    {
                        allLines.AddRange(data);
                    }
                }

                // The optional-lines grid is refreshed for this selection on every preview,
                // whether cached or not.
                this.PopulateOptionalLines(pcc, businessFile, personalFile);
            }
            else
            {
                string keyPerson = key + "-" + personalFile;
                if (this.LoadedProfiles[keyPerson] == null)
                {
                    this.RetrievePersonalClientFiles(pcc, businessFile, personalFile);

                    if (this.pcfr.PersonalFile != null)
                    {
                        // The raw lines are cached as well, under the same three-part key.
                        this.LoadedClientFiles[keyPerson] = this.pcfr.PersonalFile.Lines.ToList();
                        this.LoadedProfiles[keyPerson] = this.ConvertClientFileLines(this.pcfr.PersonalFile.Lines);
                    }
                }

                if (this.LoadedProfiles[keyPerson] != null)
                {
                    List<LineClientFile> data = this.LoadedProfiles[keyPerson] as List<LineClientFile>;
                    if (data != null)
                    {
                        allLines.AddRange(data);
                    }                    
                }

                this.PopulateOptionalLines(pcc, businessFile, personalFile);              
            }

            // The single key, PersonSearch or CompanySearch, tells the caller which kind of
            // preview the lines belong to.
            return !isBar
                ? new Dictionary<TypeLine, List<LineClientFile>>
                {
                    { TypeLine.PersonSearch, allLines }
                }
                : new Dictionary<TypeLine, List<LineClientFile>>
                {
                    { TypeLine.CompanySearch, allLines }
                };
        }

        /// <summary>
        /// This method search in GDS the business account that match with similar name.
        /// </summary>
        /// <param name="companyName">com name</param>
        /// <param name="personName">person name</param>
        /// <returns>List of the company that math with de business name</returns>
        private Collection<Company> SearchClientFile(string companyName, string personName)
        {
            Collection<Company> companiesCollection = new Collection<Company>();            
            // Buttons and BAR client files from the previous search are cleared before searching.
            ChildDataContext.AdditionalButtonsList.Clear();
            ChildDataContext.BARClientFiles.Clear();
            this.childDataContext.IsBusyIndicator = true;
            
            // The service call runs on a separate task while this thread waits in WaitWithPumping;
            // the busy flag is cleared only after the wait, so the collection is complete when it
            // is returned.
            Task loadClientProfilesTask = new Task(() =>
                {                    
                    Dictionary<string, List<string>> data = this.clientProfileService.GetClientFileLines(companyName, personName);
                    // When no file name is found under any key, the placeholder company is added
                    // and the loops below add nothing.
                    if (!data.SelectMany(p => p.Value).Any())
                    {
                        companiesCollection.Add(this.NotFoundCompany);
                    }

                    foreach (KeyValuePair<string, List<string>> file in data)
                    {
                        foreach (string name in file.Value)
                        {
                            // The dictionary key, upper-cased, becomes the company's
                            // AditionalInfo, which later serves as its pcc. The single empty
                            // person name marks the company as not yet expanded for
                            // GetClientsFromBar.
                            Company company = new Company(name, new List<string> { string.Empty }, file.Key.ToUpper());
                            companiesCollection.Add(company);
                        }
                    }
                });

            loadClientProfilesTask.Start();
            loadClientProfilesTask.WaitWithPumping();
            this.childDataContext.IsBusyIndicator = false;
            return companiesCollection;
        }

        /// <summary>
        /// Get all the clients the bar.
        /// </summary>
        /// <param name="personName">present person name</param>
        /// <param name="flagBothSearched">is bar search</param>
        /// <param name="bussinessName">bar name</param>
        /// <param name="company">current company</param>
        /// <returns>bool to represent if exist or not</returns>
        private bool GetClientsFromBar(string personName, bool flagBothSearched, string bussinessName, Company company)
        {
            bool match = false;
            // Only a company whose person names are all empty, the placeholder state set by
            // SearchClientFile, is expanded; an already expanded company is left alone and false
            // is returned.
            if (company.PersonCollection.All(x => x.Name == string.Empty))
            {
                IEnumerable<string> allClientFiles = new List<string>();
                // With SearchOnlyBAR set, no names are listed, so the placeholder is cleared and
                // the company ends up with no persons.
                if (!ChildDataContext.SearchOnlyBAR)
                {
                    this.totalClientFilesCount = 0;
                    // The listing uses the search control's PersonName, while the loop below
                    // filters by the personName argument.
                    allClientFiles = this.ListAllClientFiles(company.AditionalInfo, company.Name, searchControlDataContext.PersonName);
                }

                company.PersonCollection.Clear();
                personName = personName.ToUpper().Trim();

                foreach (string file in allClientFiles)
                {
                    // An empty name keeps every file; otherwise a file must start with the name,
                    // ignoring case.
                    if (string.IsNullOrEmpty(personName) || 
                        file.StartsWith(personName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        company.PersonCollection.Add(new Person(file, company.Name, company.AditionalInfo));
                    
                        // We are searching both the bar and personal files.
                        if (flagBothSearched)
                        {
                            // With an empty name every kept file matches, so match is true
                            // whenever at least one file was listed.
                            if (file.ToUpper().Trim().StartsWith(personName))
                            {
                                match = true;
                            }
                        }
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Choose Action according to the item selected
        /// </summary>
        /// <param name="item">is the item, company or personal file</param>
        /// <returns>Dictionary to preview the items on the Treeview.</returns>
        private Dictionary<TypeLine, List<LineClientFile>> SelectedItemChanged(object item)
        {
            string businessFile = string.Empty;
            string personalFile = string.Empty;
            string pcc = string.Empty;

            // Null and the placeholder company return null, with no preview.
            if (item != null && !item.Equals(this.NotFoundCompany))
            {
                if (item is Company)
                {
                    Company company = item as Company;
                    businessFile = company.Name;
                    pcc = company.AditionalInfo;
                    this.selectedCompanyName = businessFile;
                    // A company whose name equals the placeholder text also gets an empty preview.
                    if (company.Name.Equals(Properties.Resource.No_client_files_found))
                    {
                        return new Dictionary<TypeLine, List<LineClientFile>>();
                    }
                }
                else
                {
                    Person person = item as Person;
                    if (person != null)
                    {
                        personalFile = person.Name;
                        businessFile = person.Company;
                        pcc = person.AditionalInfo;
                        this.selectedCompanyName = businessFile;
                        this.selectedPersonName = personalFile;
                        if (person.Name.Equals(Properties.Resource.No_client_files_found))
                        {
                            return new Dictionary<TypeLine, List<LineClientFile>>();
                        }
                    }
                }

                // A personal selection clears the extra buttons; a business selection rebuilds
                // them from the company's flow.
                if (!string.IsNullOrEmpty(personalFile))
                {
                    ChildDataContext.AdditionalButtonsList.Clear();
                }
                else
                {
                    this.AddAdditionalButtons(businessFile, pcc);
                }

                // A preview is a business preview exactly when no personal name was found.
                return this.PreviewClientFile(businessFile, personalFile, pcc, string.IsNullOrEmpty(personalFile));
            }

            return null;
        }
        
        private void RetrieveBusinessClientFiles(string pcc, string companyName)
        {
            // Callers read cfr right after this call; each call replaces the previous response.
            this.cfr = this.clientFileService.RetrieveBusinessClientFiles(pcc, companyName);
        }

        private void RetrievePersonalClientFiles(string pcc, string businessFile, string personalFile)
        {
            // Callers read pcfr right after this call, and each call replaces the previous
            // personal response.
            this.pcfr = this.clientFileService.RetrievePersonalClientFiles(pcc, businessFile, personalFile);            
        }

        private void AddAdditionalButtons(string companyName, string pcc)
        {            
            ChildDataContext.AdditionalButtonsList.Clear();

            IEnumerable<ClientFileLine> lines = null;
            // Cached lines are used when present; otherwise the business file is fetched, and when
            // no response comes back no button is added.
            if (this.LoadedClientFiles[companyName] == null)
            {                
                this.RetrieveBusinessClientFiles(pcc, companyName);
                if (this.cfr == null)
                {
                    return;
                }

                if (this.cfr.BusinessFile != null)
                {
                    lines = this.cfr.BusinessFile.Lines;
                }
            }            
            else
            {
                lines = this.LoadedClientFiles[companyName] as IEnumerable<ClientFileLine>;
            }

            CorporateAccount corporateAccount = null;
            if (lines != null)
            {
                corporateAccount = this.flowService.GetFlowFromClientFileLines(lines.ToList());
            }

            // Without a flow, no button is added.
            if (corporateAccount != null)
            {
                // The third-party option excludes the other two. It adds a single button whose
                // caption is the flow's CaptionButton upper-cased (null becomes empty), and passes
                // the flow to CreatePARThirdParty.
                if (corporateAccount.AllowThirdPartyParCreation.HasValue && corporateAccount.AllowThirdPartyParCreation.Value)
                {
                    if (string.IsNullOrEmpty(corporateAccount.CaptionButton))
                    {
                        corporateAccount.CaptionButton = string.Empty;
                    }

                    this.ChildDataContext.AdditionalButtonsList.Add(new ClientProfileButton { ButtonName = corporateAccount.CaptionButton.ToUpperInvariant(), ButtonActionFunc = this.CreatePARThirdParty, ButtonCommandParameter = corporateAccount });
                }
                else
                {
                    // The PNR and PAR buttons require a resolvable activity, and each also depends
                    // on its own flag. Example: with both flags true, Create PNR is added first,
                    // then Create PAR.
                    if (this.GetAccountActivity(lines) != null)
                    {
                        if (corporateAccount.AllowNonProfileTraveller.HasValue && corporateAccount.AllowNonProfileTraveller.Value)
                        {
                            ChildDataContext.AdditionalButtonsList.Add(new ClientProfileButton { ButtonName = Properties.Resource.Button_CreatePnr.ToUpper() });
                            ChildDataContext.AdditionalButtonsList.Last().ButtonActionFunc = this.CreateBARFunc;
                        }

                        if (corporateAccount.AllowParCreation.HasValue && corporateAccount.AllowParCreation.Value)
                        {
                            // The CreateBARFunc set in the initializer is replaced on the next
                            // line, so this button ends up running CreatePARFunc.
                            ChildDataContext.AdditionalButtonsList.Add(new ClientProfileButton { ButtonName = Properties.Resource.Button_CreatePar.ToUpper(), ButtonActionFunc = this.CreateBARFunc });
                            ChildDataContext.AdditionalButtonsList.Last().ButtonActionFunc = this.CreatePARFunc;
                        }
                    }
                }
            }
        }

        private bool CreatePARThirdParty(object arg)
        {                        
            // Any argument other than a CorporateAccount does nothing, and the method returns true
            // either way.
            CorporateAccount corporateAccount = arg as CorporateAccount;
            if (corporateAccount != null)
            {
                string url = corporateAccount.ThirdPartyURL;
                string signOn = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentSession.ActiveArea.SignOnIdentifier;
                string pcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;

                if (!url.Contains("://"))
                {
                    url = url.Insert(0, "http://");
                }

                // Placeholders are replaced case-sensitively. {BARNamePCC} is filled only when a
                // company is selected and otherwise stays in the URL; {Date} uses the "hh"
                // specifier, which gives a 12-hour clock hour.
                url = url.Replace("{BarId}", corporateAccount.BarIdentifier);
                url = url.Replace("{SignOn}", signOn);
                url = url.Replace("{ParName}", selectedPersonName);

                Company companyBar = ChildDataContext.SelectedTreeItem as Company;
                if (companyBar != null)
                {
                    url = url.Replace("{BARNamePCC}", companyBar.AditionalInfo);
                }

                url = url.Replace("{BarName}", selectedCompanyName);
                url = url.Replace("{Action}", "2");
                url = url.Replace("{Date}", DateTime.Now.ToString("yyyyMMddhhmmss"));
                url = url.Replace("{gtid}", CoreHelper.Instance.GetGtidInformation(UIHelper.Instance.CurrentTEControl).Gtid);
                url = url.Replace("{SignOnPCC}", this.GetFactory().GetAgencyInformation().Identifier);
                url = url.Replace("{PCC}", pcc);
                
                try
                {
                    // Process.Start opens the URL through the shell.
                    Process.Start(url);
                }
                catch (System.ComponentModel.Win32Exception e)
                {                    
                    // Only a Win32Exception with this error code shows a dialog; other Win32
                    // errors are dropped, while any other exception always shows one.
                    if (e.ErrorCode == -2147467259)
                    {
                        UIHelper.Instance.ShowExceptionDialog(e);
                    }
                }
                catch (Exception ex)
                {                    
                    UIHelper.Instance.ShowExceptionDialog(ex);
                }
            }

            return true;
        }

        private bool CreateBARFunc(object o)
        {
            try
            {
                // false selects PNR creation; any exception is turned into a false return instead
                // of reaching the button.
                this.OpenPARPNRForm(false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool CreatePARFunc(object o)
        {
            try
            {
                // true selects PAR creation; exceptions are turned into false here as well.
                this.OpenPARPNRForm(true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private DispatcherOperation AdditionalInformationAfterMove()
        {
            // Queued at ContextIdle on the application dispatcher, so it runs once higher-priority
            // dispatcher work is done; the dot-command remarks are re-sent before "#APMOVE".
            return Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.HandleDotCommands();
                    smartpointCoreService.SendCommandInCurrentTE("#APMOVE", true, true);
                }),
                DispatcherPriority.ContextIdle);
        }        

        private void SearchWindowLoaded()
        {
            // The heading is cleared first. The tenant name wins; the flow's account name is used
            // only when the tenant name is null and the flow has a BAR identifier.
            ChildDataContext.HeadingText = string.Empty;

            string heading = tenantService.GetCurrentTenant().Name;

            if (heading != null)
            {
                ChildDataContext.HeadingText = heading;
            } 
            else
            {
                CorporateAccount currentFlow = this.flowService.CurrentFlow;
                if (currentFlow != null && !string.IsNullOrEmpty(currentFlow.BarIdentifier))
                {
                    ChildDataContext.HeadingText = currentFlow.AccountName;
                }
            }

            // The logo is replaced only when the tenant supplies an image.
            ImageSource themeImage = this.tenantService.GetCurrentTenantImage();
            if (themeImage != null)
            {
                ChildDataContext.LogoImageSource = themeImage;
            }
        }

        /// <summary>
        /// String constants for terminal entry prefixes, conflict patterns, remark rewriting and
        /// window text.
        /// </summary>
        private static class ClientProfileManagerViewModelConstants
        {
            public const string PillowSymbol = "¤";
            public const string MergeWindow = "MergeWindow";
            public const string Conflicts = "Conflicts";
            public const string TdotT = "T.T";
            public const string Rdot = "R.";
            public const string FdotS = "F.S";
            public const string Ddot = "D.";
            public const string Wdot = "W.";
            public const string TcolonT = "T:T";
            public const string Rcolon = "R:";
            public const string FHyphen = "F-";
            public const string WHyphen = "W-";
            public const string DHyphen = "D-";
            public const string GreaterHTML = "&gt;";
            public const string TildaSign = "~";
            public const string DIdot = "DI.";
            public const string AtSymbol = "@";
            public const string Hyphen = "-";
            public const string GreaterSign = ">";
            public const string dot = "·";
            public const string StarSymbol = "*";
            public const string NPdot = "NP.";
            public const string BARSelectionFirst = "Business file must be selected first";
            public const string PARWindow = "PARWindow";
            public const string CREATEPNR = "CREATEPNR";
            public const string PARCREATIONWSpace = "PAR CREATION";
            public const string AutoEntryAddBooking = "AutoEntryAddBooking";
            public const string CloseAutomatically = "CloseAutomatically";
            public const string True = "True";
            public const string PreferencesXmlFile = "Preferences.xml";
            public const string FHyphenDot = "F.";
            public const string TTAU = "T:TAU";
            public const string APOLLO = "APOLLO";
            public const string GALILEO = "GALILEO";
            public const string FilesDot = " files).";
            public const string GlobalValues = "GlobalValues";
        }
    }
}
