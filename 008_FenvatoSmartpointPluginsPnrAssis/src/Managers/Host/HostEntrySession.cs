/*
 * Queues host entries built from action commands and sends them to the terminal in one batch.
 * AddNew resolves each command twice: once into the text to send and once into a pattern that
 * finds a matching line in the current booking file. Start filters the queue by editable kind
 * against that booking file, rewrites entries that edit an existing line, sends the rest in order
 * while honouring echo directives, and empties the queue; Abort empties it without sending. PNR
 * auto-refresh and the blocker for blocked commands are off while a batch is sent.
 */
#region using

#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.SmartpointPro.Framework.Extensions;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.TravelData.Factory;

#endregion

#endregion

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    internal class HostEntrySession : List<IHostEntry>, IHostEntrySession
    {
        private readonly IBookingFileService bookingFileService;
        private readonly IFormVariablesManager formVariablesManager;
        private readonly IPnrEditionService pnrEditionService;
        private readonly ISmartpointCoreService smartpointCoreService;
        private readonly TextResolver textResolver;
        private ITraveldataService traveldataService;
        /// <summary>
        /// Set by #ECHOON and #ECHOOFF during one Start, and reset to true at the start of each
        /// batch.
        /// </summary>
        private bool isEchoEnabled;
        public HostEntrySession(IBookingFileService bookingFileService, IPnrEditionService pnrEditionService, ISmartpointCoreService smartpointCoreService, IFormVariablesManager formVariablesManager, TextResolver textResolver, ITraveldataService traveldataService)
        {
            this.bookingFileService = bookingFileService;
            this.pnrEditionService = pnrEditionService;
            this.smartpointCoreService = smartpointCoreService;
            this.textResolver = textResolver;
            this.formVariablesManager = formVariablesManager;
            this.traveldataService = traveldataService;
        }

        public void Abort()
        {
            this.Clear();
        }

        public void AddNew(object context, AccountActivityActionCommand commandEntity, DynamicFormViewModel dynamicFormViewModel)
        {
            // The pattern comes from form variables alone with the context, without the label,
            // general-variable and entity steps that TextResolver applies to the text sent.
            var formattedCommand = this.formVariablesManager.ResolveFormVariables(commandEntity.Command, dynamicFormViewModel, context, null, true, false, false);
            var command = this.textResolver.Resolve(commandEntity.Command, context, dynamicFormViewModel, commandEntity.EmptyFieldAction);
            IHostEntry commandEntry = new HostEntryFactory().CreateEntry(command, formattedCommand, commandEntity.IsEditable);
            this.Add(commandEntry);
        }

        public void Start()
        {
            // An empty queue returns before any service is disabled, so nothing has to be
            // re-enabled.
            if (!this.Any())
            {
                return;
            }

            this.smartpointCoreService.DisablePnrAutoRefresh();
            this.smartpointCoreService.DisableBlockerForBlockedCommands();
            isEchoEnabled = true;

            // Empty entries are skipped. For example, the queue "#ECHOOFF", "A", "B;;", "#ECHOON",
            // "C" sends A through the factory, B through the factory with ";;" removed, and C
            // through SendCommandInCurrentTE; neither directive is sent.
            this.PrepareCommandsToSend().Where(c => !string.IsNullOrEmpty(c.Entry)).ToList().ForEach(c =>
            {
                if (c.Entry.Equals("#ECHOON", StringComparison.InvariantCultureIgnoreCase))
                {
                    isEchoEnabled = true;
                }
                else if (c.Entry.Equals("#ECHOOFF", StringComparison.InvariantCultureIgnoreCase))
                {
                    isEchoEnabled = false;
                }

                if (!c.Entry.StartsWith("#ECHO"))
                {
                    // A trailing ";;" marks an entry that goes through the terminal history and
                    // the factory even when echo is on; every ";;" in it is removed before
                    // sending.
                    var isEval = c.Entry.EndsWith(";;");

                    if (isEchoEnabled && !isEval)
                    {
                        smartpointCoreService.SendCommandInCurrentTE(c.Entry, true, true);
                    }
                    else
                    {
                        if (isEval)
                        {
                            c.Entry = c.Entry.Replace(";;", string.Empty);
                        }

                        smartpointCoreService.AddCommandToCurrentTeHistory(c.Entry, true);
                        ((CommunicationFactory)traveldataService.CurrentFactory).SendTerminalCommand(c.Entry);
                    }
                    
                }
            });

            this.smartpointCoreService.EnableBlockerForBlockedCommands();
            this.smartpointCoreService.EnablePnrAutoRefresh();

            this.Clear();
        }

        private IEnumerable<IHostEntry> PrepareCommandsToSend()
        {
            var preparedCommands = new List<IHostEntry>();
            var editedCommands = new List<string>();

            // One list of used booking-file lines is shared by the whole pass, so two editable
            // entries with the same pattern edit two different lines rather than the same one.
            foreach (var command in this)
            {
                var commandType = command.Kind;
                switch (commandType)
                {
                    case eEditable.Repeatable:
                        preparedCommands.Add(this.PrepareRepeatableHostEntry(command));
                        break;
                    case eEditable.Editable:
                        var editableHostEntry = this.PrepareEditableHostEntry(editedCommands, command);
                        if (editableHostEntry != null)
                        {
                            preparedCommands.Add(editableHostEntry);
                        }
                        break;
                    case eEditable.ExistingNotEditable:
                        var notEditableRepeatedHostEntry = this.PrepareNotEditableHostEntry(command);
                        if (notEditableRepeatedHostEntry != null)
                        {
                            preparedCommands.Add(notEditableRepeatedHostEntry);
                        }
                        break;
                    default:
                        // Any other kind is changed to Repeatable, so that entry is always sent.
                        command.Kind = eEditable.Repeatable;
                        preparedCommands.Add(this.PrepareRepeatableHostEntry(command));
                        break;
                }
            }

            return preparedCommands;
        }

        private IHostEntry PrepareEditableHostEntry(ICollection<string> editedCommands, IHostEntry command)
        {
            if (!eEditable.Editable.Equals(command.Kind))
            {
                return null;
            }

            // Takes the first booking-file line matching the pattern that no earlier editable
            // entry in this pass has used, with lines identified by Key plus Value.
            var bookingFileEntry = this.bookingFileService.GetEntriesFromPattern(command.Pattern).FirstOrDefault(e => !editedCommands.Contains(e.Key + e.Value));
            // No unused match means there is nothing to edit, so the entry is sent as a new
            // command.
            if (bookingFileEntry.Value == null)
            {
                return command;
            }

            // An empty entry that has a match is dropped, and the line is not marked as used.
            if (string.IsNullOrEmpty(command.Entry))
            {
                return null;
            }

            editedCommands.Add(bookingFileEntry.Key + bookingFileEntry.Value);

            // When the new text, after CleanSemiColons, equals the existing line, the line is
            // marked used but nothing is sent.
            if (command.Entry.CleanSemiColons().Equals(bookingFileEntry.Value))
            {
                return null;
            }

            // Otherwise the entry becomes the edit command produced from the old line, the new
            // text and the line's key.
            command.Entry = this.pnrEditionService.EditCommandInCurrentBookingFile(bookingFileEntry.Value, command.Entry, bookingFileEntry.Key);

            return command;
        }

        private IHostEntry PrepareNotEditableHostEntry(IHostEntry command)
        {
            if (!eEditable.ExistingNotEditable.Equals(command.Kind))
            {
                return null;
            }

            // An ExistingNotEditable entry is sent only when no booking-file line matches its
            // pattern; with any match it is dropped.
            var bookingFileEntry = this.bookingFileService.GetEntriesFromPattern(command.Pattern).Any();
            if (!bookingFileEntry)
            {
                return command;
            }

            return null;
        }

        private IHostEntry PrepareRepeatableHostEntry(IHostEntry command)
        {
            if (eEditable.Repeatable.Equals(command.Kind))
            {
                return command;
            }

            return null;
        }
    }
}
