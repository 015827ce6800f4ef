/*
 * Walks every index tuple of an array of any rank, like an odometer in which the first dimension
 * changes fastest. Read Position after each successful Step.
 */
namespace System.ArrayExtensions
{
    using System;

    // Helper class to traverse an array in any dimension
    // Starts at {0, ... , 0} and increases first dimension first.
    // Example: 2x2 traversation order: {0,0}, {1,0}, {0,1}, {1,1}
    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            this.maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                // Holds the last valid index of each dimension; a dimension of length zero gives
                // -1.
                this.maxLengths[i] = array.GetLength(i) - 1;
            }
            this.Position = new int[array.Rank];
        }

        public bool Step()
        {
            for (int i = 0; i < this.Position.Length; ++i)
            {
                // Increments the lowest dimension that is below its maximum and resets all lower
                // dimensions to zero. For example, in a 2x2 array {1,0} becomes {0,1}. When every
                // dimension is at its maximum, Step returns false.
                if (this.Position[i] < this.maxLengths[i])
                {
                    this.Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        this.Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
