/*
 * String extension methods turn license text into values: a semicolon-separated key/value string
 * into a dictionary, an XML string into an object of a given type, and one- or two-letter codes
 * into license type and state enums. The methods share no state and are independent of each other.
 * Unrecognized input maps to null or to the negative enum member (Invalid, Blocked) instead of
 * throwing, while DeserializeXml lets serializer exceptions reach the caller.
 */
using Desk.Licenses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace App.Licensing
{
    internal static class LicenseParser
    {
        /// <summary>
        /// Получить словарь вида ключ значение из строки
        /// </summary>
        /// <param name="value">Строка в формате [key1]=value1; [key2]=value2; [key3]=value3;</param>
        /// <returns>Словарь</returns>
        public static Dictionary<string, string> ParseKeyValues(this string value)
        {
            // Null, empty or whitespace input yields null rather than an empty dictionary, so
            // callers must check for null.
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (var entry in value.Split(new char[] { ';' }))
            {
                // Only the text before the first '=' becomes the key; an entry with no '=' uses
                // the whole entry as its key.
                var key = entry.Split(new char[] { '=' }).First();
                if (string.IsNullOrWhiteSpace(key)) { continue; }

                key = key.Trim();
                // Any number of brackets are stripped from each end, so "[[key]]" becomes "key";
                // spaces inside the brackets stay, because the whitespace trim ran first.
                key = key.Trim(new char[] { '[' });
                key = key.Trim(new char[] { ']' });
                if (string.IsNullOrWhiteSpace(key)) { continue; }

                // The value is the text after the last '=', so "[k]=a=b" gives "b"; an entry with
                // no '=' gets the whole entry as its value.
                var val = entry.Split(new char[] { '=' }).Last();
                val = val.Trim();

                // For duplicate keys the first occurrence wins and later ones are dropped
                // silently.
                if (!dict.ContainsKey(key))
                {
                    dict.Add(key, val);
                }
            }

            // Input made only of empty entries or bracket-only keys also returns null.
            if (dict.Count == 0)
            {
                return null;
            }

            return dict;
        }

        /// <summary>
        /// Преобразовать строку в объект
        /// </summary>
        /// <typeparam name="T">Тип объекта</typeparam>
        /// <returns>Объект</returns>
        internal static T DeserializeXml<T>(this string value)
        {
            // Malformed XML or XML that does not match T throws from Deserialize; nothing here
            // catches it.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (var txt = new System.IO.StringReader(value))
            {
                T obj = (T)serializer.Deserialize(txt);
                return obj;
            }
        }

        /// <summary>
        /// Получить тип лицензии
        /// </summary>
        /// <param name="value">Строка с типом лицензии</param>
        /// <returns>Тип лицензии</returns>
        internal static LicenseType ParseLicenseType(this string value)
        {
            // Matching is exact and case-sensitive: only "v" and "d" are recognized, so "V" or "
            // v" gives Invalid.
            if (!string.IsNullOrWhiteSpace(value) && value == "v")
            {
                return LicenseType.Valid;
            }
            else if (!string.IsNullOrWhiteSpace(value) && value == "d")
            {
                return LicenseType.Develop;
            }

            return LicenseType.Invalid;
        }

        /// <summary>
        /// Получить статус лицензии
        /// </summary>
        /// <param name="value">Строка со статусом лицензии</param>
        /// <returns>Статус лицензии</returns>
        internal static LicenseState ParseLicenseState(this string value)
        {
            // Only the exact string "ok" gives Ok; null, blank or any other value is treated as
            // Blocked.
            if (!string.IsNullOrWhiteSpace(value) && value == "ok")
            {
                return LicenseState.Ok;
            }

            return LicenseState.Blocked;
        }

    }
}
