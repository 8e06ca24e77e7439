using Xunit;

namespace SolraRa.Tests
{
    public class PicklingTests
    {
        const string Import = "from SolraRa.Pickling import MelvaraPickleHelper\nfrom System.IO import File\n";

        [Fact]
        public void NestedMixRoundTripsThroughAFile()
        {
            string output = PythonConsole.Run(Import +
                "mix = [[1, (2, {'k': [3, {4, 5}], (6, 7): range(2, 9, 3)})], {'ws': {'big': 10**30, 'c': 2+3j}}, ({1, (2, 3)}, [])]\n" +
                "f = File.Create('pickling-test-mix.bin'); MelvaraPickleHelper.SerializeObj(mix, f); f.Close()\n" +
                "f = File.OpenRead('pickling-test-mix.bin'); back = MelvaraPickleHelper.DeserializeObj(f); f.Close()\n" +
                "print('roundtrip-' + ('ok' if back == mix else 'bad'))\n");
            Assert.Contains("roundtrip-ok", output);
        }

        [Fact]
        public void RangePastInt32IsRefusedWhenSaved()
        {
            string output = PythonConsole.Run(Import +
                "try: MelvaraPickleHelper.SerializeObj(range(0, 2**40))\n" +
                "except OverflowError: print('refused')\n" +
                "\n" +
                "m = MelvaraPickleHelper.SerializeObj(range(10, 0, -2)); m.Position = 0\n" +
                "print('back', MelvaraPickleHelper.DeserializeObj(m))\n");
            Assert.Contains("refused", output);
            Assert.Contains("back range(10, 0, -2)", output);
        }

        [Fact]
        public void EmptyOrJunkFileGivesAnErrorAndConsoleGoesOn()
        {
            string output = PythonConsole.Run(Import +
                "File.WriteAllText('pickling-test-empty.bin', '')\n" +
                "f = File.OpenRead('pickling-test-empty.bin'); MelvaraPickleHelper.DeserializeObj(f)\n" +
                "f.Close()\n" +
                "File.WriteAllText('pickling-test-junk.bin', 'not a pickle, only junk')\n" +
                "f = File.OpenRead('pickling-test-junk.bin'); MelvaraPickleHelper.DeserializeObj(f)\n" +
                "f.Close()\n" +
                "print('after' + 'wards')\n");
            Assert.Contains("Traceback", output);
            Assert.Contains("empty stream", output);
            Assert.Contains("not a valid binary format", output);
            Assert.Contains("afterwards", output);
        }
    }
}
