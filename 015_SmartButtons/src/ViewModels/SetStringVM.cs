/*
 * Manages the list of screen-write rows (text, row, column and item number) edited in a window;
 * the type itself derives from Window. The constructor replaces the static SetStringItemsOC with a
 * list holding one default row: "input1" at row 1, column 1, item number 0. The add command
 * appends a row with the lowest unused item number, and the delete command removes the row passed
 * as its parameter. Because the list is static, all instances share whichever list was created
 * last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SmartButtons.Classes;
using SmartButtons.Controls.MagicButtonsDialogs;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit.Document;
using Telerik.Windows.Controls;
using SmartButtonsCommon;
using System.Windows.Media.Animation;
using Fenvato.Smartpoint.Helpers;

namespace SmartButtons.ViewModels
{
    public class SetStringVM : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChangedHandler = PropertyChanged;
            if (propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        ICommand onDeleteCBItemCommand;
        public ICommand OnDeleteCBItemCommand
        {
            get
            {
                // Created on first read and reused afterward; the add command below works the same
                // way.
                return onDeleteCBItemCommand ?? (onDeleteCBItemCommand = new RelayCommand(DeleteCBItem));
            }
        }
        ICommand onAddCBItemCommand;
        public ICommand OnAddCBItemCommand
        {
            get
            {
                return onAddCBItemCommand ?? (onAddCBItemCommand = new RelayCommand(AddCBItem));
            }
        }

        void AddCBItem(object obj)
        {
            var itemList = SetStringItemsOC.Select(a => a.Itemnumber).ToList();
            // Finds the smallest non-negative item number not in use. With 0, 1 and 3 taken,
            // Except yields 2 first. Except streams the range, so it stops at the first gap
            // instead of walking the whole int range.
            var first = Enumerable.Range(0, int.MaxValue).Except(itemList).FirstOrDefault();
            SetStringItemsOC.Add(new SetStringModel()
            {
                Itemnumber = first,
            });
        }
        void DeleteCBItem(object obj)
        {
            // A direct cast, so a parameter that is not a SetStringModel throws
            // InvalidCastException. Removing a row that is not in the list changes nothing.
            SetStringModel setStringModel = (SetStringModel)obj;
            SetStringItemsOC.Remove(setStringModel);
        }
        public static ObservableCollection<SetStringModel> SetStringItemsOC { get; set; }

        public SetStringVM()
        {
            SetStringItemsOC = new ObservableCollection<SetStringModel>();
            SetStringModel setStringModel = new SetStringModel()
            {
                Column = 1,
                StringItem = "input1",
                Row = 1,
                Itemnumber = 0
            };
            SetStringItemsOC.Add(setStringModel);
        }
    }
}
