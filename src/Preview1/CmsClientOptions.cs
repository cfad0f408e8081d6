/*
 * Settings shared by the content service clients: the service address and the OAuth 2.0 client
 * credentials. They are filled by an object initializer, by the options delegate given to the
 * dependency injection registration, or by parsing a connection string of the form
 * "ServiceAddress=...;ClientId=...;ClientSecret=...".
 */
using System;

namespace Dalnonix.Cms.Preview1
{
    /// <summary>
    /// Represents the settings of a content service client.
    /// </summary>
    public sealed class CmsClientOptions
    {
        /// <summary>
        /// Gets or sets the address of the content service instance.
        /// </summary>
        public Uri? ServiceAddress { get; set; }

        /// <summary>
        /// Gets or sets the OAuth 2.0 client credentials. Without a client id no token is requested.
        /// </summary>
        public OauthOptions Oauth { get; set; } = new();

        /// <summary>
        /// Creates options from a connection string such as
        /// "ServiceAddress=https://example.com;ClientId=id;ClientSecret=secret". Keys ignore case.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <returns>The parsed options.</returns>
        /// <exception cref="ArgumentException">Thrown when the connection string has no ServiceAddress.</exception>
        public static CmsClientOptions ParseConnectionString(string connectionString)
        {
            ArgumentNullException.ThrowIfNull(connectionString);

            var options = new CmsClientOptions();
            foreach (var part in connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var pair = part.Split('=', 2, StringSplitOptions.TrimEntries);
                var value = pair.Length == 2 ? pair[1] : "";
                switch (pair[0].ToLowerInvariant())
                {
                    case "serviceaddress":
                        options.ServiceAddress = new Uri(value);
                        break;
                    case "clientid":
                        options.Oauth.ClientId = value;
                        break;
                    case "clientsecret":
                        options.Oauth.ClientSecret = value;
                        break;
                }
            }

            if (options.ServiceAddress == null)
            {
                throw new ArgumentException("The connection string has no ServiceAddress.", nameof(connectionString));
            }

            return options;
        }
    }
}
