/*
 * Reads and writes whole files and builds two binary layouts in memory. BinaryEncode wraps one
 * payload in a 32-byte header. It can compress the payload through sysZip and then encrypt it
 * through sysCipher. GetFileHeader reads that header back, and BinaryDecode reverses the steps: it
 * decrypts first and decompresses second. PackEncode joins several files behind a 16-byte header
 * and a table of 16-byte entries keyed by file-name hash. PackDecode parses that table with
 * GetPackHeader and runs each entry through BinaryDecode, so packed files must themselves be
 * BinaryEncode output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class sysFileUtil
{
    public const int     PACKING_TAG = 0x5041434B;		///!< ファイル判断用タグ
    /// <summary>
    /// Byte size of the pack header, which holds four ints: tag, offset, dataOffset and num.
    /// </summary>
    public const int     PACKING_HEADERSIZE = 16;		///!< ヘッダセクションサイズ
    /// <summary>
    /// Byte size of one pack table entry: keyHash (4 bytes), offset stored as a long (8 bytes) and
    /// length (4 bytes).
    /// </summary>
    public const int     PACKING_INFOSIZE = 16;			///!< 情報セクションサイズ
    public const uint     GZIP_TAG = 0x8b1f0000;			///!< Gzip ファイル判断用タグ
    public const uint     ZIP_TAG = 0x04034B50;			///!< ZIP ファイル判断用タグ
    public const uint     BINARY_TAG = 0x5542494E;		///!< バイナリ ファイル判断用タグ
    /// <summary>
    /// Size of the header BinaryEncode writes: five ints followed by three zero ints. It is also
    /// the smallest entry length PackDecode accepts.
    /// </summary>
    public const int     BINARY_HEADERSIZE = 32;

    /// <summary>
    /// Flags combine bitwise. Their bit values match the bits BinaryEncode records in
    /// FileHeader.options and BinaryDecode tests.
    /// </summary>
    public enum Options : int
    {
        NONE = 0,
        ZIP_COMPRESS = 0x0001,			///!< データを圧縮する
        ENCRYPT = 0x0002,			///!< データを暗号化する
        DEFAULT = ZIP_COMPRESS,		///!< 標準
    }
    
    // 読み込んでバイト配列を返す
    public static byte[] Read(string filePath)
    {
        if (File.Exists(filePath) == false) {
			Debug.LogWarning("file not found -> " + filePath);
			
            return null;
        }
        
        // A missing file has already returned null after a warning. The whole file is read with
        // one Read call into a buffer sized from the stream length.
        FileStream file = File.OpenRead(filePath);

        byte[] data = new byte[file.Length];
        file.Read(data, 0, (int)file.Length);
        file.Close();
        
        return data;
    }
    
    // テキストファイル読み込み
    public static string ReadToString(string filePath)
    {
        if (File.Exists(filePath) == false) {
			Debug.LogWarning("file not found -> " + filePath);
			
            return null;
        }
        
        string str = string.Empty;

        // The file is decoded as UTF-8 and returned whole, including the trailing newline that
        // Write(string) adds.
        StreamReader file = new StreamReader(filePath, System.Text.Encoding.UTF8);
        str = file.ReadToEnd();
        file.Close();

        return str;
    }
    
    // バイト配列をファイルに書き出す
    public static void Write(string filePath, byte[] data)
    {
        // sysHelper.MakeDirectory is given the path only when the file doesn't exist yet.
        // WriteAllBytes overwrites an existing file.
        if (File.Exists(filePath) == false) {
            sysHelper.MakeDirectory(filePath);
        }
        
        File.WriteAllBytes(filePath, data);
    }
    
    // ヘッダありデータをファイル出力
    public static void Write(string filePath, byte[] header, byte[] data)
    {
        // File.Create truncates any existing file. Header and data are written back to back with
        // no length prefix, so a reader must know the header size.
        FileStream file = File.Create(filePath);
        
        file.Write(header, 0, header.Length);
        file.Write(data, 0, data.Length);

        file.Close();
    }
    
    // 文字列をファイル出力
    public static void Write(string filePath, string data)
    {
        // Append is false, so the file is overwritten. Encoding.UTF8 makes StreamWriter emit a
        // byte-order mark, and WriteLine appends a line terminator, so ReadToString returns the
        // text plus a newline.
        StreamWriter file = new StreamWriter(filePath, false, System.Text.Encoding.UTF8);

        file.WriteLine(data);
        file.Flush();
        file.Close();
    }
    
    // 独自のファイルフォーマットにエンコードする
    public static byte[] BinaryEncode(string zip_pass, sysCipher.SharedKey key, byte[] data, Options opt)
    {
        byte[] buf = data;
        
        // Null input gives null before any header is built.
        if (buf == null)
        {
        	return null;
        }
        
        FileHeader header = new FileHeader();

        // 圧縮
        if ((opt & Options.ZIP_COMPRESS) != 0)
        {
            // Without a password the payload becomes gzip; with one it becomes a single-entry zip
            // archive. BinaryDecode later tells the two apart by their leading bytes, not by a
            // header flag.
            if (string.IsNullOrEmpty(zip_pass) == true)
            {
                buf = sysZip.Compress(buf, sysZip.CompressionLevel.DEFAULT);
            }
            else
            {
                buf = sysZip.Compress(zip_pass, buf, sysZip.CompressionLevel.DEFAULT);
            }
            header.options |= 0x0001;					// 圧縮済みフラグ
        }

        // orgLength is taken after compression and before encryption, so it is the size
        // BinaryDecode trims decrypted output back to, not the caller's data size. Example: 100
        // bytes compressed to 40 and encrypted to, say, 48 give orgLength 40 and length 48.
        header.orgLength = buf.Length;

        // 暗号化
        if ((opt & Options.ENCRYPT) != 0)
        {
            sysCipher cipher = new sysCipher();
            
            cipher.Key = key;

            byte[] cipBin = cipher.EncryptRijndael(buf);

            // If encryption returns null, null is returned, so the caller learns that the
            // encryption it asked for did not happen.
            if (cipBin != null)
            {
                buf = cipBin;
                header.options |= 0x0002;				// 暗号化済みフラグ
            }
            else
            {
                return null;
            }
        }
        
        // The header is written as tag, options, offset, length and orgLength, then three zero
        // ints, 32 bytes in all, followed by the payload. Without encryption, 40 compressed bytes
        // give length 40, orgLength 40 and a 72-byte result.
        header.offset = BINARY_HEADERSIZE;
        header.length = buf.Length;

        // 出力用ストリーム
        MemoryStream file = new MemoryStream();

        file.Write(BitConverter.GetBytes(BINARY_TAG), 0, 4);
        file.Write(BitConverter.GetBytes(header.options), 0, 4);
        file.Write(BitConverter.GetBytes(header.offset), 0, 4);
        file.Write(BitConverter.GetBytes(header.length), 0, 4);
        file.Write(BitConverter.GetBytes(header.orgLength), 0, 4);
        file.Write(BitConverter.GetBytes(0), 0, 4);
        file.Write(BitConverter.GetBytes(0), 0, 4);
        file.Write(BitConverter.GetBytes(0), 0, 4);

        file.Write(buf, 0, buf.Length);

        return file.ToArray();
    }

    /// <summary>
    /// In-memory form of the 32-byte header. GetFileHeader fills it from bytes 0 to 19 and leaves
    /// the three reserved ints unread.
    /// </summary>
    public struct FileHeader
    {
        public int    tag;							// タグ番号

        public int    options;						// オプションフラグ
        /*
         *  オプションフラグ
         *　{
         *      0x0001	// ZIP圧縮済み
         *      0x0002	// 暗号化済み
         *  }
        */
        public int    offset;						// データ開始位置 / デフォルトは 32 Byte
        public int    length;						// データサイズ
        /// <summary>
        /// Payload size before encryption, taken after compression when bit 0x0001 is set. Decoding
        /// trims to, or copies, exactly this many bytes.
        /// </summary>
        public int    orgLength;					// 元のデータサイズ
    }

    // 独自のファイルフォーマットにエンコードする
    public static byte[] BinaryEncode(string zip_pass, sysCipher.SharedKey key, string filePath, Options opt)
    {
        // Returns null when the file is absent. Otherwise the file bytes are encoded exactly as
        // the byte-array overload does.
        if (File.Exists(filePath) == false) {
            return null;
        }

        byte[] buffer = Read(filePath);

        if (buffer == null) {
            return null;
        }

        return BinaryEncode(zip_pass, key, buffer, opt);
    }

    // 独自のファイルフォーマットから復元する
    public static byte[] BinaryDecode(FileHeader header, string zip_pass, sysCipher.SharedKey key, byte[] data)
    {
        byte[] buf = data;

        // Decryption runs before decompression because encoding compressed first. The range checks
        // add in long, so offset plus length cannot wrap past int.MaxValue.
        if ((header.options & 0x0002) != 0)
        {
            // 暗号化済み
            if (header.offset < 0 || header.length < 0 || (long)header.offset + header.length > data.Length)
            {
                return null;
            }

            sysCipher cipher = new sysCipher();
            
            cipher.Key = key;

            // Only the bytes from offset to offset+length are decrypted, which skips the 32-byte
            // header held in data.
            byte[] plainBin = cipher.DecryptRijndael(buf, header.offset, header.length);

            // If decryption returns null, null is returned rather than the still encrypted input.
            if (plainBin != null)
            {
                buf = plainBin;
            }
            else
            {
                return null;
            }

            // An orgLength larger than the decrypted output gives null. A smaller one trims the
            // extra bytes the cipher produced, e.g. 48 decrypted bytes cut back to 40.
            if (header.orgLength < 0 || header.orgLength > buf.Length)
            {
                return null;
            }

            // サイズを補正
            if (buf.Length != header.orgLength)
            {
                Array.Resize<byte>(ref buf, header.orgLength);
            }
        }
        else
        {
            // Unencrypted payloads are copied straight out as orgLength bytes starting at offset.
            // The length field is not read on this path.
            if (header.offset < 0 || header.orgLength < 0 || (long)header.offset + header.orgLength > data.Length)
            {
                return null;
            }

            MemoryStream file = new MemoryStream(data);

            buf = new byte[header.orgLength];

            file.Seek(header.offset, SeekOrigin.Begin);
            file.Read(buf, 0, header.orgLength);
        }

        // The compression kind is read from the payload's first bytes. A payload shorter than four
        // bytes makes BitConverter throw here. When neither form matches, the bytes are returned
        // still compressed.
        if ((header.options & 0x0001) != 0)
        {
            // Gzip data starts with bytes 1F 8B, which BitConverter reads into the low 16 bits as
            // 0x8B1F, the upper half of GZIP_TAG. The comparison below masks to those 16 bits.
            int fileTag = GetFileTag(buf);

            if (fileTag == (int)ZIP_TAG)
            {
                // Bytes 6 and 7 of a zip local header are its general-purpose flags, and bit 0
                // marks encryption. The password is passed only when the archive sets that bit.
                var info = GetZipHeader(buf);
                // 従来のZipファイル
                buf = sysZip.Decompress(info.isPass ? zip_pass : null, buf);
            }
            else if ((uint)(fileTag & 0xFFFF) == (GZIP_TAG >> 16))
            {
                // 従来のGzip圧縮済み
                buf = sysZip.Decompress(buf);
            }
        }

        return buf;
    }

    // ファイルタグを得る
    public static int GetFileTag(byte[] data)
    {
        // Reads the first four bytes as an int, so data needs at least four bytes.
        return BitConverter.ToInt32(data, 0);
    }

    // ファイルタグを得る（2Byteモード）
    public static int GetFileTag16(byte[] data)
    {
        return BitConverter.ToInt16(data, 0);
    }

    /// <summary>
    /// isPass is true only when bit 0 of options is set.
    /// </summary>
    public struct ZipHeader
    {
        public int tag;
        public int ver;
        public int options;
        public bool isPass { get { return ((options & 0x0001) == 1) ? true : false; } }
    }

    // ファイルヘッダを得る
    public static ZipHeader GetZipHeader(byte[] data)
    {
        return new ZipHeader()
        {
            tag = BitConverter.ToInt32(data, 0),
            ver = BitConverter.ToInt16(data, 4),
            options = BitConverter.ToInt16(data, 6),
        };
    }

    /// <summary>
    /// Reads the first 20 bytes written by BinaryEncode. The tag isn't compared with BINARY_TAG
    /// here or in BinaryDecode.
    /// </summary>
    public static FileHeader GetFileHeader(byte[] data)
    {
        return new FileHeader()
        {
            tag = BitConverter.ToInt32(data, 0),
            options = BitConverter.ToInt32(data, 4),
            offset = BitConverter.ToInt32(data, 8),
            length = BitConverter.ToInt32(data, 12),
            orgLength = BitConverter.ToInt32(data, 16),
        };
    }

    // 複数ファイルをパック化する
    public static byte[] PackEncode(string[] filePaths)
    {
        PackHeader header = new PackHeader();							// パックファイルヘッダ

        List<PackInfo> infoList = new List<PackInfo>();					// 登録ファイル格納用

        MemoryStream dataSection = new MemoryStream();					// データ部分

        // パック
        for (int i = 0; i < filePaths.Length; ++i)
        {
            string filePath = filePaths[i];

            // Missing files are skipped without a message, so num counts only the files actually
            // read and can be smaller than filePaths.Length.
            if (File.Exists(filePath) == false)
                continue;

            // アライン調整用
            byte[] pad = new byte[PACKING_HEADERSIZE];

            byte[] data = Read(filePath);

            if (data != null)
            {
                PackInfo info = new PackInfo();

                // The key is only the hash of the file name without extension, so a.txt and a.png
                // get the same key and GetInfo returns the one added first.
                string hashStr = Path.GetFileNameWithoutExtension(filePath);

                info.keyHash = hashStr.GetHashCode();
                // The offset is relative to the data section for now; it is rebased once the table
                // size is known.
                info.offset = dataSection.Length;
                info.length = data.Length;

                // 情報格納用リストへ追加
                infoList.Add(info);

                // 16Byteアライン調整
                int alignSz = sysMath.RoundUp(data.Length, 16);

                // データを格納
                dataSection.Write(data, 0, data.Length);

                // アライン調整
                if (alignSz > data.Length)
                {
                    // alignSz is expected to be the length rounded up to 16. pad holds 16 zero
                    // bytes, so the gap written here must stay under 16. Example: 10 bytes get 6
                    // padding bytes, and 32 bytes get none.
                    dataSection.Write(pad, 0, (alignSz - data.Length));
                }
            }
        }

        // ヘッダ情報を作成
        header.offset = PACKING_HEADERSIZE;
        // The data section starts right after the table, at 16 + num × 16. Example: files of 10
        // and 20 bytes give dataOffset 48, entry offsets 48 and 64, and a 96-byte pack.
        header.dataOffset = header.offset + (infoList.Count * PACKING_INFOSIZE);
        header.num = infoList.Count;

        // 出力用ストリーム
        MemoryStream file = new MemoryStream();

        // ヘッダ情報を格納
        file.Write(BitConverter.GetBytes(PACKING_TAG), 0, 4);
        file.Write(BitConverter.GetBytes(header.offset), 0, 4);
        file.Write(BitConverter.GetBytes(header.dataOffset), 0, 4);
        file.Write(BitConverter.GetBytes(header.num), 0, 4);

        // 情報部分を格納
        for (int i = 0; i < infoList.Count; ++i)
        {
            // PackInfo is a class, so this rebases the stored entry itself, not a copy.
            infoList[i].offset += header.dataOffset;
            file.Write(BitConverter.GetBytes(infoList[i].keyHash), 0, 4);
            // The offset is written as a full 8-byte long, to match ToInt64 in GetPackHeader.
            file.Write(BitConverter.GetBytes(infoList[i].offset), 0, 8);
            file.Write(BitConverter.GetBytes(infoList[i].length), 0, 4);
        }

        // データを格納
        byte[] buf = dataSection.ToArray();

        foreach (byte elem in buf)
        {
            file.WriteByte(elem);
        }

        return file.ToArray();
    }

    // パックを解凍
    public static PackHeader PackDecode(string pass, sysCipher.SharedKey key, byte[] data)
    {
        // The header is read first without the table, so the tag and table size can be checked
        // before the entry list is built.
        PackHeader header = GetPackHeader(data, true);

        if (header.tag != PACKING_TAG)
        {
            return null;
        }

        // This is the same bound GetPackHeader enforces by throwing. Checking it here first lets a
        // bad count return null instead.
        if (header.num < 0 || PACKING_HEADERSIZE + (long)header.num * PACKING_INFOSIZE > data.Length)
        {
            return null;
        }

        header = GetPackHeader(data, false);
        
        MemoryStream file = new MemoryStream(data);

        // 詳細はファイル本体を展開
        for (int i = 0; i < header.num; ++i)
        {
            PackInfo info = header.list[i];

            // Each entry must lie inside data and be at least one BinaryEncode header long. A
            // single bad entry makes the whole call return null.
            if (info.offset < 0 || info.length < BINARY_HEADERSIZE || info.offset + info.length > data.Length)
            {
                return null;
            }

            byte[] readbuf = new byte[info.length];

            file.Seek(info.offset, SeekOrigin.Begin);
            file.Read(readbuf, 0, info.length);

            // The entry's own first 32 bytes give its FileHeader, with offsets relative to the
            // entry. A null from BinaryDecode is stored as is. Because info is the object held in
            // header.list, the returned header carries the decoded bytes.
            info.data = BinaryDecode(GetFileHeader(readbuf), pass, key, readbuf);
        }

        return header;
    }

    public class PackHeader
    {
        public int    tag;						// タグ (比較用)

        public int    offset;					// 開始位置
        public int    dataOffset;				// データセクション開始位置
        public int    num;						// パック数

        public PackInfo[]    list;				// 含むファイル情報

        /// <summary>
        /// Looks up entries by the same name hash PackEncode stored, so the directory and extension
        /// of name are ignored. Returns null when nothing matches or the list wasn't loaded.
        /// </summary>
        public PackInfo   GetInfo(string name)
        {
            if (list != null)
            {
                int hashCode = Path.GetFileNameWithoutExtension(name).GetHashCode();
                for (int i = 0; i < list.Length; ++i)
                {
                    if (list[i].keyHash == hashCode)
                    {
                        return list[i];
                    }
                }
            }
            return null;
        }
    }

    public class PackInfo
    {
        public int    keyHash;					// ファイルパスのハッシュ
        public long    offset;					// 開始位置
        public int    length;					// データサイズ

        public byte[]    data;					// データ本体
    }

    // ヘッダ情報を返す
    public static PackHeader GetPackHeader(byte[] data, bool headerOnly)
    {
        PackHeader header = new PackHeader();

        header.tag = BitConverter.ToInt32(data, 0);
        header.offset = BitConverter.ToInt32(data, 4);
        header.dataOffset = BitConverter.ToInt32(data, 8);
        header.num = BitConverter.ToInt32(data, 12);

        // With headerOnly set, only the first 16 bytes are read and list stays null. Otherwise
        // entry i is read at 16 + i × 16, e.g. entry 2 at byte 48.
        if (!headerOnly)
        {
            if (header.num < 0 || PACKING_HEADERSIZE + (long)header.num * PACKING_INFOSIZE > data.Length)
            {
                throw new ArgumentException("pack info section exceeds data length");
            }

            header.list = new PackInfo[header.num];

            for (int i = 0; i < header.num; ++i)
            {
                header.list[i] = new PackInfo();
                header.list[i].keyHash = BitConverter.ToInt32(data, PACKING_HEADERSIZE + (i * PACKING_INFOSIZE));
                header.list[i].offset = BitConverter.ToInt64(data, PACKING_HEADERSIZE + (i * PACKING_INFOSIZE) + 4);
                header.list[i].length = BitConverter.ToInt32(data, PACKING_HEADERSIZE + (i * PACKING_INFOSIZE) + 12);
            }
        }

        return header;
    }

    // ダウンロードリクエストから情報部分データを取り出す
    public static PackInfo[] GetPackInfoHeader(PackHeader header, byte[] data)
    {
        // Unlike GetPackHeader, data here starts at the table itself, so entry i sits at i × 16.
        // The offsets read are still the ones stored in the pack.
        if (header.num < 0 || (long)header.num * PACKING_INFOSIZE > data.Length)
        {
            throw new ArgumentException("pack info section exceeds data length");
        }

        PackInfo[] list = new PackInfo[header.num];

        for (int i = 0; i < header.num; ++i)
        {
            list[i] = new PackInfo();
            list[i].keyHash = BitConverter.ToInt32(data, (i * PACKING_INFOSIZE));
            list[i].offset = BitConverter.ToInt64(data, (i * PACKING_INFOSIZE) + 4);
            list[i].length = BitConverter.ToInt32(data, (i * PACKING_INFOSIZE) + 12);
        }

        return list;
    }
}
