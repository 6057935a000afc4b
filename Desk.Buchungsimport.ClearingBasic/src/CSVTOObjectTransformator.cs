/*
 * Parses a delimited file into rows of fields through CSVManager, which is opened with the stored
 * file name, the delimiter and 0. It then takes the first row and checks the row lengths. An empty
 * string is returned whenever the method finishes.
 */
using Desk.CSVManager;
using Desk.Buchungsimport.ClearingBasic.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Desk.Buchungsimport.ClearingBasic
{
    public class CSVTOObjectTransformator : IDisposable
    {
        private char _delimiter;
        private string _FileName = string.Empty;
        public CSVTOObjectTransformator(string FileName, char delimiter)
        {
            _FileName = FileName;
            _delimiter = delimiter;
        }
        public string TransformCSV_To_Object()
        {
            // The using block disposes the CSVManager, so this type's own Dispose has nothing to
            // release.
            using (CSVManager.CSVManager manager = new CSVManager.CSVManager(_FileName, _delimiter, 0))
            {
                List<List<string>> result = manager.Parse();
                // First throws when Parse yields no rows, so an empty file ends in an exception
                // instead of the empty string.
                List<string> FirstElement = result.First();
                if (!manager.CheckLength(result))
                {
                }
            }
            return string.Empty;
        }
        public void Dispose()
        {

        }
    }
}
