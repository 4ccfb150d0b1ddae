/*
 * Parses one "||"-delimited command string, runs the named Encrypt operation and reports through a
 * native library. The first part is a directory prefix for that library, the second is the command
 * name, and the rest are the command's arguments. Commands that produce a string hand it to the
 * library's SetSharedMem export and return that export's int result. The file commands return 1
 * once they finish. COMInterfaceClass and COM64InterfaceClass differ only in the library file name
 * they load.
 */
using System;
using System.Collections.Generic;

namespace EncryptLib
{
    public static class COMInterfaceClass
    {
        public static int EntryPoint(string sParam)
        {
            List<string> Params = new List<string>();
            int start = 0;
            // Splits on "||" without trimming. For example, "dir\\||GetEncodeString||text||key"
            // yields four parts. Adjacent delimiters give empty parts, and a trailing delimiter
            // adds none because start then equals the length. Text with no delimiter yields one
            // part, and a null sParam throws.
            for (int i = sParam.IndexOf("||"); i >= start; start = i + 2, i = sParam.IndexOf("||", start))
            {
                Params.Add(sParam.Substring(start, i - start));

            }
            if (start < sParam.Length)
            {
                Params.Add(sParam.Substring(start));
            }

            string sData = "";
            int iResult = 0;

            // Fewer than four parts returns 0 before any library is loaded or any command runs.
            if (Params.Count < 4) { return iResult; }

            // The prefix is concatenated as it stands, so a directory must end with its separator
            // or be empty.
            string strDll = Params[0] + "EncryptInterface.dll";
            // The library is loaded here even for the file commands, which never call into it.
            CustomDLLInvoke dll = new CustomDLLInvoke(strDll);
            Encrypt encrypt = new Encrypt();

            if (Params[1] == "GetEncodeString")
            {
                sData = encrypt.GetEncodeString(Params[2], Params[3]);
                // The export is resolved again on each call, and its int return becomes this
                // method's result.
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "GetDecodeString")
            {
                sData = encrypt.GetDecodeString(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "AesEncryptFile")
            {
                // The file commands need exactly five parts: source, target and key. Any other
                // count does nothing and leaves the result at 0.
                if (Params.Count == 5)
                {
                    encrypt.AesEncryptFile(Params[2], Params[3], Params[4]);
                    iResult = 1;
                }
            }
            else if (Params[1] == "AesDecryptFile")
            {
                if (Params.Count == 5)
                {
                    encrypt.AesDecryptFile(Params[2], Params[3], Params[4]);
                    iResult = 1;
                }
            }
            else if (Params[1] == "GetAesDecryptFileData")
            {
                sData = encrypt.GetAesDecryptFileData(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "GetAppVry")
            {
                sData = encrypt.GetAppVry(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);

            }
            // An unrecognized command name returns 0. Exceptions that Encrypt does not catch, such
            // as those from the file methods or GetAppVry, propagate to the caller.
            return iResult;
        }
    }
    /// <summary>
    /// Same dispatch as COMInterfaceClass, but it loads EncryptInterface64.dll from the prefix.
    /// </summary>
    public static class COM64InterfaceClass
    {
        public static int EntryPoint(string sParam)
        {
            List<string> Params = new List<string>();
            int start = 0;
            for (int i = sParam.IndexOf("||"); i >= start; start = i + 2, i = sParam.IndexOf("||", start))
            {
                Params.Add(sParam.Substring(start, i - start));
            }
            if (start < sParam.Length)
            {
                Params.Add(sParam.Substring(start));
            }

            string sData = "";
            int iResult = 0;

            if (Params.Count < 4) { return iResult; }

            string strDll = Params[0] + "EncryptInterface64.dll";
            CustomDLLInvoke dll = new CustomDLLInvoke(strDll);
            Encrypt encrypt = new Encrypt();

            if (Params[1] == "GetEncodeString")
            {
                sData = encrypt.GetEncodeString(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "GetDecodeString")
            {
                sData = encrypt.GetDecodeString(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "AesEncryptFile")
            {
                if (Params.Count == 5)
                {
                    encrypt.AesEncryptFile(Params[2], Params[3], Params[4]);
                    iResult = 1;
                }
            }
            else if (Params[1] == "AesDecryptFile")
            {
                if (Params.Count == 5)
                {
                    encrypt.AesDecryptFile(Params[2], Params[3], Params[4]);
                    iResult = 1;
                }
            }
            else if (Params[1] == "GetAesDecryptFileData")
            {
                sData = encrypt.GetAesDecryptFileData(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);
            }
            else if (Params[1] == "GetAppVry")
            {
                sData = encrypt.GetAppVry(Params[2], Params[3]);
                iResult = ((SetSharedMem)dll.Invoke("SetSharedMem", typeof(SetSharedMem)))(sData);

            }
            return iResult;
        }
    }
}
