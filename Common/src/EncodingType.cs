/*
 * Guesses a file's text encoding by reading all of its bytes. If the bytes pass a UTF-8 structure
 * check or start with EF BB BF, it returns UTF8. FE FF gives big-endian UTF-16, FF FE gives
 * little-endian UTF-16, and anything else falls back to Encoding.Default. The path overload opens
 * the file read-only and hands the stream to the stream overload, which uses the private UTF-8
 * checker.
 */
using System.IO;
using System;
using System.Text;

namespace Common
{
    public class EncodingType
    {
        public Encoding GetType(string FILE_NAME)
        {
            using (FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read))
            {
                return GetType(fs);
            }
        }

        /// <summary>
        /// 通過給定的文件流，判斷文件的編碼類型
        /// </summary>
        /// <param name="fs">文件流</param>
        /// <returns>文件的編碼類型</returns>
        public Encoding GetType(FileStream fs)
        {
            Encoding reVal = Encoding.Default;

            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            // The long length is parsed as text into an int, so a file longer than int.MaxValue
            // leaves i at 0, nothing is read, and the default encoding comes back.
            int.TryParse(fs.Length.ToString(), out int i);
            byte[] ss = r.ReadBytes(i);
            // The UTF-8 test runs first, so an empty file or a pure ASCII file is reported as UTF8
            // rather than the default.
            if (IsUTF8Bytes(ss) || (ss.Length >= 3 && ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFE && ss[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFF && ss[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            // Closing the reader also closes the stream it wraps, so a caller's stream cannot be
            // reused after this call.
            r.Close();
            return reVal;

        }

        /// <summary>
        /// 判斷是否是不帶 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter is how many bytes the current character still needs; 1 means the
            // next byte must start a new character.
            int charByteCounter = 1;　 //計算當前正分析的字符應還有的字
            byte curByte; //當前分析的字元。
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // Each shift moves the next lead bit to the top, so this counts leading 1
                        // bits. For example, 0xE2 (1110 0010) gives 3, meaning two continuation
                        // bytes must follow.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //標記位首位若為非0 則至少以2個1開始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            // A stray 10xxxxxx byte leaves the count at 1, and a count above 6 is
                            // no valid lead byte, so either case rejects the data.
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此時第一位必須為1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    // Only 10xxxxxx bytes reach here, and each lowers the count back toward 1.
                    charByteCounter--;
                }
            }
            // Data that ends inside a multi-byte character throws instead of returning false, and
            // the exception leaves GetType without closing its reader.
            if (charByteCounter > 1)
            {
                throw new Exception("非預期的byte格式");
            }
            return true;
        }
    }
}
