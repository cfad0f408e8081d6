/*
 * The OAuth 2.0 client credentials that the HTTP pipeline exchanges for a bearer token by the
 * client-credentials grant.
 */
namespace Dalnonix.Cms.Preview1
{
    /// <summary>
    /// Represents OAuth 2.0 client credentials.
    /// </summary>
    public sealed class OauthOptions
    {
        /// <summary>
        /// Gets or sets the OAuth 2.0 client id.
        /// </summary>
        public string? ClientId { get; set; }

        /// <summary>
        /// Gets or sets the OAuth 2.0 client secret.
        /// </summary>
        public string? ClientSecret { get; set; }
    }
}
