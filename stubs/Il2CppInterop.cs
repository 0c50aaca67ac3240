// Stand-in for Il2CppInterop, the bridge between managed plug-ins and the IL2CPP runtime.
// Here every object is a managed one, so the bridge only wraps types and casts.
using System;
using System.Collections.Generic;

namespace Il2CppSystem
{
    public class Type
    {
        public Type(System.Type managed) { Managed = managed; }
        internal System.Type Managed { get; }
    }
}

namespace Il2CppInterop.Runtime
{
    public static class Il2CppType
    {
        public static Il2CppSystem.Type Of<T>() => new Il2CppSystem.Type(typeof(T));
    }
}

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        // No native object stands behind a stand-in object, so the pointer is not kept.
        public Il2CppObjectBase(IntPtr pointer) { }

        public T TryCast<T>() where T : Il2CppObjectBase => this as T;
    }
}

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        private static readonly HashSet<System.Type> _registered = new HashSet<System.Type>();

        public static void RegisterTypeInIl2Cpp<T>() => _registered.Add(typeof(T));

        internal static bool IsRegistered(System.Type t) => _registered.Contains(t);
    }
}
