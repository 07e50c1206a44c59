/*
 * Runs one-time startup setup: the first call to Initialize atomically sets a flag and runs the
 * AsmZ, LibZ and decoder steps in that order. Any later or concurrent call returns at once.
 */
using System.Runtime.CompilerServices;

namespace LibZ.Injected
{
    internal class LibZInitializer
    {
        /// <summary>
        /// 0 until Initialize first runs, then 1; changed only through CompareExchange.
        /// </summary>
        private static int _initialized = 0;

        public static void Initialize()
        {
            // prevent the initialization to execute twice
            if (System.Threading.Interlocked.CompareExchange(ref _initialized, 1, 0) != 0)
            {
                return;
            }

            InitializeAsmZ();
            InitializeLibZ();
            InitializeDecoders();
        }

        private static void InitializeAsmZ()
        {
            AsmZResolver.Initialize();
        }

        private static void InitializeLibZ()
        {
       }

        private static void InitializeDecoders()
        {
       }

      }
}
