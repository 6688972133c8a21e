// Stands in for Microsoft's ReportViewer, which is not served here (see README.md):
// the data source, exception, warning and callback types that the wrapper uses.
using System;
using System.IO;
using System.Text;

namespace Microsoft.Reporting.WinForms
{
	public class ReportDataSource
	{
		public ReportDataSource(string name, object value) {
			Name = name;
			Value = value;
		}

		public string Name { get; set; }
		public object Value { get; set; }
	}

	public class LocalProcessingException : Exception
	{
		public LocalProcessingException(string message, Exception innerException)
			: base(message, innerException) {
		}
	}

	/// <summary>
	/// This class is empty in this stub, unlike ReportViewer's Warning, which carries a code,
	/// message and severity.
	/// </summary>
	public class Warning
	{
	}

	public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding,
		string mimeType, bool willSeek);
}
