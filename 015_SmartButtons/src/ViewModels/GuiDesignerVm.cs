/*
 * View model for a WPF form designer. It accepts palette controls dropped onto a canvas, lets the
 * user arrange them through keyboard and button commands, and on submit turns the design into
 * dialog XML for the text editor. Nearly all state lives in the view it wraps: the canvas, the
 * selection list (its last entry is the current control) and the map from each placed control to
 * its property editor. New controls always go through GenerateAndSetupUiControl and then
 * AddControlToCanvasPanel, which snaps, adds and selects them. GridDensityValue is shared as the
 * snap size, the arrow-key step and the gap used when placing controls below a selection.
 */
using System.Collections;
using GongSolutions.Wpf.DragDrop;
using SmartButtons.AvalonEditor;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Controls.MagicButtonsDialogs;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using SmartButtons.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Color = System.Drawing.Color;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;

namespace SmartButtons.ViewModels
{
    /// <summary>
    /// Drop-target and change-notifying view model. Most commands take the canvas as their
    /// parameter but read selection and editor state from the wrapped view.
    /// </summary>
    public class GuiDesignerVm : IDropTarget, INotifyPropertyChanged
    {
        /// <summary>
        /// Owns the canvas, the selection list and the element-to-editor map that every command
        /// reads or changes.
        /// </summary>
        private readonly GuiDesignerView _view;
        private string _statusMessage = null;
        private WindowDropHandler _windowDropHandler;
        private ICommand _copyUiControlCommand;
        private ICommand _selectAllUiControlCommand;
        /// <summary>
        /// Grid cell size in pixels, starting at 10 and stepped by the slider command within
        /// MinGridDensity and MaxGridDensity.
        /// </summary>
        private int _gridDensityValue = 10;
        private ICommand _gridDensityValueSliderChangeCommand;
        private ICommand _selectNextControlCommand;
        private ICommand _addUiControlToEditorCommand;
        private ICommand _moveUiControlCommand;
        private ICommand _deleteUiControlCommand;
        private ICommand _showHideGridLinesCommand;
        private ICommand _resetCommand;
        private ICommand _cancelCommand;
        private ICommand _submitCommand;
        private int _widthTextBox;
        private int _heightTextBox;
        private string _windowFormTitle;
        private bool _doNotAllowCancel;
        private bool _showWarningWhenCancel;
        /// <summary>
        /// Canvas children of these types are not designed controls, so ExcludeLines and
        /// ResetCommandExecuted skip them when selecting, deleting, copying or clearing.
        /// </summary>
        internal static Type[] ExcludedUiControlTypes = { typeof(Line), typeof(Border) };
        private bool _showHideProperties = true;
        private string _mouseMovePosition;
        private string _windowId;
        private string _submitButtonName = "SUBMIT";
        private bool _isCustomView = true;

        public bool SizeToContent { get; set; } = true;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shares the caller's view, so commands act on that view's canvas and selection.
        /// </summary>
        public GuiDesignerVm(GuiDesignerView view)
        {
            _view = view;
        }

        /// <summary>
        /// Creates a view of its own instead of using one supplied by the caller.
        /// </summary>
        public GuiDesignerVm()
        {
            _view = new GuiDesignerView();
        }

        public string MouseMovePosition
        {
            get => _mouseMovePosition;
            set
            {
                _mouseMovePosition = value;
                OnPropertyChanged();
            }
        }
        public bool IsCustomView
        {
            get => _isCustomView;
            set
            {
                _isCustomView = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Each change is pushed to the view at once, with false marking it as the width, before
        /// bindings are notified.
        /// </summary>
        public int WidthTextBox
        {
            get => _widthTextBox;
            set
            {
                _widthTextBox = value;
                _view.CustomSizeValueChanged(false, value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Same as WidthTextBox, but true tells the view the value is the height.
        /// </summary>
        public int HeightTextBox
        {
            get => _heightTextBox;
            set
            {
                _heightTextBox = value;
                _view.CustomSizeValueChanged(true, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The current control is the last one in the selection list, or null when nothing is
        /// selected.
        /// </summary>
        private UIElement SelectedElement => _view.SelectedElements.LastOrDefault();
        private List<UIElement> SelectedElements => _view.SelectedElements;
        public int MinGridDensity => 5;
        public int MaxGridDensity => 50;

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting the same value returns early, so the grid is not redrawn needlessly.
        /// </summary>
        public int GridDensityValue
        {
            get => _gridDensityValue;
            set
            {
                if (value == _gridDensityValue)
                    return;

                _gridDensityValue = value;
                OnPropertyChanged();
                // Old lines are removed first. A background-priority dispatcher call that sleeps
                // 50 ms lets higher-priority queued work finish before the grid is drawn at the
                // new spacing.
                _view.RemoveGridLines();
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Thread.Sleep(50); }));
                _view.DrawGrid();
            }
        }

        /// <summary>
        /// Setting the same value returns early, so the view's size handler does not run again.
        /// </summary>
        public bool ShowHideProperties
        {
            get => _showHideProperties;
            set
            {
                if (_showHideProperties == value)
                    return;

                _showHideProperties = value;
                OnPropertyChanged();
                // Runs the view's size handler at background priority, so higher-priority queued
                // work such as layout finishes before sizes are recalculated.
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(_view.OnUserControlSizeChanged));
            }
        }
        public string WindowFormTitle
        {
            get => _windowFormTitle;
            set
            {
                _windowFormTitle = value;
                OnPropertyChanged();
            }
        }

        public string SubmitButtonName
        {
            get => _submitButtonName;
            set
            {
                _submitButtonName = value;
                OnPropertyChanged();
            }
        }
        public bool DoNotAllowCancel
        {
            get => _doNotAllowCancel;
            set
            {
                _doNotAllowCancel = value;
                OnPropertyChanged();
            }
        }

        public bool HideSubmitButton
        {
            get => _hideSubmitButton;
            set
            {
                _hideSubmitButton = value;
                OnPropertyChanged();
            }
        }
        public bool ShowWarningWhenCancel
        {
            get => _showWarningWhenCancel;
            set
            {
                _showWarningWhenCancel = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// A GUID string is created on the first read while the id is null or empty, and it stays
        /// the same after that. Setting it to null or empty makes the next read create a fresh one.
        /// </summary>
        public string WindowId
        {
            get
            {
                if (string.IsNullOrEmpty(_windowId))
                    _windowId = Guid.NewGuid().ToString();

                return _windowId;
            }
            set => _windowId = value;
        }

        /// <summary>
        /// Built on first access. The handler reports its messages through StatusMessage, so they
        /// reach the status bar binding.
        /// </summary>
        public WindowDropHandler CustomDropHandler => _windowDropHandler ??= new WindowDropHandler(s =>
        {
            StatusMessage = s;
        });

        public List<DragDropUiControl> PossibleControls => UiElementsStaticStorage.PossibleUiControls;
        private bool _hideSubmitButton;

        /// <summary>
        /// Closes the host window without setting DialogResult, unlike SubmitCommand.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ??= new RelayCommand(c =>
        {
            Window.GetWindow(_view)?.Close();
        });

        /// <summary>
        /// Needs the canvas as its parameter, otherwise it does nothing. If the code tab is open,
        /// the third tab is selected first. If the second tab is still the selected one after that
        /// assignment, submission stops without producing XML.
        /// </summary>
        public ICommand SubmitCommand => _submitCommand ??= new RelayCommand(o =>
        {
            if (!(o is Canvas canvas))
                return;
            if (_view.CodeViewTab.IsSelected)
            {
                _view.MainTabControl.SelectedItem = _view.MainTabControl.Items[2];
                if (_view.MainTabControl.SelectedItem == _view.MainTabControl.Items[1])
                    return;
            }

            XElement xElement = _view.GenerateDialogXml(SizeToContent);
            // With InsertLength below 1 the XML is inserted as new text. Otherwise it replaces
            // InsertLength characters starting at InsertStartIndex. Both paths go through static
            // delegates and do nothing when those are null.
            if (_view.InsertLength < 1)
                SpeedListEditor.UpdateTextAction?.Invoke(xElement.ToString());
            else
                SpeedListEditor.ReplaceText?.Invoke(xElement.ToString(), _view.InsertStartIndex, _view.InsertLength);
            Window window = Window.GetWindow(_view);
            if (window != null)
            {
                // The window is closed with DialogResult true, which tells whoever opened it that
                // the design was submitted.
                window.DialogResult = true;
                window.Close();
            }
        });

        public ICommand ResetCommand => _resetCommand ??=  new RelayCommand(ResetCommandExecuted);

        /// <summary>
        /// A parameter of true draws the grid. Anything else, including false, null or a non-bool,
        /// removes the grid lines.
        /// </summary>
        public ICommand ShowHideGridLinesCommand => _showHideGridLinesCommand ?? (_showHideGridLinesCommand = new RelayCommand(o =>
        {
            if (o is bool b && b)
                _view.DrawGrid();
            else
                _view.RemoveGridLines();
        }));

        /// <summary>
        /// The parameter is an array of [canvas, key]. Each selected control moves one grid step in
        /// the arrow's direction, but only if it stays fully inside the canvas. Other keys leave
        /// positions unchanged. A bad parameter, or a selected element that is not a
        /// FrameworkElement, ends the loop, so any remaining controls are not moved.
        /// </summary>
        public ICommand MoveUiControlCommand => _moveUiControlCommand ?? (_moveUiControlCommand = new RelayCommand(o =>
        {
            foreach (UIElement child in SelectedElements)
            {
                if (!(o is object[] objs) || objs.Length == 0 || !(objs[1] is Key key) || !(objs[0] is Canvas canvas))
                    return;
                double originalLeft = Canvas.GetLeft(child);
                double originalTop = Canvas.GetTop(child);
                if (!(child is FrameworkElement frameworkElement))
                    return;

                double newLeft = originalLeft;
                double newTop = originalTop;
                switch (key)
                {
                    case Key.Down:
                        // Bottom-edge check. With step 10, top 95, height 20 and canvas height
                        // 120, the sum is 125, which is over 120, so the control stays where it
                        // is.
                        if (originalTop + GridDensityValue + frameworkElement.ActualHeight <= canvas.ActualHeight)
                        {
                            newTop = originalTop + GridDensityValue;
                            Canvas.SetTop(child, newTop);
                        }

                        break;
                    case Key.Up:
                        if (originalTop - GridDensityValue >= 0.0)
                        {
                            newTop = originalTop - GridDensityValue;
                            Canvas.SetTop(child, newTop);
                        }

                        break;
                    case Key.Left:
                        if (originalLeft - GridDensityValue >= 0.0)
                        {
                            newLeft = originalLeft - GridDensityValue;
                            Canvas.SetLeft(child, newLeft);
                        }

                        break;
                    case Key.Right:
                        if (originalLeft + GridDensityValue + frameworkElement.ActualWidth <= canvas.ActualWidth)
                        {
                            newLeft = originalLeft + GridDensityValue;
                            Canvas.SetLeft(child, newLeft);
                        }

                        break;
                }

                // Shows the rounded left, top, width and height. Each loop pass overwrites the
                // message, so the last selected control's values remain.
                StatusMessage = string.Format(_view.SizeAndPositionTemplate, new object[4]
                {
                    Math.Round(newLeft),
                    Math.Round(newTop),
                    Math.Round(frameworkElement.ActualWidth),
                    Math.Round(frameworkElement.ActualHeight)
                });
            }
        }));

        /// <summary>
        /// Does nothing when nothing is selected or the canvas holds no designed controls. The
        /// removal itself happens in ClearAllSelectedItems(true).
        /// </summary>
        public ICommand DeleteUiControlCommand => _deleteUiControlCommand ?? (_deleteUiControlCommand = new RelayCommand(o =>
        {
            if (!(SelectedElement is UIElement element) || !(o is Canvas canvas1))
                return;

            List<UIElement> canvasVisualChildren = ExcludeLines(canvas1.Children);
            if (!canvasVisualChildren.Any())
                return;

            _view.ClearAllSelectedItems(true);
            // The children are read again because the clear has changed the canvas. The last
            // remaining control, if any, is then selected.
            canvasVisualChildren = ExcludeLines(canvas1.Children);
            if (canvasVisualChildren.Count > 0)
                _view.SelectUiElement(canvasVisualChildren.LastOrDefault());
            _view.OnUserControlSizeChanged();
        }));

        /// <summary>
        /// Accepts either a palette item or its name, matched without regard to case. An unknown
        /// name or a null item does nothing.
        /// </summary>
        public ICommand AddUiControlToEditorCommand => _addUiControlToEditorCommand ?? (_addUiControlToEditorCommand = new RelayCommand(o =>
        {
            if (!(o is DragDropUiControl control))
            {
                if (!(o is string type))
                    return;
                control = PossibleControls.FirstOrDefault(a => a.ControlName.Equals(type, StringComparison.OrdinalIgnoreCase));
            }
            if (control == null)
                return;

            // With a selection, the new control goes at the smallest left edge among the selected
            // controls and one grid step below their lowest bottom edge. For example, tops 20 and
            // 60 with heights 30 and 20 and step 10 give y = 80 + 10 = 90. With no selection it
            // goes to (20, 20), which is then snapped to the grid.
            if (SelectedElement is UIElement)
            {
                double maxTopPlusHeight = SelectedElements.Max(s => Canvas.GetTop(s) + (s as FrameworkElement)?.ActualHeight ?? 0);
                double minTop = SelectedElements.Min(Canvas.GetLeft);
                Point dp = new (minTop, maxTopPlusHeight + GridDensityValue);
                var uiElement = GenerateAndSetupUiControl(dp, control);
                AddControlBelowSelectedControl(control, _view.myCanvas, dp, uiElement);
            }
            else
            {
                var dropPosition = new Point(20, 20);
                AddControlToCanvasPanel(dropPosition, control, _view.myCanvas);
            }
        }));

        /// <summary>
        /// The parameter is an array of [slider, sign]. "+" adds MinGridDensity (5) and any other
        /// string subtracts it, and the result is clamped to 5–50. For example, 10 becomes 15, and
        /// 5 minus 5 gives 0, which is clamped to 5.
        /// </summary>
        public ICommand CellSizeSliderChangeCommand => _gridDensityValueSliderChangeCommand ?? (_gridDensityValueSliderChangeCommand = new RelayCommand(o =>
        {
            if (!(o is object[] objects) || !(objects[1] is string str) || !(objects[0] is Slider slider))
                return;
            double newValue = slider.Value + (str.Equals("+") ? MinGridDensity : -MinGridDensity);
            if (newValue < MinGridDensity)
                slider.Value = MinGridDensity;
            else if (newValue > MaxGridDensity)
                slider.Value = MaxGridDensity;
            else
                slider.Value = newValue;
        }));

        /// <summary>
        /// Clears the selection, then gives every designed control a border adorner and a selection
        /// entry. If a control has no adorner layer it is still selected, just without the border.
        /// </summary>
        public ICommand SelectAllUiControlCommand => _selectAllUiControlCommand ?? (_selectAllUiControlCommand = new RelayCommand(o =>
        {
            var canvas = _view.myCanvas;
            _view.ClearAllSelectedItems(false);
            foreach (UIElement visualChild in ExcludeLines(canvas.Children))
            {
                AdornerLayer.GetAdornerLayer(visualChild)?.Add(new BorderAdorner(visualChild, _view.SizePositionUpdate));
                _view.AddItemToSelectedCollection(visualChild, false);
            }

            // The canvas gets focus so that later keyboard commands, such as arrow moves, reach
            // it.
            canvas.Focus();
        }));

        /// <summary>
        /// Each selected control is copied through its editor's XML and given a new VarName. A
        /// fresh control of the same type is built from that XML and placed below the selected
        /// block, and any field behaviour is duplicated under the new name. A selected element with
        /// no editor ends the command early, and the selection is not updated.
        /// </summary>
        public ICommand CopyUiControlCommand => _copyUiControlCommand ?? (_copyUiControlCommand = new RelayCommand(o =>
        {
            if (!(SelectedElement is UIElement element) || !(o is Canvas myCanvas))
                return;

            var hashes = new List<int>();
            foreach (var sourceElement in SelectedElements)
            {
                if (!_view.UiControlEditorViews.ContainsKey(sourceElement))
                    return;
                DesignerPropertiesControlBase propertiesControlBase = _view.UiControlEditorViews[sourceElement];
                // With XmlResolver set to null, no external resources referenced by the XML are
                // fetched while it is parsed.
                var xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.LoadXml(propertiesControlBase.GenerateXml());
                XElement xElement = xmlDocument.ConvertToXElement();
                IncrementVarName(xElement);
                DragDropUiControl controlType = PossibleControls.FirstOrDefault(a => a.Type == sourceElement.GetType());
                
                // A default Point is passed, so the Loaded handler posts no status message for the
                // copy.
                var newUiElement = GenerateAndSetupUiControl(new Point(), controlType);
                _view.LoadUiControl(new Point(-1,-1), newUiElement, xElement);

                if (newUiElement != null)
                {
                    // The hash codes are recorded so that the copies can be found on the canvas
                    // and selected once the loop ends.
                    hashes.Add(newUiElement.GetHashCode());
                    Point coordinatesBasedOnSource = CalculateCoordinatesBasedOnSource(sourceElement);
                    AddControlBelowSelectedControl(controlType, myCanvas, coordinatesBasedOnSource, newUiElement, true);
                    var fieldName = propertiesControlBase.VariableName;
                    var fieldType = DynamicFieldsHelper.GetFieldType(propertiesControlBase);
                    FieldBehaviour existingFieldBehaviour = _view.FindFieldBehaviour(fieldName, fieldType);
                    if (existingFieldBehaviour != null)
                    {
                        // A round trip through a string gives a separate FieldBehaviour object,
                        // which is then renamed to the copy's new VarName.
                        var copyOfFieldBehaviour = DynamicFieldsHelper.ConvertStringToFieldBehaviour(DynamicFieldsHelper.ConvertFieldBehaviourToString(existingFieldBehaviour));
                        copyOfFieldBehaviour.FieldName = xElement.AttributeIC("VarName").Value;
                        _view.FieldBehaviourWrapper.FieldBehaviours.Add(copyOfFieldBehaviour);
                    }
                }
            }

            _view.ClearAllSelectedItems(false);
            foreach (var visualChild in ExcludeLines(_view.myCanvas.Children).Where(e => hashes.Contains(e.GetHashCode())))
                _view.AddItemToSelectedCollection(visualChild, false);
            _view.UpdateDesignerStatus();
        }));

        /// <summary>
        /// Steps backwards through the designed controls in canvas order and wraps from the first
        /// to the last. For example, with three controls and index 0 selected, the index becomes 3
        /// and element 2 is chosen. A selection that is not in the list gives index -1, which also
        /// wraps to the last control.
        /// </summary>
        public ICommand SelectNextControlCommand => _selectNextControlCommand ?? (_selectNextControlCommand = new RelayCommand(o =>
        {
            if (!(o is Canvas canvas))
                return;

            List<UIElement> canvasVisualChildren = ExcludeLines(_view.myCanvas.Children);
            if (canvasVisualChildren.Count == 0)
                return;

            UIElement nextElement;
            if (SelectedElement != null)
            {
                int index = canvasVisualChildren.IndexOf(SelectedElement);
                if (index - 1 < 0)
                    index = canvasVisualChildren.Count;
                nextElement = canvasVisualChildren[index - 1];
                _view.UnselectCurrentUiElement();
            }
            else
            {
                // With nothing selected, the last control on the canvas is taken.
                nextElement = canvasVisualChildren[canvasVisualChildren.Count - 1];
            }

            _view.SelectUiElement(nextElement);
        }));

        /// <summary>
        /// Offers a highlighted copy effect only when there is data and the target is a canvas. For
        /// any other target nothing is set.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data == null || !(dropInfo.VisualTarget is Canvas adornedElement))
                return;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Copy;
            GongSolutions.Wpf.DragDrop.DragDrop.SetDropTargetAdornerBrush(adornedElement, Brushes.Chartreuse);
        }

        /// <summary>
        /// Drops onto anything other than a canvas, and payloads other than a palette control, are
        /// ignored.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // only DragDropUiControl is supported on Drop
            if (!(dropInfo.VisualTarget is Canvas canvasPanel) || !(dropInfo.Data is DragDropUiControl dragDropUiControl))
                return;
            AddControlToCanvasPanel(dropInfo.DropPosition, dragDropUiControl, canvasPanel);
        }

        /// <summary>
        /// Without uiElement, a new control is created and snapped to the grid. With uiElement, the
        /// position already set on it is kept. doNotAddToSelectedList leaves the selection alone,
        /// which the copy command uses so it can select all copies afterwards.
        /// </summary>
        private void AddControlToCanvasPanel(Point dropPosition, DragDropUiControl control, Canvas canvasPanel, UIElement uiElement = null, bool doNotAddToSelectedList = false)
        {
            var newUiElement = GenerateAndSetupUiControl(dropPosition, control, uiElement);
            if (newUiElement == null)
                return;
            if (uiElement == null)
            {
                // Snaps to the nearest grid line. A remainder below half a cell rounds down, and
                // anything else rounds up. With step 10, Y 37 gives remainder 7 and moves to 40,
                // while Y 23 gives remainder 3 and moves to 20. A remainder of exactly 5 rounds
                // up.
                double snapOffsetY = dropPosition.Y % GridDensityValue;
                if (snapOffsetY < GridDensityValue / 2d)
                    snapOffsetY = -snapOffsetY;
                else
                    snapOffsetY = GridDensityValue - snapOffsetY;
                Canvas.SetTop(newUiElement, dropPosition.Y + snapOffsetY);
                double snapOffsetX = dropPosition.X % GridDensityValue;
                if (snapOffsetX < GridDensityValue / 2d)
                    snapOffsetX = -snapOffsetX;
                else
                    snapOffsetX = GridDensityValue - snapOffsetX;
                Canvas.SetLeft(newUiElement, dropPosition.X + snapOffsetX);
            }

            Helper.AddToCanvasWithOrdinal(canvasPanel, newUiElement);
            if (!doNotAddToSelectedList)
            {
                _view.UnselectCurrentUiElement();
                _view.SelectUiElement(newUiElement);
            }
        }

        /// <summary>
        /// Uses the supplied element or creates one from the palette item, and returns null if none
        /// results. The Loaded and SizeChanged handlers are attached only to FrameworkElements.
        /// </summary>
        internal UIElement GenerateAndSetupUiControl(Point dropPosition, DragDropUiControl control, UIElement uiElement = null)
        {
            var newUiElement = uiElement ?? control.GenerateControl();
            if (newUiElement == null)
                return null;

            if (newUiElement is FrameworkElement fe)
            {
                fe.Loaded += (sender, args) =>
                {
                    // The loaded size is cut to whole pixels before it is reported.
                    Size newSize = new ((int)fe.ActualWidth, (int)fe.ActualHeight);
                    // A drop position of (0,0) is treated as "no position", so nothing is posted
                    // to the status bar.
                    if (dropPosition != new Point())
                    {
                        var rect = new Rect(dropPosition, newSize);
                        StatusMessage = string.Format(_view.SizeAndPositionTemplate, new object[4]
                        {
                            Math.Round(rect.X),
                            Math.Round(rect.Y),
                            Math.Round(rect.Width),
                            Math.Round(rect.Height)
                        });
                    }
                    _view.OnUserControlSizeChanged();
                    if (!_view.UiControlEditorViews.ContainsKey(fe))
                        return;
                    // The editor's update events are switched on only after the control has
                    // loaded, and only if an editor is registered for it.
                    _view.UiControlEditorViews[fe].EnableUpdateEvents = true;
                };
                fe.SizeChanged += (sender, args) =>
                {
                    _view.OnUserControlSizeChanged();
                    // A text block taller than 25 px is aligned to the top, otherwise it is
                    // centred. Its actual width is passed to a TextBlockUC editor.
                    if (fe is MyTextBlock myTextBlock)
                    {
                        DesignerPropertiesControlBase editorView = _view.UiControlEditorViews[fe];
                        myTextBlock.VerticalAlignmentTextBlock = myTextBlock.ActualHeight > 25.0 ? VerticalAlignment.Top : VerticalAlignment.Center;
                        if (editorView is TextBlockUC textBlockUc)
                            textBlockUc.TextBlockActualWidth = myTextBlock.ActualWidth;
                    }
                };
            }
            return newUiElement;
        }
        
        /// <summary>
        /// Needs the canvas as its parameter. Every child except the excluded types is removed,
        /// then the editor map, properties panel and selection are cleared. Taking an array
        /// snapshot first lets children be removed while the filtered sequence is being walked.
        /// </summary>
        internal void ResetCommandExecuted(object obj)
        {
            if (!(obj is Canvas myCanvas))
                return;
            foreach (FrameworkElement child in myCanvas.Children.Cast<FrameworkElement>().ToArray().
                Where(a=> !ExcludedUiControlTypes.Contains(a.GetType())))
                myCanvas.Children.Remove(child);
            _view.UiControlEditorViews.Clear();
            _view.HidePropertiesPanel();
            _view.ClearAllSelectedItems(false);
        }

        /// <summary>
        /// Rewrites the VarName attribute to a name that no editor uses, compared without regard to
        /// case. "button3" gives "button4", and "button" gives "button1". If "button4" is already
        /// taken the number keeps rising, giving "button5". A missing or blank VarName is left
        /// unchanged.
        /// </summary>
        private void IncrementVarName(XElement xmlControl)
        {
            var namePrefix = string.Empty;
            var attr = CaseInsensitiveExtensionMethods.AttributeIC(xmlControl, "VarName");
            if (attr==null || String.IsNullOrWhiteSpace(attr.Value))
                return;
            Match match = Regex.Match(attr.Value, ".*?(\\d+)$");
            int varNumber = 1;
            var newVarName = attr.Value;
            namePrefix = newVarName;
            if (match.Success && match.Groups.Count > 1 && int.TryParse(match.Groups[1].Value, out varNumber))
            {
                newVarName = newVarName.TrimEnd(varNumber.ToString(), StringComparison.OrdinalIgnoreCase);
                namePrefix = newVarName;
                ++varNumber;
            }
            newVarName = newVarName + varNumber;
            // At most 500 candidates are checked. After that the last name reached is written,
            // whether or not it is free.
            for (int index = 0; index < 500; ++index)
            {
                if (!_view.UiControlEditorViews.Any(v => string.Equals(v.Value.VariableName, newVarName, StringComparison.OrdinalIgnoreCase)))
                    break;
                var varString = "" + ++varNumber;
                newVarName = namePrefix + varString;
            }
            attr.SetValue(newVarName);
        }

        /// <summary>
        /// The position is set before the call, so AddControlToCanvasPanel, which receives an
        /// existing element, keeps it instead of snapping it.
        /// </summary>
        private void AddControlBelowSelectedControl(DragDropUiControl controlType, Canvas canvasPanel,
            Point coordinates, UIElement newUiElement, bool doNotAddToSelectedList = false)
        {
            Canvas.SetTop(newUiElement, coordinates.Y);
            Canvas.SetLeft(newUiElement, coordinates.X);
            AddControlToCanvasPanel(coordinates, controlType, canvasPanel, newUiElement, doNotAddToSelectedList);
        }

        /// <summary>
        /// Moves the source down by the full height of the selected block plus one grid step and
        /// keeps its left edge. For example, tops 20 and 50 with a lowest bottom of 80 give a block
        /// height of 60. A source at top 50 with step 10 then lands at 60 + 50 + 10 = 120, so
        /// copies keep their relative layout.
        /// </summary>
        private Point CalculateCoordinatesBasedOnSource(UIElement sourceElement)
        {
            var minTop = SelectedElements.Min(Canvas.GetTop);
            var maxTop = SelectedElements.Max(s => Canvas.GetTop(s) + (s as FrameworkElement)?.ActualHeight ?? 0) - minTop;
            double x = Canvas.GetLeft(sourceElement);
            double y = maxTop + Canvas.GetTop(sourceElement) + GridDensityValue;
            return new Point(x,y);
        }

        /// <summary>
        /// Returns a new list of the children that are not of an excluded type. Null input gives an
        /// empty list.
        /// </summary>
        public List<UIElement> ExcludeLines(IEnumerable allElements)
        {
            return allElements == null ? new List<UIElement>() : allElements.Cast<UIElement>().ToArray().
                Where(a=> !ExcludedUiControlTypes.Contains(a.GetType())).ToList();
        }
    }
}
