using System.Diagnostics.CodeAnalysis;

namespace System.ArrayExtensions
{
    /// <summary>
    /// Walks every index tuple of an array of any rank, with the first dimension changing fastest,
    /// like an odometer.
    /// </summary>
    internal class ArrayTraverse
    {
        /// <summary>
        /// Stores the indices of the current item.
        /// </summary>
        public int[] Position;

        /// <summary>
        /// Stores the maximal indices per dimension.
        /// </summary>
        private readonly int[] maxLengths;

        /// <summary>
        /// Creates a new <see cref="ArrayTraverse"/> instance.
        /// </summary>
        /// <param name="array">The array that will be used to setup the traverser.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214")]
        public ArrayTraverse(Array array)
        {
            this.maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                // Stores the last valid index, so an empty dimension gives -1 and Step never
                // advances it.
                this.maxLengths[i] = array.GetLength(i) - 1;
            }

            this.Position = new int[array.Rank];
        }

        /// <summary>
        /// Traverses to the next item.
        /// </summary>
        /// <returns>Whether a next item is available.</returns>
        /// <remarks>
        /// This is an internal method, and no validation is performed.
        /// </remarks>
        public bool Step()
        {
            for (int i = 0; i < this.Position.Length; i++)
            {
                // Advances the lowest dimension that has room and resets all lower ones to zero,
                // e.g. a 2x3 array goes (1,0) then (0,1).
                if (this.Position[i] < this.maxLengths[i])
                {
                    ++this.Position[i];
                    for (int j = 0; j < i; j++)
                    {
                        this.Position[j] = 0;
                    }

                    return true;
                }
            }

            // Every dimension is at its maximum, so the tuple just visited was the last one.
            return false;
        }
    }
}
