// Stand-in for the Blend SDK behavior: the base of the plug-ins' behaviors, with OnAttached / OnDetaching hooks.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
