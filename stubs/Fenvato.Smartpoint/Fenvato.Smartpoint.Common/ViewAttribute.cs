// Stand-in for the host's attribute naming the view that shows a view model.
using System;

namespace Fenvato.Smartpoint.Common
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewAttribute : Attribute
    {
        public Type ViewType { get; set; }
    }
}
