/*
 * Base for attribute view models tied to a diagram entity. Subclasses override FromXElement and
 * ToXElement to read and write their fields as XML attributes, and raise change notifications
 * through NotifyPropertyChanged. They may also hide the static title and help-topic strings, which
 * are empty here.
 */
using System.Xml.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tumbleweed.ViewModels
{
    internal abstract class EntityAttributesViewModel : INotifyPropertyChanged
    {
        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public properties

        public DiagramEntityViewModel DiagramEntity { get; private set; }

        public static string TypeNameForPropertiesDialogTitle
        {
            get { return string.Empty; }
        }

        public static string HelpTopic
        {
            get { return string.Empty; }
        }

        #endregion

        #region Public methods

        public EntityAttributesViewModel(DiagramEntityViewModel diagramEntity)
        {
            DiagramEntity = diagramEntity;
        }

        public virtual void FromXElement(XElement xelement) { }

        /// <summary>
        /// Returns the element it was given unchanged, so overrides can call it first and then add
        /// their own attributes to the result.
        /// </summary>
        public virtual XElement ToXElement(XElement xelement)
        {
            return xelement;
        }

        #endregion

        #region Protected methods

        protected void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public virtual void InitializeDragObject()
        {
        }

        #endregion
    }
}
