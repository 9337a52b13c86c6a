// Stands in for the ServiceStack framework (not served): [CompressResponse], which gzips the JSON
// answer of a service when the client accepts gzip. Only the members the device code uses.
using System;
using System.IO;
using System.IO.Compression;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Gzips the answer when the request's Accept-Encoding allows it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
    public class CompressResponseAttribute : RequestFilterAttribute
    {
        internal const string GzipItem = "__gzip";

        public override void Execute(IRequest req, IResponse res, object requestDto)
        {
            var acceptEncoding = req.Headers[HttpHeaders.AcceptEncoding];
            if (acceptEncoding != null && acceptEncoding.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                req.Items[GzipItem] = true;
            }
        }

        internal static byte[] Gzip(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }
    }
}
