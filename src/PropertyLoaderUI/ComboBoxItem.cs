namespace NationalInstruments.TestStand.PropertyLoaderUI
{
    /// <summary>
    /// An item of an option editor's combo box: its position, the text shown, the value stored in the options and its image.
    /// </summary>
    public class ComboBoxItem
    {
        #region Private Members

        private int mItemIndex;
        private string mDisplayText;
        private string mEnumValue;
        private int mImageIndex;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an item.
        /// </summary>
        /// <param name="itemIndex">Position of the item in the combo box.</param>
        /// <param name="displayText">Text shown.</param>
        /// <param name="enumValue">Value stored in the options when the item is chosen.</param>
        /// <param name="imageIndex">Index of the item's image, -1 for none.</param>
        public ComboBoxItem(int itemIndex, string displayText, string enumValue, int imageIndex)
        {
            mItemIndex = itemIndex;
            mDisplayText = displayText;
            mEnumValue = enumValue;
            mImageIndex = imageIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Position of the item in the combo box.
        /// </summary>
        public int ItemIndex
        {
            get { return mItemIndex; }
        }

        /// <summary>
        /// Text shown.
        /// </summary>
        public string DisplayText
        {
            get { return mDisplayText; }
        }

        /// <summary>
        /// Value stored in the options when the item is chosen.
        /// </summary>
        public string EnumValue
        {
            get { return mEnumValue; }
        }

        /// <summary>
        /// Index of the item's image, -1 for none.
        /// </summary>
        public int ImageIndex
        {
            get { return mImageIndex; }
        }

        #endregion
    }
}
