namespace SolraRa.PythonExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SolraRa.Array;

    /// <summary>
    /// This class represents a python slice.
    /// </summary>
    public struct PySlice : ISlice
    {
        #region Data Members

        /// <summary>
        /// The start of the slice.
        /// </summary>
        private int? start;

        /// <summary>
        /// The stop of the slice.
        /// </summary>
        private int? stop;

        /// <summary>
        /// The step of the slice.
        /// </summary>
        private int? step;

        /// <summary>
        /// If true this slice represents "numpy.NewAxis", an element
        /// in the slice that adds another dimension to the array to be
        /// sliced.
        /// </summary>
        private bool isNewAxis;

        /// <summary>
        /// An alternative to slicing whereby the user provides the actual
        /// indices (e.g. x[0::3] = x[[0, 3, 6, ..., 16385462]]).
        /// </summary>
        private IList<int> indices;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for a simple index (e.g. X[3]).
        /// </summary>
        /// <param name="start">The start of the slice.</param>
        public PySlice(int? start)
        {
            this.start = start;
            if (start.HasValue)
            {
                // A single index becomes the one-element range start to start + 1. Stop later
                // turns this into the inclusive bound start. For -1 that bound is the end.
                this.stop = start.Value == -1 ? null : start.Value + 1;
            }
            else
            {
                this.stop = start;
            }
            this.step = 1;
            this.isNewAxis = false;
            this.indices = null;
        }

        /// <summary>
        /// Constructor for an indices with step=1 (e.g. X[2:7]).
        /// </summary>
        /// <param name="start">The start of the slice.</param>
        /// <param name="stop">The stop of the slice.</param>
        public PySlice(int? start, int? stop)
        {
            this.start = start;
            this.stop = stop;
            this.step = 1;
            this.isNewAxis = false;
            this.indices = null;
        }

        /// <summary>
        /// Constructor for a general slice (e.g. X[1:10:2]).
        /// </summary>
        /// <param name="start">The start of the slice.</param>
        /// <param name="stop">The stop of the slice.</param>
        /// <param name="step">The step of the slice.</param>
        public PySlice(int? start, int? stop, int? step)
        {
            this.start = start;
            this.stop = stop;
            if (step.HasValue)
            {
                int stepValue = step.Value;
                if (stepValue == 0)
                {
                    // Zero is rejected only in this constructor; the others always set step to 1.
                    throw new ArgumentException("Step size cannot be 0.");
                }
                else
                {
                    this.step = stepValue;
                }
            }
            else
            {
                this.step = 1;
            }
            this.isNewAxis = false;
            this.indices = null;
        }

        /// <summary>
        /// Constructor for a slice with arbitary indices (e.g. X[new int[] {1,2,3,5}].
        /// </summary>
        /// <param name="indices">An IList of integers representing the slice indices.</param>
        public PySlice(IList<int> indices)
        {
            this.start = null;
            this.stop = null;
            this.step = 1;
            this.isNewAxis = false;
            // The list is kept by reference, not copied, so later changes to it show through
            // Indices. Start, Stop and Step ignore it.
            this.indices = indices;
        }

        /// <summary>
        /// Constructor to create a slice representing a new axis, as is defined by the 
        /// Python module "Numpy" (see Numpy.NewAxis).
        /// </summary>
        /// <param name="isNewAxis">Set to true for this slice to represent a new axis.</param>
        public PySlice(bool isNewAxis)
        {
            this.start = null;
            this.stop = null;
            this.step = 1;
            // PySlice(false) has the same fields as All.
            this.isNewAxis = isNewAxis;
            this.indices = null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the indices defined by this slice.
        /// </summary>
        public IList<int> Indices
        {
            get { return this.indices; }
        }

        /// <summary>
        /// Returns true if this slice represents a NewAxis.  
        /// </summary>
        public bool IsNewAxis
        {
            get { return this.isNewAxis; }
        }

        /// <summary>
        /// Returns the start for this slice (including a 
        /// nonspecific start, e.g. X[:10]).
        /// </summary>
        public int Start(int length)
        {
            int step = this.Step();
            if (!start.HasValue)
            {
                if (step > 0)
                {
                    return 0;
                }
                else
                {
                    // With a negative step an open start means the last element.
                    return length - 1;
                }
            }
            int startValue = start.Value;
            if (startValue < 0)
            {
                startValue += length;

                if (startValue < 0)
                {
                    // Still negative after wrapping: a positive step starts at 0 and a negative
                    // step at -1, which leaves nothing to walk. With length 5 and step 1, start -8
                    // becomes -3 and then 0.
                    startValue = step > 0 ? Math.Min(length, 0) : Math.Min(length - 1, -1);
                }
            }
            else if (startValue >= length)
            {
                // Past the end, a positive step starts at length, giving an empty range, and a
                // negative step starts at the last index. Start 9 with length 5 and step -1 gives
                // 4.
                startValue = step > 0 ? length : length - 1;
            }
            return startValue;
        }

        /// <summary>
        /// Returns the stop for this slice (including a 
        /// nonspecific stop, e.g. X[10:]).
        /// </summary>
        public int Stop(int length)
        {
            int step = this.Step();
            if (!stop.HasValue)
            {
                if (step > 0)
                {
                    return length - 1;
                }
                else
                {
                    // With a negative step an open stop runs down to index 0 inclusive.
                    return 0;
                }
            }
            int stopValue = stop.Value;
            if (stopValue < 0)
            {
                stopValue += length;

                if (stopValue < 0)
                {
                    // Clamped to -1 so that, after the +1 below, a negative step runs through
                    // index 0.
                    stopValue = Math.Min(length, -1);
                }
            }
            else if (stopValue > length)
            {
                stopValue = length;
            }
            // Stop is returned inclusive: one before the exclusive bound for a positive step, one
            // after it for a negative step. With length 5 and step 1, stop 3 gives 2 and stop -1
            // gives 3.
            if (step > 0)
            {
                return stopValue - 1;
            }
            else
            {
                return stopValue + 1;
            }
        }

        /// <summary>
        /// Returns the step for this slice (including a 
        /// nonspecific step, e.g. X[::2]).
        /// </summary>
        public int Step()
        {
            // The constructors always set step, but default(PySlice) leaves it null, so null has
            // to mean 1.
            if (!step.HasValue)
            {
                return 1;
            }
            return step.Value;
        }

        /// <summary>
        /// This static property returns a PySlice representing a numpy.NewAxis.
        /// </summary>
        public static PySlice NewAxis
        {
            get { return new PySlice(true); }
        }

        /// <summary>
        /// This static property returns a PySlice representing a [:] slice.
        /// </summary>
        public static PySlice All
        {
            // default(PySlice) has null start, stop and step, so Start gives 0, Stop gives length
            // - 1 and Step gives 1. For length 5 that covers indices 0 through 4.
            get { return default(PySlice); }
        }

        #endregion
    }
}
