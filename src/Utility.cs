/*
 * Text helpers that hand-decode UTF-8: a string is cut into one XChar per encoded character, each
 * character's bytes are rebuilt into a code point number, and characters are classified as Han or
 * alphabetic by that number. Further helpers strip tag-like markup, rebuild characters from hex
 * digits, and map half-width to full-width forms and back through two lookup strings that pair up
 * by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Security.Cryptography;


public static class StringHelper
{
    public static string StripHTML(string Htmlstring)
    {
        // The pattern removes each '<', at least one following character, and everything up to the
        // next '>'. For example, "<p>Hi</p>" becomes "Hi"; the text between tags stays.
        Htmlstring = System.Text.RegularExpressions.Regex.Replace(Htmlstring, "<(.[^>]*)>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        return Htmlstring;
    }

    /// <summary>
    /// Keeps only characters that IsChineseZi accepts and turns each run of other characters into
    /// one space. For example, "ab中文,c字" gives " 中文 字".
    /// </summary>
    public static string PureChinese(string buf)
    {
        var chars = WideSplit(buf);
        var sb = new StringBuilder();
        var prev_c = "";

        foreach (var c in chars)
        {
            if (StringHelper.IsChineseZi(c.Word))
            {
                sb.Append(c.Word);

                prev_c = c.Word;
            }
            else
            {
                // prev_c starts empty, so a leading run of rejected characters still yields one
                // space.
                if (prev_c != " ")
                {
                    sb.Append(" ");
                }
                prev_c = " ";
            }
        }

        return sb.ToString();
    }


    public static List<XChar> WideSplit(string str)
    {
        int utflevel = 1;
        List<XChar> array = new List<XChar>();
        byte[] src = Encoding.UTF8.GetBytes(str);
        for (int i = 0; i < src.Length; )
        {
            byte b = src[i];
            // Each test (b | mask) == mask holds when b has a zero in every bit that mask clears,
            // so the lead byte sets the length: 0xxxxxxx gives 1, 110xxxxx gives 2, 1110xxxx gives
            // 3, 11110xxx gives 4. For "中" (E4 B8 AD), the lead byte 0xE4 first passes the 239
            // test, giving 3.
            if ((b | 127) == 127)
            {
                utflevel = 1;
            }
            else if ((b | 223) == 223)
            {
                utflevel = 2;
            }
            else if ((b | 239) == 239)
            {
                utflevel = 3;
            }
            else if ((b | 247) == 247)
            {
                utflevel = 4;
            }
            else if ((b | 252) == 252)
            {
                utflevel = 5;
            }
            else if ((b | 253) == 253)
            {
                utflevel = 6;
            }
            int j = 0;
            byte[] bb = new byte[utflevel];
            while (j < utflevel && i + j < src.Length)
            {
                // Each following byte must be a continuation byte (10xxxxxx, bit 6 clear).
                // Otherwise collection stops early, and j counts only the bytes taken, so i still
                // advances.
                if (utflevel > 1 && j > 0 && (src[i + j] | 191) != 191)
                {
                    break;
                }
                bb[j] = src[i + j];
                j++;
            }
            // j becomes the XChar's Bytes value; X and Y stay 0.
            array.Add(new XChar(j, Encoding.UTF8.GetString(bb)));
            i = i + j;
        }

        return array;

    }

    /// <summary>
    /// Rebuilds the code point from a character's UTF-8 bytes into id and returns it as hyphenated
    /// hex bytes. Input of 0 bytes or more than 4 bytes returns an empty string with id 0.
    /// </summary>
    public static string ToUnicodeString(string w, out int id)
    {
        id = 0;
        var src = Encoding.UTF8.GetBytes(w);
        if (src.Length == 1)
        {
            byte[] rst = new byte[1];
            rst[0] = (byte)(src[0] & 127);
            id = rst[0];
            return BitConverter.ToString(rst);
        }
        else if (src.Length == 2)
        {
            byte[] rst = new byte[2];
            // In the two-byte case, "é" (C3 A9) gives rst 00 E9, id 0xE9 and the string "00-E9";
            // the byte casts drop any bits shifted past bit 7.
            rst[0] = (byte)((src[0] >> 2) & 15);
            rst[1] = (byte)((src[0] << 6) | (src[1] & 63));
            id = rst[0] * 256 + rst[1];
            return BitConverter.ToString(rst);
        }
        else if (src.Length == 3)
        {
            byte[] rst = new byte[2];
            // In the three-byte case, "中" (E4 B8 AD) gives 4E 2D, id 0x4E2D and the string
            // "4E-2D".
            rst[0] = (byte)((src[0] << 4) | ((src[1] >> 2) & 15));
            rst[1] = (byte)((src[1] << 6) | (src[2] & 63));
            id = rst[0] * 256 + rst[1];
            return BitConverter.ToString(rst);
        }
        else if (src.Length == 4)
        {
            byte[] rst = new byte[3];
            // In the four-byte case, F0 A0 80 80 gives 02 00 00 and id 0x20000.
            rst[0] = (byte)((src[0] << 4) | ((src[1] & 48) >> 4));
            rst[1] = (byte)((src[1] << 4) | ((src[2] >> 2) & 15));
            rst[2] = (byte)((src[2] << 6) | (src[3] & 63));
            id = rst[0] * 65536 + rst[1] * 256 + rst[2];
            return BitConverter.ToString(rst);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// 中文字符串的 Unicode 编码ReverseConvert为UTF-8编码
    /// </summary>
    /// <param name="hex"></param>
    /// <returns></returns>
    public static string Unicode2String(string hex)
    {
        // Two hex digits become one UTF-16LE code unit with a zero high byte; any length other
        // than 2, 4 or 5 returns a single space.
        if (hex.Length == 2)
        {
            return Encoding.Unicode.GetString(new byte[] { byte.Parse(hex, NumberStyles.HexNumber), 0 });
        }
        else if (hex.Length == 4)
        {
            // Four hex digits such as "4E2D" are swapped into the little-endian bytes 2D 4E, which
            // gives "中".
            return Encoding.Unicode.GetString(new byte[] { byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber), byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) });
        }
        else if (hex.Length == 5)
        {
            byte[] rst = new byte[4];
            // Five digits build a four-byte UTF-8 sequence. The first digit is not read, and both
            // the lead byte and the 0xA0 base of the second byte are fixed, so "20000" gives F0 A0
            // 80 80.
            byte o = byte.Parse(hex.Substring(1, 2), NumberStyles.HexNumber);
            byte z = byte.Parse(hex.Substring(3, 2), NumberStyles.HexNumber);

            rst[0] = 0xF0;
            rst[1] = (byte)(((o >> 4) & 15) | 0xA0);
            rst[2] = (byte)((z >> 6) | ((o & 15) << 2) | 0x80);
            rst[3] = (byte)((z & 63) | 0x80);

            return Encoding.UTF8.GetString(rst);
        }
        else
        {
            return " ";

        }

    }
    /// <summary>
    /// Returns only the id from ToUnicodeString, for example 20013 (0x4E2D) for "中".
    /// </summary>
    public static int Chinese2Integer(string w)
    {
        int id = 0;
        ToUnicodeString(w, out id);
        return id;
    }
    /// <summary>
    /// 是否是汉字
    /// </summary>
    /// <param name="w"></param>
    /// <returns></returns>
    public static bool IsChineseZi(string w)
    {
        var id = Chinese2Integer(w);

        // The outer bounds reject every id below the lowest range or above the highest, including
        // each single-byte character, before the individual ranges are tested.
        if (id < 0x3400 || id > 0x2FA1D)
            return false;
        else if (id >= 0x4E00 && id <= 0x9FEF)    //汉字
        {
            return true;
        }
        else if (id >= 0x3400 && id <= 0x4DB5)
        {
            return true;
        }
        else if (id >= 0x20000 && id <= 0x2A6D6)
        {
            return true;
        }
        else if (id >= 0x2A700 && id <= 0x2B734)
        {
            return true;
        }
        else if (id >= 0x2B740 && id <= 0x2B81D)
        {
            return true;
        }
        else if (id >= 0x2B820 && id <= 0x2CEA1)
        {
            return true;
        }
        else if (id >= 0x2CEB0 && id <= 0x2EBE0)
        {
            return true;
        }
        else if (id >= 0xF900 && id <= 0xFAD9)
        {
            return true;
        }
        else if (id >= 0x2F800 && id <= 0x2FA1D)
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// fullWidth and halfWidth pair up by index and are both 74 characters long. The first 12
    /// entries are punctuation; the rest are letters and digits.
    /// </summary>
    private static string fullWidth = "。，；：？！”（）〈〉～ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ０１２３４５６７８９";
    private static string halfWidth = ".,;:?!\"()<>~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";


    /// <summary>
    /// 半角字符转成全角字符
    /// </summary>
    /// <param name="buf">转换前字符串</param>
    /// <returns>转换后字符串</returns>
    public static string Banjiao2Quanjiao(string buf)
    {
        // This makes one Replace pass per pair. No full-width result appears in halfWidth, so a
        // replaced character is never converted twice.
        for (int i = 0; i < StringHelper.halfWidth.Length; i++)
        {
            buf = buf.Replace(StringHelper.halfWidth.Substring(i, 1), StringHelper.fullWidth.Substring(i, 1));
        }

        return buf;
    }
    public static string Quanjiao2Banjiao(string buf)
    {
        for (int i = 0; i < StringHelper.fullWidth.Length; i++)
        {
            buf = buf.Replace(StringHelper.fullWidth.Substring(i, 1), StringHelper.halfWidth.Substring(i, 1));
        }

        return buf;
    }
    /// <summary>
    /// 把全角字符转换成半角字符
    /// </summary>
    /// <param name="buf"></param>
    /// <returns></returns>
    public static string QJ2BJ(string buf)
    {
        // Starting at index 12 skips the punctuation pairs, so only full-width letters and digits
        // become half-width.
        for (int i = 12; i < StringHelper.fullWidth.Length; i++)
        {
            buf = buf.Replace(StringHelper.fullWidth.Substring(i, 1), StringHelper.halfWidth.Substring(i, 1));
        }

        return buf;
    }


}









/// <summary>
/// Holds one character. WideSplit creates it with the character's UTF-8 byte count in Bytes; the
/// other constructor places it at column X on line Y.
/// </summary>
public class XChar
{
    /// <summary>
    /// 输入行的起始位置
    /// </summary>
    public int X = 0;
    /// <summary>
    /// 所在的行
    /// </summary>
    public int Y = 0;
    /// <summary>
    /// 几字节
    /// </summary>
    public int Bytes = 0;
    public string Word = string.Empty;

    public XChar(int b, string w)
    {
        Bytes = b;
        Word = w;


    }
    public XChar(int x, int y, string w)
    {
        X = x;
        Y = y;
        Word = w;

    }

    /// <summary>
    /// A one-byte word counts only if it is an ASCII digit or letter or a byte from 0xC0 to 0xFF.
    /// Two- and three-byte words are checked by code point range. The buf.Length &gt; 2 branch is
    /// reached only by words of four or more bytes, and all of them count. An empty word returns
    /// false.
    /// </summary>
    public bool IsAlpha()
    {
        var buf = Encoding.UTF8.GetBytes(Word);

        if (buf.Length == 1)
        {
            if (buf[0] >= '0' && buf[0] <= '9') return true;
            else if (buf[0] >= 'A' && buf[0] <= 'Z') return true;
            else if (buf[0] >= 'a' && buf[0] <= 'z') return true;
            else if (buf[0] >= 0xC0 && buf[0] <= 0xFF) return true;
            else return false;
        }
        else if (buf.Length == 2 || buf.Length == 3)
        {
            int id = StringHelper.Chinese2Integer(this.Word);
            if (id >= 0x100 && id <= 0x2AF) return true; // 拉丁字母
            else if (id >= 0x370 && id <= 0x1DBF) return true; // 希腊语及科普特语
            else if (id >= 0x1E00 && id <= 0x1FFF) return true;  //拉丁文扩充附加
            else if (id >= 0x2C00 && id <= 0x2DFF) return true; //Glagolitic
            else if (id >= 0x2e80 && id <= 0x2fdf) return true; // CJK部首补充
            else if (id >= 0x3040 && id <= 0xfdff) return true; // 日文及中日韩文字
            else if (id >= 0xfe70 && id <= 0xfeff) return true; // 阿拉伯文表现形式-B
            else if (id >= 0xff10 && id <= 0xff19) return true; // 全角{0-9}
            else if (id >= 0xff21 && id <= 0xff3a) return true; // 全角{A...Z}
            else if (id >= 0xff41 && id <= 0xff5a) return true;  // 全角{a, ..........z}
            else return false;
        }
        else if (buf.Length > 2)
        {
            return true;
        }
        else
            return false;


    }
}
