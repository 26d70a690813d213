// Stand-in for the Windows Script Host shell COM object (coclass WshShell): opens shortcut (.lnk) files.
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        /// <summary>
        /// Like the COM object, returns a late-bound shortcut object that callers cast to their own
        /// IWshShortcut interface; its TargetPath is read from the .lnk file.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(ReadTargetPath(pathLink)).GetTransparentProxy();
        }

        /// <summary>Shell link format: header, optional item id list, then LinkInfo with the local base path and suffix.</summary>
        private static string ReadTargetPath(string pathLink)
        {
            var data = File.ReadAllBytes(pathLink);
            int flags = BitConverter.ToInt32(data, 0x14);
            int offset = BitConverter.ToInt32(data, 0);
            if ((flags & 0x1) != 0)
            {
                offset += 2 + BitConverter.ToUInt16(data, offset);
            }

            if ((flags & 0x2) == 0 || (BitConverter.ToInt32(data, offset + 8) & 0x1) == 0)
            {
                return string.Empty;
            }

            return ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 16)) + ReadAnsi(data, offset + BitConverter.ToInt32(data, offset + 24));
        }

        private static string ReadAnsi(byte[] data, int start)
        {
            int end = Array.IndexOf(data, (byte)0, start);
            return Encoding.Default.GetString(data, start, end - start);
        }

        private sealed class Shortcut : RealProxy, IRemotingTypeInfo
        {
            private readonly string targetPath;

            public Shortcut(string targetPath) : base(typeof(IDisposable))
            {
                this.targetPath = targetPath;
            }

            public string TypeName { get; set; } = "IWshRuntimeLibrary.IWshShortcut";

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.FullName == "IWshRuntimeLibrary.IWshShortcut";
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != "get_TargetPath")
                {
                    throw new NotSupportedException(call.MethodName);
                }

                return new ReturnMessage(targetPath, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
