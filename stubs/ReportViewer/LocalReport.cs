// Stands in for Microsoft's ReportViewer, which is not served here (see README.md):
// reads the DataSets of an RDLC definition and renders the bound DataTables as lines of
// text (each data source's name, then a line a row), written as PDF or as EMF pages.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
	public class LocalReport : IDisposable
	{
		private const int LinesPerPage = 50;
		private List<string> m_lDataSetNames;

		public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
		/// <summary>
		/// The stub stores this flag but never reads it, whereas ReportViewer uses it to decide
		/// whether images from external URLs may be loaded.
		/// </summary>
		public bool EnableExternalImages { get; set; }

		public bool IsReadyForRendering {
			get { return m_lDataSetNames != null && m_lDataSetNames.All(n => FindDataSource(n) != null); }
		}

		public void LoadReportDefinition(TextReader reportDefinition) {
			m_lDataSetNames = XDocument.Load(reportDefinition).Descendants()
				.Where(e => e.Name.LocalName == "DataSet")
				.Select(e => (string)e.Attribute("Name")).ToList();
		}

		public IList<string> GetDataSourceNames() {
			if (m_lDataSetNames == null) {
				throw NotReady("No report definition has been loaded.");
			}
			return new List<string>(m_lDataSetNames);
		}

		/// <summary>
		/// deviceInfo is ignored here and only "PDF" is accepted. ReportViewer's LocalReport also
		/// renders other formats such as Excel and Word and reads page settings from deviceInfo.
		/// This PDF holds only plain text lines, not the report's layout.
		/// </summary>
		public byte[] Render(string format, string deviceInfo) {
			if (format != "PDF") {
				throw new NotSupportedException(format);
			}
			return WritePdf(RenderPages());
		}

		/// <summary>
		/// In ReportViewer, warnings lists problems found while rendering. This stub always returns
		/// an empty array and writes each page as fixed-size EMF text, whatever deviceInfo says.
		/// </summary>
		public void Render(string format, string deviceInfo, CreateStreamCallback createStream,
			out Warning[] warnings) {
			if (format != "Image") {
				throw new NotSupportedException(format);
			}
			List<List<string>> lPages = RenderPages();
			for (int i = 0; i < lPages.Count; i++) {
				byte[] emf = WriteEmf(lPages[i]);
				createStream("Page" + (i + 1), "emf", null, "image/emf", false).Write(emf, 0, emf.Length);
			}
			warnings = new Warning[0];
		}

		public void Dispose() {
			m_lDataSetNames = null;
			DataSources.Clear();
		}

		internal List<string> RenderLines() {
			List<string> lLines = new List<string>();
			foreach (string name in GetDataSourceNames()) {
				ReportDataSource rds = FindDataSource(name);
				if (rds == null) {
					throw NotReady("A data source instance has not been supplied for the data source '" + name + "'.");
				}
				lLines.Add(name);
				foreach (DataRow row in ((DataTable)rds.Value).Rows) {
					lLines.Add(string.Join("  ",
						row.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
				}
			}
			return lLines;
		}

		private List<List<string>> RenderPages() {
			List<string> lLines = RenderLines();
			List<List<string>> lPages = new List<List<string>>();
			for (int i = 0; i == 0 || i < lLines.Count; i += LinesPerPage) {
				lPages.Add(lLines.Skip(i).Take(LinesPerPage).ToList());
			}
			return lPages;
		}

		private ReportDataSource FindDataSource(string name) {
			return DataSources.FirstOrDefault(rds => rds.Name == name);
		}

		private static LocalProcessingException NotReady(string why) {
			return new LocalProcessingException("An error occurred during local report processing.",
				new InvalidOperationException(why));
		}

		/// <summary>
		/// A4 pages in Helvetica, uncompressed: objects 1 catalog, 2 pages, 3 font,
		/// then a page and its content stream for each page.
		/// </summary>
		private static byte[] WritePdf(List<List<string>> lPages) {
			List<string> lObjects = new List<string> {
				"<< /Type /Catalog /Pages 2 0 R >>", null,
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
			foreach (List<string> page in lPages) {
				StringBuilder content = new StringBuilder("BT /F1 10 Tf 14 TL 40 810 Td");
				foreach (string line in page) {
					content.Append(" (");
					foreach (char c in line) {
						content.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : c < ' ' || c > '~' ? "?" : c.ToString());
					}
					content.Append(") '");
				}
				content.Append(" ET");
				lObjects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents "
					+ (lObjects.Count + 2) + " 0 R >>");
				lObjects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
			}
			lObjects[1] = "<< /Type /Pages /Count " + lPages.Count + " /Kids ["
				+ string.Join(" ", Enumerable.Range(0, lPages.Count).Select(i => (4 + 2 * i) + " 0 R")) + "] >>";

			StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
			StringBuilder xref = new StringBuilder("xref\n0 " + (lObjects.Count + 1) + "\n0000000000 65535 f \n");
			for (int i = 0; i < lObjects.Count; i++) {
				xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
				pdf.Append(i + 1).Append(" 0 obj\n").Append(lObjects[i]).Append("\nendobj\n");
			}
			int iXref = pdf.Length;
			pdf.Append(xref).Append("trailer\n<< /Size " + (lObjects.Count + 1) + " /Root 1 0 R >>\nstartxref\n")
				.Append(iXref).Append("\n%%EOF\n");
			return Encoding.ASCII.GetBytes(pdf.ToString());
		}

		/// <summary>
		/// One A4 page at 96 dpi: EMR_HEADER, an EMR_EXTTEXTOUTW a line, EMR_EOF.
		/// </summary>
		private static byte[] WriteEmf(List<string> page) {
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			// type, size, bounds, frame (0.01 mm), " EMF", version, bytes, records,
			// handles, description, palette, device (pixels), millimeters
			WriteInts(w, 1, 88, 0, 0, 793, 1122, 0, 0, 20999, 29699, 0x464D4520, 0x10000, 0,
				page.Count + 2, 1, 0, 0, 0, 794, 1123, 210, 297);
			for (int i = 0; i < page.Count; i++) {
				int nChars = page[i].Length, nStringBytes = (2 * nChars + 3) & ~3, y = 40 + 20 * i;
				// type, size, bounds, graphics mode, x/y scale; EMRTEXT: reference, chars,
				// string offset, options, rectangle, dx offset; the string; dx
				WriteInts(w, 84, 76 + nStringBytes + 4 * nChars, 40, y, 40 + 8 * nChars, y + 20, 1, 0, 0,
					40, y, nChars, 76, 0, 0, 0, 0, 0, 76 + nStringBytes);
				w.Write(Encoding.Unicode.GetBytes(page[i].PadRight(nStringBytes / 2, '\0')));
				WriteInts(w, Enumerable.Repeat(8, nChars).ToArray());
			}
			WriteInts(w, 14, 20, 0, 16, 20);
			ms.Position = 48;
			w.Write((int)ms.Length);
			return ms.ToArray();
		}

		private static void WriteInts(BinaryWriter w, params int[] values) {
			foreach (int value in values) {
				w.Write(value);
			}
		}
	}
}
