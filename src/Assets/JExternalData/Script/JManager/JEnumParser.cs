/*
 * Parses enum names into values and caches each result in a static dictionary.
 */
using System;
using System.Collections.Generic;

internal class JEnumParser
{
    private static Dictionary<string, object> DBEnumParser = new Dictionary<string, object>();

    public static object ParseEnum(Type enumType, string key)
    {
        // The cache key lowercases the name, so names that differ only in case share one entry.
        string str = enumType.Name + "." + key.ToLower();
        if (DBEnumParser.ContainsKey(str))
        {
            return DBEnumParser[str];
        }
        DBEnumParser[str] = Enum.Parse(enumType, key);
        return DBEnumParser[str];
    }
}
