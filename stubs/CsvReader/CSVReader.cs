// Stand-in for the third-party CSV reader (Com.StellmanGreene.CSVReader), which no registry serves:
// only the call DorbeRex makes, written for this project.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Com.StellmanGreene.CSVReader
{
    /// <summary>
    /// Reads a comma-separated file into a table; quoted values may hold commas, doubled quotes
    /// and line breaks.
    /// </summary>
    public static class CSVReader
    {
        public static DataTable ReadCSVFile(string fileName, bool headerRow)
        {
            DataTable table = new DataTable();
            List<List<string>> rows = Parse(File.ReadAllText(fileName));
            if (rows.Count == 0)
            {
                return table;
            }
            int columns = 0;
            rows.ForEach(r => columns = System.Math.Max(columns, r.Count));
            for (int i = 0; i < columns; i++)
            {
                string name = headerRow && i < rows[0].Count && rows[0][i] != "" && !table.Columns.Contains(rows[0][i]) ? rows[0][i] : "Column" + (i + 1);
                table.Columns.Add(name);
            }
            for (int r = headerRow ? 1 : 0; r < rows.Count; r++)
            {
                table.Rows.Add(rows[r].ToArray());
            }
            return table;
        }

        private static List<List<string>> Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { value.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else value.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(value.ToString()); value.Clear(); }
                else if (c == '\r') { }
                else if (c == '\n') { row.Add(value.ToString()); value.Clear(); rows.Add(row); row = new List<string>(); }
                else value.Append(c);
            }
            if (value.Length > 0 || row.Count > 0)
            {
                row.Add(value.ToString());
                rows.Add(row);
            }
            rows.RemoveAll(r => r.Count == 1 && r[0] == "");
            return rows;
        }
    }
}
