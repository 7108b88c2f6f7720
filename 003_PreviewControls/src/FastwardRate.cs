using System;
using System.Collections;

namespace PreviewControls
{
    #region FastwardRate

    /// <summary>
    /// Fast-forward rate that cycles through the rates 2, 4 and 10.
    /// </summary>
    internal class FastwardRate : IFastwardRate, IEnumerator, IEnumerable
    {
        #region private fields

        // Initial rate
        public const int RESETVALUE = 2;

        // Final rate
        public const int FINALVALUE = 10;

        // Index of the current rate
        private int m_current;

        // Rate
        private int m_rate = FastwardRate.RESETVALUE;

        // Forward direction
        public const double DIRECTION_POSITIVE = 1;

        // Backward direction
        public const double DIRECTION_NEGATIVE = -1;

        // Direction
        private double m_Direction = DIRECTION_POSITIVE;

        // Rate list
        private readonly int[] FASTWARDRATE_ARRAY = 
            new int[] { FastwardRate.RESETVALUE, 4, FastwardRate.FINALVALUE };

        #endregion
        #region public methods

        /// <summary>
        /// Creates a rate object for the given rate.
        /// </summary>
        /// <param name="rate">Rate</param>
        public FastwardRate(int rate)
        {
            // Rate must be set before Initialize, because Initialize searches the rate list for
            // this value.
            m_rate = rate;
            Initialize();
        }
        #endregion
        #region private methods


        /// <summary>
        /// Positions the index on the current rate.
        /// </summary>
        private void Initialize()
        {
            // Linear search that leaves m_current on the matching position. For example, rate 4
            // gives index 1.
            m_current = 0;
            while (m_current < FASTWARDRATE_ARRAY.Length)
            {
                if (this.Rate == FASTWARDRATE_ARRAY[m_current])
                {
                    return;
                }
                m_current++;
            }
        }

        #endregion
        #region public properties

        /// <summary>
        /// Rate
        /// </summary>
        public int Rate
        {
            get { return this.m_rate; }
        }

        /// <summary>
        /// Next rate, wrapping around to the first one.
        /// </summary>
        public IFastwardRate NextRate
        {
            get
            {
                // This loop acts as an if: it advances this object's index and returns a new rate
                // object. Past the last rate, MoveNext returns false and the index restarts at 0,
                // so 10 is followed by 2. Every read of NextRate moves the index.
                while (this.MoveNext())
                {
                    return (IFastwardRate)this.Current;
                }

                this.Reset();

                return (IFastwardRate)this.Current;
            }
        }

        /// <summary>
        /// Direction
        /// </summary>
        public double Direction
        {
            get
            {
                return this.m_Direction;
            }
            set
            {
                this.m_Direction = value;
            }
        }

        #endregion
        #region public interface methods

        /// <summary>
        /// Current rate
        /// </summary>
        public object Current
        {
            get
            {
                // A new object is built on each read, and its constructor finds its own index. The
                // direction is copied because that constructor always starts positive.
                IFastwardRate currentRate =
                    new FastwardRate(FASTWARDRATE_ARRAY[this.m_current]);

                // Carry over the direction
                currentRate.Direction = this.Direction;

                return currentRate;
            }
        }

        /// <summary>
        /// Moves to the next rate.
        /// </summary>
        /// <returns>false when the end of the list is reached</returns>
        public bool MoveNext()
        {
            this.m_current += 1;

            if (this.m_current == FASTWARDRATE_ARRAY.Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves back to the first rate.
        /// </summary>
        public void Reset()
        {
            this.m_current = 0;
        }

        /// <summary>
        /// Returns this object as enumerator after resetting it.
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is this object, so iterating moves the same m_current that NextRate
            // continues from.
            this.Reset();
            return this;
        }
        #endregion
    }
    #endregion
}
