using System.IO;
using System.Runtime.InteropServices;

namespace SolraRa.Array
{
    /// <summary>
    /// The processor architecture ArrayLoad looks up: its name in an assembly name, and the
    /// folder (starting with a separator) that holds the binaries built for it.
    /// </summary>
    internal class SystemInfo
    {
        public string Architecture;
        public string ArchDir;

        public static SystemInfo GetNativeSystemInfo()
        {
            SystemInfo info = new SystemInfo();
            info.Architecture = RuntimeInformation.ProcessArchitecture.ToString();
            info.ArchDir = string.Empty;
            switch (RuntimeInformation.ProcessArchitecture)
            {
                case System.Runtime.InteropServices.Architecture.X86:
                    info.Architecture = "x86";
                    info.ArchDir = Path.DirectorySeparatorChar + "bin32";
                    break;
                case System.Runtime.InteropServices.Architecture.X64:
                    info.Architecture = "AMD64";
                    info.ArchDir = Path.DirectorySeparatorChar + "bin64";
                    break;
                case System.Runtime.InteropServices.Architecture.Arm64:
                    info.Architecture = "ARM";
                    info.ArchDir = Path.DirectorySeparatorChar + "bin64";
                    break;
            }
            return info;
        }
    }
}
