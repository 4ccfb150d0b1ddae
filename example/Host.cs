// Example host: does the native host program's part. It calls EntryPoint(string) of the class it is
// named, with its own folder (where the EncryptInterface stand-ins are), the command and its
// arguments joined with "||", then prints the result and what SetSharedMem left in shared memory.
using System;
using System.IO;

namespace EncryptHost
{
    public static class Program
    {
        private const string SharedMem = "/dev/shm/EncryptInterface";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Host.exe EncryptLib.COMInterfaceClass|EncryptLib.COM64InterfaceClass COMMAND ARG...");
                return 2;
            }
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location) + "/";
            string[] parts = new string[args.Length];
            parts[0] = dir;
            Array.Copy(args, 1, parts, 1, args.Length - 1);

            File.Delete(SharedMem);
            Type entryClass = Type.GetType(args[0] + ", EncryptLib", true);
            object result = entryClass.GetMethod("EntryPoint").Invoke(null, new object[] { string.Join("||", parts) });
            Console.WriteLine(result);
            if (File.Exists(SharedMem))
            {
                Console.WriteLine(File.ReadAllText(SharedMem));
            }
            return 0;
        }
    }
}
