/*
 * Keeps the list of Excel read entries shown in a dialog, each one known only by a new GUID
 * string. The list starts with one entry, and AddMoreExcelCommand appends another. A delete
 * request raised by an ExcelInfoUC removes the matching key after the user answers Yes. The
 * handler is attached to a static event, so the event keeps this instance referenced until Dispose
 * detaches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using SmartButtons.Classes;
using SmartButtons.Controls.MagicButtonsDialogs;

namespace SmartButtons.ViewModels
{
    public class ReadExcelVm : INotifyPropertyChanged, IDisposable
    {
        private bool _disposed;

        public ICommand AddMoreExcelCommand { get; set; }

        public ObservableCollection<string> ReadExcelItems { get; set; }

        public ReadExcelVm()
        {
            ReadExcelItems = new ObservableCollection<string>();
            // Delete requests pass this string back as the key to remove.
            ReadExcelItems.Add(Guid.NewGuid().ToString());
            AddMoreExcelCommand = new RelayCommand(ExecuteAddMoreExcelCommand);
            ExcelInfoUC.OnDeleteRequested += ExcelInfoUC_OnDeleteRequested;
        }
        private void ExcelInfoUC_OnDeleteRequested(string key)
        {
            // The event is static, so every live ReadExcelVm receives each request and shows its
            // own prompt. Remove does nothing when the key is not in this list.
            if (System.Windows.MessageBox.Show("Are you sure you want to delete?", "Delete", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                ReadExcelItems.Remove(key);
            }
        }
        public void ExecuteAddMoreExcelCommand(object obj)
        {
            ReadExcelItems.Add(Guid.NewGuid().ToString());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Dispose

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs at most once. After _disposed is set, later calls return at once. With
            // disposing false nothing is detached, but the flag is still set.
            if (this._disposed)
            {
                return;
            }
            if (disposing)
            {
                ExcelInfoUC.OnDeleteRequested -= ExcelInfoUC_OnDeleteRequested;
            }
            this._disposed = true;
        }

        #endregion
    }
}
