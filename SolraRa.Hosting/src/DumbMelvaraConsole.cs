/*
 * A minimal IConsole for the IronPython command line that talks straight to the process's standard
 * streams. Output and ErrorOutput share one writer, a DumbMelvaraConsoleWriter built over this
 * console, and the WriteLine calls go through it, while Write prints directly and flushes.
 * WriterStream is the bridge that lets the engine's byte output land on such a writer as decoded
 * text.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Scripting.Hosting.Shell;

namespace SolraRa.Hosting
{
    /// <summary>
    /// The plain line console that DumbMelvaraConsoleWriter writes to: text goes to standard
    /// output as it comes, and lines of Python are read from standard input.
    /// </summary>
    public class DumbMelvaraConsole : IConsole
    {
        TextWriter output;

        public DumbMelvaraConsole()
        {
            output = new DumbMelvaraConsoleWriter(this);
        }

        public TextWriter Output { get { return output; } set { output = value; } }

        /// <summary>
        /// Both properties read and write the one output field, so assigning ErrorOutput also
        /// replaces Output.
        /// </summary>
        public TextWriter ErrorOutput { get { return output; } set { output = value; } }

        public void Write(string text)
        {
            Console.Out.Write(text);
            Console.Out.Flush();
        }

        /// <summary>
        /// autoIndentSize is ignored, and at the end of standard input Console.In.ReadLine returns
        /// null.
        /// </summary>
        public string ReadLine(int autoIndentSize)
        {
            return Console.In.ReadLine();
        }

        /// <summary>
        /// The style is dropped; all text is written alike.
        /// </summary>
        public void Write(string text, Style style)
        {
            Write(text);
        }

        public void WriteLine(string text, Style style)
        {
            output.WriteLine(text);
        }

        public void WriteLine()
        {
            output.WriteLine(string.Empty);
        }
    }

    /// <summary>
    /// IronPython 3 prints UTF-8 bytes to a stream; this hands them on to a TextWriter as text.
    /// </summary>
    class WriterStream : Stream
    {
        readonly TextWriter writer;
        /// <summary>
        /// The decoder keeps partial characters between calls: if '€' (three bytes) is split two
        /// and one across two Writes, the first gives no text and the second gives the whole
        /// character, where decoding each buffer alone would not.
        /// </summary>
        readonly Decoder decoder = Encoding.UTF8.GetDecoder();

        public WriterStream(TextWriter writer) { this.writer = writer; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // GetCharCount leaves the decoder's state untouched, so the count matches what the
            // following GetChars produces from the same bytes.
            char[] chars = new char[decoder.GetCharCount(buffer, offset, count)];
            decoder.GetChars(buffer, offset, count, chars, 0);
            writer.Write(new string(chars));
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { writer.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
