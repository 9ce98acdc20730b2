/*
 * Decompresses a gzip byte array fully into memory, copying it through a 4096-byte buffer.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

[System.Serializable]
public struct Zipper
{
    public static byte[] UnzipBytes(byte[] compbytes)
    {
        MemoryStream meminputstream = new MemoryStream(compbytes);
        GZipInputStream gzipInputStream = new GZipInputStream(meminputstream);

        byte[] tempUnZipBuffer = new byte[4096];

        using (MemoryStream unzipstream = new MemoryStream())
        {
            int bytesread = 0;
            // Read may return fewer bytes than requested, so only bytesread bytes are written, and
            // a return of 0 marks the end and stops the loop.
            do
            {
                bytesread = gzipInputStream.Read(tempUnZipBuffer, 0, 4096);
                if (bytesread > 0)
                {
                    unzipstream.Write(tempUnZipBuffer, 0, bytesread);
                }
            }
            while (bytesread > 0);

            gzipInputStream.Close();
            meminputstream.Close();

            return unzipstream.ToArray();
        }
    }
}
