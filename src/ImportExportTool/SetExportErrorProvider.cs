/*
 * Declares the handler signature for setting the export error provider, using plain EventArgs.
 */
using System;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    public delegate void SetExportErrorProvider(object source, EventArgs e);
}
