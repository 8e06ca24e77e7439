/*
 * Adapts a DumbMelvaraConsole as a TextWriter. Write passes text straight to its Write, and
 * WriteLine first adds a CRLF.
 */
using System.IO;
using System.Text;
using IronPython.Runtime;

namespace SolraRa.Hosting{
    public class DumbMelvaraConsoleWriter : TextWriter
    {
        public DumbMelvaraConsole dsc;

        public DumbMelvaraConsoleWriter(DumbMelvaraConsole dsc_in)
        {
            dsc = dsc_in;
        }

        public override Encoding Encoding
        {
            // Reports no encoding, so callers reading Encoding get null.
            get { return null; }
        }

        public override void Write(string text)
        {
            dsc.Write(text);
        }

        public override void WriteLine(string text)
        {
            dsc.Write(text + "\r\n");
        }
    }
}
