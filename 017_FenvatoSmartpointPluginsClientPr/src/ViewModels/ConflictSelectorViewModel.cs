/*
 * Lets the user pick one client file name and applies it to every group of conflicts: the name
 * list is gathered from all groups, and setting the chosen name marks the matching conflict in
 * each group as its selection.
 */
namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using MvvmHelper.ViewModels;
    using Models;

    public class ConflictSelectorViewModel : ViewModelBase
    {
        private ICommand cancelConflictResolutionClick;
        private ICommand acceptConflictResolutionClick;

        private string selectedProfile;
        public ConflictSelectorViewModel(List<ConflictViewModel> conflictViewModels)
        {
            this.ConflictViewModels = conflictViewModels;
        }

        public List<ConflictViewModel> ConflictViewModels { get; set; }
        
        /// <summary>
        /// ConflictViewModel list has multiple conflict instances stored. Each Conflict are ClientFiles that is being resolved
        /// </summary>
        public List<string> ClientFileNames
        {
            get
            {
                // Names are flattened across all groups and deduplicated case-sensitively, so
                // "Acme" and "acme" both appear.
                var clientNames = ConflictViewModels.SelectMany(cvm => cvm.Conflicts.Select(c => c.Name)).Distinct().ToList();
                // Inserted after deduplication so the placeholder always sits first.
                clientNames.Insert(0, "-- SELECT --");
                return clientNames;
            }
        }

        public string SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                foreach (var conflict in ConflictViewModels)
                {
                    //try and find the SelectedProfile from the ViewProfile in the setter
                    var foundSelected = conflict.Conflicts.FirstOrDefault(sc => sc.Name.Equals(value, StringComparison.InvariantCultureIgnoreCase));
                    // A group without a case-insensitive match keeps its earlier selection, so
                    // choosing the placeholder changes nothing unless a conflict has that name.
                    if (foundSelected != null)
                    {
                        conflict.SelectedConflict = foundSelected;
                    }
                }
                selectedProfile = value;
            }
        }

        public ICommand AcceptConflictResolutionClick { get; set; }
    }
}
