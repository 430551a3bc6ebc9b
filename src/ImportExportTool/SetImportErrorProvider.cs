/*
 * Declares the handler signature for setting the import error provider, using plain EventArgs.
 */
using System;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public delegate void SetImportErrorProvider(object source, EventArgs e);
}
