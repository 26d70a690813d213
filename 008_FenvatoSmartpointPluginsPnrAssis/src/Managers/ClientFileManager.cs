using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils.Logging;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    /// <summary>
    /// Class responsible for saving the client file lines
    /// </summary>
    public class ClientFileManager : IClientFileManager
    {
        /// <summary>
        /// IBookingFileService instance declaration
        /// </summary>
        private IBookingFileService bookingFileService;

        /// <summary>
        /// IClientFileService instance declaration
        /// </summary>
        private IClientFileService clientFileService;

        /// <summary>
        /// IGeneralVariableResolverService instance declaration
        /// </summary>   
        private IGeneralVariableResolverService generalVariableResolverService;

        /// <summary>
        /// ISmartpointCoreService instance declaration
        /// </summary>
        private ISmartpointCoreService smartpointCoreService;

        /// <summary>
        /// ITidParametersService instance declaration
        /// </summary>      
        private ITidParametersService tidParametersService;

        /// <summary>
        /// ITraveldataService instance declaration
        /// </summary>      
        private ITraveldataService traveldataService;

        /// <summary>
        /// Instance of Logging Handler
        /// </summary>
        private ILoggingHandler loggingHandler;

        /// <summary>
        /// IFormVariablesManager to resolve commands Form variables
        /// </summary>
        private IFormVariablesManager formVariablesManager;

        /// <summary>
        /// Constructor of ClientFileManager.
        /// </summary>
        /// <param name="tidParametersService">The TidParametersCacheProvider.</param>
        /// <param name="clientFileService">The IClientFileService.</param>
        /// <param name="bookingFileService">The IBookingFileService.</param>
        /// <param name="traveldataService">The ITraveldataService.</param>
        /// <param name="generalVariableResolverService">The IGeneralVariableResolverService.</param>
        /// <param name="smartpointCoreService">The ISmartpointCoreService.</param>
        /// <param name="loggingHandler">The ILoggingHandler.</param>
        /// <param name="formVariablesManager">The IFormVariablesManager.</param>
        public ClientFileManager(
            IClientFileService clientFileService,
            IBookingFileService bookingFileService,
            ITidParametersService tidParametersService,
            ITraveldataService traveldataService,
            IGeneralVariableResolverService generalVariableResolverService,
            ISmartpointCoreService smartpointCoreService,
            ILoggingHandler loggingHandler,
            IFormVariablesManager formVariablesManager)
        {
            this.clientFileService = clientFileService;
            this.bookingFileService = bookingFileService;
            this.tidParametersService = tidParametersService;
            this.traveldataService = traveldataService;
            this.generalVariableResolverService = generalVariableResolverService;
            this.smartpointCoreService = smartpointCoreService;
            this.loggingHandler = loggingHandler;
            this.formVariablesManager = formVariablesManager;
        }

        /// <summary>
        /// Creates the PAR client file.
        /// </summary>
        /// <param name="parentBarName">The parent bar name.</param>
        /// <param name="parentBarPcc">The parent bar PCC.</param>
        /// <param name="dynamicFormViewModel">The viewModel of the active form.</param>
        /// <returns>
        /// <c>true</c> value if everything goes ok
        /// </returns>
        public bool CreatePar(string parentBarName, string parentBarPcc, ProfileCreationFormViewModel dynamicFormViewModel)
        {
            // The lines are built outside the try, so an unsupported line raised by
            // GetClientFileLines reaches the caller as an exception and not as false.
            var clientFileLines = GetClientFileLines(dynamicFormViewModel);

            try
            {
                // The bar name and PCC given by the caller are passed through here, and the flag
                // is false; CreateBar passes true with the agent's current PCC and no parent name.
                var errors = clientFileService.CreateClientFile(clientFileLines, dynamicFormViewModel.ClientFileName, false, parentBarPcc, parentBarName);

                // A null or empty error list counts as success; otherwise every error goes to the
                // form on its own line and the method returns false.
                if (errors != null && errors.Any())
                {
                    dynamicFormViewModel.ErrorMessage = string.Join(Environment.NewLine, errors.ToArray());
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Exceptions from the service are logged and turned into a false result, so the
                // caller only sees failure and nothing reaches the form's ErrorMessage.
                loggingHandler.Log(LogLevel.Warning, string.Format(Resources.Wrong_configured_client_file_line, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Creates the client file for a bar type profile
        /// </summary>
        /// <param name="dynamicFormViewModel">The form view model</param>
        public void CreateBar(ProfileCreationFormViewModel dynamicFormViewModel)
        {
            // Unlike CreatePar, failures here are thrown as an ArgumentException that carries all
            // the service errors, one per line.
            var clientFileLines = GetClientFileLines(dynamicFormViewModel);
            var errors = clientFileService.CreateClientFile(clientFileLines, dynamicFormViewModel.ClientFileName, true, smartpointCoreService.CurrentConnection.HostUserSettings.CurrentPcc, null);
            if (errors != null && errors.Any())
            {
                throw new ArgumentException(string.Join(Environment.NewLine, errors.ToArray()));
            }
        }

        /// <summary>
        /// Creates the client file with the pnr commands
        /// </summary>
        /// <param name="parentBar">The linked to bar client file</param>
        /// <param name="viewModel">The form view model</param>
        public void CreatePnr(string parentBar, ProfileCreationFormViewModel viewModel)
        {
            List<AccountActivityGroup> accountActivityGroups = viewModel.GroupViewModels.Select(g => g.Group).ToList();
            // Host 0 is Apollo and 1 is any other GDS; only client file lines whose Host matches
            // are sent.
            int currentHost = this.traveldataService.CurrentGds == Gds.Apollo ? 0 : 1;

            // Auto refresh is disabled before the first command and re-enabled in the finally
            // block, so it comes back on even when a command throws part way through the loop.
            try
            {
                // We need to disable the PNR auto refresh to avoid sending the PNR Silently!
                this.smartpointCoreService.DisablePnrAutoRefresh();

                // Execute client file lines
                foreach (AccountActivityGroup currentGroup in accountActivityGroups)
                {
                    foreach (var groupCmd in currentGroup.GroupClientFileLine.Where(c => c.Host == currentHost))
                    {
                        // Each command is resolved against the current form values, using the
                        // group's EmptyFieldAction for fields left empty.
                        string command = this.formVariablesManager.ResolveFormVariables(groupCmd.Command, viewModel, null, currentGroup.EmptyFieldAction, false, false, false);

                        // Remove redundant white spaces created by empty fields
                        command = this.generalVariableResolverService.ResolveText(command, null);

                        // Execute
                        this.smartpointCoreService.SendCommandInCurrentTE(command, true, false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // re-enable PNR auto refresh
                this.smartpointCoreService.EnablePnrAutoRefresh();
            }
        }

        /// <summary>
        /// Gets the client file lines.
        /// </summary>
        /// <param name="dynamicFormViewModel">The dynamicFormViewModel.</param>
        /// <returns>Client file request lines.</returns>
        private List<ClientFileRequestLine> GetClientFileLines(DynamicFormViewModel dynamicFormViewModel)
        {
            IEnumerable<AccountActivityGroup> accountActivityGroups = dynamicFormViewModel.GroupViewModels.Select(g => g.Group);
            List<ClientFileRequestLine> clientFileRequestLines = new List<ClientFileRequestLine>();
            int currentHost = this.traveldataService.CurrentGds == Gds.Apollo ? 0 : 1;
            foreach (AccountActivityGroup currentGroup in accountActivityGroups)
            {
                foreach (GroupClientFileLine item in currentGroup.GroupClientFileLine.Where(g => g.Host == currentHost))
                {
                    string command = this.formVariablesManager.ResolveFormVariables(item.Command, dynamicFormViewModel, null, currentGroup.EmptyFieldAction, false, false, false);

                    // Lines that resolve to an empty string are skipped quietly and never checked
                    // against the TID table.
                    if (!string.IsNullOrEmpty(command))
                    {
                        // Remove redundant white spaces created by empty fields
                        command = this.generalVariableResolverService.ResolveText(command, null);

                        // The last TID parameter whose format (Galileo or Apollo) prefixes the
                        // command wins, so when two formats both match, the later entry in the
                        // table is used.
                        var tidCode = this.tidParametersService.GetTidParameters()
                            .LastOrDefault(t => command.StartsWith(this.traveldataService.CurrentGds == Gds.Galileo ? t.GalileoFormat : t.ApolloFormat, StringComparison.InvariantCultureIgnoreCase));

                        // A command that matches no TID format stops the whole build, and no lines
                        // are returned.
                        if (tidCode == null)
                        {
                            throw new ArgumentException(string.Format(Resources.Client_file_line_not_supported_warning, command));
                        }

                        // Only the text after the matched prefix is sent. For example, a format
                        // "ABC" with the command "ABCXYZ" leaves "XYZ".
                        var commandAdditionalInformation = command.Substring(this.traveldataService.CurrentGds == Gds.Galileo ? tidCode.GalileoFormat.Length : tidCode.ApolloFormat.Length);

                        // A line is built only when both the group's client file line number and
                        // the TID are set; otherwise it is logged and dropped, and the build goes
                        // on.
                        if (currentGroup.ClientFileLine.HasValue && tidCode.TID.HasValue)
                        {
                            ClientFileRequestLine clientFileRequestLine = new ClientFileRequestLine(
                                    currentGroup.ClientFileLine.Value,
                                    currentGroup.MoveIndicator,
                                    commandAdditionalInformation,
                                    (int)tidCode.TID.Value,
                                    string.Empty,
                                    string.Empty,
                                    string.Empty);

                            clientFileRequestLines.Add(clientFileRequestLine);
                        }
                        else
                        {
                            this.loggingHandler.Log(LogLevel.Warning, string.Format(Resources.Wrong_configured_client_file_line, commandAdditionalInformation));
                        }
                    }
                }
            }

            // The message box is shown on empty, but the empty list is still returned, so the
            // client file service is still called with no lines.
            if (!clientFileRequestLines.Any())
            {
                this.smartpointCoreService.ShowMessageBox(Resources.No_configured_client_file_lines, MessageBoxButton.OK);
            }

            return clientFileRequestLines;
        }
    }
}
