/*
 * Fills Lines from the command of the group's first client file line. A command containing a
 * percent sign is passed to the booking file service's GetSnapshot, and its text becomes the only
 * line. Any other command is sent to the terminal, and the complete response is kept with
 * IgnoreLastItem applied. Without a client file line, Lines stays null.
 */
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions;
using Fenvato.SmartpointPro.Framework.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group
{
    public class SnapshotViewModel : ControlsGroupViewModel
    {
        public SnapshotViewModel(AccountActivityGroup group, ITraveldataService travelDataService, IBookingFileService bookingFileService)
            : base(group)
        {
            var groupClientFileLine = group.GroupClientFileLine.FirstOrDefault();

            if (groupClientFileLine != null)
            {
                if (groupClientFileLine.Command.Contains("%"))
                {
                    Lines = new ReadOnlyCollection<string>(new List<string>() { bookingFileService.GetSnapshot(groupClientFileLine.Command) });
                }
                else
                {
                    Lines = travelDataService.SendTerminalCommandAndGetCompleteResponse(groupClientFileLine.Command).IgnoreLastItem();
                }
            }
        }

        public ReadOnlyCollection<string> Lines { get; set; }

        /// <summary>
        /// Tooltip as concatenated Lines property.
        /// </summary>
        public string Tooltip 
        {
            get
            {
                // Null Lines, as when the group has no client file line, gives an empty tooltip;
                // otherwise lines A and B become A, a newline, then B.
                if (Lines == null)
                    return string.Empty;

                return string.Join(Environment.NewLine, Lines);
            } 
        }
    }
}
