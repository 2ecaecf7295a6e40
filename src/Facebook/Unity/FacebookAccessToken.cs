namespace Facebook.Unity
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents an immutable access token for using Facebook services.
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Facebook.Unity.AccessToken"/> class.
        /// </summary>
        /// <param name='tokenString'>
        /// Token string backing the Facebook Login access token.
        /// </param>
        /// <param name='userId'>
        /// Facebook user ID corresponding to the Access Token.
        /// </param>
        /// <param name='expirationTime'>
        /// Expiration time for the token.
        /// </param>
        /// <param name='permissions'>
        /// Permissions which have been approved on the token.
        /// </param>
        public AccessToken(
            string tokenString, 
            string userId, 
            System.DateTime expirationTime,
            ICollection<string> permissions)
        {
            // An empty string also throws ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(tokenString))
            {
                throw new System.ArgumentNullException("tokenString");
            }

            if (string.IsNullOrEmpty(userId))
            {
                throw new System.ArgumentNullException("userId");
            }

            // DateTime.MinValue equals default(DateTime), so a date that was never set is
            // rejected.
            if (expirationTime == System.DateTime.MinValue)
            {
                throw new System.ArgumentException("Expiration time is unassigned");
            }

            // An empty collection is accepted. Only null is rejected.
            if (permissions == null)
            {
                throw new System.ArgumentNullException("permissions");
            }

            this.TokenString = tokenString;
            this.ExpirationTime = expirationTime;
            // Only the reference is kept, so later changes the caller makes to this collection
            // show through Permissions.
            this.Permissions = permissions;
            this.UserId = userId;
        }

        /// <summary>
        /// Gets the current access token.
        /// </summary>
        /// <value>
        /// The current access token.
        /// </value>
        public static AccessToken CurrentAccessToken
        {
            // Null until something in this assembly assigns it. The internal setters let only this
            // assembly replace any value.
            get; internal set;
        }

        /// <summary>
        /// Gets the string for this access token.
        /// </summary>
        /// <value>
        /// The token string.
        /// </value>
        public string TokenString
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the expiration time. The time at which this token expires.
        /// </summary>
        /// <value>
        /// The expiration time.
        /// </value>
        public System.DateTime ExpirationTime
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the permissions. Indicates which permissions have been granted.
        /// </summary>
        /// <value>
        /// The permissions.
        /// </value>
        public ICollection<string> Permissions
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the user ID. Indicates the ID associated with this token.
        /// </summary>
        /// <value>
        /// The user ID.
        /// </value>
        public string UserId
        {
            get; internal set;
        }
    }
}
