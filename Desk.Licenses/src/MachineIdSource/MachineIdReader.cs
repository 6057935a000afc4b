using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MachineIdSource
{
    /// <summary>
    /// Reads a stable id of this machine: the system's machine id where it has one, else the
    /// machine name, hashed into a GUID text.
    /// </summary>
    internal class MachineIdReader : IDisposable
    {
        private readonly MD5 md5 = MD5.Create();

        public string ReadMachineId()
        {
            string source = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(source))).ToString().ToUpper();
        }

        public void Dispose()
        {
            md5.Dispose();
        }
    }
}
