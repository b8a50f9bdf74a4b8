// Stand-in for the Windows calls that the generated Windows.Win32.PInvoke class makes, for machines
// without Windows: the command line is split here by Windows' rules, and this process already has
// its terminal, so there is no parent console to attach.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Windows.Win32.Foundation
{
    public readonly struct HLOCAL
    {
        public readonly IntPtr Value;

        public HLOCAL(IntPtr value) => Value = value;

        public static explicit operator HLOCAL(IntPtr value) => new HLOCAL(value);
    }
}

namespace Windows.Win32
{
    public static unsafe class PInvoke
    {
        public const uint ATTACH_PARENT_PROCESS = unchecked((uint)-1);

        /// <summary>
        /// Answers false, as Windows does for a process that already has a console.
        /// </summary>
        public static bool AttachConsole(uint processId) => false;

        public static bool FreeConsole() => true;

        /// <summary>
        /// Splits the command line into one allocated block: an array of pointers to the
        /// arguments, followed by the arguments as null-terminated UTF-16 strings. LocalFree frees
        /// it.
        /// </summary>
        public static char** CommandLineToArgv(string commandLine, out int numArgs)
        {
            var args = Split(commandLine);
            numArgs = args.Count;
            int size = args.Count * IntPtr.Size;
            foreach (var arg in args)
            {
                size += (arg.Length + 1) * sizeof(char);
            }

            var block = Marshal.AllocHGlobal(size);
            var text = (char*)((byte*)block + args.Count * IntPtr.Size);
            for (int i = 0; i < args.Count; ++i)
            {
                ((char**)block)[i] = text;
                foreach (var c in args[i])
                {
                    *text++ = c;
                }

                *text++ = '\0';
            }

            return (char**)block;
        }

        public static void LocalFree(Foundation.HLOCAL hMem)
        {
            if (hMem.Value != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hMem.Value);
            }
        }

        /// <summary>
        /// Spaces and tabs part words and double quotes group them; 2n backslashes before a quote
        /// give n backslashes and the quote groups, 2n+1 give n backslashes and a literal quote;
        /// other backslashes stay as they are.
        /// </summary>
        private static List<string> Split(string commandLine)
        {
            var args = new List<string>();
            var word = new StringBuilder();
            bool inWord = false, quoted = false;
            for (int i = 0; i < commandLine.Length; ++i)
            {
                char c = commandLine[i];
                if (c == '\\')
                {
                    int n = 0;
                    for (; i < commandLine.Length && commandLine[i] == '\\'; ++i)
                    {
                        n++;
                    }

                    bool beforeQuote = i < commandLine.Length && commandLine[i] == '"';
                    word.Append('\\', beforeQuote ? n / 2 : n);
                    if (beforeQuote && n % 2 == 1)
                    {
                        word.Append('"');
                    }
                    else if (beforeQuote)
                    {
                        quoted = !quoted;
                    }
                    else
                    {
                        i--;
                    }

                    inWord = true;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                    inWord = true;
                }
                else if ((c == ' ' || c == '\t') && !quoted)
                {
                    if (inWord)
                    {
                        args.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }

            if (inWord)
            {
                args.Add(word.ToString());
            }

            return args;
        }
    }
}
