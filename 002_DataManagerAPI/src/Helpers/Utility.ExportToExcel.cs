using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using DataManagerAPI.ViewModels;

namespace DataManagerAPI.Helpers
{
    /// <summary>
    /// Utility: outside addresses, time zones and timestamps, free booking numbers and Excel exports.
    /// </summary>
    public static partial class Utility
    {
        /// <summary>
        /// The address of an outside application: the {project}Url setting of Config.json (e.g. CentralControlPanelAPIUrl).
        /// </summary>
        public static string GetProjectURL(ProjectEnum project)
        {
            return GetThisServerDataManagerHostAddress(project + "Url");
        }

        /// <summary>
        /// A UTC time as the clock of the time zone (IANA or Windows id) shows it; a zone this machine does not know gives
        /// the time as it is.
        /// </summary>
        public static DateTime GetLocalDateTime(DateTime utcDateTime, string timezone)
        {
            if (string.IsNullOrEmpty(timezone) || !TimeZoneInfo.TryFindSystemTimeZoneById(timezone, out TimeZoneInfo zone))
            {
                return utcDateTime;
            }
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc), zone);
        }

        /// <summary>
        /// A clock time of one time zone as the clock of another shows it (zones by IANA or Windows id).
        /// </summary>
        public static DateTime ConvertDateTimeToDifferentTimeZone(DateTime dateTime, string fromTimeZone, string toTimeZone)
        {
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified),
                TimeZoneInfo.FindSystemTimeZoneById(fromTimeZone), TimeZoneInfo.FindSystemTimeZoneById(toTimeZone));
        }

        /// <summary>
        /// A Unix timestamp (seconds) as a UTC time.
        /// </summary>
        public static DateTime ConvertToDateTime(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// A random number of the given number of digits that no row holds yet in the column of the kind
        /// (GetAvailableId: 1 is BookingSchedules.BookingId, the booking's display number).
        /// </summary>
        public static long GetAvailableNumber(int digits, int availableIdType)
        {
            long min = (long)Math.Pow(10, digits - 1);
            long max = (long)Math.Pow(10, digits);
            using var db = new RetailCamControlPanelContext();
            HashSet<long> taken = availableIdType == (int)GetAvailableId.BookingScheduleId
                ? db.BookingSchedules.Where(w => w.BookingId >= min && w.BookingId < max).Select(s => s.BookingId).ToHashSet()
                : throw new ArgumentOutOfRangeException(nameof(availableIdType));
            if (taken.Count >= max - min)
            {
                throw new InvalidOperationException($"Every {digits}-digit number is taken.");
            }
            long number;
            do
            {
                number = Random.Shared.NextInt64(min, max);
            } while (taken.Contains(number));
            return number;
        }

        /// <summary>
        /// Writes the sheets to {folder}{fileName}.xlsx under the program's folder (ExportExcel\ is served at /ExportExcel)
        /// and gives the file's name and its path under the program's address. A workbook without sheets gets one empty
        /// sheet, as a workbook needs one.
        /// </summary>
        public static ExportViewModel ExportToExcel(List<DataTableViewModel> sheets, string folder, string fileName)
        {
            string relativeFolder = folder.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(DataManagerApiPath, relativeFolder);
            Directory.CreateDirectory(dir);
            string name = fileName + ".xlsx";

            if (sheets.Count == 0)
            {
                sheets = new List<DataTableViewModel> { new DataTableViewModel(new DataTable(), "Sheet1") };
            }

            XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            XNamespace rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace package = "http://schemas.openxmlformats.org/package/2006/relationships";
            XNamespace types = "http://schemas.openxmlformats.org/package/2006/content-types";

            using (FileStream stream = File.Create(Path.Combine(dir, name)))
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                WriteXml(zip, "[Content_Types].xml", new XElement(types + "Types",
                    new XElement(types + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(types + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(types + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")),
                    sheets.Select((s, i) => new XElement(types + "Override", new XAttribute("PartName", $"/xl/worksheets/sheet{i + 1}.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml")))));
                WriteXml(zip, "_rels/.rels", new XElement(package + "Relationships",
                    new XElement(package + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Type", rel.NamespaceName + "/officeDocument"), new XAttribute("Target", "xl/workbook.xml"))));
                WriteXml(zip, "xl/workbook.xml", new XElement(main + "workbook", new XAttribute(XNamespace.Xmlns + "r", rel),
                    new XElement(main + "sheets", sheets.Select((s, i) => new XElement(main + "sheet", new XAttribute("name", s.SheetName), new XAttribute("sheetId", i + 1), new XAttribute(rel + "id", $"rId{i + 1}"))))));
                WriteXml(zip, "xl/_rels/workbook.xml.rels", new XElement(package + "Relationships",
                    sheets.Select((s, i) => new XElement(package + "Relationship", new XAttribute("Id", $"rId{i + 1}"), new XAttribute("Type", rel.NamespaceName + "/worksheet"), new XAttribute("Target", $"worksheets/sheet{i + 1}.xml")))));
                for (int i = 0; i < sheets.Count; i++)
                {
                    DataTable table = sheets[i].Table;
                    var rows = new List<XElement> { SheetRow(main, 1, table.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName)) };
                    rows.AddRange(table.Rows.Cast<DataRow>().Select((r, n) => SheetRow(main, n + 2, r.ItemArray)));
                    WriteXml(zip, $"xl/worksheets/sheet{i + 1}.xml", new XElement(main + "worksheet", new XElement(main + "sheetData", rows)));
                }
            }

            return new ExportViewModel { FileName = name, FilePath = relativeFolder + "/" + name };
        }

        private static void WriteXml(ZipArchive zip, string entryName, XElement root)
        {
            using Stream entry = zip.CreateEntry(entryName).Open();
            new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(entry, SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A sheet row: numbers as numbers, true/false as booleans, times as "yyyy-MM-dd HH:mm:ss" text, other values as
        /// text; an empty value leaves its cell out.
        /// </summary>
        private static XElement SheetRow(XNamespace main, int rowNumber, IEnumerable<object> values)
        {
            var row = new XElement(main + "row", new XAttribute("r", rowNumber));
            int column = 0;
            foreach (object value in values)
            {
                column++;
                if (value == null || value == DBNull.Value)
                {
                    continue;
                }
                var cell = new XElement(main + "c", new XAttribute("r", ColumnLetters(column) + rowNumber));
                switch (value)
                {
                    case bool flag:
                        cell.Add(new XAttribute("t", "b"), new XElement(main + "v", flag ? "1" : "0"));
                        break;
                    case byte or short or int or long or float or double or decimal:
                        cell.Add(new XElement(main + "v", Convert.ToString(value, CultureInfo.InvariantCulture)));
                        break;
                    default:
                        string text = value is DateTime time ? time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : value.ToString();
                        cell.Add(new XAttribute("t", "inlineStr"), new XElement(main + "is", new XElement(main + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text)));
                        break;
                }
                row.Add(cell);
            }
            return row;
        }

        private static string ColumnLetters(int column)
        {
            string letters = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                letters = (char)('A' + (column - 1) % 26) + letters;
            }
            return letters;
        }

        /// <summary>
        /// Builds a sheet's table from rows of T: one column per entry, headed by its ColumnName and read from the
        /// property its PropertyName names, in the entries' order.
        /// </summary>
        public class DataTableGenerator<T>
        {
            public DataTable GenerateDataTableWithFilter(List<T> rows, List<ExportViewModel> columns, string tableName = null)
            {
                var table = new DataTable(tableName ?? typeof(T).Name);
                List<PropertyInfo> properties = columns.Select(c => typeof(T).GetProperty(c.PropertyName)
                    ?? throw new ArgumentException($"{typeof(T).Name} has no property {c.PropertyName}.")).ToList();
                for (int i = 0; i < columns.Count; i++)
                {
                    Type type = properties[i].PropertyType;
                    table.Columns.Add(columns[i].ColumnName, Nullable.GetUnderlyingType(type) ?? type);
                }
                foreach (T item in rows)
                {
                    table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
                }
                return table;
            }
        }
    }
}
