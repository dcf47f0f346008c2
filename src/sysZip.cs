/*
 * Compresses and decompresses byte arrays in memory with Ionic's zlib and zip streams, copying
 * through a 32 KB buffer. Gzip output has its header timestamp cleared. Zip output holds one entry
 * named "zip", protected by a password when one is given. Decompress returns null instead of
 * throwing on bad input, and sysFileUtil picks the gzip or zip overload from the data's leading
 * bytes.
 */
using UnityEngine;
using System.IO;
using Ionic.Zlib;
using Ionic.Zip;

public static class sysZip
{
	/// <summary>
	/// Values are cast straight to Ionic.Zlib.CompressionLevel, which uses the same numbers, so
	/// they must stay within 0 to 9.
	/// </summary>
	public enum CompressionLevel: int
	{
		NONE            = 0,
		DEFAULT         = 6,
		BEST_COMPRESSION = 9,
		BEST_SPEED      = 1,
		LEVEL_0         = 0,
		LEVEL_1         = 1,
		LEVEL_2         = 2,
		LEVEL_3         = 3,
		LEVEL_4         = 4,
		LEVEL_5         = 5,
		LEVEL_6         = 6,
		LEVEL_7         = 7,
		LEVEL_8         = 8,
		LEVEL_9         = 9,
	}

    // 圧縮 (gzip)
    public static byte[] Compress(string filePath, CompressionLevel level)
    {
		// Returns null with a warning when the file is missing; otherwise the bytes are passed to
		// the array overload.
		if (File.Exists(filePath) == false) {
			Debug.LogWarning("file not found ->"+ filePath);
			return null;
		}

		FileStream fs = File.OpenRead(filePath);
		byte[] buffer = new byte[fs.Length];
		fs.Read(buffer, 0, (int)fs.Length);
		fs.Close();

        return Compress(buffer, level);
    }

	// 圧縮 (gzip)
    public static byte[] Compress(byte[] data, CompressionLevel level)
    {
        byte[] buf = new byte[32768];

        MemoryStream file = new MemoryStream(data, 0, data.Length);
        MemoryStream memFile = new MemoryStream();
        
        byte[] pakBin = null;

        // GZipStreamの第1引数は出力先のファイルストリーム
        GZipStream gzStream = new GZipStream(memFile, CompressionMode.Compress, (Ionic.Zlib.CompressionLevel)level);

        int len = 0;
        
        while ((len = file.Read(buf, 0, buf.Length)) > 0)
        {
            // GZipStreamはStreamを継承しているので、
            // MemoryStreamの代わりに渡すことが可能
            gzStream.Write(buf, 0, len);	// ストリームに書き込むとGZip圧縮される
        }

        // Closing the gzip stream flushes the final block and trailer, so memFile is complete only
        // after this call. ToArray still works after the MemoryStream is closed.
        gzStream.Close();
        
        pakBin = memFile.ToArray();

        memFile.Close();

        file.Close();

        // ファイルサイズを変えないため
        {
            // Bytes 4 to 7 of a gzip header hold the modification time. Zeroing them makes the
            // same input always produce the same bytes, and decompression does not depend on this
            // field.
            pakBin[4] = 0;
            pakBin[5] = 0;
            pakBin[6] = 0;
            pakBin[7] = 0;
        }

        return pakBin;
    }
    
    // 圧縮 (zip)
    public static byte[] Compress(string pass, byte[] data, CompressionLevel level)
    {
        byte[] buf = new byte[32768];

        MemoryStream file = new MemoryStream(data, 0, data.Length);
        MemoryStream memFile = new MemoryStream();
        
        byte[] pakBin = null;

        // パスワード設定
        ZipOutputStream zipStream = new ZipOutputStream(memFile);

        if (string.IsNullOrEmpty(pass) == false) {
            zipStream.Password = pass;
        }
        
        zipStream.CompressionLevel = (Ionic.Zlib.CompressionLevel)level;
        // An empty or null pass writes an unprotected entry. Exactly one entry is written, and
        // Decompress(pass, data) reads back only the first entry.
        zipStream.PutNextEntry("zip");											//! zipのフォルダなし

        int len = 0;
        
        while ((len = file.Read(buf, 0, buf.Length)) > 0)
        {
            zipStream.Write(buf, 0, len);		// ストリームに書き込むとZIP圧縮される
        }

        zipStream.Close();
        
        pakBin = memFile.ToArray();

        memFile.Close();

        file.Close();

        return pakBin;
    }

    // 解凍 (gzip)
    public static byte[] Decompress(MemoryStream memStream)
    {
        byte[] buf = new byte[32768];

        MemoryStream memFile = new MemoryStream();

        byte[] depakData = null;

        try
        {
            // Any failure, such as input that isn't gzip, goes to the catch and gives null.
            GZipStream gzStream = new GZipStream(memStream, CompressionMode.Decompress);

            int len = 0;

            while ((len = gzStream.Read(buf, 0, buf.Length)) > 0)
            {
                memFile.Write(buf, 0, len);
            }

            depakData = memFile.ToArray();

            memFile.Close();
            gzStream.Close();
        }
        catch
        {
            depakData = null;
        }
        
        // The caller's stream is closed whether or not decompression succeeded.
        memStream.Close();

        return depakData;
    }
    
    // 解凍 (gzip)
    public static byte[] Decompress(byte[] data)
    {
        byte[] buf = new byte[32768];

        MemoryStream file = new MemoryStream(data, 0, data.Length);
        MemoryStream memFile = new MemoryStream();

        byte[] depakData = null;

        try
        {
            // Works like the stream overload, except that the wrapper around the caller's array is
            // the stream that gets closed.
            GZipStream gzStream = new GZipStream(file, CompressionMode.Decompress);

            int len = 0;

            while ((len = gzStream.Read(buf, 0, buf.Length)) > 0)
            {
                memFile.Write(buf, 0, len);
            }

            depakData = memFile.ToArray();

            memFile.Close();
            gzStream.Close();
        }
        catch
        {
            depakData = null;
        }
        
        file.Close();

        return depakData;
    }

    // 解凍 (zip)
    public static byte[] Decompress(string pass, byte[] data)
    {
        byte[] buf = new byte[32768];

        MemoryStream file = new MemoryStream(data, 0, data.Length);
        
        byte[] depakData = null;

        try
        {
            ZipInputStream zipStream = new ZipInputStream(file);
            if (string.IsNullOrEmpty(pass) == false) {
                zipStream.Password = pass;
            }

            // Only the first entry is read, and an archive with no entries gives null. Any
            // exception while reading is logged and gives null.
            var entry = zipStream.GetNextEntry();
            if (entry != null)
            {
                MemoryStream memFile = new MemoryStream();
                int len = 0;

                while ((len = zipStream.Read(buf, 0, buf.Length)) > 0)
                {
                    memFile.Write(buf, 0, len);
                }
                depakData = memFile.ToArray();

                memFile.Close();
            }
            zipStream.Close();
        }
        catch(System.Exception e)
        {
        	Debug.LogError(e);
            depakData = null;
        }
        
        file.Close();

        return depakData;
    }
}
