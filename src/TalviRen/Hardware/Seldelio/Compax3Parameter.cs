/*
 * Packs a 16-bit object index and an 8-bit sub-index into one int, and unpacks it again for
 * display. Each static field is built with Pack, so each holds a single combined number rather
 * than a separate index and sub-index.
 */
namespace TalviRen.Hardware.Seldelio
{
    public class Compax3Parameter
    {
        public static int ReferenceCurrent = Pack( 0xe8, 0x2 );
        public static int MotorUtilizationPercentRated = Pack( 0x02ab, 0x3 );
        public static int MotorUtilizationPercentPeak = Pack( 0x02ab, 0x4 );
        public static int CurrentPhaseU = Pack( 0x02b0, 0x9 );
        public static int CurrentPhaseV = Pack( 0x02b0, 0xa );
        public static int ActualRmsCurrent = Pack( 0x02b0, 0x13 );
        public static int CommutationRampTime = Pack( 0x088e, 0x1 );
        public static int CommutationStartingCurrent = Pack( 0x088e, 0x2 );
        public static int CommutationMotionThreshold = Pack( 0x088e, 0x3 );
        public static int CommutationMotionReduction = Pack( 0x088e, 0x4 );
        public static int CommutationStandstillThreshold = Pack( 0x088e, 0x7 );
        public static int CommutationPeakCurrent = Pack( 0x088e, 0x8 );

        /// <summary>
        /// The index is shifted into the bits above the low byte and the sub-index is placed in the
        /// low byte. For example, Pack(0x02ab, 0x3) gives 0x2ab03, which is 174851.
        /// </summary>
        public static int Pack(int index, int subIndex)
        {
            return (index << 8) | subIndex;
        }

        /// <summary>
        /// Reverses Pack only while the sub-index fits in 8 bits, because any higher sub-index bits
        /// would already have merged into the index.
        /// </summary>
        public static void Unpack(int value, out int index, out int subIndex)
        {
            subIndex = value & 0xff;
            index = value >> 8;
        }

        /// <summary>
        /// Prints both parts in decimal, so MotorUtilizationPercentRated prints as "683.3".
        /// </summary>
        public static string UnpackToString(int value)
        {
            int index;
            int subIndex;
            Unpack( value, out index, out subIndex );
            return string.Format( "{0}.{1}", index, subIndex );
        }
    }
}
