/*
 * Collects written text in memory instead of showing it. Every Write and WriteLine overload
 * funnels through write, which turns each LF into CRLF before appending. GetText returns the
 * collected text, and Clear empties it.
 */
using System;
using System.IO;
using System.Text;

namespace SolraRa.Hosting
{
	internal class StartupTextKeeper : TextWriter
	{
		public object softspace 
		{
			get;
			set;
		}

		private Encoding m_encoding;

		public override Encoding Encoding
		{
			get { return m_encoding; }
		}

		private StringBuilder m_text = new StringBuilder();

		public StartupTextKeeper()
		{
			m_encoding = Console.Out.Encoding;
		}

		public virtual void write(string x) 
		{
			// hack for normalizing line endings
			string addition = x.Replace("\n", "\r\n");
			// Input that already holds CRLF gains an extra CR. For example, "a\r\n" becomes
			// "a\r\r\n".
			m_text.Append(addition);
		}

		public override void Write(string value)
		{
			write(value);
		}

		public override void Write(object obj)
		{
			write(obj.ToString());
		}

		public override void Write(string format, params object[] arg)
		{
			string addition = String.Format(format, arg);
			write(addition);
		}

		public override void WriteLine(string value)
		{
			write(value);
			// The newline goes through write, so the LF is widened to CRLF like the rest.
			write("\n");
		}

		public override void WriteLine(object obj)
		{
			write(obj.ToString());
			write("\n");
		}

		public override void WriteLine(string format, params object[] arg)
		{
			string addition = String.Format(format, arg);
			write(addition);
			write("\n");
		}

		public string GetText()
		{
			return m_text.ToString();
		}

		public void Clear()
		{
			m_text.Remove(0, m_text.Length);
		}
	}
}
