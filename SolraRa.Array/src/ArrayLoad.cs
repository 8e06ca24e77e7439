/*
 * Locates and loads the native-math assembly ArrayT.dll for the current processor architecture,
 * then reaches its settings type only through reflection. The static constructor of ArrayLoad does
 * the work once: it builds candidate paths from this assembly's directory, the LALDIR environment
 * variable and the detected architecture, loads the first assembly found, initialises the
 * linear-algebra library and turns on fast math. Fast-math setup edits this process's PATH so that
 * the directory holding mkl.dll comes first. The wrappers here look up a named static method on
 * the loaded settings type and invoke it. ArraySettings is the public front for those wrappers,
 * and its first use triggers the loading.
 */
using System;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    /// <summary>
    /// Holds the loaded assembly and its settings type in static fields that the static constructor
    /// fills. A throw during loading surfaces as a TypeInitializationException, and the type stays
    /// unusable for the rest of the application domain.
    /// </summary>
    internal static class ArrayLoad
    {
        private const string PATH_EV = "PATH";
        private const string LALDIR_EV = "LALDIR";
        private const string PROCARCH_EV = "PROCESSOR_ARCHITECTURE";
        private const string ARCH_X86_EV = "x86";
        private const string ARCH_AMD64_EV = "AMD64";
        private const string ArrayTName = "ArrayT.dll";
        private const string FASTMATHFILETOFIND = "mkl.dll";
        /// <summary>
        /// The text ends at "processorArchitecture=" so that the detected architecture name can be
        /// appended to form a complete strong name for Assembly.Load.
        /// </summary>
        private static string ASSEMBLYNAME = "ArrayT, Version=2.0.0.0, Culture=neutral, PublicKeyToken=d57b0d6d53cb1fc1, processorArchitecture=";
        private static string BIN32 = Path.DirectorySeparatorChar + "bin32";
        private static string BIN64 = Path.DirectorySeparatorChar + "bin64";
        private static string FASTMATHDIR = Path.DirectorySeparatorChar + "MKLLibs";
        /// <summary>
        /// Stays empty unless LALDIR is set. SetupForFastMath reads that emptiness to skip the
        /// LALDIR directories.
        /// </summary>
        private static string lalBinDir = string.Empty;
        /// <summary>
        /// The architecture directory segment reported by SystemInfo. The static constructor throws
        /// if it is empty, so every later method can assume it is non-empty.
        /// </summary>
        private static string archdir = string.Empty;
        private static string fastMathBin = string.Empty;
        private static string arrayBin = string.Empty;
        /// <summary>
        /// Set once by the static constructor and read by the resolve handler and by
        /// SetupForFastMath.
        /// </summary>
        internal static Assembly m_arrayAssembly = null;
        private static bool enableFastMathOnStartup = true;
        /// <summary>
        /// Stays null if the loaded assembly lacks the settings type. Every reflection wrapper then
        /// returns false instead of throwing.
        /// </summary>
        private static Type m_arrInternalSettingsType;

        internal static Assembly ArrayAssembly
        {
            get { return m_arrayAssembly; }
        }

        /// <summary>
        /// Tries four sources in a fixed order, and the first hit wins: a load by full strong name,
        /// then assemblyDir + archdir + separator + ArrayT.dll, then ArrayT.dll directly in this
        /// assembly's directory, then LALDIR\bin + archdir + separator + ArrayT.dll. If none
        /// succeeds it throws ArrayLoadFailedException.
        /// </summary>
        static ArrayLoad()
        {
            // find ArrayT.dll
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            string assemblyDir = Path.GetDirectoryName(thisAssembly.Location);
            string laldir = Environment.GetEnvironmentVariable(LALDIR_EV);
            if (laldir != null)
            {
                // Avoids a doubled separator. For example, LALDIR "C:\lal\" gives "C:\lal\bin" and
                // "C:\lal" also gives "C:\lal\bin".
                if (laldir[laldir.Length - 1] == Path.DirectorySeparatorChar)
                {
                    lalBinDir = laldir + "bin";
                }
                else
                {
                    lalBinDir = laldir + Path.DirectorySeparatorChar + "bin";
                }
            }

            SystemInfo sysInfo = SystemInfo.GetNativeSystemInfo();
            archdir = sysInfo.ArchDir;
            if (archdir.Length == 0)
                throw new ArrayLoadFailedException(
                    String.Format("Unknown processor architecture {0}", sysInfo.Architecture));

            // Plain string concatenation with no separator inserted before archdir. The later
            // paths built by prefixing a base directory therefore depend on how archdir itself is
            // written.
            arrayBin = archdir + Path.DirectorySeparatorChar + ArrayLoad.ArrayTName;
            fastMathBin = archdir + FASTMATHDIR;

            string arrayBinPath = arrayBin;
            string arraynameFull = ASSEMBLYNAME + sysInfo.Architecture;
            
            m_arrayAssembly = null;
            // Only FileNotFoundException is caught here, so the search can go on to the file
            // locations. Any other load error escapes the static constructor.
            try
            {
                if (m_arrayAssembly == null)
                {
                    // only works for full version in the GAC
                     m_arrayAssembly = System.Reflection.Assembly.Load(arraynameFull);                   
                 }
            }
            catch (FileNotFoundException)
            {
                // it's ok, look elsewhere
            }

            //look in Melvara install dirs
            if (m_arrayAssembly == null)
            {             
                string melvaraBinArrayPath = assemblyDir + arrayBinPath;
                if(File.Exists(melvaraBinArrayPath))
                {
                    m_arrayAssembly = System.Reflection.Assembly.LoadFrom(melvaraBinArrayPath);
                }
            }
            // in Melvara executable directory
            if (m_arrayAssembly == null)
            {
               //check Melvara executable directory
               string melvaraExeDirArrayPath = assemblyDir + Path.DirectorySeparatorChar + ArrayLoad.ArrayTName;
               if(File.Exists(melvaraExeDirArrayPath))
               {
                  m_arrayAssembly = System.Reflection.Assembly.LoadFrom(melvaraExeDirArrayPath);
               }
            }
            // look in LALDIR bin dir
            if (m_arrayAssembly == null && !String.IsNullOrEmpty(laldir))
            {
                string laldirBinArrayPath = lalBinDir + arrayBinPath;
                if (File.Exists(laldirBinArrayPath))
                {
                    m_arrayAssembly = System.Reflection.Assembly.LoadFrom(laldirBinArrayPath);
                }
            }

            if (m_arrayAssembly == null)
            {
                // Reached only after all four locations have failed to yield an assembly.
                throw new ArrayLoadFailedException(
                    String.Format(ArrayExceptStrings.locateFailed, ArrayLoad.ArrayTName));
            }

            // Get ArrayInternalSettings type
            m_arrInternalSettingsType = m_arrayAssembly.GetType("Numerics.Array.ArrayInternalSettings");

            // The library is initialised before fast math is enabled. EnableFastMath also calls
            // SetupForFastMath, which rewrites PATH for native DLL lookup.
            InitLALib();
            if (enableFastMathOnStartup)
            {
                EnableFastMath();
            }
        }

        /// <summary>
        /// Hooks MyResolveEventHandler to the current application domain so that later requests for
        /// ArrayT by full name get back the assembly already loaded. It is paired with
        /// UnsetResolveHandler.
        /// </summary>
        internal static void SetResolveHandler()
        {
            AppDomain domain = Thread.GetDomain();
            domain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);
        }

        internal static void UnsetResolveHandler()
        {
            AppDomain domain = Thread.GetDomain();
            // A newly created delegate still removes the subscribed one, because delegates with
            // the same static method compare equal.
            domain.AssemblyResolve -= new ResolveEventHandler(MyResolveEventHandler);
        }

        /// <summary>
        /// Compares the requested name with the full name of the loaded assembly. It returns that
        /// assembly on a match and otherwise returns null, which leaves the request to other
        /// handlers or to normal failure.
        /// </summary>
        internal static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            // this is related to the fix when we can't find the ArrayT assembly
            // back when we had to find the assembly ourselves the assembly never got 
            // unhooked and we'd see null assembly reference in mixed-mode debugging
            // so instead we just return it when requested
            if (args.Name == m_arrayAssembly.FullName)
                return m_arrayAssembly;
            else
                return null;
        }

        /// <summary>
        /// Matches each run of one or more backslashes unless the run starts at the beginning of
        /// the string. A leading "\\" therefore survives, while "C:\a\\\b" becomes "C:\a\b".
        /// </summary>
        static Regex CleanDirRegex = new Regex(@"(?!\A)\\+");
        private static string CleanDir(string dir)
        {
            return CleanDirRegex.Replace(dir, "\\");
        }

        private static bool AddDirToPathVar(string dirToAdd)
        {
            return AddDirToPathVar(dirToAdd, false);
        }

        /// <summary>
        /// Puts a directory at the front of this process's PATH. It returns false without changes
        /// when the directory is null, empty or missing. Without forceAdd it prepends only if no
        /// entry already matches, comparing case-insensitively after backslash cleanup. With
        /// forceAdd it removes existing copies, prepends the directory and always returns true.
        /// </summary>
        private static bool AddDirToPathVar(string dirToAdd, bool forceAdd)
        {
            if (string.IsNullOrEmpty(dirToAdd))
            {
                return false;
            }
            if (!Directory.Exists(dirToAdd))
            {
                return false;
            }
            string pathVar = Environment.GetEnvironmentVariable(PATH_EV);
            bool addDir = true;
            string[] pathVars = pathVar.Split(Path.PathSeparator);
            // Cleaning both sides means that "C:\x\\y" and "c:\X\y" count as the same entry.
            dirToAdd = CleanDir(dirToAdd);
            if (!forceAdd)
            {
                foreach (string var in pathVars)
                {
                    if (string.Compare(CleanDir(var), dirToAdd, true) == 0)
                    {
                        addDir = false;
                        break;
                    }
                }
            }
            else
            {
                // force melvara dirs to front - it's ok to edit the process env and
                // and it'll have no effect outside the process
                pathVar = pathVar + Path.PathSeparator;
                // The separator is appended first so that the last entry can also be matched as
                // "dir;". For example, with dir M, "A;M;B" becomes "A;M;B;", then "A;B;", then
                // "A;B" after the trim, and finally "M;A;B".
                pathVar = pathVar.Replace(dirToAdd + Path.PathSeparator, "");
                if (pathVar[pathVar.Length - 1] == Path.PathSeparator)
                {
                    pathVar = pathVar.Substring(0, pathVar.Length - 1);
                }
                addDir = true;
            }

            if (addDir)
            {
                string newPathVar = dirToAdd + Path.PathSeparator + pathVar;
                Environment.SetEnvironmentVariable(PATH_EV, newPathVar);
            }
            return addDir;
        }

        /// <summary>
        /// Returns true when any PATH entry holds mkl.dll after the directories have been added.
        /// The steps are ordered so that the forced directory ends up first in PATH.
        /// </summary>
        private static bool SetupForFastMath()
        {
            string fastMathPath;
            if (!String.IsNullOrEmpty(lalBinDir))
            {
                // set-up path to mkl library as we don't know
                // what DLL precedence will be on the user system
                fastMathPath = lalBinDir + fastMathBin;
                // Each of the three LALDIR-based directories is added only if it exists and is not
                // already on PATH.
                AddDirToPathVar(lalBinDir);
                AddDirToPathVar(lalBinDir + archdir);
                AddDirToPathVar(fastMathPath);
            }

            // add Melvara dirs to path - fastmath dir always wins so it has
            // precendence even over other fast math installs picked above
            string assemblyDir = Path.GetDirectoryName(m_arrayAssembly.Location);
            string melvaraMklDir = assemblyDir + FASTMATHDIR;
            // This is forced so that it goes to the front even when it is already present. Because
            // it runs after the LALDIR additions, it takes precedence over them.
            AddDirToPathVar(melvaraMklDir, true);

            string pathVar = Environment.GetEnvironmentVariable(PATH_EV);
            String[] pathVars = pathVar.Split(Path.PathSeparator);
            bool fastmathPresent = false;
            string fileName = Path.DirectorySeparatorChar + FASTMATHFILETOFIND;
            foreach (string path in pathVars)
            {
                if (File.Exists(path + fileName))
                {
                    fastmathPresent = true;
                    break;
                }
            }
            return fastmathPresent;
        }

        /// <summary>
        /// Native fast math is switched on only if mkl.dll can be found on PATH. It returns false
        /// when the library is missing, the settings type is absent or the method is absent, and
        /// returns true after the invoke. Exceptions from inside the invoked method propagate
        /// wrapped in TargetInvocationException.
        /// </summary>
        internal static bool EnableFastMath()
        {
            if (!SetupForFastMath())
            {
                // abort, could not locate library
                return false;
            }
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }
            
            // The empty Type array selects the parameterless overload only.
            MethodInfo mi = m_arrInternalSettingsType.GetMethod("EnableFastMath", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[0]);

            return true;
        }

        /// <summary>
        /// Unlike EnableFastMath, this calls the method without first checking for the library on
        /// PATH.
        /// </summary>
        internal static bool DisableFastMath()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("DisableFastMath", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[0]);

            return true;
        }

        /// <summary>
        /// The bool return reports whether the value could be read, and val carries the value
        /// itself. val stays false when the read fails.
        /// </summary>
        internal static bool GetFastMathFlag(out bool val)
        {
            val = false;
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("GetFastMathEnabled", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            val = (bool)mi.Invoke(null, new object[0]);

            return true;
        }

        internal static bool GetTruncateMatrixOutput(out bool val)
        {
            val = false;
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("GetTruncateMatrixOutput", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            val = (bool)mi.Invoke(null, new object[0]);

            return true;
        }

        internal static bool SetTruncateMatrixOutput(bool val)
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            // Selects the overload that takes exactly one bool parameter.
            MethodInfo mi = m_arrInternalSettingsType.GetMethod("SetTruncateMatrixOutput", new Type[1] { typeof(bool) });
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[1] { val });

            return true;
        }

        internal static bool GetMaxOutputLength(out int val)
        {
            // -1 is what callers see in val when the lookup fails.
            val = -1;
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("GetMaxOutputLength", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            val = (int)mi.Invoke(null, new object[0]);

            return true;
        }

        internal static bool SetMaxOutputLength(int val)
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("SetMaxOutputLength", new Type[1] { typeof(int) });
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[1] { val });

            return true;
        }

        /// <summary>
        /// Called from the static constructor. A false result there is ignored and loading carries
        /// on.
        /// </summary>
        private static bool InitLALib()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("InitializeLALib", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[0]);
            return true;
        }

        /// <summary>
        /// Returns the invoked method's result directly, so false means either that the library is
        /// not MKL or that the query could not be made.
        /// </summary>
        public static bool IsLALibMKL()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("IsLALibMKL", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            return (bool)mi.Invoke(null, new object[0]);
        }

        public static bool IsLALibATL()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("IsLALibATL", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            return (bool)mi.Invoke(null, new object[0]);
        }

        public static bool SetLALibMKL()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("SetLALibMKL", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[0]);

            return true;
        }

        public static bool SetLALibATL()
        {
            if (m_arrInternalSettingsType == null)
            {
                return false;
            }

            MethodInfo mi = m_arrInternalSettingsType.GetMethod("SetLALibATL", new Type[0]);
            if (mi == null)
            {
                // not found
                return false;
            }
            // invoke static method
            mi.Invoke(null, new object[0]);

            return true;
        }
    }

    /// <summary>
    /// Public static facade over ArrayLoad. The private constructor prevents instances, and the
    /// first access to any member runs ArrayLoad's static loading.
    /// </summary>
    public sealed class ArraySettings
    {
        private ArraySettings()
        {

        }

        /// <summary>
        /// Throws InvalidOperationException instead of returning a default when the value cannot be
        /// read through reflection.
        /// </summary>
        public static bool TruncateMatrixOutput
        {
            get
            {
                bool val;
                if (ArrayLoad.GetTruncateMatrixOutput(out val))
                {
                    return val;
                }
                else
                {
                    throw new InvalidOperationException(ArrayExceptStrings.retrieveFail);
                }
            }
        }

        /// <summary>
        /// Returns false when the setter could not be reached, and true once it has been invoked.
        /// </summary>
        public static bool SetTruncateMatrixOutput(bool truncate)
        {
            return ArrayLoad.SetTruncateMatrixOutput(truncate);
        }

        /// <summary>
        /// Throws InvalidOperationException when the read fails, so the -1 placeholder from
        /// ArrayLoad is never returned.
        /// </summary>
        public static int MaxOutputLength
        {
            get
            {
                int val;
                if (ArrayLoad.GetMaxOutputLength(out val))
                {
                    return val;
                }
                else
                {
                    throw new InvalidOperationException(ArrayExceptStrings.retrieveFail);
                }
            }
        }

        public static bool SetMaxOutputLength(int length)
        {
            return ArrayLoad.SetMaxOutputLength(length);
        }

        /// <summary>
        /// Reports the flag held by the loaded library. It throws InvalidOperationException when
        /// that flag cannot be read.
        /// </summary>
        public static bool FastMathEnabled
        {
            get
            {
                bool val;
                if (ArrayLoad.GetFastMathFlag(out val))
                {
                    return val;
                }
                else
                {
                    throw new InvalidOperationException(ArrayExceptStrings.retrieveFail);
                }
            }
        }

        public static bool DisableFastMath()
        {
            return ArrayLoad.DisableFastMath();
        }


        /// <summary>
        /// Returns false when mkl.dll is not found on PATH after setup, and also when the
        /// reflection lookup fails.
        /// </summary>
        public static bool EnableFastMath()
        {
            return ArrayLoad.EnableFastMath();
        }

        /// <summary>
        /// The success flag from ArrayLoad is discarded, so callers cannot tell whether the switch
        /// happened.
        /// </summary>
        public static void SetLALibMKL()
        {
            ArrayLoad.SetLALibMKL();
        }

        public static void SetLALibATL()
        {
            ArrayLoad.SetLALibATL();
        }

        /// <summary>
        /// A false result cannot be told apart from a failed reflection lookup.
        /// </summary>
        public static bool IsLALibMKL()
        {
            return ArrayLoad.IsLALibMKL();
        }

        public static bool IsLALibATL()
        {
            return ArrayLoad.IsLALibATL();
        }
    }
}
