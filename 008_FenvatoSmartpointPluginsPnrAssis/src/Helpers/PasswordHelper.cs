/*
 * Attached properties that let a WPF PasswordBox's password take part in data binding, since
 * Password itself cannot be bound. Setting BindPassword to true makes the box listen to its
 * PasswordChanged event, and each edit is copied into BoundPassword. A change to BoundPassword
 * coming from a binding is pushed into the box. The private IsUpdating flag is raised while the
 * box writes its own text into BoundPassword, so the change callback does not write the same value
 * back into the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public static class PasswordHelper
    {
        #region Attached Properties

        #region BoundPassword Attached Dependency Property
        /// <summary>
        /// This is the bindable copy of the password and defaults to an empty string; its change
        /// callback feeds values into the box.
        /// </summary>
        public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached(
            "BoundPassword",
            typeof(string),
            typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }
        #endregion

        #region BindPassword Attached Dependency Property
        /// <summary>
        /// This acts as the on/off switch for copying edits made in the box out to BoundPassword.
        /// </summary>
        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached(
            "BindPassword",
            typeof(bool),
            typeof(PasswordHelper),
            new PropertyMetadata(false, OnBindPasswordChanged));

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool) dp.GetValue(BindPassword);
        }
        #endregion

        #region IsUpdating Attached Dependency Property
        /// <summary>
        /// This is kept private so that only PasswordChanged sets it, for the span of its own
        /// write.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached(
            "IsUpdating",
            typeof(bool),
            typeof(PasswordHelper));

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }
        #endregion

        private static void OnBoundPasswordChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {            
            if (!(sender is PasswordBox password))
            {
                return;
            }

            // The handler is detached while Password is assigned, so the assignment does not raise
            // PasswordChanged and loop back into BoundPassword. Removing it first also avoids a
            // double subscription when it is re-added.
            password.PasswordChanged -= PasswordChanged;

            // When IsUpdating is set, the new value came from the box itself, so it is not written
            // back.
            if (!GetIsUpdating(password))
            {
                password.Password = (string)e.NewValue;
            }

            password.PasswordChanged += PasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        { 
            
            if (!(sender is PasswordBox password))
            {
                return;
            }

            // when the BindPassword attached property is set on a PasswordBox,
            // start listening to its PasswordChanged event

            if (e.OldValue != null && (bool) e.OldValue)
            {
                // Switching from true to false stops further edits in the box from reaching
                // BoundPassword.
                password.PasswordChanged -= PasswordChanged;
            }

            if (e.NewValue != null && (bool) e.NewValue)
            {
                password.PasswordChanged += PasswordChanged;
            }
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// The flag is raised around the write so that OnBoundPasswordChanged, which runs during
        /// SetBoundPassword, leaves the box's text alone.
        /// </summary>
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is PasswordBox password))
            {
                return;
            }

            SetIsUpdating(password, true);
            SetBoundPassword(password, password.Password);
            SetIsUpdating(password, false);
        }

        #endregion
    }
}
