/*
 * Collects values as strings and reduces them to a checksum that callers compare with a stored sum
 * through Matches. Each Add method turns its argument into text and appends it in call order, and
 * ComputeChecksum sorts a copy by length before passing the joined string through the
 * App.Security.CryptoHelper hash and encrypt steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Checksums
{
    internal class ValueAccumulator
    {
        List<string> values;

        public ValueAccumulator()
        {
            values = new List<string>();
        }

        /// <summary>
        /// A null value is stored as an empty string, so it still counts and keeps its position;
        /// AddInt and AddLong do the same.
        /// </summary>
        public void AddShort(short? a)
        {
            AddText(a.HasValue ? a.GetValueOrDefault().ToString() : null);
        }

        public void AddInt(int? a)
        {
            AddText(a.HasValue ? a.GetValueOrDefault().ToString() : null);
        }

        public void AddLong(long? a)
        {
            AddText(a.HasValue ? a.GetValueOrDefault().ToString() : null);
        }

        /// <summary>
        /// Unlike the numeric overloads, null is stored as the text of false, not as an empty
        /// string.
        /// </summary>
        public void AddBool(bool? a)
        {
            AddText(a.GetValueOrDefault().ToString());
        }

        /// <summary>
        /// Null is stored as DateTime.MinValue in this format.
        /// </summary>
        public void AddDate(DateTime? a)
        {
            AddText(a.GetValueOrDefault().ToString("yyyyMMdd HH:mm:ss"));
        }

        public void AddText(string a)
        {
            values.Add(a ?? string.Empty);
        }

        public void Clear()
        {
            values.Clear();
        }

        public int GetCount()
        {
            return values?.Count ?? 0;
        }

        public bool Matches(string sum)
        {
            return ComputeChecksum() == sum;
        }

        public string ComputeChecksum()
        {

            // With no values the result depends on the current time rather than on any added data.
            if (GetCount() == 0)
                return App.Security.CryptoHelper.EncryptText(App.Security.CryptoHelper.ComputeMd5Hash(DateTime.Now.ToString()));

            var items = new List<string>();
            foreach (var value in values)
                items.Add(value);

            // An even count sorts shortest first and an odd count longest first; OrderBy is
            // stable, so equal lengths keep insertion order, e.g. "abc","d" gives "dabc".
            if (GetCount() % 2 == 0)
                items = items.OrderBy(k => k.Length).ToList();
            else
                items = items.OrderByDescending(k => k.Length).ToList();

            return App.Security.CryptoHelper.ComputeMd5Hash(App.Security.CryptoHelper.EncryptText(App.Security.CryptoHelper.ComputeMd5Hash(string.Join("", items))));
        }
    }
}
