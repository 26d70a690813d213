/*
 * Edits the triggers of one button, identified by its name together with whether it is an office
 * button. The constructor finds the matching TriggerStore in ButtonsVm.TriggerFactory and copies
 * its enabled flag and triggers into the static TriggersCollection, or starts with one blank
 * TriggerData when nothing matches. Saving builds a new TriggerStore from the current values,
 * passes it to AddOrUpdate, writes it with Save, and closes the settings window. When triggers are
 * disabled in the settings, saving only closes the window.
 */
using Fenvato.MvvmHelper.ViewModels;
using System.Linq;
using SmartButtons.Models.Trigger;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SmartButtons.Classes;
using System.Windows;
using Telerik.Windows.Controls;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    public class TriggersSetingsViewModel : SimpleViewModelBase
    {
        private string _buttonName;

        public string ButtonName
        {
            get => _buttonName;
            set
            {
                _buttonName = value;
                OnPropertyChanged(nameof(ButtonName));
            }
        }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Read live from the shared settings, so any change there shows on the next read.
        /// </summary>
        public bool IsTriggersDisable => SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable;

        public static ObservableCollection<TriggerData> TriggersCollection { get; set; }

        /// <summary>
        /// Editing is allowed only when triggers are enabled and the trigger file path is not a
        /// network path, as judged by Helper.IsNetworkPath.
        /// </summary>
        public static bool EditAllowed => SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable == false && !Helper.IsNetworkPath(SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath);
        
        public ICommand SaveCommand { get; set; }

        public ICommand AddNewTriggerCommand { get; set; }

		public bool IsOfficeBtn { get; set; }

		public TriggersSetingsViewModel(string buttonName, bool isOfficeBtn)
        {
            ButtonName = buttonName;
            IsOfficeBtn = isOfficeBtn;
			IsEnabled = true;
			// Static, so opening the view for another button replaces the collection that any
			// earlier instance would save from.
			TriggersCollection = new ObservableCollection<TriggerData>();
            // A null store list is treated as no match. The match needs both the name and the
            // office flag, so an office button and a personal button with the same name keep
            // separate stores.
            var triggerStore = ButtonsVm.TriggerFactory.TriggerStore?.FirstOrDefault(a => a.IsOfficeButton == IsOfficeBtn && a.ButtonName == ButtonName);
            if (triggerStore != null)
            {
				IsEnabled = triggerStore.IsEnabled;
				foreach (var item in triggerStore.Triggers)
                {
                    TriggersCollection.Add(item);
                }
            }
            else
            {
                TriggersCollection.Add(new TriggerData());
            }
            SaveCommand = new Fenvato.MvvmHelper.RelayCommand(SaveCommandExecuted);
            AddNewTriggerCommand = new Fenvato.MvvmHelper.RelayCommand(AddNewTriggerCommandExecuted);
        }
        /// <summary>
        /// Leaves the collection, the flags and both commands unset, so SaveCommand and
        /// AddNewTriggerCommand stay null.
        /// </summary>
        public TriggersSetingsViewModel()
        {
        }

        private void AddNewTriggerCommandExecuted(object obj)
        {
            TriggersCollection.Add(new TriggerData());
        }

        private void SaveCommandExecuted(object obj)
        {
            if (IsTriggersDisable)
            {
                // Closes the open window whose content is a TriggersSettingsView; ?. does nothing
                // if no such window is open.
                UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content.GetType() == typeof(SmartButtons.View.TriggersSettingsView))?.Close();
                return;
            }
            // ToArray takes a snapshot of the current items, so adding or removing items later
            // does not change the store being saved.
            var trigger = new TriggerStore()
            {
                ButtonName = ButtonName,
                IsOfficeButton = IsOfficeBtn,
                Triggers = TriggersCollection.ToArray(),
                IsEnabled = IsEnabled
            };
            // Save runs after AddOrUpdate so that it writes data that already includes this store.
            ButtonsVm.TriggerFactory.AddOrUpdate(trigger);
            ButtonsVm.TriggerFactory.Save();
            UIHelper.Instance.SmartpointWindows.FirstOrDefault(a => a.Content.GetType() == typeof(SmartButtons.View.TriggersSettingsView))?.Close();
        }
    }
}
