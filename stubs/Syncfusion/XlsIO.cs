// Stand-in for Syncfusion's XlsIO library: only the names the project passes around (no job writes a workbook through them).
using System;

namespace Syncfusion.XlsIO
{
	public class ExcelEngine : IDisposable
	{
		public void Dispose() { }
	}

	public interface IWorkbook { }

	public interface IWorksheet { }
}
