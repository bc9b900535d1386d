using Microsoft.Office.Interop.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using Xceed.Wpf.Toolkit;

namespace GalneRio.Service
{
	public static partial class ExcelService
	{
        /// <summary>
        /// Releases Excel's COM object at the end of an export. The replacement Excel library used off
        /// Windows hands out plain objects, which need no release.
        /// </summary>
        private static void ReleaseComObject(object excelObject)
        {
            if (System.Runtime.InteropServices.Marshal.IsComObject(excelObject))
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(excelObject);
            }
        }
    }
}
