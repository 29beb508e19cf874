namespace XHttp
{
    /// <summary>One file's entry in a version list, as HttpStreamHandle reads it.</summary>
    public class VersionData
    {
        public uint crc;
        public bool devid;
        public string path;
        public long fileSize;
        public int opType;
        public int opId;
    }
}
