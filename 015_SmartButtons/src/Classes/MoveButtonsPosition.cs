/*
 * Reorders buttons within either the office or the personal button collection in response to move
 * commands, and opens a triggers settings window for a button. Each move handler first resolves
 * the clicked object to the matching instance held in its collection. It then writes any active
 * view sort into the view's source collection and removes that sort, moves the item, and persists
 * the new order through ButtonsOrdinal. Any exception in a handler is shown as a warning message
 * box instead of being propagated.
 */
using SmartButtons.View;
using SmartButtons.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Classes
{
    static class MoveButtonsPosition
    {
        internal static void MoveTopCommand_Click(object obj)
        {
            try
            {
                // The lookup returns the collection's own instance matched by ButtonName, so
                // IndexOf below finds it even when the command parameter is a different object
                // with the same name.
                MagicButton clickedbutton = GetClickedButton(obj);

                if (clickedbutton != null)
                {
                    if (clickedbutton.IsOffice)
                    {
                        // The view's sort is written into the collection and then removed before
                        // moving. While a sort description is active, the view keeps showing
                        // sorted order, so a Move on the underlying collection would not visibly
                        // change anything.
                        ClearSortDescriptions(WindowsContext.OfficeItems);

                        int index = WindowsContext.OfficeButtonsCollection.IndexOf(clickedbutton);
                        // Index 0 means the button is already first, so no move is made.
                        if (index != 0)
                        {
                            WindowsContext.OfficeButtonsCollection.Move(index, 0);
                        }
                    }

                    else
                    {
                        ClearSortDescriptions(WindowsContext.PersonalItems);

                        int index = WindowsContext.PersonalButtonsCollection.IndexOf(clickedbutton);
                        if (index != 0)
                        {
                            WindowsContext.PersonalButtonsCollection.Move(index, 0);
                        }
                    }
                }

                // The order is saved whether or not a move happened, including when no button was
                // resolved.
                SaveButtonsOrdinal(clickedbutton);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
            }
        }

        internal static void MoveDownCommand_Click(object obj)
        {
            try
            {
                MagicButton clickedbutton = GetClickedButton(obj);

                if (clickedbutton != null)
                {
                    if (clickedbutton.IsOffice)
                    {
                        ClearSortDescriptions(WindowsContext.OfficeItems);

                        int count = WindowsContext.OfficeButtonsCollection.Count;
                        int index = WindowsContext.OfficeButtonsCollection.IndexOf(clickedbutton);
                        // The last index is count - 1. With 5 buttons, index 4 stays put, and
                        // index 2 moves to 3.
                        if (index < (count - 1))
                        {
                            WindowsContext.OfficeButtonsCollection.Move(index, index + 1);
                        }
                    }

                    else
                    {
                        ClearSortDescriptions(WindowsContext.PersonalItems);

                        int count = WindowsContext.PersonalButtonsCollection.Count;
                        int index = WindowsContext.PersonalButtonsCollection.IndexOf(clickedbutton);
                        if (index < (count - 1))
                        {
                            WindowsContext.PersonalButtonsCollection.Move(index, index + 1);
                        }
                    }
                }

                SaveButtonsOrdinal(clickedbutton);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
            }
        }

        internal static void MoveBottomCommand_Click(object obj)
        {
            try
            {
                MagicButton clickedbutton = GetClickedButton(obj);

                if (clickedbutton != null)
                {
                    if (clickedbutton.IsOffice)
                    {
                        ClearSortDescriptions(WindowsContext.OfficeItems);

                        int count = WindowsContext.OfficeButtonsCollection.Count;
                        int index = WindowsContext.OfficeButtonsCollection.IndexOf(clickedbutton);

                        // Moving to count - 1 places the button last. With 5 buttons, index 1
                        // becomes Move(1, 4).
                        if (index != (count - 1))
                        {
                            WindowsContext.OfficeButtonsCollection.Move(index, count - 1);
                        }
                    }

                    else
                    {
                        ClearSortDescriptions(WindowsContext.PersonalItems);

                        int count = WindowsContext.PersonalButtonsCollection.Count;
                        int index = WindowsContext.PersonalButtonsCollection.IndexOf(clickedbutton);

                        if (index != (count - 1))
                        {
                            WindowsContext.PersonalButtonsCollection.Move(index, count - 1);
                        }
                    }
                }

                SaveButtonsOrdinal(clickedbutton);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
            }
        }

        internal static void MoveUp_Click(object obj)
        {
            try
            {
                MagicButton clickedbutton = GetClickedButton(obj);

                if (clickedbutton != null)
                {
                    if (clickedbutton.IsOffice)
                    {
                        ClearSortDescriptions(WindowsContext.OfficeItems);

                        int index = WindowsContext.OfficeButtonsCollection.IndexOf(clickedbutton);
                        // This guard skips the first item and also any negative index.
                        if (0 < index)
                        {
                            WindowsContext.OfficeButtonsCollection.Move(index, index - 1);
                        }
                    }

                    else
                    {
                        ClearSortDescriptions(WindowsContext.PersonalItems);

                        int index = WindowsContext.PersonalButtonsCollection.IndexOf(clickedbutton);
                        if (0 < index)
                        {
                            WindowsContext.PersonalButtonsCollection.Move(index, index - 1);
                        }
                    }
                }

                SaveButtonsOrdinal(clickedbutton);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Persists the order of the whole set of buttons through ButtonsOrdinal; the button
        /// argument is not consulted.
        /// </summary>
        private static void SaveButtonsOrdinal(MagicButton clickedbutton)
        {
            ButtonsOrdinal.UpdateAndSaveKolejnoscCollection();
        }

        private static MagicButton GetClickedButton(object obj)
        {
            // Any parameter that is not a MagicButton yields null. Otherwise IsOffice picks which
            // collection to search, and the first button with an equal ButtonName wins.
            MagicButton clickedButton = obj as MagicButton;
            if (clickedButton != null)
            {
                return (clickedButton.IsOffice ? WindowsContext.OfficeButtonsCollection : WindowsContext.PersonalButtonsCollection)
                    .FirstOrDefault(b => b.ButtonConfig.ButtonName == clickedButton.ButtonConfig.ButtonName);
            }

            return null;
        }

        internal static void SetTriggersCommandExecuted(object obj)
        {
            try
            {
                // Unlike the move handlers, this uses the passed button directly rather than
                // resolving it through GetClickedButton.
                var clickedButton = obj as MagicButton;
                if (clickedButton == null)
                    return;

                // The view model receives only the button's name and office flag, not the button
                // object itself.
                TriggersSetingsViewModel vm = new TriggersSetingsViewModel(clickedButton.ButtonConfig.ButtonName, clickedButton.IsOffice);
                TriggersSettingsView view = new TriggersSettingsView();
                view.DataContext = vm;
                // The toolbar toggle is unchecked before the triggers window is shown.
                Plugin.SmartButtonToolbar.IsChecked = false;

                Helper.ShowSmartPointWindow(view, "Smart Buttons - Triggers Settings", false, new System.Windows.Size(), false, null, WindowStartupLocation.CenterScreen);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
            }
        }

        internal static void ClearSortDescriptions(ICollectionView collectionView)
        {
            // There is nothing to apply when there is no view or no active sort.
            if (collectionView == null ||
				!collectionView.SortDescriptions.Any())
                return;

            var oc = collectionView.SourceCollection as ObservableCollection<MagicButton>;

            // The source collection is reordered to match what the user currently sees, so that
            // later index-based moves act on the displayed order.
            Helper.Sort(oc, (a, b) =>	{
				int res;
                // Only the first sort description's direction is read. The comparison always uses
                // labelText with case-insensitive ordinal rules, whatever property the description
                // names. Descending order is produced by swapping the operands, so for labels "a"
                // and "B" it puts "B" first.
                if (collectionView.SortDescriptions.FirstOrDefault().Direction == ListSortDirection.Ascending)
                    res = string.Compare(a.labelText, b.labelText, StringComparison.OrdinalIgnoreCase);
                else
                    res = string.Compare(b.labelText, a.labelText, StringComparison.OrdinalIgnoreCase);
				return res;
			});
            // Clearing happens after the sort has been applied to the collection. The displayed
            // order therefore stays the same, and subsequent Move calls become visible.
            collectionView.SortDescriptions.Clear();
        }

    }
}
