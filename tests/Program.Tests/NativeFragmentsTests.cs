/*
 * Checks that CCollaborationProviderCallBacksManaged keeps the native callbacks pointer it is
 * given and zeroes it on Dispose, reading the private field through a dynamic method.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using StudioCollaboration;
using Xunit;

namespace Program.Tests
{
    public unsafe class NativeFragmentsTests
    {
        /// <summary>
        /// Reads a private pointer field (Mono's FieldInfo.GetValue boxes such a field wrongly).
        /// </summary>
        internal static IntPtr PointerField(object o, string name)
        {
            // The DynamicMethod skips visibility checks (last argument true) and emits a plain
            // ldfld, so the pointer comes back as an IntPtr without FieldInfo.GetValue.
            var read = new DynamicMethod("read", typeof(IntPtr), new[] { typeof(object) }, typeof(NativeFragmentsTests).Module, true);
            ILGenerator il = read.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic));
            il.Emit(OpCodes.Ret);
            return (IntPtr)read.Invoke(null, new[] { o });
        }

        [Fact]
        public void CollaborationCallBacksDropTheNativeObjectOnDispose()
        {
            IntPtr native = Marshal.AllocHGlobal(8);
            var callBacks = new CCollaborationProviderCallBacksManaged((ICollaborationProviderCallBacksStudio*)native);
            Assert.Equal(native, PointerField(callBacks, "m_pCallBacks"));
            callBacks.Dispose();
            Assert.Equal(IntPtr.Zero, PointerField(callBacks, "m_pCallBacks"));
            Marshal.FreeHGlobal(native);
        }
    }
}
