/*
 * COM-visible enum naming the three plugin operations: import, export and validate-import,
 * numbered 0 to 2.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.PropertyLoader
{
    [Guid("060DFB54-E884-4C78-8462-6A65A7697F63")]
    [ComVisible(true)]
    public enum Operation
    {
        Import,
        Export,
        ValidateImport
    }
}
