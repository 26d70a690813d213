/*
 * Scrolls the first field with a validation error into view whenever a dynamic form reports an
 * error message. On Loaded it takes the control's DataContext, if that is a DynamicFormViewModel,
 * and subscribes to its PropertyChanged; the stored view model is then read in the handler to
 * check the new ErrorMessage.
 */
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;
using System.Windows.Interactivity;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    public class ScrollBehavior : Behavior<Control>
    {
        /// <summary>
        /// Set only on Loaded; it stays null, and no handler is registered, when the DataContext is
        /// missing or of another type at load time.
        /// </summary>
        private DynamicFormViewModel viewModel;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.AssociatedObject != null && this.AssociatedObject.DataContext != null)
            {
                viewModel = this.AssociatedObject.DataContext as DynamicFormViewModel;

                if (viewModel != null)
                {
                    viewModel.PropertyChanged += viewModel_PropertyChanged;
                }
            }
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
	      	// An ErrorMessage cleared to null or empty causes no scrolling; only a non-empty
	      	// message starts the search.
	      	if (e.PropertyName == nameof(DynamicFormViewModel.ErrorMessage) && 
				!string.IsNullOrEmpty(viewModel.ErrorMessage))
            {
                // Takes the first Control, in the order FindVisualChildren yields, whose own
                // DataContext is a ControlViewModelBase with HasError set; if none matches,
                // nothing scrolls.
                var element = AssociatedObject.FindVisualChildren<Control>()
					.FirstOrDefault(c => c.DataContext is ControlViewModelBase && 
						((ControlViewModelBase) c.DataContext).HasError);

                if (element != null)
                {
                    element.BringIntoView();
                }
            }
        }
    }
}
