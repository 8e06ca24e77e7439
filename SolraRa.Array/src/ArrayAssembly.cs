using System.Reflection;

namespace SolraRa.Array
{
    /// <summary>
    /// The assembly that holds the array implementation, for code outside the front end.
    /// </summary>
    public static class ArrayAssembly
    {
        public static Assembly GetArrayAssembly()
        {
            return ArrayLoad.ArrayAssembly;
        }
    }
}
