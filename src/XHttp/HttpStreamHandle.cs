/*
 * Reads version records from a stream. Strings carry a two-byte length prefix, and each
 * VersionData is six fields in fixed order. ReadVersionList reads a count, then up to that many
 * records.
 */
using System;
using System.Collections.Generic;

namespace XHttp {
    public class HttpStreamHandle : Core.Resource.StreamHandle {

        public HttpStreamHandle(System.IO.Stream stream) : base(stream){
        }

        /// <summary>
        /// The length comes from BitConverter.ToInt16 in machine byte order; on little-endian,
        /// bytes 05 00 give len 5. Five bytes are then decoded with the default encoding, and the
        /// sum of both Read results is returned (2 + 5 = 7). A non-positive first read returns 0.
        /// </summary>
        public override int Read(ref string value) {
            byte[] lenBuffer = new byte[2];
            int ret = Read(lenBuffer);
            int len = BitConverter.ToInt16(lenBuffer, 0);
            if (ret <= 0) {
                return 0;
            }
            byte[] dataBuffer = new byte[len];
            ret += Read(dataBuffer);
            value = System.Text.Encoding.Default.GetString(dataBuffer);
            return ret;
        }

        /// <summary>
        /// read versiondata
        /// </summary>
        public VersionData ReadVersionData() {
            // Fields are read in wire order; the first read returning zero or less abandons the
            // record and returns null.
            VersionData data = new VersionData();
            //crc32
            int ret = this.Read(ref data.crc);
            if (ret <= 0) {
                return null;
            }
            //is devid
            ret = this.Read(ref data.devid);
            if (ret <= 0) {
                return null;
            }
            //path
            ret = this.Read(ref data.path);
            if (ret <= 0) {
                return null;
            }
            //filesize
            ret = this.Read(ref data.fileSize);
            if (ret <= 0) {
                return null;
            }
            //opType
            ret = this.Read(ref data.opType);
            if (ret <= 0) {
                return null;
            }
            //opId
            ret = this.Read(ref data.opId);
            if (ret <= 0) {
                return null;
            }
            return data;
        }

        public List<VersionData> ReadVersionList() {
            List<VersionData> list = new List<VersionData>();
            int cnt = 0;
            this.Read(ref cnt);
            // The loop ends when the count runs out or the stream ends. A record returning null
            // still uses up one count, so the list can hold fewer than cnt entries.
            while (cnt > 0 && m_stream.Position < m_stream.Length) {
                VersionData data = this.ReadVersionData();
                if (data != null) {
                    list.Add(data);
                }
                cnt -= 1;
            }
            return list;
        }
    }
}
