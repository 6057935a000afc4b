namespace Desk.Licenses.Model
{
    using System;

    /// <summary>
    /// One file entry reported by the update server, holding plain values with no checks.
    /// </summary>
    public class ServerFile
    {
        public string Path { get; set; }
        public string Filename { get; set; }
        public DateTime Creation { get; set; }
        public DateTime LastModified { get; set; }
    }
}
