/*
 * Holds one recorded diagram action: its type and lists of old and new XML elements, both starting
 * empty so callers can add to them without null checks.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Tumbleweed.ViewModels
{
    internal sealed class DiagramActionUnit
    {
        #region Public properties

        public DiagramActionType Type { get; set; }
        public IList<XElement> Old { get; set; } = new List<XElement>();
        public IList<XElement> New { get; set; } = new List<XElement>();

        #endregion

        #region Public methods

        public DiagramActionUnit(DiagramActionType type)
        {
            Type = type;
        }

        #endregion
    }
}
