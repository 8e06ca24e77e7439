/*
 * Runs a Python script that builds ComplexArray values by size and from nested lists, slices,
 * transposes, deep-copies, prints and saves them. It then checks the output text, including the
 * four-decimal a+bj form that print(b) uses. The array is saved to a random temp file, which the
 * finally block deletes even when an assertion fails.
 */
using System.IO;
using Xunit;

namespace SolraRa.Tests
{
    public class DenseComplexTests
    {
        [Fact]
        public void ComplexArrayWorksFromTheConsole()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                string output = PythonConsole.Run(
                    "from SolraRa.Array import *\n" +
                    "a = ComplexArray(3)\n" +
                    "a[1] = 1+2j\n" +
                    "print('sized %d %s %s' % (a.Length, a[0], a[1]))\n" +
                    "b = ComplexArray.From([[1+2j, 3-1j], [0.5j, 4]])\n" +
                    "print('list %dx%d %s' % (b.size0, b.size1, b[1,0]))\n" +
                    "s = b.GetSlice(0, 1, 1, 1)\n" +
                    "print('slice %s %s' % (s[0], s[1]))\n" +
                    "t = b.T\n" +
                    "print('transposed %s %s' % (t[0,1], t[1,0]))\n" +
                    "c = b.CopyDeep()\n" +
                    "c[0,0] = 9\n" +
                    "print('deep %s %s' % (b[0,0], c[0,0]))\n" +
                    "print(b)\n" +
                    "b.SaveToFile(r'" + file + "')\n" +
                    "d = ComplexArray.FromFile(r'" + file + "')\n" +
                    "print('file %dx%d %s %s %s %s' % (d.size0, d.size1, d[0,0], d[0,1], d[1,0], d[1,1]))\n");
                Assert.Contains("sized 3 0j (1+2j)", output);
                Assert.Contains("list 2x2 0.5j", output);
                // GetSlice(0, 1, 1, 1) keeps rows 0 to 1 of column 1, so s[0] is b[0,1] = 3-1j and
                // s[1] is b[1,0+1] = 4, which Python shows as (4+0j).
                Assert.Contains("slice (3-1j) (4+0j)", output);
                // Transposing swaps the indices, so t[0,1] is b[1,0] = 0.5j and t[1,0] is b[0,1] =
                // 3-1j.
                Assert.Contains("transposed 0.5j (3-1j)", output);
                // c[0,0] = 9 stores the Python int as a complex value, so it reads back as (9+0j)
                // while b keeps (1+2j).
                Assert.Contains("deep (1+2j) (9+0j)", output);
                // print(b) writes the real and imaginary parts with four decimals each, two spaces
                // between columns and a semicolon ending each row.
                Assert.Contains("1.0000+2.0000j  3.0000-1.0000j;", output);
                Assert.Contains("0.0000+0.5000j  4.0000", output);
                Assert.Contains("file 2x2 (1+2j) (3-1j) 0.5j (4+0j)", output);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
