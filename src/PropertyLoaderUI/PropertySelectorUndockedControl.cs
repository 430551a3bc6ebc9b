using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// What the property selector tabs of the Import/Export tool share: the selector, filling the tab, and its splitter.
    /// </summary>
    public abstract class PropertySelectorUndockedControl : UserControl
    {
        #region Private Fields

        private readonly PropertySelector mPropertySelector;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the control.
        /// </summary>
        protected PropertySelectorUndockedControl()
        {
            mPropertySelector = new PropertySelector { Dock = DockStyle.Fill, Name = "PropertySelector" };
            Controls.Add(mPropertySelector);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The selector.
        /// </summary>
        public PropertySelector PropertySelector
        {
            get { return mPropertySelector; }
        }

        /// <summary>
        /// Size of the split container of groups and variables.
        /// </summary>
        public Size SplitterSize
        {
            get { return mPropertySelector.SplitContainer.Size; }
            set { mPropertySelector.SplitContainer.Size = value; }
        }

        /// <summary>
        /// Position of the splitter between groups and variables.
        /// </summary>
        public int SplitterDistance
        {
            get { return mPropertySelector.SplitContainer.SplitterDistance; }
            set { mPropertySelector.SplitContainer.SplitterDistance = value; }
        }

        /// <summary>
        /// The plug-in specific options of the source.
        /// </summary>
        public PropertyObject PluginSpecificObject { get; set; }

        #endregion
    }
}
