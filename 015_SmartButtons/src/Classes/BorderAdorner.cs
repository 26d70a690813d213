/*
 * Draws four corner Thumbs over a Canvas child and turns their drags into size and position
 * changes of that element. The constructor builds the thumbs, then wires drag handlers by element
 * type: types in the no-resize list get none, full-resize types get all four corners, and others
 * get only the bottom-right. Each handler first checks that the element still lies inside its
 * Canvas parent, fixes NaN sizes and limits, and applies the clamped change. It then reports the
 * resulting rectangle through the callback given to the constructor.
 */
using SmartButtons.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;

namespace SmartButtons.Classes
{
    public class BorderAdorner : Adorner
    {
        private readonly Thumb _topLeft;

        private readonly Thumb _topRight;

        private readonly Thumb _bottomLeft;

        private readonly Thumb _bottomRight;

        /// <summary>
        /// Receives the element's rectangle, the element, and whether its size changed since the
        /// last report.
        /// </summary>
        private readonly Action<Rect, UIElement, bool> _sizeUpdateAction;

        /// <summary>
        /// Last reported actual size, used to tell whether a report carries a size change.
        /// </summary>
        private Size _lastSize;

        /// <summary>
        /// Holds the four thumbs; it must be exposed through VisualChildrenCount and GetVisualChild
        /// for them to render and take input.
        /// </summary>
        private readonly VisualCollection _visualChilderns;

        private readonly Type[] _noResizeUiTypes = new[]
        {
            typeof(MyCheckbox),
            typeof(DatePicker),
        };
    
        private readonly Type[] _fullResizeUiTypes = new[]
        {
            typeof(GroupBox),
            typeof(Telerik.Windows.Controls.GroupBox),
            typeof(Image),
        };

        public BorderAdorner(UIElement element, Action<Rect, UIElement, bool> sizeUpdateAction) : base(element)
        {
            _sizeUpdateAction = sizeUpdateAction;

            _visualChilderns = new VisualCollection(this);

            // Thumbs are built before the type check, so every element, even a non-resizable one,
            // shows all four corners.
            BuildAdornerCorners(ref _topLeft, Cursors.SizeNWSE);

            BuildAdornerCorners(ref _topRight, Cursors.SizeNESW);

            BuildAdornerCorners(ref _bottomLeft, Cursors.SizeNESW);

            BuildAdornerCorners(ref _bottomRight, Cursors.SizeNWSE, true);

            if (_noResizeUiTypes.Contains(AdornedElement.GetType()))
            {
                return;
            }

            bool isGroupBox = _fullResizeUiTypes.Contains(AdornedElement.GetType());

            if (isGroupBox)
            {
                _topLeft.DragDelta += TopLeft_DragDelta;

                _topRight.DragDelta += TopRight_DragDelta;

                _bottomLeft.DragDelta += BottomLeft_DragDelta;
            }

            // Every type that gets past the early return above takes the bottom-right handler.
            if (isGroupBox || !_noResizeUiTypes.Contains(AdornedElement.GetType()))
                _bottomRight.DragDelta += BottomRight_DragDelta;
        }

        private void BottomRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (AdornedElement is FrameworkElement element && sender is Thumb hitThumb)
            {
                // Stops the drag once the element is outside its Canvas, or when its parent is not
                // a Canvas.
                if (EnforceCoordinates(element, e))
                {
                    return;
                }

                EnforceSize(element);

                var tempWidth = element.Width;

                var tempHeight = element.Height;

                // The thumb's desired size is the lower bound; for example, width 100 dragged by
                // +20 gives 120, while dragged by -200 it gives the thumb width.
                var newWidth = Math.Max(element.Width + e.HorizontalChange, hitThumb.DesiredSize.Width);

                var newHeight = Math.Max(e.VerticalChange + element.Height, hitThumb.DesiredSize.Height);

                // The width is kept only if the right edge stays inside the parent, and it never
                // changes for a MyTextBlock that does not wrap.
                if (Canvas.GetLeft(element) + newWidth <= ((FrameworkElement)element.Parent).ActualWidth && !(AdornedElement is MyTextBlock tb && tb.TextWrapping == TextWrapping.NoWrap))
                {
                    element.Width = newWidth;
                }

                // Only group boxes, images and MyTextBlock grow vertically from this corner, and a
                // MyTextBlock is not made shorter than 25.
                if ((AdornedElement is GroupBox || AdornedElement is Image || AdornedElement is MyTextBlock) && Canvas.GetTop(element) + newHeight <= ((FrameworkElement)element.Parent).ActualHeight)
                {
                    if (!(AdornedElement is MyTextBlock) || newHeight >= 25)
                    {
                        element.Height = newHeight;
                    }
                }

                UpdateStatusMessage(element);
            }
        }

        private void TopRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (AdornedElement is FrameworkElement element && sender is Thumb hitThumb)
            {
                if (EnforceCoordinates(element, e))
                {
                    return;
                }

                EnforceSize(element);

                var tempWidth = element.Width;

                var tempHeight = element.Height;

                var newWidth = Math.Max(element.Width + e.HorizontalChange, hitThumb.DesiredSize.Width);

                // Dragging the top edge up gives a negative VerticalChange, so subtracting it
                // grows the height.
                var newHeight = Math.Max(element.Height - e.VerticalChange, hitThumb.DesiredSize.Height);

                if (Canvas.GetLeft(element) + newWidth <= ((FrameworkElement)element.Parent).ActualWidth)
                {
                    element.Width = newWidth;
                }

                // Moves the top by the height gained so the bottom edge stays put; for example,
                // top 50, height 80 and change -10 give height 90 and top 40. A negative top
                // rejects both changes.
                var topDelta = Canvas.GetTop(element) - (newHeight - tempHeight);

                if (topDelta >= 0)
                {
                    element.Height = newHeight;

                    Canvas.SetTop(element, topDelta);
                }

                UpdateStatusMessage(element);
            }
        }

        private void TopLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (AdornedElement is FrameworkElement element && sender is Thumb hitThumb)
            {
                if (EnforceCoordinates(element, e))
                {
                    return;
                }

                EnforceSize(element);

                var tempWidth = element.Width;

                var tempHeight = element.Height;

                var newWidth = Math.Max(element.Width - e.HorizontalChange, hitThumb.DesiredSize.Width);

                var newHeight = Math.Max(element.Height - e.VerticalChange, hitThumb.DesiredSize.Height);

                // The same idea applies horizontally: the left edge moves by the width gained, and
                // the change is dropped if it would pass left of zero.
                var leftDelta = Canvas.GetLeft(element) - (newWidth - tempWidth);

                if (leftDelta >= 0)
                {
                    element.Width = newWidth;

                    Canvas.SetLeft(element, leftDelta);
                }

                var topDelta = Canvas.GetTop(element) - (newHeight - tempHeight);

                if (topDelta >= 0)
                {
                    element.Height = newHeight;

                    Canvas.SetTop(element, topDelta);
                }

                UpdateStatusMessage(element);
            }
        }
    
        /// <summary>
        /// Returns true when the drag must be ignored: the parent is not a Canvas, or the element's
        /// current rectangle is not wholly inside the parent's area, in which case the event is
        /// also marked handled.
        /// </summary>
        private bool EnforceCoordinates(FrameworkElement uiElement, DragDeltaEventArgs dragDeltaEventArgs)
        {
            if (!(uiElement.Parent is Canvas parent))
            {
                return true;
            }

            var x = Canvas.GetLeft(uiElement);

            var y = Canvas.GetTop(uiElement);

            var thumbRect = new Rect(new Point(x, y), new Size(uiElement.ActualWidth, uiElement.ActualHeight));

            var rectToContainThumb = new Rect(new Point(0, 0), new Size(parent.ActualWidth, parent.ActualHeight));

            if (rectToContainThumb.Contains(thumbRect))
            {
                return false;
            }

            dragDeltaEventArgs.Handled = true;

            return true;
        }

        private void BottomLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (AdornedElement is FrameworkElement element && sender is Thumb hitThumb)
            {
                if (EnforceCoordinates(element, e))
                {
                    return;
                }

                EnforceSize(element);

                var tempWidth = element.Width;

                var tempHeight = element.Height;

                var newWidth = Math.Max(element.Width - e.HorizontalChange, hitThumb.DesiredSize.Width);

                // The bottom edge moves with the drag while the top stays fixed, so only the
                // parent's height bounds it.
                var newHeight = Math.Max(element.Height + e.VerticalChange, hitThumb.DesiredSize.Height);

                var leftDelta = Canvas.GetLeft(element) - (newWidth - tempWidth);

                if (leftDelta >= 0)
                {
                    element.Width = newWidth;

                    Canvas.SetLeft(element, leftDelta);
                }

                if (Canvas.GetTop(element) + newHeight <= ((FrameworkElement)element.Parent).ActualHeight)
                {
                    element.Height = newHeight;
                }

                UpdateStatusMessage(element);
            }
        }

        /// <summary>
        /// build thumbs
        /// </summary>
        /// <param name="cornerThumb">The corner thumb to create.</param>
        /// <param name="customizedCursors">Resizing orientation.</param>
        /// <param name="isBottomRight">Bottom-right should always be allowed to resized.</param>
        public void BuildAdornerCorners(ref Thumb cornerThumb, Cursor customizedCursors, bool isBottomRight = false)
        {
            // A thumb that is already set is left as is, so each corner is built once.
            if (cornerThumb is object)
            {
                return;
            }

            cornerThumb = new Thumb
            {
                Height = 10,
                Width = 10,
                Opacity = 0.5,
                Background = new SolidColorBrush(Colors.Blue)
            };

            // Since | binds tighter than &&, this reads as not no-resize and (full-resize or
            // bottom-right); those thumbs turn red and get a resize cursor, while the rest stay
            // blue.
            if (!_noResizeUiTypes.Contains(AdornedElement.GetType()) && _fullResizeUiTypes.Contains(AdornedElement.GetType()) | isBottomRight)
            {
                cornerThumb.Background = Brushes.Red;

                cornerThumb.Cursor = customizedCursors;
            }
    
            // Adding the thumb to the collection parents it to this adorner's visual tree.
            _visualChilderns.Add(cornerThumb);
        }

        private void UpdateStatusMessage(FrameworkElement adornedElement)
        {
            var x = Canvas.GetLeft(adornedElement);

            var y = Canvas.GetTop(adornedElement);

            var shouldUpdate = false;

            // Compares actual sizes with the last report; an unchanged size leaves shouldUpdate
            // false.
            if (Math.Abs(adornedElement.ActualWidth - _lastSize.Width) > 0 || Math.Abs(adornedElement.ActualHeight - _lastSize.Height) > 0)
            {
                shouldUpdate = true;

                _lastSize = new Size(adornedElement.ActualWidth, adornedElement.ActualHeight);
            }

            // Width and height are truncated to whole numbers, so 120.7 becomes 120; the position
            // is passed as is.
            var rect = new Rect(x, y, (int)adornedElement.ActualWidth, (int)adornedElement.ActualHeight);

            _sizeUpdateAction(rect, adornedElement, shouldUpdate);
        }

        /// <summary>
        /// Gives an auto-sized element explicit Width and Height from its desired size, so the
        /// handlers add deltas to real numbers, and caps both at the parent's actual size.
        /// </summary>
        public void EnforceSize(FrameworkElement element)
        {
            // Equals is used because NaN == NaN is false, while Double.Equals treats NaN as equal
            // to itself.
            if (element.Width.Equals(double.NaN))
                element.Width = element.DesiredSize.Width;

            if (element.Height.Equals(double.NaN))
                element.Height = element.DesiredSize.Height;

            if (element.Parent is FrameworkElement parent)
            {
                element.MaxHeight = parent.ActualHeight;

                element.MaxWidth = parent.ActualWidth;
            }
        }

        /// <summary>
        /// Centres each thumb on a corner of the adorned element's desired size; each thumb's box
        /// is the adorner's own DesiredSize, shifted back by half of it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            var adornedWidth = AdornedElement.DesiredSize.Width;

            var adornedHeight = AdornedElement.DesiredSize.Height;

            var cornerThumbWidth = DesiredSize.Width;

            var cornerThumbHeight = DesiredSize.Height;

            _topLeft.Arrange(new Rect(-cornerThumbWidth / 2,
                                      -cornerThumbHeight / 2,
                                      cornerThumbWidth,
                                      cornerThumbHeight));
            _topRight.Arrange(new Rect(adornedWidth - cornerThumbWidth / 2,
                                       -cornerThumbHeight / 2,
                                       cornerThumbWidth,
                                       cornerThumbHeight));
            _bottomLeft.Arrange(new Rect(-cornerThumbWidth / 2,
                                         adornedHeight - cornerThumbHeight / 2,
                                         cornerThumbWidth,
                                         cornerThumbHeight));
            _bottomRight.Arrange(new Rect(adornedWidth - cornerThumbWidth / 2,
                                          adornedHeight - cornerThumbHeight / 2,
                                          cornerThumbWidth,
                                          cornerThumbHeight));
            return finalSize;
        }

        /// <summary>
        /// Tells WPF how many thumbs to walk when rendering and hit testing.
        /// </summary>
        protected override int VisualChildrenCount => _visualChilderns.Count;

        protected override Visual GetVisualChild(int index)
        {
            return _visualChilderns[index];
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}
