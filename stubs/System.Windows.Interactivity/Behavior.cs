// Stand-in for the Blend SDK behaviors: Interaction.Behaviors on an element attaches each behavior added to it (OnAttached / OnDetaching hooks).
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    /// <summary>A freezable, so that bindings on a behavior take the data context of the element it is attached to.</summary>
    public abstract class Behavior : Freezable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Unlike the Blend SDK, which throws when a behavior already attached elsewhere is
        /// attached again, or when the element is not of the behavior's type, this stub attaches
        /// with no check; a wrong type fails only when AssociatedObject is read.
        /// </summary>
        public void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        public BehaviorCollection(DependencyObject owner)
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                foreach (Behavior behavior in e.OldItems ?? new Behavior[0])
                {
                    behavior.Detach();
                }
                foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
                {
                    behavior.Attach(owner);
                }
            };
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(element);
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
