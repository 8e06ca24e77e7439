/*
 * Checks that PythonConsole.Run executes Python source and returns what it printed, that an error
 * prints its traceback without stopping later lines, and that an indented block is run as one
 * statement.
 */
using Xunit;

namespace SolraRa.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void PrintsWhatPythonPrints()
        {
            Assert.Contains("42", PythonConsole.Run("print(6*7)\n"));
        }

        [Fact]
        public void ErrorPrintsTracebackAndConsoleGoesOn()
        {
            string output = PythonConsole.Run("1/0\nprint('after' + 'wards')\n");
            Assert.Contains("ZeroDivisionError", output);
            Assert.Contains("afterwards", output);
        }

        [Fact]
        public void BlockSpanningLinesRuns()
        {
            // The blank line closes the for block, and the loop gives total (0+0)*2=0, (0+1)*2=2,
            // (2+2)*2=8, (8+3)*2=22.
            string output = PythonConsole.Run("total = 0\nfor i in range(4):\n    total += i\n    total *= 2\n\nprint('total=%d' % total)\n");
            Assert.Contains("total=22", output);
        }
    }
}
