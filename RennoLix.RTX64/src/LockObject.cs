namespace RennoLix.RTX64
{
    /// <summary>
    /// Used by classes that create lock objects, for Start\Stop synchronization.
    /// </summary>
    internal class LockObject : RTX64Object
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name for the lock object.</param>
        public LockObject(string name) : base(name)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LockObject() : base("LockObject")
        {
        }
    }
}
