using Microsoft.Office.Interop.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using Xceed.Wpf.Toolkit;

namespace GalneRio.Service
{
	public static partial class ExcelService
	{
    }
}
