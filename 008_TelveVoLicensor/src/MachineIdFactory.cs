/*
 * Serves machine ids through the factory interfaces by forwarding to MachineId. ThisMachine and
 * ThisComputer return the same cached local id, and Parse and TryParse use MachineId's
 * colon-separated parsing. Generate accepts 40 raw bytes and splits them into an id part and a
 * secret.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Exported through MEF so that consumers can get IMachineIdFactory without referring to this
    /// type; the licensor's requests get this machine's id from it as IComputerIdFactory.
    /// </summary>
    [Export(typeof(IMachineIdFactory))]
    [Export(typeof(IComputerIdFactory))]
    internal class MachineIdFactory : IMachineIdFactory, IComputerIdFactory
    {
        public virtual bool IsThisMachineImplemented
        {
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                // The local id can be built on any machine, so this reports true unconditionally.
                return true;
            }
        }

        public virtual IMachineId ThisMachine
        {
            get
            {
                return MachineId.ThisMachine;
            }
        }

        public virtual IMachineId ThisComputer => ThisMachine;

        public virtual IMachineId Parse(string idString)
        {
            return MachineId.Parse(idString);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool TryParse(string idString, out IMachineId dest)
        {
            MachineId machineId = null;
            bool parsed = MachineId.TryParse(idString, out machineId);
            // dest is assigned even on failure, in which case it is null.
            dest = machineId;
            return parsed;
        }

        public virtual IMachineId Generate(string hostName, byte[] data)
        {
            // Exactly 40 bytes are required, and any other length throws ArgumentException. Bytes
            // 0-19 become the id and bytes 20-39 the secret, the same 20-byte sizes as the SHA-1
            // outputs ThisMachine uses.
            if (data.Length != 40)
                throw new ArgumentException();
            byte[] numArray1 = new byte[20];
            byte[] numArray2 = new byte[20];
            Array.ConstrainedCopy((Array)data, 0, (Array)numArray1, 0, 20);
            Array.ConstrainedCopy((Array)data, 20, (Array)numArray2, 0, 20);
            return (IMachineId)MachineId.Generate(hostName, numArray1, numArray2);
        }
    }
}
