/*
 * Adds a ForEach that visits every element of an array of any rank, giving the action the array
 * and the current index vector. ArrayTraverse steps the indices like an odometer, with the first
 * dimension changing fastest. A 2x3 array is visited as (0,0),(1,0),(0,1),(1,1),(0,2),(1,2).
 */
using System;

namespace System.ArrayExtensions
{
    public static class ArrayExtensions
    {
        public static void ForEach(this Array array, Action<Array, int[]> action)
        {
            // Without this check the do-while would call the action once even on an empty array.
            if (array.LongLength == 0) return;
            ArrayTraverse walker = new ArrayTraverse(array);
            // The same Position array is passed every time and changed by Step, so the action has
            // to copy it to keep it.
            do
                action(array, walker.Position);
            while (walker.Step());
        }
    }

    class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
                maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i) {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
