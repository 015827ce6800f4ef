// Stands in for the real-time subsystem's named RT shared memory (RtCreateSharedMemory/RtOpenSharedMemory), shared
// between processes: each one is a memory-mapped file in the
// stand-in's state folder (rtobjects/<name>.shm), mapped by every process that opens it. Like the real object
// it is a stream over the memory; it lasts while its file does.
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.RTX64.RTAPI.IO
{
    public class RTSharedMemory : Stream
    {
        private readonly MemoryMappedFile _map;
        private readonly MemoryMappedViewStream _view;

        /// <summary>Creates the named memory, or opens it when it exists (then with its own size, if larger).</summary>
        public RTSharedMemory(long size, string name) : this(RTObjectFile.PathOf(name, "shm"), size)
        {
        }

        private RTSharedMemory(string path, long size)
        {
            long capacity = File.Exists(path) ? Math.Max(size, new FileInfo(path).Length) : size;
            if (capacity <= 0)
                throw new FileNotFoundException("The RT shared memory does not exist.", path);
            StandIn.HoldObjects();
            _map = MemoryMappedFile.CreateFromFile(path, FileMode.OpenOrCreate, null, capacity);
            _view = _map.CreateViewStream(0, capacity);
        }

        public static RTSharedMemory OpenExisting(string name) => new RTSharedMemory(RTObjectFile.PathOf(name, "shm"), 0);

        /// <summary>The start of the memory in this process.</summary>
        public IntPtr Address => new IntPtr(_view.SafeMemoryMappedViewHandle.DangerousGetHandle().ToInt64() + _view.PointerOffset);

        public override bool CanRead => _view.CanRead;
        public override bool CanSeek => _view.CanSeek;
        public override bool CanWrite => _view.CanWrite;
        public override long Length => _view.Length;

        public override long Position
        {
            get => _view.Position;
            set => _view.Position = value;
        }

        public override void Flush() => _view.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _view.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _view.Seek(offset, origin);
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => _view.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _view.Dispose();
                _map.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
