namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels
{
    using System.Collections.Generic;
    using MvvmHelper.ViewModels;
    using Models;

    /// <summary>
    /// This class represents all conflicts for a client file. It can contain multiple conflicts from other BAR/PAR clientfiles.
    /// </summary>
    public class ConflictViewModel : ViewModelBase
    {
        private Conflict selectedConflict;
        /// <summary>
        /// Raises change notification so bindings update when the conflict selector sets this from
        /// code.
        /// </summary>
        public Conflict SelectedConflict
        {
            get { return selectedConflict; }
            set
            {
                selectedConflict = value;
                OnPropertyChanged("SelectedConflict");
            }
        }
        /// <summary>
        /// The candidate files for this conflict; SelectedConflict is expected to be one of them.
        /// </summary>
        public List<Conflict> Conflicts { get; set; }
    }
}
