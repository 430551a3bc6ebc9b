using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader.AldeLor
{
	/// <summary>
	/// An alias and the property lookup it stands for, as stored in a database alias table.
	/// </summary>
	internal class AliasItem
	{
		/// <summary>
		/// Creates an alias item.
		/// </summary>
		internal AliasItem(string aliasName, string propertyLookup)
		{
			AliasName = aliasName;
			PropertyLookup = propertyLookup;
		}

		/// <summary>
		/// The alias name.
		/// </summary>
		internal string AliasName { get; private set; }

		/// <summary>
		/// The property lookup of the alias.
		/// </summary>
		internal string PropertyLookup { get; private set; }
	}

	/// <summary>
	/// The alias items to write to a database alias table.
	/// </summary>
	internal class AliasItemsList
	{
		/// <summary>
		/// Created with the object and exposed by reference, so callers add items directly. It is
		/// never null.
		/// </summary>
		private List<AliasItem> mAliasItems = new List<AliasItem>();

		/// <summary>
		/// The alias items.
		/// </summary>
		internal List<AliasItem> AliasItems
		{
			get { return mAliasItems; }
		}
	}

	/// <summary>
	/// Constants of the database plug-in.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// The columns of an alias table, in order.
		/// </summary>
		internal enum AliasTableColumns
		{
			/// <summary>
			/// AliasName is 0 and AliasLocation is 1, following the column order. Reordering the
			/// members changes both values.
			/// </summary>
			AliasName,
			AliasLocation
		}
	}
}
