/*
 * Abstract base for constant blocks that keep their value as text. CopyTo carries the value over
 * to a clone; this class defines no XML or bytecode output of its own.
 */
using Tumbleweed.ViewModels;

namespace Tumbleweed.FunctionalElements
{
    internal abstract class Constant : FunctionalElement
    {
        /// <summary>
        /// The same string serves as the property-change name and as the XML attribute name, so
        /// renaming it changes both.
        /// </summary>
        protected const string ValueXMLAttributeName = "Value";

        /// <summary>
        /// Starts empty; the setter ignores equal values.
        /// </summary>
        private string constantValue = string.Empty;

        public string Value
        {
            get
            {
                return constantValue;
            }
            set
            {
                if (constantValue != value)
                {
                    DiagramEntity.NotifyPropertyChanging(ValueXMLAttributeName);
                    constantValue = value;
                    NotifyPropertyChanged(ValueXMLAttributeName);
                }
            }
        }

        public Constant(DiagramConstantViewModel parent) : base(parent)
        {
        }

        #region XML Сериализация
        public override void CopyTo(FunctionalElement target)
        {
            base.CopyTo(target);
            ((Constant)target).Value = Value;
        }
        #endregion
    }
}
