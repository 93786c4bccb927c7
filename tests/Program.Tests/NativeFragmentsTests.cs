using System;
using System.Reflection;
using StudioCollaboration;
using Xunit;

namespace Program.Tests
{
    public unsafe class NativeFragmentsTests
    {
        static object Field(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void CollaborationCallBacksDropTheNativeObjectOnDispose()
        {
            var native = new ICollaborationProviderCallBacksStudio();
            var callBacks = new CCollaborationProviderCallBacksManaged(&native);
            Assert.NotEqual(IntPtr.Zero, (IntPtr)Pointer.Unbox(Field(callBacks, "m_pCallBacks")));
            callBacks.Dispose();
            Assert.Equal(IntPtr.Zero, (IntPtr)Pointer.Unbox(Field(callBacks, "m_pCallBacks")));
        }
    }
}
