/*
 * Builds relative request URLs from a base path, an optional encoded resource id, named segments,
 * an optional ':'-suffixed custom method and a query string. Callers create an instance and chain
 * WithSegment and WithQueryString calls, which change and return the same object. They then read
 * the result through ToString or the implicit string conversion. ToString assembles the path part,
 * lowercases it, and only then appends the query string, so query values keep their case while
 * keys are lowercased. Nothing is cached, so each conversion rebuilds the string from the current
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Encodings.Web;

namespace Dalnonix.Cms.Content
{
    /// <summary>
    /// Represents a request path that can contain a query string, which consists of query parameter key-value pairs.
    /// </summary>
    internal sealed class RequestPath
    {
        private readonly string _path;
        /// <summary>
        /// Rendered as the first segment after the path, URL-encoded, and only when its ToString is
        /// non-empty.
        /// </summary>
        private readonly object? _id;
        private readonly string? _customMethod;
        /// <summary>
        /// Segments are kept in call order and rendered in that order after the id.
        /// </summary>
        private readonly List<(string, object?)> _segments = new();
        /// <summary>
        /// Created lazily and stays null until a parameter is accepted, which lets ToString skip
        /// Combine entirely.
        /// </summary>
        private Dictionary<string, string>? _queryString;

        /// <summary>
        /// Initializes a new instance of <see cref="RequestPath" />.
        /// </summary>
        /// <param name="path">The path to be included in the request path.</param>
        /// <param name="id">The identifier of the resource.</param>
        /// <param name="customMethod">The custom method to append to indicate resource actions. Example: [resource]:[customMethod]</param>
        public RequestPath(string path, object? id = null, string? customMethod = null)
        {
            _path = path ?? throw new ArgumentNullException(nameof(path));
            _id = id;
            _customMethod = customMethod;
        }

        /// <summary>
        /// MemberNotNull tells the compiler that _queryString is non-null after this call, so
        /// callers can index it without null warnings.
        /// </summary>
        [MemberNotNull(nameof(_queryString))]
        private void EnsureQueryString()
        {
            // Keys compare ignoring case, so setting "Foo" and then "foo" updates one parameter
            // and the later value wins.
            _queryString ??= new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds a query parameter to the request path's query string.
        /// </summary>
        /// <remarks>
        /// This method is mutating the <see cref="RequestPath" />.
        /// </remarks>
        /// <param name="key">The name of the query parameter to add.</param>
        /// <param name="value">The value of the query parameter to add.</param>
        /// <param name="defaultValue">The default value of the query parameter as defined by the resource.</param>
        /// <returns>The same instance of the <see cref="RequestPath" />.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the provided name is <c>null</c>.</exception>
        public RequestPath WithQueryString(string key, string? value, string? defaultValue = "")
        {
            ArgumentNullException.ThrowIfNull(key);
            // Empty keys and null values are ignored, and so is a value equal to the default
            // ignoring case. With the default defaultValue of "", an empty value is dropped, and
            // "ASC" against a default of "asc" is dropped too.
            if (key.Length > 0 && value != null && !value.Equals(defaultValue, StringComparison.OrdinalIgnoreCase))
            {
                EnsureQueryString();
                _queryString[key] = value;
            }

            return this;
        }

        /// <summary>
        /// Adds a query parameter to the request path's query string.
        /// </summary>
        /// <remarks>
        /// This method is mutating the <see cref="RequestPath" />.
        /// </remarks>
        /// <typeparam name="T">The type of the value to add. As query strings can only contain text representation of the value the value will be passed through the <see cref="object.ToString" /> method. <see cref="string" /> are handles as is. For the other types if the object implements <see cref="System.Collections.IEnumerable" /> the values will be concatenated using a separator ','. Example: value1,value2,value3</typeparam>
        /// <param name="key">The name of the query parameter to add.</param>
        /// <param name="value">The value of the query parameter to add.</param>
        /// <param name="defaultValue">The default value of the query parameter as defined by the resource.</param>
        /// <returns>The same instance of the <see cref="RequestPath" />.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the provided name is <c>null</c>.</exception>
        public RequestPath WithQueryString<T>(string key, T value, T defaultValue = default)
        {
            ArgumentNullException.ThrowIfNull(key);
            if (key.Length > 0 && value != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                if (defaultValue == null || !defaultValue.Equals(value))
                {
                    EnsureQueryString();
                    // Strings are matched before IsEnumerable because string implements
                    // IEnumerable and would otherwise be split into characters.
                    if (value is string str)
                    {
                        _queryString[key] = str;
                    }
                    else if (IsEnumerable<T>(value, out var queryValues))
                    {
                        // An empty collection sets no parameter, although the dictionary already
                        // exists; Combine then appends nothing for it.
                        if (queryValues.Count > 0)
                        {
                            // A list of 1, null and 3 becomes "1,,3", because IsEnumerable maps
                            // null items to empty strings.
                            _queryString[key] = string.Join(',', queryValues);
                        }
                    }
                    else
                    {
                        _queryString[key] = value?.ToString() ?? "";
                    }
                }
            }

            return this;
        }

        /// <summary>Appends a segment value to the request path.</summary>
        /// <param name="name">The name of the segment to append.</param>
        /// <param name="id">The value of the segment to append.</param>
        /// <returns>The same instance of the <see cref="RequestPath" />.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the provided name is <c>null</c>.</exception>
        public RequestPath WithSegment(string name, object? id = null)
        {
            ArgumentNullException.ThrowIfNull(name);
            // An empty name is ignored along with its id.
            if (name.Length > 0)
            {
                _segments.Add((name, id));
            }

            return this;
        }

        /// <summary>
        /// Returns the string representation of the request path. If there are query parameters they will be appended to the request path, separated by '?' character.
        /// </summary>
        /// <returns>The request path with the query string appended if present.</returns>
        public override string ToString()
        {
            // Trailing slashes are trimmed so joining with "/" does not double them: "/jobs/" with
            // id "a b" becomes "/jobs/a%20b".
            var path = _path.TrimEnd('/');
            var idAsStr = _id?.ToString();
            // A null id, or one whose ToString is empty, adds no segment.
            if (idAsStr is { Length: > 0 })
            {
                path += "/" + UrlEncoder.Default.Encode(idAsStr);
            }

            foreach (var (segmentName, segmentValue) in _segments)
            {
                // The segment name is stripped of slashes but not encoded, and its value is
                // encoded and skipped when empty, so WithSegment("/runs/", 5) adds "/runs/5".
                path += $"/{segmentName.Trim('/')}";

                var segmentValueAsStr = segmentValue?.ToString();
                if (segmentValueAsStr is { Length: > 0 })
                {
                    path += "/" + UrlEncoder.Default.Encode(segmentValueAsStr);
                }
            }

            if (!string.IsNullOrEmpty(_customMethod))
            {
                // The custom method is appended unencoded: path "/jobs", id "x" and method "Run"
                // render as "/jobs/x:run" after lowercasing.
                path += ":" + _customMethod;
            }

            // Lowercasing covers everything assembled so far, including the encoded id and segment
            // values, but not the query string appended afterwards.
            path = path.ToLowerInvariant();
            
            return _queryString == null ? path : Combine(path, _queryString);
        }

        private static string Combine(string path, IDictionary<string, string> queryString)
        {
            var sb = new System.Text.StringBuilder(path);
            var isFirst = true;
            foreach (var (key, value) in queryString)
            {
                // The first pair gets '?' and later ones get '&'. Keys are lowercased and encoded,
                // and pairs follow the dictionary's enumeration order.
                sb.Append(isFirst ? '?' : '&');
                sb.Append(UrlEncoder.Default.Encode(key.ToLowerInvariant()));
                sb.Append('=');
                
                // An empty value still writes "key=" with nothing after the equals sign.
                if (!string.IsNullOrEmpty(value))
                {
                    sb.Append(UrlEncoder.Default.Encode(value));               
                }

                isFirst = false;
            }

            return sb.ToString();
        }

        // Implicit cast to string as extra convenience
        public static implicit operator string(RequestPath requestPath)
        {
            // Lets a RequestPath be passed wherever a string is expected, such as to CreateRequest
            // in the job repository, which triggers a full ToString.
            return requestPath.ToString();
        }
        
        // internal for TESTING purposes
        internal static bool IsEnumerable<T>(object value, [NotNullWhen(true)] out List<string>? queryValues)
        {
            // Returns false and leaves queryValues null for non-enumerables. Otherwise each item
            // becomes its ToString, or an empty string when the item is null.
            if (value is not System.Collections.IEnumerable enumerable) // intentionally not IEnumerable<T> to avoid multi enumeration
            {
                queryValues = null;
                return false;
            }

            queryValues = new();
            foreach (var obj in enumerable)
            {
                queryValues.Add(obj?.ToString() ?? string.Empty);
            }

            return true;
        }
    }
}
