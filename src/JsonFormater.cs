/*
 * Re-indents JSON text through Json.NET and converts between a double count of seconds and a
 * DateTime measured from the Unix epoch expressed in local time.
 */
using System;
using Newtonsoft.Json;
using System.IO;

public static class JsonFormater
{
    /// <summary>
    /// 将JSON字符串格式化为缩进形式
    /// </summary>                                
    public static string Execute(string str)
    {
        var serializer = new JsonSerializer();
        var stringReader = new StringReader(str);
        var stringTextReader = new JsonTextReader(stringReader);
        // Input that reads as null, such as the literal null, is returned unchanged; malformed
        // JSON throws from this call.
        var obj = serializer.Deserialize(stringTextReader);
        if (obj != null)
        {
            var stringWriter = new StringWriter();
            var jsonWriter = new JsonTextWriter(stringWriter)
            {
                Formatting = Formatting.Indented,
                Indentation = 4,
                IndentChar = ' '
            };
            serializer.Serialize(jsonWriter, obj);
            return stringWriter.ToString();
        }
        else
        {
            return str;
        }
    }
    /// <summary>
    /// 将Double转换为DateTime
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static DateTime Double2DateTime(double d)
    {
        // The epoch is treated as UTC and shifted to local time before the seconds are added.
        // DateTime2Double subtracts the same base, so the two methods invert each other.
        return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(d);
    }
    public static double DateTime2Double(DateTime time)
    {
        DateTime starttime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (time - starttime).TotalSeconds;
    }

    public static int MIN_LENGTH = 4;
}
