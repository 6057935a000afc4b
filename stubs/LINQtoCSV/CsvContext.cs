// Stand-in for the LINQtoCSV package, which is not served here: not the real library. Only the
// members that the plug-ins use. Columns are bound to members by header name (the attribute's
// Name, else the member's name); the parsing itself is done by the CsvHelper package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;

namespace LINQtoCSV
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CsvColumnAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public class CsvFileDescription
    {
        public char SeparatorChar { get; set; } = ',';
        public bool FirstLineHasColumnNames { get; set; } = true;
        public bool IgnoreUnknownColumns { get; set; }
        public bool EnforceCsvColumnAttribute { get; set; }
        public Encoding TextEncoding { get; set; } = Encoding.UTF8;
    }

    public class CsvContext
    {
        public IEnumerable<T> Read<T>(string fileName, CsvFileDescription description) where T : class, new()
        {
            var members = typeof(T).GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m is PropertyInfo p && p.CanWrite || m is FieldInfo)
                .Select(m => new { Member = m, Attribute = m.GetCustomAttribute<CsvColumnAttribute>() })
                .Where(m => m.Attribute != null || !description.EnforceCsvColumnAttribute)
                .ToList();
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = description.SeparatorChar.ToString(),
                BadDataFound = null,
                MissingFieldFound = null,
            };
            var rows = new List<T>();
            using (var reader = new StreamReader(fileName, description.TextEncoding))
            using (var parser = new CsvParser(reader, config))
            {
                MemberInfo[] columns = null;
                if (description.FirstLineHasColumnNames && parser.Read())
                {
                    columns = parser.Record.Select(name =>
                    {
                        var match = members.FirstOrDefault(m => (m.Attribute?.Name ?? m.Member.Name) == name);
                        if (match == null && !description.IgnoreUnknownColumns)
                            throw new InvalidDataException("Spalte " + name + " ist in " + typeof(T).Name + " nicht bekannt");
                        return match?.Member;
                    }).ToArray();
                }
                columns = columns ?? members.Select(m => m.Member).ToArray();
                while (parser.Read())
                {
                    var row = new T();
                    var record = parser.Record;
                    for (int i = 0; i < Math.Min(record.Length, columns.Length); i++)
                    {
                        if (columns[i] is PropertyInfo property)
                            property.SetValue(row, Convert.ChangeType(record[i], property.PropertyType));
                        else if (columns[i] is FieldInfo field)
                            field.SetValue(row, Convert.ChangeType(record[i], field.FieldType));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
