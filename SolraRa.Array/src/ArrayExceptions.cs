/*
 * Defines three serializable exception types that differ only in name, so callers can catch each
 * failure kind on its own. Each offers the standard four constructors, all of which forward to
 * Exception.
 */
using System;
using System.Runtime.Serialization;

namespace SolraRa.Array
{
    [Serializable]
    public class ArrayLoadFailedException : Exception
    {
        /// <summary>
        /// Passing the inner exception keeps the underlying cause in InnerException for anyone
        /// catching this type.
        /// </summary>
        public ArrayLoadFailedException(string s, Exception inner) : base(s, inner) { }
        public ArrayLoadFailedException(string s) : base(s) { }
        public ArrayLoadFailedException() { }
        /// <summary>
        /// Serialization rebuilds the exception through this constructor; the base restores all
        /// state, since none of these types adds fields.
        /// </summary>
        protected ArrayLoadFailedException(SerializationInfo info, StreamingContext ctxt) : base(info,ctxt) { }
    }
    [Serializable]
    public class ArrayComputationFailedException : Exception
    {
        public ArrayComputationFailedException(string s, Exception inner) : base(s, inner) { }
        public ArrayComputationFailedException(string s) : base(s) { }
        public ArrayComputationFailedException() { }
        protected ArrayComputationFailedException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
    }
    [Serializable]
    public class ArrayNotPositiveDefiniteException : Exception
    {
        public ArrayNotPositiveDefiniteException(string s, Exception inner) : base(s, inner) { }
        public ArrayNotPositiveDefiniteException(string s) : base(s) { }
        public ArrayNotPositiveDefiniteException() { }
        protected ArrayNotPositiveDefiniteException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }
    }
}
