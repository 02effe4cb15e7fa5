// Stand-in for the C runtime and the C++ library (operator new/delete, memmove, isspace, _atexit_m,
// and std::vector's growth for the control list). The program is 32-bit code that keeps pointers in
// 4-byte slots, so every allocation comes from one region mapped below 2 GB.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace std
{
    // The vector of tagCONTROL* (three pointers at 0, 4 and 8, the allocator at 12) and its parts;
    // the iterators are one pointer each.
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ControlVector { }
    internal unsafe struct ControlVectorConstIterator { public void* ptr; }
    internal unsafe struct ControlVectorIterator { public void* ptr; }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ControlAllocator { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ControlVectorVal { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Container_base0 { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Iterator_base0 { }
    internal struct _Scalar_ptr_iterator_tag { }
}

internal unsafe partial class Module1
{
    [DllImport("libc", SetLastError = true)] static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    const int LowHeapSize = 256 << 20;
    static readonly object s_heapLock = new object();
    static byte* s_heapTop, s_heapEnd;
    static readonly Dictionary<uint, Stack<IntPtr>> s_freeBlocks = new Dictionary<uint, Stack<IntPtr>>();
    static readonly List<IntPtr> s_atExit = new List<IntPtr>();

    /// <summary>Maps the region once, at the first low address the system grants.</summary>
    static void MapLowHeap()
    {
        const int ProtReadWrite = 3, MapPrivateAnonymous = 0x22, MapFixedNoReplace = 0x100000;
        for (long hint = 0x10000000; hint < 0x70000000; hint += 0x10000000)
        {
            IntPtr p = mmap((IntPtr)hint, (UIntPtr)(uint)LowHeapSize, ProtReadWrite, MapPrivateAnonymous | MapFixedNoReplace, -1, IntPtr.Zero);
            if ((long)p == hint)
            {
                s_heapTop = (byte*)p;
                s_heapEnd = s_heapTop + LowHeapSize;
                return;
            }
        }
        throw new OutOfMemoryException("no memory below 2 GB");
    }

    /// <summary>operator new: a zeroed block below 2 GB; its rounded size sits just before it.</summary>
    internal static void* @new(uint size)
    {
        uint rounded = (size + 15u) & ~15u;
        lock (s_heapLock)
        {
            if (s_heapTop == null) MapLowHeap();
            byte* block;
            if (s_freeBlocks.TryGetValue(rounded, out var free) && free.Count > 0)
            {
                block = (byte*)free.Pop();
                new Span<byte>(block, (int)rounded).Clear();
            }
            else
            {
                if (s_heapTop + rounded + 16 > s_heapEnd) throw new OutOfMemoryException();
                block = s_heapTop + 16;
                s_heapTop += rounded + 16;
            }
            *(uint*)(block - 4) = rounded;
            return block;
        }
    }

    /// <summary>operator delete: the block goes back to be reused; null is ignored.</summary>
    internal static void delete(void* p)
    {
        if (p == null) return;
        lock (s_heapLock)
        {
            uint rounded = *(uint*)((byte*)p - 4);
            if (!s_freeBlocks.TryGetValue(rounded, out var free)) s_freeBlocks[rounded] = free = new Stack<IntPtr>();
            free.Push((IntPtr)p);
        }
    }

    /// <summary>operator delete[], given the array as the 32-bit code holds it.</summary>
    internal static void DeleteArray(uint p) => delete((void*)p);

    internal static void* memmove(void* destination, void* source, uint count)
    {
        Buffer.MemoryCopy(source, destination, count, count);
        return destination;
    }

    internal static int isspace(int c) => c == ' ' || (c >= 9 && c <= 13) ? 8 : 0;

    /// <summary>Registers a function that runs when the program exits.</summary>
    internal static int _atexit_m(delegate*<void> function)
    {
        lock (s_atExit)
        {
            if (s_atExit.Count == 0) AppDomain.CurrentDomain.ProcessExit += (s, e) => RunAtExit();
            s_atExit.Add((IntPtr)function);
        }
        return 0;
    }

    /// <summary>Runs the registered functions, last registered first, each once.</summary>
    internal static void RunAtExit()
    {
        IntPtr[] functions;
        lock (s_atExit) { functions = s_atExit.ToArray(); s_atExit.Clear(); }
        for (int i = functions.Length - 1; i >= 0; i--) ((delegate*<void>)functions[i])();
    }

    /// <summary>vector::_Reserve: makes room for count more elements, growing by ControlVectorGrowTo.</summary>
    internal static void ControlVectorReserve(std.ControlVector* vector, uint count)
    {
        int* fields = (int*)vector;
        uint size = ControlVectorSize(vector);
        if (ControlVectorCapacity(vector) - size >= count) return;
        uint capacity = ControlVectorGrowTo(vector, size + count);
        tagCONTROL** storage = AllocatorAllocate((std.ControlAllocator*)((byte*)vector + 12), capacity);
        UninitializedMoveControls((tagCONTROL**)fields[0], (tagCONTROL**)fields[1], storage, null);
        ControlVectorRelease(vector);
        fields[0] = (int)storage;
        fields[1] = (int)((int*)storage + size);
        fields[2] = (int)((int*)storage + capacity);
    }

    /// <summary>allocator::allocate: room for count pointers of the 32-bit code.</summary>
    internal static tagCONTROL** AllocateControls(uint count, void* hint) => (tagCONTROL**)@new(count * 4u);

    /// <summary>_Orphan_all: this library keeps no iterator lists, so there is nothing to orphan.</summary>
    internal static void ContainerOrphanAll(std._Container_base0* container) { }
}
