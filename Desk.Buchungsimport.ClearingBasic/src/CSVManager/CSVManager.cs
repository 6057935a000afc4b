using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Desk.CSVManager
{
    /// <summary>
    /// Reads a delimited file into rows of fields. Fields in double quotes may hold the delimiter,
    /// line breaks and doubled quotes; rows before the first data line and empty rows are skipped.
    /// </summary>
    public class CSVManager : IDisposable
    {
        private readonly string _fileName;
        private readonly char _delimiter;
        private readonly int _firstDataLine;

        public CSVManager(string fileName, char delimiter, int firstDataLine)
        {
            _fileName = fileName;
            _delimiter = delimiter;
            _firstDataLine = firstDataLine;
        }

        public List<List<string>> Parse()
        {
            string text = File.ReadAllText(_fileName);
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == _delimiter) { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows.GetRange(Math.Min(_firstDataLine, rows.Count), Math.Max(rows.Count - _firstDataLine, 0))
                .FindAll(r => r.Count > 1 || r[0].Length > 0);
        }

        /// <summary>True when every row has as many fields as the first.</summary>
        public bool CheckLength(List<List<string>> rows)
        {
            return rows.TrueForAll(r => r.Count == rows[0].Count);
        }

        public void Dispose()
        {
        }
    }
}
