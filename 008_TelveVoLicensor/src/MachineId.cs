/*
 * Represents a machine identity made of an optional host name, an id part, an optional secret and
 * a checksum, and converts it to and from a colon-separated string. Generate encodes the id bytes
 * with PKey32 and the secret with Base64, and derives the checksum from both. IsValid decodes the
 * two parts and recomputes the checksum to compare. ThisMachine builds the local machine's id once
 * per process under a lock. Instances are immutable: AddSecret and RemoveSecret return new objects
 * that keep the original checksum.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor
{
    internal partial class MachineId : IMachineId
    {
        /// <summary>
        /// Guards the lazy creation below, so concurrent first reads build only one instance.
        /// </summary>
        private static object _thisMachineLock = new object();
        private static MachineId _thisMachine = null;
        private string _hostName;
        private string _idPart;
        private string _secret;
        private string _checksum;

        /// <summary>
        /// This machine's id: its name, and id bytes hashed from its name and network adapter
        /// addresses; the secret is hashed from the id bytes. Made once per process.
        /// </summary>
        public static MachineId ThisMachine
        {
            get
            {
                lock (_thisMachineLock)
                {
                    if (_thisMachine == null)
                    {
                        // Ordinal sorting makes the hash independent of the order in which
                        // interfaces are enumerated. Adapters with no address add an empty entry.
                        var addresses = NetworkInterface.GetAllNetworkInterfaces().Select(adapter => adapter.GetPhysicalAddress().ToString()).OrderBy(address => address, StringComparer.Ordinal);
                        // The hashed text is the machine name, a colon and the comma-joined
                        // addresses; SHA-1 gives 20 bytes.
                        byte[] idPart = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + ":" + string.Join(",", addresses)));
                        // The secret is the SHA-1 of the id bytes, so each process start derives
                        // the same id and secret as long as the name and adapters are unchanged.
                        _thisMachine = Generate(Environment.MachineName, idPart, SHA1.Create().ComputeHash(idPart));
                    }
                    return _thisMachine;
                }
            }
        }

        public static MachineId Generate(string hostName, byte[] machineId, byte[] secret)
        {
            PKey32 pkey32 = new PKey32();
            Base64 base64 = new Base64();
            return new MachineId(hostName, pkey32.Encode(machineId), base64.Encode(secret), MachineId.generateChecksum(machineId, secret));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool TryParse(string idString, out MachineId dest)
        {
            // Example: "host:ID:SEC:SUM" splits into four fields and keeps the host; "ID:SEC:SUM"
            // gives three fields and a null host. In "ID::SUM" the empty secret becomes null in
            // the constructor.
            string[] fields = idString.Split(':');
            int length = fields.Length;
            if (length != 3 && length != 4)
            {
                dest = null;
                return false;
            }
            dest = length != 3 ? new MachineId(fields[0], fields[1], fields[2], fields[3]) : new MachineId(null, fields[0], fields[1], fields[2]);
            return true;
        }

        public static MachineId Parse(string idString)
        {
            MachineId dest = null;
            // A wrong field count is reported as InvalidCastException.
            if (!MachineId.TryParse(idString, out dest))
                throw new InvalidCastException();
            return dest;
        }

        public MachineId(string hostName, string idPart, string secret, string checksum)
        {
            this._hostName = hostName;
            this._idPart = idPart;
            // An empty secret is turned into null, so the empty field written by ToString parses
            // back with HasSecret false.
            if (secret != null && secret.Length == 0)
                secret = null;
            this._secret = secret;
            this._checksum = checksum;
        }

        public virtual bool IsValid
        {
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                int num;
                // Without a secret there is nothing to check against, so the id counts as valid.
                if (this._secret != null)
                {
                    PKey32 pkey32 = new PKey32();
                    Base64 base64 = new Base64();
                    byte[] target = pkey32.Decode(this._idPart);
                    byte[] source = base64.Decode(this._secret);
                    // A null from either decoder makes the id invalid. Otherwise the checksum is
                    // recomputed from the decoded bytes and compared with the stored string.
                    num = target == null || source == null ? 0 : (MachineId.generateChecksum(target, source) == this._checksum ? 1 : 0);
                }
                else
                    num = 1;
                return num != 0;
            }
        }

        public virtual bool HasSecret
        {
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                return this._secret != null;
            }
        }

        public virtual string HostName
        {
            get
            {
                return this._hostName;
            }
        }

        public virtual string IdPart
        {
            get
            {
                return this._idPart;
            }
        }

        public virtual string Secret
        {
            get
            {
                return this._secret;
            }
        }

        public virtual string Checksum
        {
            get
            {
                return this._checksum;
            }
        }

        public MachineId AddSecret(byte[] secret)
        {
            // The checksum is kept, so IsValid holds afterwards only if the new secret is the one
            // the checksum was built from.
            return new MachineId(this._hostName, this._idPart, new Base64().Encode(secret), this._checksum);
        }

        public MachineId AddSecret(string secret)
        {
            return new MachineId(this._hostName, this._idPart, secret, this._checksum);
        }

        public virtual IMachineId RemoveSecret()
        {
            return new MachineId(this._hostName, this._idPart, null, this._checksum);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Writes the form TryParse reads: host:id:secret:checksum with a host,
            // id:secret:checksum without one. A null secret leaves its field empty, as in ID::SUM.
            if (this._hostName != null)
            {
                stringBuilder.Append(this._hostName);
                stringBuilder.Append(":");
            }
            stringBuilder.Append(this._idPart);
            stringBuilder.Append(":");
            if (this._secret != null)
                stringBuilder.Append(this._secret);
            stringBuilder.Append(":");
            stringBuilder.Append(this._checksum);
            return stringBuilder.ToString();
        }

        private static string generateChecksum(byte[] idPart, byte[] secretPart)
        {
            // The input is the id bytes followed by the secret bytes; swapping the order gives a
            // different hash.
            byte[] numArray = new byte[idPart.Length + secretPart.Length];
            ((Array)idPart).CopyTo((Array)numArray, 0);
            ((Array)secretPart).CopyTo((Array)numArray, idPart.Length);
            K30 k30 = new K30();
            // The checksum is the SHA-1 of that concatenation, encoded with K30.
            byte[] hash = SHA1.Create().ComputeHash(numArray);
            return k30.Encode(hash);
        }
    }
}
