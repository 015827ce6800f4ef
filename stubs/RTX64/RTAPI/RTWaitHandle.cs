// Stands in for the real-time subsystem's named RT objects: its mutexes and events (RtCreateMutex/RtOpenMutex,
// RtCreateEvent/RtOpenEvent and the waits on them), shared between processes. Each object
// is a small file in the stand-in's state folder (rtobjects/<name>.mutex or
// .event): a mutex is owned by the process that holds a record lock on the file's first byte (the system frees
// it when that process ends, as an abandoned mutex, and within the process when its owner thread ends), an
// event's state is the file's first four bytes, mapped into
// every process that opens it and changed atomically, so that a process stopped at any point blocks no other. Waits poll;
// a mutex's waiter that has waited a while claims its next free take in the same word, whoever holds the mutex, so
// that a thread that takes the mutex again at once after each release starves no waiter.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;

namespace RennoLix.RTX64.RTAPI.Threading
{
    /// <summary>One named object's file, opened once per process and kept open while the process lives.</summary>
    internal sealed class RTObjectFile
    {
        private static readonly Dictionary<string, RTObjectFile> Opened = new Dictionary<string, RTObjectFile>();

        internal readonly FileStream File;
        internal readonly MemoryMappedViewAccessor State;
        /// <summary>The state word in the mapping: an event's state, or a mutex's claim (the time a waiter claimed it).</summary>
        internal readonly unsafe int* StateWord;
        // Kept: finalising the mapping closes a handle of the file, and POSIX then drops the process's locks on it.
        private readonly MemoryMappedFile _map;
        internal readonly bool Created;
        internal Thread Owner;
        internal int Count;

        private unsafe RTObjectFile(string path)
        {
            try
            {
                File = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                Created = true;
            }
            catch (IOException)
            {
                File = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            }
            if (File.Length < 8)
                File.SetLength(8);
            _map = MemoryMappedFile.CreateFromFile(File, null, 8, MemoryMappedFileAccess.ReadWrite, null, HandleInheritability.None, true);
            State = _map.CreateViewAccessor(0, 8);
            byte* pointer = null;
            State.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
            StateWord = (int*)(pointer + State.PointerOffset);
        }

        /// <summary>The file of an object: the name with the characters a file name cannot hold replaced.</summary>
        internal static string PathOf(string name, string kind)
        {
            string dir = Path.Combine(StandIn.Folder, "rtobjects");
            Directory.CreateDirectory(dir);
            char[] bad = Path.GetInvalidFileNameChars().Concat(@"\/:*?""<>|").ToArray();
            return Path.Combine(dir, new string(name.Select(c => bad.Contains(c) ? '_' : c).ToArray()) + "." + kind);
        }

        internal static RTObjectFile Open(string name, string kind)
        {
            string path = PathOf(name, kind);
            StandIn.HoldObjects();
            lock (Opened)
            {
                if (!Opened.TryGetValue(path, out RTObjectFile file))
                    Opened[path] = file = new RTObjectFile(path);
                return file;
            }
        }

        /// <summary>Tries to take a record lock on one byte of the file; false while another process holds it.</summary>
        internal bool TryLock(int position)
        {
            try
            {
                File.Lock(position, 1);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public abstract class RTWaitHandle : IDisposable
    {
        /// <summary>One attempt to take the object, without waiting.</summary>
        internal abstract bool TryTake();

        /// <summary>One attempt by a waiter that has waited the given milliseconds.</summary>
        internal virtual bool TryTake(long waited) => TryTake();

        public bool WaitOne(int millisecondsTimeout)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!TryTake(waited.ElapsedMilliseconds))
            {
                if (millisecondsTimeout != Timeout.Infinite && waited.ElapsedMilliseconds >= millisecondsTimeout)
                    return false;
                Thread.Sleep(1);
            }
            return true;
        }

        public bool WaitOne() => WaitOne(Timeout.Infinite);

        public virtual void Close()
        {
        }

        public void Dispose() => Close();
    }

    public class RTMutex : RTWaitHandle
    {
        private readonly RTObjectFile _object;

        public RTMutex(bool initiallyOwned, string name)
        {
            _object = RTObjectFile.Open(name, "mutex");
            if (initiallyOwned)
                TryTake();
        }

        /// <summary>How long (milliseconds) a waiter waits before it claims the next free take, and how long a claim holds.</summary>
        private const int Patience = 20, ClaimHolds = 100;

        internal override bool TryTake() => TryTake(0);

        /// <summary>
        /// Owned by one thread, recursively, until it releases it or ends (abandoned); across processes by the record
        /// lock on byte 0. A free mutex is left to a waiter that has claimed it (the claim's time in the state word)
        /// unless this one has waited as long.
        /// </summary>
        internal override unsafe bool TryTake(long waited)
        {
            lock (_object)
            {
                Thread me = Thread.CurrentThread;
                if (_object.Count > 0 && !_object.Owner.IsAlive)
                    _object.Count = 0;
                if (_object.Count == 0 || _object.Owner != me)
                {
                    int claim = Volatile.Read(ref *_object.StateWord), now = Environment.TickCount | 1;
                    bool claimed = claim != 0 && unchecked(now - claim) < ClaimHolds;
                    if (waited >= Patience)
                        Interlocked.Exchange(ref *_object.StateWord, now);
                    else if (claimed)
                        return false;
                    if (_object.Count > 0 || !_object.TryLock(0))
                        return false;
                    if (waited >= Patience)
                        Interlocked.Exchange(ref *_object.StateWord, 0);
                }
                _object.Owner = me;
                _object.Count++;
                return true;
            }
        }

        public void ReleaseMutex()
        {
            lock (_object)
            {
                if (_object.Count == 0 || _object.Owner != Thread.CurrentThread)
                    throw new ApplicationException("Object synchronization method was called from an unsynchronized block of code.");
                if (--_object.Count == 0)
                    _object.File.Unlock(0, 1);
            }
        }
    }

    public class RTEventWaitHandle : RTWaitHandle
    {
        private readonly RTObjectFile _object;
        private readonly EventResetMode _mode;

        public RTEventWaitHandle(bool initialState, EventResetMode mode, string name)
        {
            _object = RTObjectFile.Open(name, "event");
            _mode = mode;
            if (_object.Created && initialState)
                Set();
        }

        public unsafe bool Set()
        {
            Interlocked.Exchange(ref *_object.StateWord, 1);
            return true;
        }

        public unsafe bool Reset()
        {
            Interlocked.Exchange(ref *_object.StateWord, 0);
            return true;
        }

        /// <summary>Signalled: an auto-reset event lets one waiter through and turns unsignalled.</summary>
        internal override unsafe bool TryTake() => _mode == EventResetMode.AutoReset
            ? Interlocked.CompareExchange(ref *_object.StateWord, 0, 1) == 1
            : Volatile.Read(ref *_object.StateWord) != 0;
    }
}
