using UnityEngine;

namespace PRIBEVAN
{
    public class SeededRandomNumberGenerator
    {
        protected int _initialSeed;
        protected int _currentSeed;

        /// <summary>
        /// A seed of 0 here is stored as 1, like the public constructor does.
        /// </summary>
        protected SeededRandomNumberGenerator() : this(0) { }

        /// <summary>
        /// Seeds are stored plus one. A stored 0 would make every step return 0 forever.
        /// </summary>
        public SeededRandomNumberGenerator(int seed = 0)
        {
            // Never allow a seed of 0
            seed++;

            _initialSeed = seed;
            ResetState();
        }

        /// <summary>
        /// This takes the same unshifted value that GetState returns, so SetState(GetState())
        /// resumes exactly.
        /// </summary>
        public void SetState(int newSeed)
        {
            // Never allow a seed of 0
            newSeed++;

            _currentSeed = newSeed;
        }

        public int GetState()
        {
            // Never allow a seed of 0
            return _currentSeed - 1;
        }

        public void ResetState()
        {
            _currentSeed = _initialSeed;
        }

        /*
         * Return a positive integer with specified range (inclusive) using a
         * seed to keep track of the random numbers so we can repeat this with
         * the same results.
         */
        public int PosInt(int range)
        {
            int quot;
            int rem = _currentSeed;

            // 127773 * 16807 + 2836 == int.MaxValue. This split computes 16807 * seed mod
            // int.MaxValue without overflowing int.
            quot = rem / 127773;
            rem = 16807 * (rem - quot * 127773) - quot * 2836;
            if (rem < 0)
                rem += int.MaxValue;
            // The result is inclusive of range. For example, a stored seed of 1 becomes 16807, and
            // PosInt(9) returns 16807 % 10 = 7.
            int val = rem % (range + 1);
            _currentSeed = rem;

            return val;
        }


        /// <summary>
        /// For start &lt; end, the result is inclusive on both ends. For example, a stored seed of
        /// 1 with RangeInt(5, 10) gives 16807 % 6 + 5 = 6.
        /// </summary>
        public int RangeInt(int range_start, int range_end)
        {
            int quot;
            int rem = _currentSeed;

            int range;
            if (range_end > range_start) range = range_end - range_start;
            else range = range_start - range_end;

            quot = rem / 127773;
            rem = 16807 * (rem - quot * 127773) - quot * 2836;
            if (rem < 0)
                rem += int.MaxValue;

            int val = (rem % (range + 1)) + Mathf.Min(range_start, range_end);
            _currentSeed = rem;

            return val;
        }
    }
}
