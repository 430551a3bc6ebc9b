/*
 * Base for the loader objects: it holds the owning loader object, the shared loader context, the
 * TestStand property object this node wraps and the import item set. Derived collections and
 * loaders pass these down to each child they create.
 */
#nullable disable
using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using InteropAPI = NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("07EF44B4-4DF5-4C93-B100-FE1AA84CBCE7")]
    [ComVisible(true)]
    public class CLoaderBaseObject
    {
        internal CLoaderBaseObject mParentPropertyLoaderBaseObject;
        internal CPropertyLoaderContext mPropertyLoaderContext;
        internal PropertyObject mPropertyObject;
        internal CImportPropertyItems mImportPropertyItems;

		internal CLoaderBaseObject(CLoaderBaseObject parent, PropertyObject propertyObject, CPropertyLoaderContext propertyLoaderContext,
			CImportPropertyItems importPropertyItems)
		{
			mParentPropertyLoaderBaseObject = parent;
			mPropertyObject = propertyObject;
		    mPropertyLoaderContext = propertyLoaderContext;
            mImportPropertyItems = importPropertyItems;
		}

		/// <summary>
		/// A slot a caller can attach any value to. None of the shown code reads or writes it.
		/// </summary>
		public object UserObject { get; set; }
    }
}
