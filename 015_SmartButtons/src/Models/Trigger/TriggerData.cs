/*
 * Adds a fresh GUID id and a remove command to TriggerBase, both left out of JSON; each new
 * trigger starts with PostAction set to true.
 */
using Newtonsoft.Json;
using SmartButtons.Classes;
using SmartButtons.ViewModels;
using System;
using System.Windows.Input;

namespace SmartButtons.Models.Trigger
{
    public class TriggerData : TriggerBase
    {
        [JsonIgnore]
        public ICommand RemoveTriggerCommand { get; set; }
        [JsonIgnore]
        public string Id { get; set; }

        public TriggerData()
        {
            Id = Guid.NewGuid().ToString();
            PostAction = true;
            RemoveTriggerCommand = new RelayCommand(RemoveTriggerCommandexecuted);
        }

        private void RemoveTriggerCommandexecuted(object obj)
        {
            // The command parameter, cast to TriggerData, is removed from the static
            // TriggersSetingsViewModel.TriggersCollection; a parameter of any other type becomes
            // null.
            TriggersSetingsViewModel.TriggersCollection.Remove(obj as TriggerData);
        }
    }
}
