/*
 * Wraps any object as a node of a lazily loaded tree for a property browser. A node that is not a
 * primitive, string or enum starts with one placeholder child, so a tree view shows an expander.
 * Expanding the node replaces the placeholder with one child per readable public property and, for
 * collections, one child per element. Expanding also propagates up through the parents, so a deep
 * node can be revealed from code. The Name, Type and Value texts and the two text-search helpers
 * give the view what it needs to display and filter nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SmartButtons.Classes;
using SmartButtons.ProcessingLogic;

namespace SmartButtons.ViewModels
{
    public class ObjectViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to true and is not read or changed in this class.
        /// </summary>
        public bool CanCopy { get; set; } = true;

        private ReadOnlyCollection<ObjectViewModel> _children;

        private readonly ObjectViewModel _parent;
        private readonly PropertyInfo _info;
        private readonly Type _type;

        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Set before the children are built, so LoadChildren runs at most once per node even if it
        /// is called again while a property getter is running.
        /// </summary>
        private bool _areChildrenLoaded;

        public ObjectViewModel(object obj)
            :this(obj, null, null)
        {
        }

        public ObjectViewModel(object obj, PropertyInfo info, ObjectViewModel parent)
        {
            Object = obj;
            _info = info;

            if (Object != null)
            {
                // The id is the wrapped object's hash code, so two nodes wrapping equal objects
                // can share an id.
                Id = Object.GetHashCode();
                _type = obj.GetType();

                if (!IsPrintableType(_type))
                {
                    // The placeholder wraps null, so it has no type, an empty Name and the Value
                    // "<null>" until LoadChildren swaps it out.
                    _children = new ReadOnlyCollection<ObjectViewModel>(new[]
                        { new ObjectViewModel(null)});
                }
                else
                {
                    _children = new ReadOnlyCollection<ObjectViewModel>(new ObjectViewModel[] { });
                }
            }

            _parent = parent;
        }

        public bool NameContainsText(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Name))
            {
                return false;
            }

            return Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        public void LoadChildren()
        {
            // A node that wraps null gets marked as loaded as well, and its Children stay null.
            if (_areChildrenLoaded) return;

            _areChildrenLoaded = true;

            if (Object != null)
            {
                if (!IsPrintableType(_type))
                {
                    var properties = _type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => !p.GetIndexParameters().Any())
                        .Select(p =>
                        {
                            try
                            {
                                return new ObjectViewModel(p.GetValue(Object, null), p, this);
                            }
                            catch (Exception)
                            {
                                // A getter that throws drops its property from the children
                                // instead of failing the whole load.
                                return null;
                            }
                        }).Where(a => a != null).ToList();

                    if (Helper.IsEnumerableType(Object.GetType()))
                    {
                        var listobj = Object as IEnumerable;
                        if (listobj != null)
                        {
                            foreach (var listEl in listobj)
                            {
                                // Collection elements are added after the properties and carry no
                                // PropertyInfo, so their Name is empty and their Type shows the
                                // element's type name.
                                properties.Add(new ObjectViewModel(listEl, null, this));
                            }
                        }
                    }

                    _children = new ReadOnlyCollection<ObjectViewModel>(properties);
                    // The notification is raised only here; the printable branch below sets an
                    // empty list without one.
                    OnPropertyChanged("Children");
                }
                else
                {
                    _children = new ReadOnlyCollection<ObjectViewModel>(new ObjectViewModel[] { });
                }
            }
        }

        private static bool IsPrintableType(Type type) {
            // Because _type comes from GetType, the string check matches only a string or a bare
            // System.Object instance.
            return type != null && (type.IsPrimitive || type.IsAssignableFrom(typeof(string)) || type.IsEnum);
        }

        public int Id { get; }
        public ObjectViewModel Parent
        {
            get { return _parent; }
        }

        public PropertyInfo Info
        {
            get { return _info; }
        }

        public ReadOnlyCollection<ObjectViewModel> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        public string Type
        {
            get
            {
                var ret = string.Empty;

                if (_type == null)
                {
                    return ret;
                }

                // Enumerable types show "(Collection)", root nodes and collection elements show
                // their type name, other non-simple types show "(Object)", and simple property
                // values show nothing.
                if (Helper.IsEnumerableType(_type))
                {
                    ret = "(Collection)";
                }
                else if (Parent == null || (Parent.Object != null && Helper.IsEnumerableType(Parent.Object.GetType())))
                {
                    ret = "(" + _type.Name + ")";
                }
                else if (!BookingFileBrowser.IsSimpleType(_type))
                {
                    ret = "(Object)";
                }

                return ret;
            }
        }

        public object Object { get; }

        public string Name
        {
            get
            {
                var ret = string.Empty;

                if (_info != null)
                {
                    ret = _info.Name;
                }

                return ret;
            }
        }

        public string Value
        {
            get
            {
                var ret = string.Empty;

                // Printable values use ToString, a null object shows "<null>", and complex objects
                // show an empty string.
                if (Object != null)
                {
                    if (IsPrintableType(_type))
                    {
                        ret = Object.ToString();
                    }
                }
                else
                {
                    ret = "<null>";
                }

                return ret;
            }
        }

        public bool IsNonEmptyCollection
        {
            get
            {
                if (Object != null && Helper.IsEnumerableType(_type))
                {
                    if (Object is IEnumerable list)
                    {
                        // Reads from a fresh enumerator without walking further, so a collection
                        // counts as non-empty as soon as it has one element.
                        return list.GetEnumerator().MoveNext();
                    }
                }

                return false;
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    // Children load on the first expansion, which replaces the placeholder added
                    // by the constructor.
                    if (_isExpanded && !_areChildrenLoaded)
                        LoadChildren();

                    OnPropertyChanged("IsExpanded");
                }

                // Runs even when the value did not change, so each ancestor up to the root is
                // expanded too.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool ValueContains(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Value))
            {
                return false;
            }

            // The match is case-insensitive and culture-invariant; an empty search text or empty
            // Value never matches.
            return Value.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Checks if this node is a child of another node.</summary>
        /// <param name="obj">The node to check against this node.</param>
        public bool IsParent(ObjectViewModel obj)
        {
            // Starts with this node itself, then its ancestors. The loop stops at the first node
            // without a parent, so that topmost node is never compared with obj.
            var parent = this;
            while (parent.Parent != null)
            {
                if (parent.Equals(obj))
                    return true;
                parent = parent.Parent;
            }
            return false;
        }
    }
}
