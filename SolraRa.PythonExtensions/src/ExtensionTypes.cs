using Microsoft.Scripting.Runtime;
using SolraRa.Array;
using SolraRa.PythonExtensions;

// Attaches the Python indexing methods to the array types for the Python engine.
[assembly: ExtensionType(typeof(SparseDoubleArray), typeof(SparseDoubleSlicing))]
[assembly: ExtensionType(typeof(SparseBoolArray), typeof(SparseBoolSlicing))]
