// Stand-in for the Apogee filter wheel's COM driver ("Apogee.FilterWheel"), a device that is
// not here. It carries that ProgId so SafeComWrapper.ComClass<T>.Create() finds it where there
// is no COM. A plain stand-in: the wheel moves at once.
using System;
using System.Runtime.InteropServices;

namespace ComDrivers
{
    [ProgId("Apogee.FilterWheel")]
    public class ApogeeFilterWheel
    {
        /// <summary>
        /// Slots of each wheel type, in the order of the driver's filter type values (unknown,
        /// FW50-9R, FW50-7S, AFW30-7R, AFW50-5R, AFW25-4R).
        /// </summary>
        private static readonly int[] SlotsByType = { 0, 9, 7, 7, 5, 4 };

        private int _position;

        public int MaxPositions { get; private set; }

        public void Init(int interfaceType, int filterType, int deviceNum)
        {
            if (filterType <= 0 || filterType >= SlotsByType.Length)
            {
                throw new ArgumentException("Unknown filter wheel type " + filterType);
            }
            MaxPositions = SlotsByType[filterType];
            _position = 1;
        }

        /// <summary>
        /// Slot 1 to MaxPositions.
        /// </summary>
        public int Position
        {
            get
            {
                CheckOpen();
                return _position;
            }
            set
            {
                CheckOpen();
                if (value < 1 || value > MaxPositions)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Position must be 1 to " + MaxPositions);
                }
                _position = value;
            }
        }

        public void Close()
        {
            MaxPositions = 0;
        }

        private void CheckOpen()
        {
            if (MaxPositions == 0)
            {
                throw new InvalidOperationException("Filter wheel is not initialised");
            }
        }
    }
}
