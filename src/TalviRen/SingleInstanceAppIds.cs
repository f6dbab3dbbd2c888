/*
 * Three string constants whose values name single-instance mutexes, one per program generation.
 */
namespace TalviRen
{
    public static class SingleInstanceAppIds
    {
        public const string PWI2 = "PWI2SingleInstanceMutex";
        public const string PWI3 = "PWI3SingleInstanceMutex";
        public const string PWI4 = "PWI4SingleInstanceMutex";
    }
}
