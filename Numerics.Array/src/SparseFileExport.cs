using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Numerics.Array
{
    /// <summary>
    /// ExportToFile of the sparse arrays: writes the (row, column, value) triplets in the text
    /// formats their ImportFromFile reads. MatrixMarket has its banner line and the size line
    /// (rows, columns, entries), MatrixMarketNoHeader only the size line, Coordinate only the
    /// triplets. Indices are one-based unless zeroIndexing; values are written as numbers.
    /// </summary>
    internal static class SparseFileExport
    {
        internal static void ExportToFile<T>(ISparseArray<T> array, string fileName, SparseFileFormat fileFormat, bool zeroIndexing)
        {
            if (fileFormat == SparseFileFormat.Harwell_Boeing)
            {
                throw new NotImplementedException(ArrayExceptStrings.notImplementedType);
            }
            List<int> rows, cols;
            List<T> values;
            array.ExportToLists(out rows, out cols, out values, SortOrder.SortedBy0);
            int offset = zeroIndexing ? 0 : 1;
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                if (fileFormat == SparseFileFormat.MatrixMarket)
                {
                    writer.WriteLine("%%MatrixMarket matrix coordinate real general");
                }
                if (fileFormat != SparseFileFormat.Coordinate)
                {
                    writer.WriteLine("{0} {1} {2}", array.size0, array.size1, values.Count);
                }
                for (int i = 0; i < values.Count; i++)
                {
                    double value = Convert.ToDouble(values[i], CultureInfo.InvariantCulture);
                    writer.WriteLine("{0} {1} {2}", rows[i] + offset, cols[i] + offset, value.ToString("R", CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
