/*
 * Extensions that give a Split overload taking one string separator, and a CloseAsync that closes
 * synchronously and returns an already finished task.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;

namespace Obsalin.Hanlder
{
    public static class CompatExtensions
    {
        public static string[] Split(this string text, string separator, StringSplitOptions options = StringSplitOptions.None)
        {
            return text.Split(new[] { separator }, options);
        }

        public static Task CloseAsync(this DbConnection connection)
        {
            connection.Close();
            return Task.CompletedTask;
        }
    }
}
