namespace Fenvato.Smartpoint.Advertisement.Extensions
{
    using System;
    using System.Windows;

    public static class Extensions
    {
        /// <summary>
        /// Executes action when given image is loaded
        /// </summary>
        /// <typeparam name="T">Generic type</typeparam>
        /// <param name="element">The given image</param>
        /// <param name="action">Action to be executed</param>
        public static void DoWhenImageLoaded<T>(this T element, Action<T> action) where T : FrameworkElement
        {
            if (element.IsLoaded)
            {
                action(element);
                return;
            }

            // Handle loaded events
            RoutedEventHandler handler = null;
            handler = (sender, e) =>
                {
                    // The handler detaches itself first, so a later Loaded event, such as after
                    // re-parenting, does not repeat the action.
                    element.Loaded -= handler;
                    action(element);
                };
            element.Loaded += handler;
        }
    }
}
