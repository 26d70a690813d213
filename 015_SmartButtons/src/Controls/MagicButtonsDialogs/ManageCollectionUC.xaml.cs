/*
 * Lets the user describe a collection operation and inserts the matching ManageCollection XML tag
 * into the editor. Each combo box shows enum descriptions, and the selected text is mapped back to
 * its enum by a reverse lookup in the matching description dictionary. The action type decides
 * which of the operate-on and return combos are enabled and which attributes are written. The
 * Loaded handler must run first, because it stores the host window that closing and the Escape and
 * Enter keys depend on.
 */
using SmartButtons.Classes;
using SmartButtons.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for ManageCollectionUC.xaml
    /// </summary>
    public partial class ManageCollectionUC : UserControl
    {
        #region Constructors

        public ManageCollectionUC()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Maps each action type to the description shown in CmbActionType; the description is also
        /// the key used to look the enum back up.
        /// </summary>
        private readonly Dictionary<CmbManagingCollectionActionType, string> _actionType = Helper.GetEnumDescriptionsDictionary<CmbManagingCollectionActionType>().ToDictionary(a => a.Key, b => b.Value);

        private readonly Dictionary<CmbManagingCollectionKeyValue, string> _collectionResult = Helper.GetEnumDescriptionsDictionary<CmbManagingCollectionKeyValue>();
        private readonly Dictionary<DistinctEnumType, string> _filterDistinct = Helper.GetEnumDescriptionsDictionary<DistinctEnumType>();
        /// <summary>
        /// Actions that produce an element; only these enable CmbValueKeyReturn and write a Return
        /// attribute.
        /// </summary>
        private readonly CmbManagingCollectionActionType[] _actionTypeForReturn = new[] { CmbManagingCollectionActionType.NoAction, CmbManagingCollectionActionType.First, CmbManagingCollectionActionType.Last, CmbManagingCollectionActionType.Maximum, CmbManagingCollectionActionType.Minimum };
        /// <summary>
        /// Actions that compute over the items; only these enable CmbValueKeySelector and write
        /// OperateOn. Maximum and Minimum are in both lists, so both combos are enabled for them.
        /// </summary>
        private readonly CmbManagingCollectionActionType[] _actionTypeForOperateOn = new[] { CmbManagingCollectionActionType.Sum, CmbManagingCollectionActionType.Average, CmbManagingCollectionActionType.Maximum, CmbManagingCollectionActionType.Minimum };
        private Window _window;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Shows the error label and disables the submit button when the variable name is null,
        /// empty or whitespace. The result also stops InsertCode_ButtonClick.
        /// </summary>
        private bool ValidateFields()
        {
            string varName = TxtVarName.Text;

            bool fieldValid = true;

            // varname
            if (string.IsNullOrWhiteSpace(varName))
            {
                LblErrVarName.Visibility = Visibility.Visible;
                fieldValid = false;
            }
            else
            {
                LblErrVarName.Visibility = Visibility.Collapsed;
            }

            BtnSubmit.IsEnabled = fieldValid;

            return fieldValid;
        }

        private void InsertCode_ButtonClick(object sender, RoutedEventArgs e)
        {
            string varname = TxtVarName.Text;
            string actionType = (string)CmbActionType.SelectedItem;
            string operatedOn = (string)CmbValueKeySelector.SelectedItem;
            string returnType = (string)CmbValueKeyReturn.SelectedItem;
            string filterType = (string)CmbFilterUnique.SelectedItem;

            // A description with no match yields a default KeyValuePair, so the lookup falls back
            // to the enum's default value.
            CmbManagingCollectionActionType actionTypeEnum = _actionType.FirstOrDefault(v => v.Value == actionType).Key;
            CmbManagingCollectionKeyValue operatedOnEnum = _collectionResult.FirstOrDefault(v => v.Value == operatedOn).Key;
            CmbManagingCollectionKeyValue returnTypeEnum = _collectionResult.FirstOrDefault(v => v.Value == returnType).Key;
            DistinctEnumType filterTypeEnum = _filterDistinct.FirstOrDefault(v => v.Value == filterType).Key;

            // Validation runs after the lookups, so Enter with an empty name leaves the dialog
            // open and inserts nothing.
            if (!ValidateFields())
            {
                return;
            }
            // For the name "total", action First, NoFilter and return None, the result is
            // <ManageCollection VarName="total" ActionType="First"
            // Return="None"></ManageCollection>. OperateOn is left out because First is not in the
            // operate-on list.
            string xmlTag
                    = "<ManageCollection"
                        + AddAttribute("VarName", varname)
                        + AddAttribute("ActionType", actionTypeEnum.ToString())
                        + (filterTypeEnum == DistinctEnumType.NoFilter ? string.Empty : AddAttribute("FilterUnique", filterTypeEnum.ToString()))
                        + (_actionTypeForOperateOn.Contains(actionTypeEnum) ? AddAttribute("OperateOn", operatedOnEnum.ToString()) : string.Empty)
                        + (_actionTypeForReturn.Contains(actionTypeEnum) ? AddAttribute("Return", returnTypeEnum.ToString()) : string.Empty)
                        + "></ManageCollection>";

            // Sends the finished tag to the editor before the dialog closes.
            SpeedListEditor.UpdateTextAction(xmlTag);

            CloseButton_Click(null, null);
        }

        private void OnActionTypeChange(object sender, SelectionChangedEventArgs e)
        {
            string cmbActionType = (string)CmbActionType.SelectedItem;
            CmbManagingCollectionActionType actionTypeEnum = _actionType.FirstOrDefault(v => v.Value == cmbActionType).Key;

            // Disables the combos that do not apply, which keeps the UI in step with the
            // attributes that InsertCode_ButtonClick will write.
            CmbValueKeyReturn.IsEnabled = _actionTypeForReturn.Contains(actionTypeEnum);
            CmbValueKeySelector.IsEnabled = _actionTypeForOperateOn.Contains(actionTypeEnum);
        }

        /// <summary>
        /// Returns a leading space plus attribute="value" with the value trimmed, or an empty
        /// string when the value is null, empty or whitespace, so the result can be appended
        /// straight after the tag name. For example, (" VarName", " total ") gives VarName="total".
        /// </summary>
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string cleanxt = txt.Trim();

            if (!string.IsNullOrEmpty(cleanxt))
            {
                return $" {attribute}=\"{cleanxt}\"";
            }

            return "";
        }

        /// <summary>
        /// Works like AddAttribute but also leaves out the default value, compared
        /// case-insensitively: "false" is dropped normally, and "true" is dropped when revers is
        /// set. For example, ("X", "False") gives "", while ("X", "False", true) gives X="False".
        /// </summary>
        private string AddTrueFalseAttribute(string attribute, string txt, bool revers = false)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            string cleanTxt = txt.Trim();
            string result = string.Empty;
            if (revers == true)
            {
                result = string.IsNullOrEmpty(cleanTxt) || cleanTxt.ToLower() == "true" ? "" : $" {attribute}=\"{cleanTxt}\"";
            }
            else
            {
                result = string.IsNullOrEmpty(cleanTxt) || cleanTxt.ToLower() == "false" ? "" : $" {attribute}=\"{cleanTxt}\"";
            }
            return result;
        }

        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            // Depends on _window, which uc_Loaded assigns.
            _window.Close();
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(TxtVarName);

            _window = Window.GetWindow(this);
            // Keys are handled at window level, so Escape and Enter act wherever focus sits in the
            // dialog.
            _window.KeyDown += Window_KeyDown;

            string[] cmbActionType = _actionType.Select(a => a.Value).ToArray();
            CmbActionType.ItemsSource = cmbActionType;
            CmbActionType.SelectedItem = cmbActionType.First();
            // This replaces the first-item selection just above, so the second action description
            // starts selected.
            CmbActionType.SelectedIndex = 1;

            string[] cmbFilterUnique = _filterDistinct.Select(a => a.Value).ToArray();
            CmbFilterUnique.ItemsSource = cmbFilterUnique;
            CmbFilterUnique.SelectedItem = cmbFilterUnique.First();

            string[] cmbCollectionResult = _collectionResult.Select(a => a.Value).ToArray();

            // The operate-on combo leaves out None, while the return combo below offers every
            // value.
            string[] cmbCollectionResultWithoutNone = _collectionResult.Where(a => a.Key != CmbManagingCollectionKeyValue.None).Select(a => a.Value).ToArray();
            CmbValueKeySelector.ItemsSource = cmbCollectionResultWithoutNone;
            CmbValueKeySelector.SelectedItem = cmbCollectionResultWithoutNone.First();

            CmbValueKeyReturn.ItemsSource = cmbCollectionResult;
            CmbValueKeyReturn.SelectedItem = cmbCollectionResult.First();
            // The handler is attached only after setup, and the single check that follows disables
            // submit while the name is still empty.
            TxtVarName.TextChanged += Field_TextChanged;
            ValidateFields();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
                return;
            }

            if (e.Key == Key.Enter)
            {
                // Enter uses the same path as the insert button, including validation.
                InsertCode_ButtonClick(null, null);
                return;
            }
        }

        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateFields();
        }

        #endregion Methods
    }
}
