// Stand-in for the host's client profile search control view model: it holds what the plug-in gives it and calls
// the plug-in's functions when the agent searches, selects or expands an item.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Fenvato.ClientProfileViewer.Models;

namespace Fenvato.ClientProfileViewer.ViewModels
{
    public class ClientProfileSearchControlViewModel
    {
        // WPF values are held as object so that the view model loads without WPF.
        private object marVisibility;
        private object sncfVisibility;
        private object logoImageSource;
        private object selectedTreeItem;

        public event EventHandler SelectedMoveItemChanged;

        public Func<string, string, Collection<Company>> ClientFileSearchFunc { get; set; }

        public Func<object, Dictionary<TypeLine, List<LineClientFile>>> TreeViewItemChangedFunc { get; set; }

        public Func<Company, string, IEnumerable<object>> PersonalFilesSearchFunc { get; set; }

        public ICommand MoveClientProfileClick { get; set; }

        public ObservableCollection<ClientProfileButton> AdditionalButtonsList { get; set; } = new ObservableCollection<ClientProfileButton>();

        public ObservableCollection<Company> BARClientFiles { get; } = new ObservableCollection<Company>();

        public ObservableCollection<GridClientFileLine> OptionalClientFiles { get; } = new ObservableCollection<GridClientFileLine>();

        /// <summary>The lines of the selected item, as the plug-in previewed them.</summary>
        public Dictionary<TypeLine, List<LineClientFile>> PreviewLines { get; private set; }

        public string CompanyName { get; set; } = string.Empty;

        public string PersonName { get; set; } = string.Empty;

        public string HeadingText { get; set; }

        public bool SearchOnlyBAR { get; set; }

        public bool IsOptionalsVisible { get; set; }

        public bool BarSetIsSelected { get; set; }

        public bool IsBusyIndicator { get; set; }

        public bool IsClosingAutomatically { get; set; }

        public Visibility MarVisibility
        {
            get { return (Visibility)marVisibility; }
            set { marVisibility = value; }
        }

        public Visibility SncfVisibility
        {
            get { return (Visibility)sncfVisibility; }
            set { sncfVisibility = value; }
        }

        public ImageSource LogoImageSource
        {
            get { return (ImageSource)logoImageSource; }
            set { logoImageSource = value; }
        }

        /// <summary>Selecting a company or person previews it through the plug-in.</summary>
        public object SelectedTreeItem
        {
            get
            {
                return selectedTreeItem;
            }

            set
            {
                selectedTreeItem = value;
                PreviewLines = TreeViewItemChangedFunc?.Invoke(value);
                SelectedMoveItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Searches again for the company and person names entered.</summary>
        public void RefreshProfilesTree()
        {
            Collection<Company> found = ClientFileSearchFunc?.Invoke(CompanyName, PersonName) ?? new Collection<Company>();
            BARClientFiles.Clear();
            foreach (Company company in found)
            {
                BARClientFiles.Add(company);
            }
        }

        /// <summary>Expanding a company lists its personal files through the plug-in.</summary>
        public void Expand(Company company) => PersonalFilesSearchFunc?.Invoke(company, PersonName);
    }
}
