/*
 * Splits a multipart body at the boundary named in the content type, and gives an empty list when
 * the type is not multipart or has no boundary. Each part takes its filename, or else its name,
 * from the headers, its Content-Type or null, and the bytes between the blank line and the CRLF
 * before the next delimiter. Reading stops at the closing delimiter or at the first malformed
 * part, keeping the parts already read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RepositoryServer
{
    /// <summary>The parts of a multipart/form-data body, in their order.</summary>
    internal static class Multipart
    {
        public static List<Attachment> Parse(string contentType, byte[] body)
        {
            var parts = new List<Attachment>();
            var boundaryMatch = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (!contentType?.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) == true || !boundaryMatch.Success)
                return parts;

            var delimiter = Encoding.ASCII.GetBytes("--" + boundaryMatch.Groups[1].Value);
            var position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                var start = position + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    break; // closing delimiter
                var next = IndexOf(body, delimiter, start);
                if (next < 0)
                    break;
                var headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headersEnd < 0 || headersEnd > next)
                    break;
                var headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                var contentStart = headersEnd + 4;
                var contentEnd = next - 2; // the CRLF before the delimiter belongs to it
                parts.Add(new Attachment
                {
                    Name = Header(headers, "filename") ?? Header(headers, "name"),
                    ContentType = Regex.Match(headers, @"^Content-Type:\s*([^\r\n]+)", RegexOptions.IgnoreCase | RegexOptions.Multiline).Groups[1].Value.Trim() is var type && type.Length > 0 ? type : null,
                    Content = body.Skip(contentStart).Take(Math.Max(0, contentEnd - contentStart)).ToArray(),
                });
                position = next;
            }
            return parts;
        }

        private static string Header(string headers, string parameter)
        {
            var match = Regex.Match(headers, @"[;\s]" + parameter + "=(\"([^\"]*)\"|([^;\\r\\n]*))", RegexOptions.IgnoreCase);
            return match.Success ? (match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value.Trim()) : null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
