/*
 * Hands out one lazily created TestSharedMemory, rewound to position 0 on every open, so each
 * caller reads the same stream from its start.
 */
using System.IO;

namespace RennoLix.KINGSTAR.Scope
{
    public class TestLogMemoryOwner : ILogMemoryOwner
    {
        private TestSharedMemory _instance;

        public Stream OpenLogMemory()
        {
            if (_instance == null)
            {
                _instance = new TestSharedMemory();
            }

            _instance.Position = 0;

            return _instance;
        }
    }
}
