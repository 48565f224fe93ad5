/*
 * Splits free search text into words and filters a sequence so that each kept item satisfies a
 * caller-supplied predicate for every word.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.WebApi.Connector
{

    public class Search
    {
        public bool HasValue
        {
            get { return (Words.Length > 0); }
        }

        public string Text
        {
            get;
            private set;
        }

        public string[] Words
        {
            get;
            private set;
        }

        public Search()
            : this(null)
        {
        }

        public Search(string text)
        {
            if (text == null)
            {
                text = "";
            }
            Text = text.Trim();
            // Splits on spaces only and drops empty entries: '  fax  report ' gives two words,
            // while blank or null text gives none, so HasValue is false.
            Words = Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public IEnumerable<T> Apply<T>(IEnumerable<T> enumerable, Func<T, string, bool> predicate)
        {
            if (!HasValue)
                return enumerable;

            // A deferred AND filter; items are tested only when the result is enumerated.
            enumerable = enumerable.Where(item => Words.All(word => predicate(item, word)));
            return enumerable;
        }
    }
}
