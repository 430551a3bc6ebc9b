/*
 * COM-visible dual interface for one import property item. Every member is write-only, so callers
 * set its group, sequence, step, lookup or alias, category, type name and dimension bounds but
 * cannot read them back through it.
 */
using System;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("163D4244-6C87-4268-A88E-978514761EBD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface  ImportPropertyItem
    {
        string GroupId
        {
            set;
        }
        string SequenceName
        {
            set;
        }

        string StepId
        {
            set;
        }
        string PropertyLookupOrAlias
        {
            set;
        }
        Category Category
        {
            set;
        }
        string TypeName
        {
            set;
        }
        string LowerDimension
        {
            set;
        }
        string UpperDimension
        {
            set;
        }

    }
}
