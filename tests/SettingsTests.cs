using Xunit;

namespace SolraRa.Tests
{
    /// <summary>
    /// The fast-math and output settings are read and set through the ArraySettings type itself.
    /// Each script reads them back straight after setting them.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void FastMathIsOnAtStartAndSwitches()
        {
            // Fast math is switched on again last, so the script ends in the state it expects at
            // start.
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "print('start=%s' % ArraySettings.FastMathEnabled)\n" +
                "x = ArraySettings.DisableFastMath()\n" +
                "print('off=%s' % ArraySettings.FastMathEnabled)\n" +
                "x = ArraySettings.EnableFastMath()\n" +
                "print('on=%s' % ArraySettings.FastMathEnabled)\n");
            Assert.Contains("start=True", output);
            Assert.Contains("off=False", output);
            Assert.Contains("on=True", output);
        }

        [Fact]
        public void OutputSettingsRoundTrip()
        {
            // Truncation is set back to True last, but MaxOutputLength is left at 5 after this
            // script.
            string output = PythonConsole.Run(
                "from SolraRa.Array import *\n" +
                "x = ArraySettings.SetMaxOutputLength(5)\n" +
                "print('max=%d' % ArraySettings.MaxOutputLength)\n" +
                "x = ArraySettings.SetTruncateMatrixOutput(False)\n" +
                "print('truncate=%s' % ArraySettings.TruncateMatrixOutput)\n" +
                "x = ArraySettings.SetTruncateMatrixOutput(True)\n" +
                "print('truncate=%s' % ArraySettings.TruncateMatrixOutput)\n");
            Assert.Contains("max=5", output);
            Assert.Contains("truncate=False", output);
            Assert.Contains("truncate=True", output);
        }
    }
}
