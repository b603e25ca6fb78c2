using System;

namespace Melveren
{
    /// <summary>
    /// Yields every index in [0, elements) exactly once in shuffled order. Stepping by m_skip
    /// modulo a prime visits every residue before repeating, and residues at or above the element
    /// count are skipped.
    /// </summary>
    public class RandomSkipper
    {
        static Random m_random = new Random();

        int m_skip; // random number used to jump between entries
        int m_prime; // prime number that is > than the number of elements
        int m_left; // how many elements are left, also prevents multiple uses
        int m_max_elements; // number of elements
        int m_current_pos;

        public bool Done { get { return m_left <= 0; } }

        public void Clear()
        {
            m_left = 0;
        }

        /// <summary>
        /// elements must be below 587. Zero leaves the series already Done.
        /// </summary>
        public void Init(int elements)
        {
            // select a possible prime based on number of elements
            m_prime = 13;
            if (elements >= m_prime)
                m_prime = 587;
            if (elements >= m_prime)
                throw new Exception("Prime not big enough");

            // resets the skipper to offer random access to all the elements
            m_max_elements = elements;
            m_current_pos = m_random.Next(0, elements);
            m_left = elements;

            // since we get overflows, we can't multiply properly
            // so we make the coefficent smaller and smaller instead
            int a = m_random.Next(1, 14);
            int b = m_random.Next(1, 8);
            int c = m_random.Next(1, 6);
            // Example: elements 5 with a = b = c = 1 gives 31, which steps by 5 modulo 13.
            // Starting from 2, the series is 2, 4, 1, 3, 0.
            m_skip = a * elements * elements + b * elements + c;
            // Keeping m_skip below 2^30 means adding it to a position below 587 cannot overflow.
            m_skip &= 0x3FFFFFFF; // limit to a positive number
            // a multiple of the prime would never move to another element
            if (m_skip % m_prime == 0)
                m_skip++;
        }

        public int Next()
        {
            if (Done) // no more, use Clear()
                throw new Exception("Series already done!");

            // use the current position
            int id = m_current_pos;

            // we're done with this element for now
            m_left--;

            // check the next element's offset, if it jumps out of the
            // list we wrap around by dividing using modulo
            do
            {
                m_current_pos += m_skip;
                m_current_pos %= m_prime;
                // then we start over if the next element is also invalid
            } while (m_current_pos >= m_max_elements);

            return id;
        }
    }
}
