/*
 * Reads a text file after guessing its encoding from its bytes. Load checks that the file exists,
 * asks GetType for an encoding and reads the whole text with it; GetType reads the entire file,
 * tests it as UTF-8 first, then for two UTF-16 byte-order marks, and otherwise falls back to
 * Encoding.Default.
 */
using System;
using System.IO;
using System.Text;

public static class DocumentHelper
{
    #region string  Load
    /// <summary>
    /// 显示文件文本
    /// </summary>
    /// <param name="filename"></param>
    public static string Load(string filename)
    {
        // A missing file surfaces as a plain Exception naming the file.
        if (!File.Exists(filename))
        {
            throw new Exception("CAN NOT FOUND FILE " + filename);
        }

        System.Text.Encoding encoding = DocumentHelper.GetType(filename);

        try
        {
            return System.IO.File.ReadAllText(filename, encoding);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    #endregion

    #region GetType
    public static System.Text.Encoding GetType(string FILE_NAME)
    {
        using (System.IO.FileStream fs = new System.IO.FileStream(FILE_NAME, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        {
            return GetType(fs);
        }
    }

    private static System.Text.Encoding GetType(System.IO.FileStream fs)
    {
        Encoding reVal = Encoding.Default;

        BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
        var iOut = 1;
        int.TryParse(fs.Length.ToString(), out iOut);
        byte[] ss = r.ReadBytes(iOut);
        // A UTF-8 BOM (EF BB BF) is itself a valid three-byte sequence, so files with or without
        // it come out as UTF-8, as do pure ASCII files.
        if (IsUTF8Bytes(ss) || (ss.Length >= 3 && ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
        {
            reVal = Encoding.UTF8;
        }
        else if (ss.Length >= 3 && ss[0] == 0xFE && ss[1] == 0xFF && ss[2] == 0x00)
        {
            reVal = Encoding.BigEndianUnicode;
        }
        else if (ss.Length >= 3 && ss[0] == 0xFF && ss[1] == 0xFE && ss[2] == 0x41)
        {
            reVal = Encoding.Unicode;
        }
        r.Close();
        return reVal;

    }
    /// 判断是否是不带 BOM 的 UTF8 格式
    /// 是否utf8字节流
    private static bool IsUTF8Bytes(byte[] data)
    {
        // Counts how many bytes the current character still needs; 1 means the next byte starts a
        // new character.
        int charByteCounter = 1;
        byte curByte; //当前分析的字节.
        for (int i = 0; i < data.Length; i++)
        {
            curByte = data[i];
            if (charByteCounter == 1)// 标记位<=2
            {
                // Each leading 1 bit after the first adds one byte. Example: 0xE4 (11100100) sets
                // the count to 3, so the next two bytes must be continuation bytes 10xxxxxx.
                if (curByte >= 0x80)
                {
                    //判断当前各式
                    while (((curByte <<= 1) & 0x80) != 0)
                    {
                        charByteCounter++;
                    }
                    //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X  
                    if (charByteCounter == 1 || charByteCounter > 6)
                    {
                        return false;
                    }
                }
            }
            else
            {
                //若是UTF-8 此时第一位必须为1
                if ((curByte & 0xC0) != 0x80)
                {
                    return false;
                }
                charByteCounter--;
            }
        }
        // A multi-byte sequence cut off at the end of the data fails.
        if (charByteCounter > 1)
        {
            return false;
        }
        return true;
    }
    #endregion
}
