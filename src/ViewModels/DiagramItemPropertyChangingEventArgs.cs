/*
 * Carries the name of a property that is about to change to handlers of a diagram item's
 * property-changing event.
 */
using System;

namespace Tumbleweed.ViewModels
{
    internal class DiagramItemPropertyChangingEventArgs : EventArgs
    {
        private string propertyName;
        public string PropertyName { get { return propertyName; } set { propertyName = value; } }

        public DiagramItemPropertyChangingEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }
    }
}
