/*
 * Keeps the front end's error message texts in one place as static strings, so each failure
 * reports the same wording.
 */
namespace SolraRa.Array
{
    /// <summary>
    /// The front end's error messages.
    /// </summary>
    internal static class ArrayExceptStrings
    {
        /// <summary>
        /// The {0} slot must be filled through string.Format; shown unformatted, the braces print
        /// literally.
        /// </summary>
        internal static string locateFailed = "The array implementation {0} could not be located.";
        internal static string retrieveFail = "The array setting could not be retrieved from the array implementation.";
        internal static string arrayNotSquare = "The array must be square.";
        internal static string sliceIndexeOutOfBounds = "Indexing outside of slice.";
    }
}
