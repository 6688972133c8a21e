/*
 * COM-visible enum naming the export targets: printer, PDF or Excel.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedReportingWrapper
{
    [ComVisible(true)]
    [Guid("C40F4E4E-6167-48F3-BC35-77CE6C0E766D")]
    public enum ExportType
    {
        /// <summary>
        /// COM callers pass these explicit integer values, so renumbering breaks them.
        /// </summary>
        ToPrinter  = 0,
        AsPdf      = 1,
        AsExcel    = 2
    }
    
}
