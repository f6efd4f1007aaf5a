// Stand-in for Crystal Reports' ReportClass (CrystalDecisions.CrystalReports.Engine), a report
// renderer that can't run here. It "renders" each bound row as its fields, one "column: value"
// line each, and sends that text as one job to the printer that is the default at that moment,
// through the print spooler (winspool.drv).
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportClass : IDisposable
    {
        private DataTable dataSource;

        [DllImport("winspool.drv")]
        private static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int size);

        [DllImport("winspool.drv")]
        private static extern bool OpenPrinter(string printerName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv")]
        private static extern uint StartDocPrinter(IntPtr hPrinter, int level, IntPtr pDocInfo);

        [DllImport("winspool.drv")]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBuf, int cbBuf, out int pcWritten);

        [DllImport("winspool.drv")]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv")]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        public void SetDataSource(DataTable dataTable)
        {
            dataSource = dataTable;
        }

        /// <summary>
        /// Prints the bound rows, nCopies times, as one job on the current default printer. The
        /// stand-in has one page per row, so the page range is not applied.
        /// </summary>
        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            StringBuilder printerName = new StringBuilder(256);
            int size = printerName.Capacity;
            IntPtr hPrinter;
            if (!GetDefaultPrinter(printerName, ref size) || !OpenPrinter(printerName.ToString(), out hPrinter, IntPtr.Zero))
            {
                throw new InvalidOperationException("No default printer can be opened.");
            }

            StringBuilder text = new StringBuilder();
            for (int copy = 0; copy < nCopies; copy++)
            {
                foreach (DataRow row in dataSource.Rows)
                {
                    foreach (DataColumn column in dataSource.Columns)
                    {
                        text.Append(column.ColumnName).Append(": ").Append(row[column]).Append('\n');
                    }
                }
            }
            byte[] job = Encoding.UTF8.GetBytes(text.ToString());
            int written;
            bool printed = StartDocPrinter(hPrinter, 1, IntPtr.Zero) != 0 && WritePrinter(hPrinter, job, job.Length, out written);
            EndDocPrinter(hPrinter);
            ClosePrinter(hPrinter);
            if (!printed)
            {
                throw new InvalidOperationException("The print job failed.");
            }
        }

        public void Dispose()
        {
        }
    }
}
