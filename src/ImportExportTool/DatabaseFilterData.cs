using System;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    /// <summary>
    /// Adapts one filter PropertyObject to the WndPropertyPanel. The root instance wraps the filter
    /// array and each child wraps one element of it, so the tree is only one level deep.
    /// </summary>
    class DatabaseFilterData : Data
    {
        PropertyObject mPropertyObject;
        WndPropertyPanel mParentWindow;
        bool mIsRoot;

        /// <summary>
        /// Initializes the property database filter data.
        /// </summary>
        /// <param name="propertyObject"></param>
        /// <param name="parentPanel"></param>
        /// <param name="isRoot"></param>
        public DatabaseFilterData(NationalInstruments.TestStand.Interop.API.PropertyObject propertyObject, WndPropertyPanel parentPanel, bool isRoot)
        {
            mPropertyObject = propertyObject;
            mParentWindow = parentPanel;
            mIsRoot = isRoot;
        }

        /// <summary>
        /// Gets the number of children for the property filter options.
        /// </summary>
        /// <returns></returns>
        public override int GetNumChildren()
        {
            // Only the root reports children, one per array element. Element rows always report
            // zero, so the panel never expands them.
            if (mIsRoot)
                return mPropertyObject.GetNumElements();
            else
                return 0;
        }

        /// <summary>
        /// Creates a new datafilter data for root object.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public override Data CreateChildData(int num)
        {
            // The offset is a position in the filter array. Children are built with isRoot false,
            // which makes them leaves.
            return new DatabaseFilterData(mPropertyObject.GetPropertyObjectByOffset(num, 0), mParentWindow, false);
        }

        /// <summary>
        /// Gets the string value to display in the filter panel.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override string GetStringValue(DragonNet.TIWValueArgs args)
        {
            // Column 0 is the column name and any other column id is the expected value. This
            // matches the column ids 0 and 1 that DatabaseImportControl adds to the panel.
            if (args.columnId == 0)
                return mPropertyObject.GetValString("ColumnName", 0);
            else
                return mPropertyObject.GetValString("ExpectedValue", 0);
        }

        /// <summary>
        /// Gets the boolean value for the filter.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override long GetNumericValue(DragonNet.TIWValueArgs args)
        {
            // The empty lookup string reads the element's own boolean value, which becomes 1 when
            // checked and 0 when not.
            return Convert.ToInt64(mPropertyObject.GetValBoolean("", 0));
        }

        /// <summary>
        /// Setss the numeric value for the filter.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="dwValue"></param>
        /// <returns></returns>
        public override bool SetNumericValue(DragonNet.TIWValueArgs args, long dwValue)
        {
            // Any nonzero value counts as checked, so 1 and -1 both store true.
            var isChecked = dwValue != 0;
            mPropertyObject.SetValBoolean("", 0, isChecked);
            return true;
        }

        /// <summary>
        /// Sets the string value for the filter.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public override bool SetStringValue(DragonNet.TIWValueArgs args, string str)
        {
            if (args.columnId == 0)
                mPropertyObject.SetValString("ColumnName", 0, str);
            else
                mPropertyObject.SetValString("ExpectedValue", 0, str);
            return true;
        }

        /// <summary>
        /// Sets the obejct value for the data.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="itemData"></param>
        /// <returns></returns>
        public override bool SetObjectValue(DragonNet.TIWValueArgs args, object itemData)
        {
            // Routes through SetStringValue so the column rule stays the same. ToString is called
            // on itemData, so it must not be null.
            return this.SetStringValue(args, itemData.ToString());
        }

        /// <summary>
        /// Creates the text input window used to edit a filter cell.
        /// </summary>
        /// <param name="createStruct"></param>
        /// <returns></returns>
        public override InputWindow CreateInputWindow(TIWCreate createStruct)
        {
            return new TextInputWindow(createStruct, new TIWEditorArgs(true, false));
        }

        /// <summary>
        /// Forwards the message to the text input window sink.
        /// </summary>
        /// <param name="msg"></param>
        public override void MessageItem(ref TIWMsg msg)
        {
            // Messages go to the shared TextInputWindow sink, which matches the editor type
            // returned by CreateInputWindow.
            TextInputWindow.GetSink().Message(ref msg);
        }

        /// <summary>
        /// Not used.
        /// </summary>
        /// <param name="args"></param>
        public override void GetImages(TIWImageArgs args)
        {
        }

        /// <summary>
        /// Expands all data in filter panel.
        /// </summary>
        /// <returns></returns>
        public override bool ExpandAll()
        {
            return true;
        }
    }
}
