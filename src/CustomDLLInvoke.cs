/*
 * Loads a native library by path on construction, and Invoke returns a named export as a delegate
 * of the given type.
 */
using System;
using System.Runtime.InteropServices;

namespace EncryptLib
{
    public class CustomDLLInvoke
    {
        private IntPtr MLib;

        [DllImport("kernel32")]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32")]
        private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

        [DllImport("kernel32")]
        private static extern bool FreeLibrary(IntPtr lib);

        public CustomDLLInvoke(string dllPath)
        {
            MLib = LoadLibrary(dllPath);
        }
        /// <summary>
        /// The library is freed only at finalization, so delegates from Invoke must not outlive
        /// this object.
        /// </summary>
        ~CustomDLLInvoke()
        {
            FreeLibrary(MLib);
        }
        public Delegate Invoke(string APIName, Type t)
        {
            return Marshal.GetDelegateForFunctionPointer(GetProcAddress(MLib, APIName), t);
        }
    }
}
