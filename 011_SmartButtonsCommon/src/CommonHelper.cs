/*
 * Static helpers: a GUID-format check for share keys, list chunking, flattening nested exceptions
 * into one message, and JSON deserialization from a stream. They share no state, and only
 * GetFullMessage depends on another member, GetAllExceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace SmartButtonsCommon
{
    public static class CommonHelper
    {
        public static bool ValidateSecurityKey(string code)
        {
            // A null or empty key counts as valid, so an absent key passes the check.
            if (string.IsNullOrEmpty(code))
            {
                return true;
            }
            // Accepts 32 hex digits in 8-4-4-4-12 groups, each hyphen optional, with an optional
            // opening brace or parenthesis and an optional closing one, each checked on its own.
            string guidPattern = @"(?im)^[{(]?[0-9A-F]{8}[-]?(?:[0-9A-F]{4}[-]?){3}[0-9A-F]{12}[)}]?$";
            return Regex.IsMatch(code, guidPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Items are grouped by index divided by chunkSize, so five items with chunkSize 2 give
        /// [0,1], [2,3], [4]; a chunkSize of 0 throws DivideByZeroException.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this IEnumerable<T> source, int chunkSize)
        {
            return source.Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }

        /// <summary>
        /// Messages come outermost first; blank ones are dropped and the rest are trimmed and
        /// joined with newlines.
        /// </summary>
        public static string GetFullMessage(this Exception exception)
        {
            return string.Join(Environment.NewLine, exception.GetAllExceptions()
                   .Where(e => !string.IsNullOrWhiteSpace(e.Message))
                   .Select(e => e.Message.Trim()));
        }

        /// <summary>
        /// Depth-first walk; an AggregateException is expanded through all its InnerExceptions
        /// rather than just InnerException.
        /// </summary>
        public static IEnumerable<Exception> GetAllExceptions(this Exception exception)
        {
            yield return exception;

            if (exception is AggregateException aggrEx)
            {
                foreach (Exception innerAggrEx in aggrEx.InnerExceptions.SelectMany(e => GetAllExceptions(e)))
                {
                    yield return innerAggrEx;
                }
            }
            else if (exception.InnerException != null)
            {
                foreach (Exception innerEx in GetAllExceptions(exception.InnerException))
                {
                    yield return innerEx;
                }
            }
        }

        public static TResult Deserialize<TResult>(Stream responseStream)
        {
            // Disposing the reader also closes responseStream, so callers cannot reuse it
            // afterwards.
            using (StreamReader sr = new StreamReader(responseStream))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                // Unknown JSON members are skipped, and JSON nulls leave the target members at
                // their defaults.
                JsonSerializer serializer = new JsonSerializer
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };
                return serializer.Deserialize<TResult>(reader);
            }
        }
    }
}
