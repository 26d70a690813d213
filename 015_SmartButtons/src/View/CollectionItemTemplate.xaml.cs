using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartButtons.Models.GdsVariablesTemplate;
using ICSharpCode.AvalonEdit;
using SmartButtons.ViewModels;
using System.Globalization;

namespace SmartButtons.View
{
	/// <summary>
	/// Interaction logic for CollectionItemTemplate.xaml
	/// </summary>
	public partial class CollectionItemTemplate
	{
		/// <summary>
		/// Stays true while DragDrop.DoDragDrop runs, because that call blocks until the drop ends,
		/// so mouse moves in that time don't start a second drag.
		/// </summary>
		private bool _isDragging = false;
		/// <summary>
		/// Press position set by OnPreviewMouseLeftButtonDown and compared in OnMouseMove to tell a
		/// click from a drag.
		/// </summary>
		private Point _startPoint;


        public CollectionItemTemplate()
		{
			InitializeComponent();

			// Widths are read in Loaded because ActualWidth is known only after layout, and
			// capping MaxWidth keeps the editors and preview label from outgrowing their
			// containers.
			Loaded += (sender, args) =>
			{

				var editorWidth = EditorDockContainer.ActualWidth;
				TemplateEditorTextBox.MaxWidth = editorWidth;
				TemplateKeyEditorTextBox.MaxWidth = editorWidth;
                var valueLabelWidth = Scv.ActualWidth;
				PreviewValueLabel.MaxWidth = valueLabelWidth;
				// Setting the focus on the TextEditor to be used
                CheckBoxDefineKey.Click += (o, eventArgs) =>
				{
					// Checking the key checkbox focuses the key editor, and unchecking it focuses
					// the template editor again.
					Keyboard.Focus(CheckBoxDefineKey.IsChecked == true
						? TemplateKeyEditorTextBox
						: TemplateEditorTextBox);
				};
			};
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed || _isDragging) return;
			
			// Prevent drag when clicking
			Point mousePos = e.GetPosition(null);
			// Movement within the system drag distance on both axes counts as a click; with both
			// limits at 4, a 3-pixel shift in X and Y is ignored.
			if (Math.Abs(mousePos.X - _startPoint.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(mousePos.Y - _startPoint.Y) <= SystemParameters.MinimumVerticalDragDistance) return;

			_isDragging = true;


			var item = (sender as Button)?.DataContext as GdsItemTemplate;
			if (item == null) return;
			
			var dataObject = new DataObject();


			// Date-time items add a format and culture, so Id "Date" under en-US gives
			// "{Date(ddMMMM, en-US)}"; other items give just "{Id}".
			var formatId = item.IsDateTime ? item.Id + "(ddMMMM, " + CultureInfo.CurrentCulture.Name + ")" : item.Id;
			dataObject.SetData(DataFormats.StringFormat, "{" + formatId + "}");
			// The control itself is also attached under "Object" so a drop target can reach the
			// source.
			dataObject.SetData("Object", this);
			DragDrop.DoDragDrop(
				this,
				dataObject,
				DragDropEffects.Copy | DragDropEffects.Move
			);
			
			_isDragging = false;


		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_startPoint = e.GetPosition(null);
		}

		/// <summary>
		/// Both focus handlers store the editor in the view model, so later actions can target
		/// whichever editor was used last.
		/// </summary>
		private void EditorTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			if (sender is TextEditor tb)
			{
				var vm = tb.DataContext as CollectionItemTemplateVm;
				if (vm != null)
				{
					vm.LastFocusedTextEditor = tb;
				}
			}
		}
		private void EditorTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (sender is TextEditor tb)
			{
				var vm = tb.DataContext as CollectionItemTemplateVm;
				if (vm != null)
				{
					vm.LastFocusedTextEditor = tb;
				}
			}
		}


	}
}
