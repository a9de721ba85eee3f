/*
 * Pins the behavior of the string, crypto, JSON and file helpers with fixed inputs and known
 * outputs, including a character outside the Basic Multilingual Plane.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class HelperTests
{
    [Fact]
    public void StringHelperFindsAndConvertsChinese()
    {
        Assert.Equal("中医 之星", StringHelper.PureChinese("中医a之星"));
        // The byte counts match UTF-8 lengths, and the surrogate pair for 𠮷 stays one element of 4
        // bytes.
        Assert.Equal(new[] { 3, 1, 4 }, StringHelper.WideSplit("中a𠮷").ConvertAll(c => c.Bytes).ToArray());
        Assert.True(StringHelper.IsChineseZi("中"));
        Assert.True(StringHelper.IsChineseZi("𠮷"));
        Assert.False(StringHelper.IsChineseZi("a"));
        Assert.True(new XChar(3, "中").IsAlpha());
        Assert.False(new XChar(1, ",").IsAlpha());
        Assert.False(new XChar(3, "，").IsAlpha());

        int id;
        // The code point is written as hyphen-joined hex bytes: 0x4E2D gives "4E-2D" and 0x20BB7
        // gives three bytes "02-0B-B7"; id receives the code point itself.
        Assert.Equal("41", StringHelper.ToUnicodeString("A", out id));
        Assert.Equal("4E-2D", StringHelper.ToUnicodeString("中", out id));
        Assert.Equal(0x4E2D, id);
        Assert.Equal("02-0B-B7", StringHelper.ToUnicodeString("𠮷", out id));
        Assert.Equal(0x20BB7, id);

        // The reverse direction takes unseparated hex.
        Assert.Equal("A", StringHelper.Unicode2String("41"));
        Assert.Equal("中", StringHelper.Unicode2String("4E2D"));
        Assert.Equal("𠮷", StringHelper.Unicode2String("20BB7"));

        Assert.Equal("ａ，ｂ", StringHelper.Banjiao2Quanjiao("a,b"));
        Assert.Equal("a,b", StringHelper.Quanjiao2Banjiao("ａ，ｂ"));
        Assert.Equal("abc，Z9", StringHelper.QJ2BJ("ａｂｃ，Ｚ９"));
        Assert.Equal("粗体", StringHelper.StripHTML("<b>粗体</b>"));
    }

    [Fact]
    public void CryptHelperRoundTripsAndHashes()
    {
        byte[] plain = Encoding.UTF8.GetBytes("中医之星");
        // The key is 16 characters; a 5-character key fails to encrypt, and decrypting with a
        // different 16-character key throws.
        byte[] cipher = CryptHelper.AESEncrypt(plain, "0123456789abcdef");

        Assert.NotEqual(plain, cipher);
        Assert.Equal(plain, CryptHelper.AESDecrypt(cipher, "0123456789abcdef"));
        Assert.Throws<CryptographicException>(() => CryptHelper.AESEncrypt(plain, "short"));
        Assert.Throws<CryptographicException>(() => CryptHelper.AESDecrypt(cipher, "fedcba9876543210"));
        // The expected value is the standard MD5 of "abc" as lowercase hex.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptHelper.MD5("abc"));
    }

    [Fact]
    public void JsonFormaterIndentsAndConvertsTime()
    {
        // Indentation is four spaces per level, with Environment.NewLine between lines.
        Assert.Equal("{" + Environment.NewLine + "    \"a\": [" + Environment.NewLine + "        1" + Environment.NewLine + "    ]" + Environment.NewLine + "}",
            JsonFormater.Execute("{\"a\":[1]}"));

        DateTime t = new DateTime(2026, 12, 18, 10, 30, 15);
        Assert.Equal(t, JsonFormater.Double2DateTime(JsonFormater.DateTime2Double(t)));
        Assert.Equal(86400.0, JsonFormater.DateTime2Double(JsonFormater.Double2DateTime(86400)));
    }

    [Fact]
    public void DocumentHelperReadsUtf8WithAndWithoutBom()
    {
        string file = Path.GetTempFileName();
        // Writing with and without a BOM covers both paths of the UTF-8 detection.
        File.WriteAllText(file, "症状", new UTF8Encoding(true));
        Assert.Equal("症状", DocumentHelper.Load(file));
        File.WriteAllText(file, "证候", new UTF8Encoding(false));
        Assert.Equal("证候", DocumentHelper.Load(file));
        File.Delete(file);

        // Assert.Throws needs the exact type, so the deleted file must raise a plain Exception
        // from Load's existence check.
        Assert.Throws<Exception>(() => DocumentHelper.Load(file));
    }
}
