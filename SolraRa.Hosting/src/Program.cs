using System;
using System.Collections;
using System.Reflection;
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting.Hosting;

namespace SolraRa.Hosting
{
    /// <summary>
    /// Starts the console: a Python engine with the array assemblies loaded, reading Python from
    /// standard input until end of input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ScriptEngine engine = Python.CreateEngine();
            DumbMelvaraConsole console = new DumbMelvaraConsole();

            // Whatever start-up writes is kept and shown once the console is up.
            StartupTextKeeper keeper = new StartupTextKeeper();
            ScriptScope sys = engine.GetSysModule();
            sys.SetVariable("stdout", keeper);
            sys.SetVariable("stderr", keeper);
            foreach (Assembly assembly in LoadedAssemblies())
            {
                engine.Runtime.LoadAssembly(assembly);
            }
            // the pickle helper maps saved types to the assemblies loaded here
            SolraRa.Pickling.MelvaraPickleHelper.SetGetLoadedAssemDelegate(() => new ArrayList(LoadedAssemblies()));

            WriterStream stream = new WriterStream(console.Output);
            engine.Runtime.IO.SetOutput(stream, console.Output);
            engine.Runtime.IO.SetErrorOutput(stream, console.Output);
            sys.SetVariable("stdout", sys.GetVariable("__stdout__"));
            sys.SetVariable("stderr", sys.GetVariable("__stderr__"));
            console.Write(keeper.GetText());
            keeper.Clear();

            new PythonCommandLine().Run(engine, console, new PythonConsoleOptions());
            return 0;
        }

        /// <summary>
        /// The project's assemblies that the user can import.
        /// </summary>
        static Assembly[] LoadedAssemblies()
        {
            return new Assembly[] { typeof(SolraRa.Array.ArrayLoadFailedException).Assembly, typeof(SolraRa.Pickling.MelvaraPickleHelper).Assembly,
                typeof(SolraRa.PythonExtensions.PySlice).Assembly, typeof(MatrixInterf.SparseStorageFormat).Assembly };
        }
    }
}
