/*
 * Implements the code-behind of a visual dialog designer: controls are placed on a grid-snapped
 * canvas, selected and dragged with the mouse, edited through per-control property views, and
 * round-tripped to a QuestionsBlock XML element. UiControlEditorViews maps each placed element to
 * its property view and is the source for XML generation, tab-index numbering and variable
 * lookups. SelectedElements and _dictElementsPosition are filled together on selection and read by
 * the drag handlers. FieldBehaviourWrapper holds conditional field behaviours, which are edited in
 * a modal dialog, kept consistent when controls are renamed or deleted, and written out with the
 * XML. LoadConfiguration must run before GenerateDialogXml for non-custom views, because that path
 * reuses the loaded XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.Controls.MagicButtonsDialogs;
using SmartButtons.Models;
using SmartButtons.Models.DynamicWindow;
using DynamicWindow = SmartButtons.Models.DynamicWindow;
using SmartButtons.ViewModels;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Control = System.Windows.Controls.Control;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using TabItem = System.Windows.Controls.TabItem;
using TextBlock = System.Windows.Controls.TextBlock;

using System.Xml.Linq;

namespace SmartButtons.View;

public partial class GuiDesignerView
{
    /// <summary>
    /// Set when the code tab's text fails to parse, so that the next selection change does not
    /// regenerate XML over the user's broken text.
    /// </summary>
    private bool _xmlParseErrorFound;
    /// <summary>
    /// Snapshot generated when the code tab is opened. It is compared with the edited text to
    /// detect real changes and is restored when the user chooses to revert.
    /// </summary>
    private XElement _lastXmlCode;
    /// <summary>
    /// _isDown is set by a mouse press on a selectable control. _isDragging is set once the pointer
    /// moves past the system drag threshold, which stops small jitters from moving controls.
    /// </summary>
    private bool _isDown;
    private bool _isDragging;

    /// <summary>
    /// Grid cell size in pixels, read from the view model each time. It drives grid drawing, drag
    /// snapping, XML offsets and auto-layout spacing.
    /// </summary>
    private int GridDensity => _guiDesignerVm.GridDensityValue;

    private readonly GuiDesignerVm _guiDesignerVm;
    /// <summary>
    /// Copy of the XML passed to LoadConfiguration. For non-custom views, GenerateDialogXml returns
    /// this element with fresh attributes instead of rebuilding it from the canvas.
    /// </summary>
    private XElement _loadedQuestionBlockXml;

    public int InsertStartIndex { get; set; }
    public int InsertLength { get; set; }
    public Canvas MainCanvas => myCanvas;

    // Flag to use or not the automatic size update of the canvas.
    private bool _canUpdateCanvasSize = true;
    private Point _startPoint;

    /// <summary>
    /// Taken from the most recently selected element and reused when clearing adorners from every
    /// selected element.
    /// </summary>
    private AdornerLayer _adornerLayer;
    private UIElement GetSelectedElement => SelectedElements.LastOrDefault();
    internal readonly string SizeAndPositionTemplate = "Selected element position => x:{0} y:{1}, size => w:{2} x h:{3}";
    /// <summary>
    /// One property view per placed control, created lazily by GeneratePropertyViews. An element
    /// missing here is a plain canvas child and is left out of the generated XML.
    /// </summary>
    internal readonly Dictionary<UIElement, DesignerPropertiesControlBase> UiControlEditorViews = new();
    public DynamicWindow.FieldBehaviourWrapper FieldBehaviourWrapper { get; set; } = new DynamicWindow.FieldBehaviourWrapper();
    public List<UIElement> SelectedElements = new();
    private readonly DebounceDispatcher _canvasOnSizeChangedThrottle = new();
    /// <summary>
    /// Canvas position of each selected element at selection time, or after the last drag ended.
    /// Drag offsets are added to these stored origins rather than to live positions.
    /// </summary>
    readonly Dictionary<UIElement, Point> _dictElementsPosition = new();

    public GuiDesignerView()
    {
        // The view model is created and assigned before InitializeComponent, so XAML bindings
        // resolve against it from the start.
        _guiDesignerVm = new GuiDesignerVm(this);
        DataContext = _guiDesignerVm;

        InitializeComponent();
        Loaded += Control_Loaded;
        ICSharpCode.AvalonEdit.Search.SearchPanel.Install(XmlCodeView);
    }

    /// <summary>
    /// Runs once the control is in the visual tree, when ActualWidth/ActualHeight and resources are
    /// available. It wires mouse handling, draws the first grid, throttles user-control resizing,
    /// installs XML folding and registers keyboard shortcuts for adding controls.
    /// </summary>
    private void Control_Loaded(object sender, RoutedEventArgs e)
    {
        SetCanvasDragAndDropEvents();
        DrawGrid();

        var throttle = new DebounceDispatcher();

        SizeChanged += (o, args) =>
        {
            // A resize burst is collapsed into one OnUserControlSizeChanged call, made at idle
            // priority after 300 ms.
            throttle.Throttle(300, p =>
            {
                OnUserControlSizeChanged();
            },
                              null,
                              DispatcherPriority.ApplicationIdle);
        };

        _guiDesignerVm.WidthTextBox = (int)myCanvas.ActualWidth;
        _guiDesignerVm.HeightTextBox = (int)myCanvas.ActualHeight;
        myCanvas.SizeChanged += MyCanvasOnSizeChanged;

        var foldingManager = ICSharpCode.AvalonEdit.Folding.FoldingManager.Install(XmlCodeView.TextArea);
        var foldingStrategy = new ICSharpCode.AvalonEdit.Folding.XmlFoldingStrategy();
        foldingStrategy.UpdateFoldings(foldingManager, XmlCodeView.Document);

        // Foldings are recomputed on every text change so that collapsible regions follow edits in
        // the XML editor.
        XmlCodeView.TextChanged += (o, args) => { foldingStrategy.UpdateFoldings(foldingManager, XmlCodeView.Document); };
        MainTabControl.Items.CurrentChanging += TabItemChanging;

        try
        {
            // FindResource throws when the style key is missing. The exception is swallowed, and
            // the submit button keeps its default style.
            var buttonStyle = (Style)FindResource("PrimaryButtonStyle");
            SubmitButton.Style = buttonStyle;
        }
        catch (Exception)
        {
            // ignored
        }

        // Controls whose QuickAccessKey is D0 get no shortcut. Each remaining control gets its own
        // key-down handler.
        var keys = _guiDesignerVm.PossibleControls.Where(a => a.QuickAccessKey != Key.D0)
                                 .Select(uc => new { uc.QuickAccessKey, uc.ControlName }).ToArray();

        foreach (var keyBinding in keys)
        {
            Keyboard.AddKeyDownHandler(this, (s, ku) =>
            {
                if (ku.Key != keyBinding.QuickAccessKey)
                {
                    return;
                }

                // Keys typed into a TextBox are ignored, so text entry in property fields does not
                // add controls to the canvas.
                if (ku.OriginalSource is not TextBox)
                {
                    _guiDesignerVm.AddUiControlToEditorCommand.Execute(keyBinding.ControlName);
                }
            });
        }

        // Focus goes to the canvas so that shortcut keys reach the handlers without a first click.
        Keyboard.Focus(myCanvas);
    }

    /// <summary>
    /// Mirrors the canvas size into the view model's width/height fields, then redraws the grid to
    /// the new bounds. The work is throttled to 10 ms at idle priority and receives e.NewSize as
    /// its state.
    /// </summary>
    private void MyCanvasOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        _canvasOnSizeChangedThrottle.Throttle(10, o =>
                                              {
                                                  var s = (Size)o;
                                                  // While the flag is false, CustomSizeValueChanged
                                                  // ignores calls. Writing the view-model size here
                                                  // therefore cannot push a value back onto the canvas
                                                  // and start a resize loop.
                                                  _canUpdateCanvasSize = false;
                                                  _guiDesignerVm.HeightTextBox = (int)s.Height;
                                                  _guiDesignerVm.WidthTextBox = (int)s.Width;
                                                  _canUpdateCanvasSize = true;

                                                  RemoveGridLines();
                                                  DrawGrid();
                                              },
                                              e.NewSize
                                              , DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Grows the canvas beyond the scroll viewer when controls extend past it, and otherwise resets
    /// it to NaN (auto size). Example: a 800x600 viewport with a child at (700,550) sized 150x80
    /// gives maxX 850 and maxY 630, so Width becomes 850 and Height 630.
    /// </summary>
    public void OnUserControlSizeChanged()
    {
        // Grid lines are excluded so that only real controls decide the needed size. With no
        // controls, the canvas returns to auto size.
        var uiElements = _guiDesignerVm.ExcludeLines(myCanvas.Children).OfType<FrameworkElement>().ToArray();

        if (uiElements.Length < 1)
        {
            myCanvas.Height = double.NaN;
            myCanvas.Width = double.NaN;

            return;
        }

        // An explicit viewer size is preferred. A NaN (unset) size falls back to the rendered
        // size.
        var width = double.IsNaN(CanvasSv.Width) ? CanvasSv.ActualWidth : CanvasSv.Width;
        var height = double.IsNaN(CanvasSv.Height) ? CanvasSv.ActualHeight : CanvasSv.Height;
        var canvasRect = new Rect(new Point(0, 0), new Size(width, height));

        var childrenRect = (from FrameworkElement a in uiElements
                            let yPosition = Canvas.GetTop(a)
                            let intYPosition = yPosition
                            let xPosition = Canvas.GetLeft(a)
                            let intxPosition = xPosition
                            let newUiElementPosition = new Point(intxPosition, intYPosition)
                            let newUiElementSize = new Size(a.ActualWidth, a.ActualHeight)
                            select new Rect(newUiElementPosition, newUiElementSize)).ToArray();

        var count = childrenRect.Count(a => !canvasRect.Contains(a));

        // All elements are within the current Canvas size
        if (count <= 0)
        {
            myCanvas.Height = double.NaN;
            myCanvas.Width = double.NaN;

            return;
        }

        var maxY = childrenRect.Max(a => a.Y + a.Height);
        // Each axis is checked on its own. A control that overflows only horizontally leaves
        // Height at NaN.
        myCanvas.Height = maxY > canvasRect.Height ? Math.Ceiling(maxY) : double.NaN;
        var maxX = childrenRect.Max(a => a.X + a.Width);
        myCanvas.Width = maxX > canvasRect.Width ? Math.Ceiling(maxX) : double.NaN;
    }

    /// <summary>
    /// Called with a size typed by the user. It is suppressed while MyCanvasOnSizeChanged is
    /// writing the size back to the view model.
    /// </summary>
    public void CustomSizeValueChanged(bool isHeight, int v)
    {
        if (!_canUpdateCanvasSize)
            return;

        if (isHeight)
        {
            myCanvas.Height = v;
        }
        else
        {
            myCanvas.Width = v;
        }
    }

    /// <summary>
    /// Removes every Line child, which is how the grid is drawn. Materialising with ToArray before
    /// removing avoids changing the collection while it is enumerated.
    /// </summary>
    public void RemoveGridLines()
    {
        foreach (var item in myCanvas.Children.Cast<FrameworkElement>().ToArray().Where(a => a is Line))
        {
            myCanvas.Children.Remove(item);
        }
    }

    /// <summary>
    /// Draws horizontal and then vertical lines at each multiple of GridDensity, with no line at 0.
    /// Example: height 305 and density 10 give 30 rows at y=300 down to y=10. Each line is inserted
    /// at index 0, so the grid stays behind existing controls in z-order.
    /// </summary>
    public void DrawGrid()
    {
        var size = new Size(myCanvas.ActualWidth, myCanvas.ActualHeight);
        var startHeight = (int)(size.Height / GridDensity);
        var startWidth = (int)(size.Width / GridDensity);
        var rows = startHeight;
        var columns = startWidth;

        while (rows > 0)
        {
            var y = rows * GridDensity;
            var line = new Line
            {
                Stroke = Brushes.Green,
                StrokeThickness = 1,
                X1 = 0,
                Y1 = y,
                X2 = size.Width,
                Y2 = y,
                Opacity = .100,
            };
            myCanvas.Children.Insert(0, line);
            rows--;
        }

        while (columns > 0)
        {
            var x = columns * GridDensity;
            var line = new Line
            {
                Stroke = Brushes.Red,
                StrokeThickness = 1,
                X1 = x,
                Y1 = 0,
                X2 = x,
                Y2 = size.Height,
                Opacity = .100,
            };
            myCanvas.Children.Insert(0, line);
            columns--;
        }
    }

    /// <summary>
    /// Removes selection adorners from every selected element. With remove=true, it also deletes
    /// those elements from the canvas, from the editor map and from their own field behaviour. The
    /// selection and position records are cleared in every case.
    /// </summary>
    public void ClearAllSelectedItems(bool remove = false)
    {
        foreach (var o in SelectedElements)
        {
            if (o == null)
                continue;
            var adorners = _adornerLayer.GetAdorners(o);
            if (adorners is not null && adorners.Any())
            {
                // Adorners are removed from the end of the array backwards, so earlier indices
                // stay valid.
                for (var i = adorners.Length - 1; i >= 0; i--)
                {
                    _adornerLayer.Remove(adorners[i]);
                }
            }

            if (!remove) continue;

            if (UiControlEditorViews.ContainsKey(o))
            {
                // A control referenced by another field's condition is skipped entirely: it stays
                // on the canvas and in the editor map. Deleting it would leave conditions pointing
                // at a missing variable.
                if (HasAttachedConditions(UiControlEditorViews[o].VariableName, DynamicFieldsHelper.GetFieldType(UiControlEditorViews[o])))
                {
                    UIHelper.Instance.ShowMessageBox("Fabrikam Smart Buttons message", new List<string>
                    {
                        "Control with variable name " + UiControlEditorViews[o].VariableName + " is being used as a condition so cannot be deleted.",
                    }, MessageBoxImage.Exclamation);
                    continue;
                }
                // The deleted control's own behaviour entry (matched by name and type) is dropped,
                // so the XML does not carry behaviour for a field that no longer exists.
                var fieldBehaviour = FindFieldBehaviour(UiControlEditorViews[o].VariableName, DynamicFieldsHelper.GetFieldType(UiControlEditorViews[o]));
                if (fieldBehaviour != null)
                {
                    FieldBehaviourWrapper.FieldBehaviours.Remove(fieldBehaviour);
                }
                UiControlEditorViews.Remove(o);
            }

            myCanvas.Children.Remove(o);
        }

        SelectedElements.Clear();
        _dictElementsPosition.Clear();
        HidePropertiesPanel();
    }

    /// <summary>
    /// With flushCollection=true, the new element replaces the selection. Its starting canvas
    /// position is recorded for dragging, and a BorderAdorner is attached whose resize/move
    /// callback is SizePositionUpdate.
    /// </summary>
    internal void AddItemToSelectedCollection(UIElement uiElement, bool flushCollection = true)
    {
        if (flushCollection)
        {
            SelectedElements.Clear();
            _dictElementsPosition.Clear();
        }

        if (!_dictElementsPosition.ContainsKey(uiElement))
        {
            // Canvas.GetLeft/GetTop return NaN for elements with no position set. Any such NaN
            // flows into drag arithmetic.
            _dictElementsPosition.Add(uiElement, new Point(Canvas.GetLeft(uiElement), Canvas.GetTop(uiElement)));
        }

        _adornerLayer = AdornerLayer.GetAdornerLayer(uiElement);
        _adornerLayer?.Add(new BorderAdorner(uiElement, SizePositionUpdate));

        SelectedElements.Add(uiElement);
    }

    private void SetCanvasDragAndDropEvents()
    {
        MouseLeftButtonDown += MainWindow_MouseLeftButtonDown;
        MouseLeftButtonUp += MainWindow_MouseLeftButtonUp;
        MouseMove += MainWindow_MouseMove;
        MouseLeave += MainWindow_MouseLeave;
        myCanvas.PreviewMouseLeftButtonDown += MyCanvas_PreviewMouseLeftButtonDown;
        myCanvas.PreviewMouseLeftButtonUp += MyCanvas_PreviewMouseLeftButtonUp;
    }

    /// <summary>
    /// Ends a drag and stores each selected element's current position as its new origin, so the
    /// next drag offsets from where the element now sits.
    /// </summary>
    private void StopDragging()
    {
        if (!_isDown)
            return;
        _isDown = _isDragging = false;

        for (var i = 0; i < _dictElementsPosition.Count; i++)
        {
            var elem = _dictElementsPosition.Keys.ToList()[i];
            _dictElementsPosition[elem] = new Point(Canvas.GetLeft(elem), Canvas.GetTop(elem));
        }
    }

    /// <summary>
    /// Releasing the mouse over an empty selection closes the properties panel. The event is marked
    /// handled so the window-level handler does not also run.
    /// </summary>
    private void MyCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (GetSelectedElement == null)
        {
            HidePropertiesPanel();
        }

        StopDragging();
        e.Handled = true;
    }

    /// <summary>
    /// Preview handler on the canvas. It runs before the window's MouseLeftButtonDown handler and
    /// before child controls react. Clicking the canvas background or an excluded control type only
    /// clears the selection.
    /// </summary>
    private void MyCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        UnselectCurrentUiElement();

        if (ViewModels.GuiDesignerVm.ExcludedUiControlTypes.Contains(e.Source.GetType())
            || e.Source.Equals(myCanvas))
        {
            return;
        }

        _isDown = true;
        _startPoint = e.GetPosition(myCanvas);

        // Could use OriginalSource here too.
        // But the root element is needed for the Selected collection.
        var uiElement = e.Source as UIElement;

        // SelectUiElement ignores elements already selected, so clicking a member of a
        // multi-selection keeps the whole group for dragging.
        SelectUiElement(uiElement);

        // Marked handled so the click does not go on to the control itself, such as toggling a
        // checkbox while designing.
        e.Handled = true;
    }

    /// <summary>
    /// Clears the selection unless Ctrl is held, which lets Ctrl+click build a multi-selection.
    /// </summary>
    public void UnselectCurrentUiElement()
    {
        if (GetSelectedElement != null && Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            return;
        }

        ClearAllSelectedItems(false);
    }

    /// <summary>
    /// Applies edited property values by reflection: each dictionary key is matched to a same-named
    /// public property of the control's type. Keys with no matching property are ignored. A failing
    /// assignment shows the exception text and the remaining keys continue.
    /// </summary>
    private void SaveAction(Dictionary<string, object> d, Type t, UIElement uiElement)
    {
        if (d is not null && d.Any())
        {
            var props = t.GetProperties();

            foreach (var propertyInfo in props)
            {
                foreach (var kv in d.Where(kv => propertyInfo.Name == kv.Key))
                {
                    try
                    {
                        propertyInfo.SetValue(uiElement, kv.Value);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the modal behaviour editor for one field. The dictionary must carry "Variable" and
    /// "FieldType" entries. A missing or empty variable shows a warning, and a FieldType that does
    /// not parse as EnumFieldType returns silently.
    /// </summary>
    private void ShowFieldsBehaviourAction(IReadOnlyDictionary<string, object> dict)
    {
        if (!dict.ContainsKey("Variable") ||
            string.IsNullOrEmpty(dict["Variable"]?.ToString()))
        {
            UIHelper.Instance.ShowMessageBox("Fabrikam Smart Buttons message",
                                             new List<string> { "Variable name not specified" },
                                             MessageBoxImage.Exclamation);
            return;
        }

        var variableName = dict["Variable"]?.ToString();
        if (!Enum.TryParse(dict["FieldType"].ToString(), out DynamicWindow.EnumFieldType fieldType))
        {
            return;
        }

        // GroupBox, Image, TextBlock and Button use their type name in the window title instead of
        // the variable name.
        var fieldTypeName = variableName;
        if (fieldType == DynamicWindow.EnumFieldType.GroupBox ||
            fieldType == DynamicWindow.EnumFieldType.Image ||
            fieldType == DynamicWindow.EnumFieldType.TextBlock ||
            fieldType == DynamicWindow.EnumFieldType.Button)
        {
            fieldTypeName = fieldType.ToString();
        }

        var win = UIHelper.Instance.CreateNewSmartDialogWindow("SBDynamicFieldsWindow");
        win.Title = fieldTypeName + " behaviors";
        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        win.WindowState = WindowState.Normal;
        win.ResizeMode = ResizeMode.NoResize;
        win.SizeToContent = SizeToContent.WidthAndHeight;
        var window = this.ParentOfType<Window>();
        win.Owner = window;
        win.Name = "SBDynamicFieldsWindow";

        // An existing behaviour is edited in place. Otherwise a new one is created with the
        // Visible action; it is only registered after the dialog if it gained conditions.
        var fieldBehaviour = FindFieldBehaviour(variableName, fieldType);
        var newFieldBehaviour = false;
        if (fieldBehaviour == null)
        {
            fieldBehaviour = new DynamicWindow.FieldBehaviour
            {
                FieldName = variableName,
                FieldType = fieldType,
                Action = DynamicWindow.FieldBehaviourAction.Visible
            };
            newFieldBehaviour = true;
        }

        var view = new DynamicFieldsConfigurationUC();

        // Builds the candidate list for "when" conditions: every other control with a variable
        // name and an allowed condition type. The field being edited is left out, compared
        // case-insensitively. The first control seen for a name wins, and the sorted dictionary
        // orders the names.
        var allControlProperties = new SortedDictionary<string, DynamicWindow.EnumFieldType>();
        foreach (var kvp in UiControlEditorViews)
        {
            var name = kvp.Value.VariableName;
            if (string.IsNullOrEmpty(name) || string.Equals(name, variableName, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var type = DynamicFieldsHelper.GetAllowedFieldTypeForWhenCondition(kvp.Value);
            if (type != DynamicWindow.EnumFieldType.NotApplicable && !allControlProperties.ContainsKey(name))
            {
                allControlProperties[name] = type;
            }
        }

        var listVariables = new List<string>();
        try
        {
            // Variables found in the speed list text are added as type Variable, unless a control
            // already has that name. Any failure reading that text leaves the list empty.
            listVariables = DynamicFieldsHelper.GetVariableListFromText(SpeedListEditor.GetAllText.Invoke());
        }
        catch (Exception)
        {
        }

        foreach (var v in listVariables)
        {
            if (!allControlProperties.ContainsKey(v))
            {
                allControlProperties[v] = DynamicWindow.EnumFieldType.Variable;
            }
        }

        var list = allControlProperties.OrderBy(s => s.Key)
                                       .Select(f => new DynamicWindow.WhenConditionFieldAndVariableTemplate(f.Key, f.Value))
                                       .ToList();

        view.DataContext = new DynamicFieldConfigurationVm(fieldBehaviour, list);
        win.Content = view;

        // Closing by any path other than DialogResult true asks for confirmation. If the user
        // declines, the close is cancelled and the dialog stays open.
        win.Closing += (win, cancel) =>
        {
            if (win is Window { DialogResult: true })
                return;
            cancel.Cancel = !Helper.ShowCancelWindowWarning();
        };

        if (win.ShowDialog() != true)
        {
            return;
        }

        // Keeps the wrapper in step with the edited conditions. A new behaviour is added only when
        // it has conditions, and an existing one is removed when all its conditions were deleted.
        // Other cases need no list change.
        if (newFieldBehaviour && fieldBehaviour.Conditions.Count > 0)
        {
            FieldBehaviourWrapper.FieldBehaviours.Add(fieldBehaviour);
        }
        else if (!newFieldBehaviour && fieldBehaviour.Conditions.Count == 0)
        {
            FieldBehaviourWrapper.FieldBehaviours.Remove(fieldBehaviour);
        }
    }

    /// <summary>
    /// Selects an element, adding to the selection when Ctrl is held and replacing it otherwise,
    /// then refreshes the status line and properties panel.
    /// </summary>
    public void SelectUiElement(UIElement uiElement)
    {
        if (SelectedElements.Any(uiElement.Equals))
        {
            return;
        }

        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            this.AddItemToSelectedCollection(uiElement, false);
        }
        else
        {
            this.AddItemToSelectedCollection(uiElement, true);
        }

        UpdateDesignerStatus();
    }

    /// <summary>
    /// With exactly one selected element, shows its rounded position and size and opens its
    /// property view. With several, it shows a hint and hides the panel. With none, it clears both.
    /// </summary>
    internal void UpdateDesignerStatus()
    {
        if (SelectedElements.Count == 1)
        {
            var uiElement1 = SelectedElements.FirstOrDefault() as FrameworkElement;
            if (uiElement1 == null) return;

            _guiDesignerVm.StatusMessage = string.Format(SizeAndPositionTemplate,
                                                         Math.Round(Canvas.GetLeft(uiElement1)),
                                                         Math.Round(Canvas.GetTop(uiElement1)),
                                                         Math.Round(uiElement1.ActualWidth),
                                                         Math.Round(uiElement1.ActualHeight));

            var designerPropertiesControlBase = GeneratePropertyViews(uiElement1);
            if (designerPropertiesControlBase is not null)
            {
                ShowPropertiesPanel(designerPropertiesControlBase);
            }
        }
        else switch (SelectedElements.Count)
        {
            case > 1:
                _guiDesignerVm.StatusMessage = "Keep Control Pressed while performing other operations like Move or Delete";
                HidePropertiesPanel();
                break;
            default:
                HidePropertiesPanel();
                _guiDesignerVm.StatusMessage = string.Empty;
                break;
        }

        myCanvas.Focus();
    }

    /// <summary>
    /// Returns the cached property view for an element, or creates one. The view type is resolved
    /// by name from the control's ControlName plus "UC" in the SmartButtons assembly and
    /// constructed with a GuiDesignerModel. Returns null when no such type exists. If construction
    /// or tab-index setup throws, it returns whatever had been assigned before the failure.
    /// </summary>
    private DesignerPropertiesControlBase? GeneratePropertyViews(UIElement uiElement,
                                                                 XElement xmlConfig = null)
    {
        DesignerPropertiesControlBase designerPropertiesControlBase = null;

        if (!UiControlEditorViews.ContainsKey(uiElement))
        {
            var uiControl = uiElement.GetType();

            // The model gives the property view callbacks into this designer: saving values by
            // reflection, opening the behaviour editor, checking for existing behaviours,
            // detecting duplicate variable names across all controls, and renaming a variable
            // everywhere.
            var designerModel = new GuiDesignerModel
            {
                UiElement = uiElement as FrameworkElement,
                SaveAction = d => { SaveAction(d, uiControl, uiElement); },
                XmlConfig = xmlConfig,
                ShowFieldsBehaviourAction = ShowFieldsBehaviourAction,
                HasFieldBehaviours = (variableName, fieldType) => !string.IsNullOrEmpty(variableName)
                                                                && FieldBehaviourWrapper.FieldBehaviours.Any(f =>
                                                                 string.Equals(f.FieldName, variableName, StringComparison.OrdinalIgnoreCase)
                                                              && f.FieldType == fieldType),
                VariableNameAlreadyExists = (variableName) => UiControlEditorViews.Any(v =>
                     !string.IsNullOrEmpty(v.Value.VariableName) && string.Equals(v.Value.VariableName, variableName, StringComparison.OrdinalIgnoreCase)),
                ReplaceFieldsBehaviourVariableName = (string oldVariableName, string newVariableName) =>
                {
                    // A rename updates both the behaviour that belongs to the field and every
                    // condition in other behaviours that refers to it, matched case-insensitively,
                    // so no reference is left under the old name.
                    FieldBehaviourWrapper.FieldBehaviours.Where(f => string.Equals(f.FieldName, oldVariableName, StringComparison.OrdinalIgnoreCase))
                                                         .ToList()
                                                         .ForEach(f => f.FieldName = newVariableName);
                    FieldBehaviourWrapper.FieldBehaviours.ForEach(f =>
                    {
                        f.Conditions.Where(c => string.Equals(c.FieldName, oldVariableName, StringComparison.OrdinalIgnoreCase))
                                    .ToList()
                                    .ForEach(c => { c.FieldName = newVariableName; });
                    });
                }
            };

            var info = _guiDesignerVm.PossibleControls.FirstOrDefault(a => a.Type == uiControl);
            var designerViewType = Type.GetType("SmartButtons.Controls.MagicButtonsDialogs." + info?.ControlName + "UC, 0094.00.SmartButtons");
            try
            {
                if (designerViewType == null)
                {
                    return null;
                }
                designerPropertiesControlBase =
                (DesignerPropertiesControlBase)Activator
                .CreateInstance(designerViewType
                , designerModel);
                UiControlEditorViews[uiElement] = designerPropertiesControlBase;
                // Only new controls (no XML) get an automatic tab index, so loaded controls keep
                // their stored one. The first tab-capable control gets 0, and later ones get the
                // current maximum plus one. Example: existing indices 0, 1 and 4 give the new
                // control 5.
                if (xmlConfig == null && Helper.ListOfTypesSupportingTabIndex.Contains(designerPropertiesControlBase.GetType().Name))
                {
                    var currentUiControlsSupportingTabIndex = UiControlEditorViews.Where(test => Helper.ListOfTypesSupportingTabIndex.Contains(test.Value.GetType().Name)).ToArray();
                    if (currentUiControlsSupportingTabIndex.Length == 1)
                    {
                        designerPropertiesControlBase.ControlTabIndex = 0;
                    }
                    else
                    {
                        var maxTabIndex = currentUiControlsSupportingTabIndex.Max(test => test.Value.ControlTabIndex);
                        designerPropertiesControlBase.ControlTabIndex = maxTabIndex + 1;
                    }
                }
            }
            catch (Exception)
            {
                return designerPropertiesControlBase;
            }
        }
        else
        {
            designerPropertiesControlBase = UiControlEditorViews[uiElement];
        }

        return designerPropertiesControlBase;
    }

    /// <summary>
    /// Adorner callback during resize or move: updates the status line and forwards the rectangle
    /// to the element's property view, if it has one.
    /// </summary>
    internal void SizePositionUpdate(Rect rect, UIElement uiEle, bool sizeChanged)
    {
        _guiDesignerVm.StatusMessage = string.Format(SizeAndPositionTemplate,
                                                     Math.Round(rect.X),
                                                     Math.Round(rect.Y),
                                                     Math.Round(rect.Width),
                                                     Math.Round(rect.Height));

        if (!UiControlEditorViews.ContainsKey(uiEle))
        {
            return;
        }

        UiControlEditorViews[uiEle].UpdatePositionAndSize(rect, sizeChanged);
    }

    private void ShowPropertiesPanel(DesignerPropertiesControlBase view)
    {
        PropertiesBorder.Content = view;
        PropertiesBorder.Visibility = Visibility.Visible;
        RemoveUiControlButton.Visibility = Visibility.Visible;
        CloneUiControlButton.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Returns early when already collapsed, so repeated calls from mouse and selection handlers do
    /// no extra work.
    /// </summary>
    public void HidePropertiesPanel()
    {
        if (PropertiesBorder.Visibility == Visibility.Collapsed)
            return;
        PropertiesBorder.Content = null;
        PropertiesBorder.Visibility = Visibility.Collapsed;
        RemoveUiControlButton.Visibility = Visibility.Collapsed;
        CloneUiControlButton.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Moves all selected elements by the pointer's offset from the press point, snapped to the
    /// grid. Before applying the move, it checks each element's new rectangle against the canvas
    /// bounds.
    /// </summary>
    private void MainWindow_MouseMove(object sender, MouseEventArgs e)
    {
        if (!_isDown)
        {
            return;
        }

        if (!_isDragging && (Math.Abs(e.GetPosition(myCanvas).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                             Math.Abs(e.GetPosition(myCanvas).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
        {
            _isDragging = true;
        }

        if (!_isDragging)
            return;

        var curPos = Mouse.GetPosition(myCanvas);
        var curPosDictionary = new Dictionary<FrameworkElement, Point>();

        foreach (var o in SelectedElements)
        {
            // newY = current - (start - origin), which is the stored origin plus the pointer's
            // travel since the press.
            var newY = curPos.Y - (_startPoint.Y - _dictElementsPosition[o].Y);
            var newX = curPos.X - (_startPoint.X - _dictElementsPosition[o].X);

            // Rounds to the nearest grid line. Example with density 10: 47 has remainder 7, which
            // is not below 5, so it gets +3 and becomes 50; 43 has remainder 3, so it gets -3 and
            // becomes 40. GridDensity / 2 is integer division.
            var remainderOnY = newY % GridDensity;
            remainderOnY = remainderOnY < GridDensity / 2 ? -remainderOnY : GridDensity - remainderOnY;
            var newYPosition = newY + remainderOnY;
            var remainderOnX = newX % GridDensity;
            remainderOnX = remainderOnX < GridDensity / 2 ? -remainderOnX : GridDensity - remainderOnX;
            var newXPosition = newX + remainderOnX;

            if (o is FrameworkElement frmElem)
                curPosDictionary[frmElem] = new Point(newXPosition, newYPosition);

            if (SelectedElements.Count == 1)
            {
                var selectedElement = GetSelectedElement as FrameworkElement;
                _guiDesignerVm.StatusMessage = $"Selected element position => x:{Math.Round(newXPosition)} y:{Math.Round(newYPosition)}, size => w:{Math.Round(selectedElement?.ActualWidth ?? 0)} x h:{Math.Round(selectedElement?.ActualHeight ?? 0)}";
                continue;
            }

            if (SelectedElements.Count < 1)
            {
                _guiDesignerVm.StatusMessage = string.Empty;
                continue;
            }

            _guiDesignerVm.StatusMessage = "Keep Control Pressed while performing other operations like Move or Delete";
        }

        // Each element's new rectangle is classified against the visible canvas. The flags are
        // overwritten on each pass, so the last element decides, unless an element with more than
        // two corners outside stops the loop and blocks the move.
        var canvasRect = new Rect(new(0, 0), new Size(myCanvas.ActualWidth, myCanvas.ActualHeight));
        var canMove = true;
        var xAxisMove = false;

        foreach (var el in curPosDictionary)
        {
            var frElem = el.Key;
            var rect = new Rect(new(el.Value.X, el.Value.Y), new Size(frElem.ActualWidth, frElem.ActualHeight));
            if (canvasRect.Contains(rect))
            {
                canMove = xAxisMove = true;
                continue;
            }

            var cornersOutside = new[] { rect.TopLeft, rect.TopRight, rect.BottomLeft, rect.BottomRight }.Count(a => !canvasRect.Contains(a));
            if (cornersOutside > 2)
            {
                canMove = xAxisMove = false;
                break;
            }

            // Exactly the left pair or exactly the right pair of corners is outside the canvas. In
            // that case only the vertical coordinate is applied, which keeps the element from
            // sliding further past a side edge.
            if (!canvasRect.Contains(rect.BottomLeft) && !canvasRect.Contains(rect.TopLeft) && canvasRect.Contains(rect.BottomRight) &&
                canvasRect.Contains(rect.TopRight) ||
                !canvasRect.Contains(rect.BottomRight) && !canvasRect.Contains(rect.TopRight) && canvasRect.Contains(rect.BottomLeft) &&
                canvasRect.Contains(rect.TopLeft))
            {
                xAxisMove = true;
                canMove = false;

                continue;
            }

            xAxisMove = false;
            canMove = true;
        }

        if (!canMove && !xAxisMove)
        {
            e.Handled = true;
            return;
        }

        // xAxisMove controls the Top coordinate and canMove controls Left, so a fully inside
        // element gets both and a side overflow gets only Top.
        foreach (var el in curPosDictionary)
        {
            if (xAxisMove)
                Canvas.SetTop(el.Key, el.Value.Y);

            if (canMove)
                Canvas.SetLeft(el.Key, el.Value.X);
        }
    }

    /// <summary>
    /// Leaving the control ends any drag, so a release outside it cannot leave _isDown set.
    /// </summary>
    private void MainWindow_MouseLeave(object sender, MouseEventArgs e)
    {
        StopDragging();
        e.Handled = true;
    }

    private void MainWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        StopDragging();
        e.Handled = true;
    }

    private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        UnselectCurrentUiElement();
    }

    /// <summary>
    /// Runs before the tab selection changes. CurrentItem is still the tab being left. Only leaving
    /// the tab whose header equals the second tab's header is handled: its XML text is parsed and,
    /// if it changed, reloaded onto the canvas.
    /// </summary>
    private void TabItemChanging(object sender, CurrentChangingEventArgs e)
    {
        if (!e.IsCancelable)
            return;

        if (sender is not ICollectionView { CurrentItem: TabItem tabItem }
         || tabItem.Header == null
         || MainTabControl.SelectedItem is not FrameworkElement)
        {
            return;
        }

        var endEditId = ((MainTabControl.Items[1] as TabItem)?.Header as string);
        if (!tabItem.Header.Equals(endEditId))
        {
            return;
        }

        _xmlParseErrorFound = false;
        XElement currentXmlCode;
        try
        {
            // Parsing drops whitespace-only text between elements, so the comparison with _lastXmlCode below
            // does not see indentation-only edits as changes.
            currentXmlCode = XElement.Parse(XmlCodeView.Text);
        }
        catch (Exception ex)
        {
            // Invalid XML cancels the switch and keeps the editor tab selected. The user may then
            // restore the last generated XML; otherwise their text stays for correction.
            e.Cancel = true;
            _xmlParseErrorFound = true;
            MainTabControl.SelectedItem = tabItem;
            var message = new List<string>
            {
                "Fabrikam Smart Buttons message",
                string.Empty,
                "- XML code syntax is not valid.",
                "- " + ex.Message,
                string.Empty,
                "Would you like to revert changes?"
            };

            if (UIHelper.Instance.ShowMessageBox(string.Join(Environment.NewLine, message), MessageBoxButton.YesNo,
                                                 MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                return;
            }

            XmlCodeView.Text = _lastXmlCode.ToString();
            return;
        }

        // DeepEquals on the parsed trees means an unchanged document does not reset and reload the
        // canvas, which would otherwise rebuild every control.
        if (XNode.DeepEquals(currentXmlCode, _lastXmlCode))
        {
            return;
        }
        // The canvas is reset before loading, so controls from the edited XML replace the current
        // ones instead of being added to them.
        _guiDesignerVm.ResetCommandExecuted(myCanvas);
        LoadConfiguration(currentXmlCode);
    }

    /// <summary>
    /// SelectionChanged is a bubbling routed event, so nested selectors inside the tabs also raise
    /// it. The Source check limits handling to tab changes. Opening the code tab regenerates the
    /// XML, and only the main designer tab enables the menus and toolbar.
    /// </summary>
    private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.Source is not TabControl)
        {
            return;
        }

        if (CodeViewTab.IsSelected)
        {
            if (_xmlParseErrorFound)
                return;

            _lastXmlCode = GenerateDialogXml(false);
            XmlCodeView.Text = _lastXmlCode.ToString();
            UpdateDesignerMenuAndToolbarStatus(false);
        }
        else if (MainTabItemControl.IsSelected)
        {
            UpdateDesignerMenuAndToolbarStatus(true);
        }
        else
        {
            UpdateDesignerMenuAndToolbarStatus(false);
        }
    }

    private void UpdateDesignerMenuAndToolbarStatus(bool isEnable)
    {
        MenuTopPanel.IsEnabled = isEnable;
        ToolbarSv.IsEnabled = isEnable;
        _guiDesignerVm.ShowHideProperties = isEnable;
    }

    /// <summary>
    /// Builds the QuestionsBlock element. Window attributes come from the view model; boolean
    /// attributes are written only when true. For a custom view, it also writes each control's XML
    /// with its canvas coordinates and the field behaviours. For a non-custom view, it returns the
    /// loaded XML with its attributes replaced.
    /// </summary>
    internal XElement GenerateDialogXml(bool sizeToContent)
    {
        var questionsBlockXml = new XElement("QuestionsBlock");

        if (!string.IsNullOrWhiteSpace(_guiDesignerVm.WindowFormTitle))
        {
            questionsBlockXml.Add(new XAttribute("WindowFormTitle", _guiDesignerVm.WindowFormTitle));
        }

        if (!string.IsNullOrWhiteSpace(_guiDesignerVm.SubmitButtonName))
        {
            questionsBlockXml.Add(new XAttribute("SubmitButtonName", _guiDesignerVm.SubmitButtonName));
        }

        if (_guiDesignerVm.DoNotAllowCancel)
        {
            questionsBlockXml.Add(new XAttribute("DoNotAllowCancel", _guiDesignerVm.DoNotAllowCancel));
        }

        if (_guiDesignerVm.ShowWarningWhenCancel)
        {
            questionsBlockXml.Add(new XAttribute("ShowWarningWhenCancel", _guiDesignerVm.ShowWarningWhenCancel));
        }

        if (_guiDesignerVm.HideSubmitButton)
        {
            questionsBlockXml.Add(new XAttribute("HideSubmitButton", _guiDesignerVm.HideSubmitButton));
        }

        questionsBlockXml.Add(new XAttribute("WindowId", _guiDesignerVm.WindowId));

        if (!_guiDesignerVm.IsCustomView)
        {
            // Attributes are replaced on the stored element and its child content is kept, which
            // is why LoadConfiguration must have been called first.
            _loadedQuestionBlockXml.RemoveAttributes();
            _loadedQuestionBlockXml.Add(questionsBlockXml.Attributes());

            return _loadedQuestionBlockXml;
        }

        questionsBlockXml.Add(new XAttribute("Designer", "True"));

        var xOffSet = GridDensity;
        var yOffSet = .0;
        var heightOffSet = .0;

        // With sizeToContent, the smallest control left and top, each less one grid cell, are
        // passed as offsets to InsertCoordinates so that the controls shift up-left. Example:
        // density 10 and leftmost control at 60 give an offset of 50.
        if (sizeToContent && UiControlEditorViews.Any())
        {
            yOffSet = UiControlEditorViews.Min(a => Canvas.GetLeft(a.Key)) - xOffSet;
            heightOffSet = UiControlEditorViews.Min(a => Canvas.GetTop(a.Key)) - xOffSet;
        }

        foreach (var kvp in UiControlEditorViews)
        {
            var selectedUiControlXml = kvp.Value.GenerateXml();
            // Coordinates are truncated to integers. Controls whose InsertCoordinates result is
            // null are left out of the block.
            var updatedXml = Helper.InsertCoordinates(new Point((int)Canvas.GetLeft(kvp.Key), (int)Canvas.GetTop(kvp.Key)), selectedUiControlXml, (int)yOffSet, (int)heightOffSet);
            if (updatedXml != null)
            {
                questionsBlockXml.Add(updatedXml);
            }
        }

        if (_guiDesignerVm.IsCustomView && UiControlEditorViews.Count == 0 && !questionsBlockXml.HasElements)
        {
            questionsBlockXml.Value = string.Empty;
        }

        // Behaviours are written only when every one of them has at least one condition. A single
        // behaviour without conditions keeps the whole FieldBehaviours element out of the output.
        if (FieldBehaviourWrapper.FieldBehaviours.Count > 0 &&
            FieldBehaviourWrapper.FieldBehaviours.All(f => f.Conditions.Count > 0))
        {
            var s = DynamicFieldsHelper.ConvertFieldBehaviourWrapperToString(FieldBehaviourWrapper);
            questionsBlockXml.Add(XElement.Parse(s));
        }

        return questionsBlockXml;
    }

    /// <summary>
    /// Rebuilds designer state from a QuestionsBlock: window attributes, field behaviours and one
    /// placed control per recognised child element. Unknown element names are skipped. Final layout
    /// runs in a Loaded handler, where rendered sizes are available.
    /// </summary>
    internal void LoadConfiguration(XElement questionBlockXml)
    {
        FieldBehaviourWrapper.FieldBehaviours.Clear();
        // A copy is stored so that later attribute rewrites in GenerateDialogXml do not change the
        // caller's element.
        _loadedQuestionBlockXml = new XElement(questionBlockXml);

        var isCustomView = Helper.IsQuestionsBlockDesigner(questionBlockXml);

        if (!isCustomView)
        {
            CustomViewCheckBox.Visibility = Visibility.Visible;
            CustomViewHelpText.Visibility = Visibility.Visible;
        }
        _guiDesignerVm.WindowFormTitle = questionBlockXml.AttributeIC("WindowFormTitle")?.Value;
        _guiDesignerVm.SubmitButtonName = questionBlockXml.AttributeIC("SubmitButtonName")?.Value;
        _guiDesignerVm.DoNotAllowCancel = questionBlockXml.AttributeToBool("DoNotAllowCancel", false);
        _guiDesignerVm.ShowWarningWhenCancel = questionBlockXml.AttributeToBool("ShowWarningWhenCancel", false);
        _guiDesignerVm.WindowId = questionBlockXml.AttributeIC("WindowId")?.Value;
        _guiDesignerVm.HideSubmitButton = questionBlockXml.AttributeToBool("HideSubmitButton", false);
        var controlsList = questionBlockXml.Elements();
        var allPropertiesViews = new Dictionary<DesignerPropertiesControlBase, Point>();

        foreach (var xmlControl in controlsList)
        {
            if (string.Equals(xmlControl.Name.LocalName, "FieldBehaviours"))
            {
                // The FieldBehaviours element replaces the wrapper object itself, not just its
                // list contents.
                FieldBehaviourWrapper = DynamicFieldsHelper.ConvertStringToFieldBehaviourWrapper(xmlControl.ToString());
                continue;
            }

            var xmlAttrX = xmlControl.AttributeToInteger("X", 0);
            var xmlAttrY = xmlControl.AttributeToInteger("Y", 0);

            var coordinates = new Point(xmlAttrX, xmlAttrY);

            var currentDragDropUiControl = _guiDesignerVm.PossibleControls
                                                         .FirstOrDefault(a => a.XmlElementName
                                                                                   .Equals(xmlControl.Name.LocalName, StringComparison.OrdinalIgnoreCase));
            if (currentDragDropUiControl == null)
                continue;

            var generatedUiControl = _guiDesignerVm.GenerateAndSetupUiControl(coordinates, currentDragDropUiControl, null);

            var propertiesView = LoadUiControl(coordinates, generatedUiControl, xmlControl);

            if (propertiesView == null)
                continue;

            var label = xmlControl.AttributeIC("Question")?.Value;
            var isControlHasLabel = propertiesView.DesignerModel.UiElement is MyTextBlock;

            // For a non-custom view, a control without its own label placed at (0,0) gets a
            // TextBlock made from its Question attribute with ":" appended. The TextBlock is
            // flagged CreatedByMigrationToGuiDesigner and is added to the dictionary before its
            // control.
            if (!isControlHasLabel && !isCustomView
                                   && coordinates.X == 0
                                   && coordinates.Y == 0)
            {
                // could not generate TextBlock if one exist
                var uiControl = _guiDesignerVm.PossibleControls.FirstOrDefault(a => a.Type == typeof(MyTextBlock));
                var textBlockElement = (MyTextBlock)_guiDesignerVm.GenerateAndSetupUiControl(coordinates, uiControl, null);

                if (textBlockElement != null)
                {
                    textBlockElement.CreatedByMigrationToGuiDesigner = true;
                    textBlockElement.Content = label?.Trim() + ":";
                    var lbl = new XElement("TextBlock", textBlockElement.Content?.ToString());
                    var labelPropertiesView = LoadUiControl(coordinates, textBlockElement, lbl);
                    if (labelPropertiesView is not null)
                        allPropertiesViews[labelPropertiesView] = coordinates;
                }
            }

            allPropertiesViews[propertiesView] = coordinates;
        }

        // This handler runs on the next Loaded event and is added again on each LoadConfiguration
        // call. A non-custom view with controls switches to tab index 2. Auto-layout runs only
        // when the view is non-custom and every control is at (0,0).
        Loaded += (sender, args) =>
        {
            var uiControls = allPropertiesViews.Where(a => a.Key?.DesignerModel?.UiElement != null).Select(a => a.Key.DesignerModel.UiElement).ToArray();
            if (!isCustomView && uiControls.Any())
            {
                MainTabControl.SelectedIndex = 2;
            }

            if (!uiControls.Any())
            {
                return;
            }

            _guiDesignerVm.IsCustomView = isCustomView;
            if (isCustomView ||
                !allPropertiesViews.All(a => a.Value.X == 0 && a.Value.Y == 0))
                return;

            var labelControls = uiControls.Where(a => a is MyTextBlock { CreatedByMigrationToGuiDesigner: true }).ToArray();
            var maxTextBlockWidth = 0;
            if (labelControls.Any())
            {
                maxTextBlockWidth = (int)labelControls.Max(a => a.ActualWidth);
            }

            // Rounds the label column width up to the next grid multiple; an exact multiple still
            // gains a full cell. Example with density 10: 73 becomes 80, and 80 becomes 90.
            maxTextBlockWidth += GridDensity - maxTextBlockWidth % (GridDensity);
            var xStartPosition = GridDensity;
            var yStartPosition = GridDensity;

            // Layout uses the insertion order. A generated label sets Top but does not advance the
            // row, so the control after it shares the row, sits to the right of the label column
            // and then advances by its height plus one cell. Other TextBlocks take a full row at
            // the left.
            foreach (var uiControl in uiControls)
            {
                Canvas.SetTop(uiControl, yStartPosition);
                if (uiControl is MyTextBlock { CreatedByMigrationToGuiDesigner: false })
                {
                    Canvas.SetLeft(uiControl, xStartPosition);
                    yStartPosition += (int)uiControl.ActualHeight + GridDensity;
                    continue;
                }

                if (uiControl is MyTextBlock)
                {
                    Canvas.SetLeft(uiControl, xStartPosition);
                    continue;
                }

                Canvas.SetLeft(uiControl, (xStartPosition + maxTextBlockWidth + GridDensity));
                yStartPosition += (int)uiControl.ActualHeight + GridDensity;
            }
        };

    }

    /// <summary>
    /// Creates or fetches the property view for an element, loads its data from the XML and updates
    /// the control. An X of -1 returns the view without positioning the element or adding it to the
    /// canvas.
    /// </summary>
    internal DesignerPropertiesControlBase? LoadUiControl(Point coordinates, UIElement? uiElement, XElement? xmlControl)
    {
        if (uiElement == null)
        {
            return null;
        }

        var uiView = GeneratePropertyViews(uiElement, xmlControl);
        if (uiView == null)
        {
            return null;
        }
        uiView.LoadData();
        uiView.UpdateDesignerControl();

        if (coordinates.X.Equals(-1))
        {
            return uiView;
        }

        Canvas.SetLeft(uiElement, coordinates.X);
        Canvas.SetTop(uiElement, coordinates.Y);
        Helper.AddToCanvasWithOrdinal(myCanvas, uiElement);
        return uiView;
    }

    /// <summary>
    /// Behaviours are keyed by variable name, compared case-insensitively, together with field
    /// type, so two controls with the same name but different types have separate entries.
    /// </summary>
    internal DynamicWindow.FieldBehaviour? FindFieldBehaviour(string variableName, DynamicWindow.EnumFieldType fieldType)
    {
        return FieldBehaviourWrapper.FieldBehaviours.FirstOrDefault(f => string.Equals(f.FieldName, variableName, StringComparison.OrdinalIgnoreCase)
                                                                      && f.FieldType == fieldType);
    }

    /// <summary>
    /// True when any behaviour has a condition naming this field and type. ClearAllSelectedItems
    /// uses this to refuse deletion of a control that other fields depend on.
    /// </summary>
    private bool HasAttachedConditions(string variableName, DynamicWindow.EnumFieldType fieldType)
    {
        return FieldBehaviourWrapper.FieldBehaviours.Any(f => f.Conditions.Any(c => string.Equals(c.FieldName, variableName, StringComparison.OrdinalIgnoreCase)
                                                                               && c.FieldType == fieldType));
    }
}
