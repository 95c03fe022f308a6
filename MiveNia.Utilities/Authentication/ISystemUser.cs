namespace MiveNia.Utilities.Authentication
{
    using MiveNia.Utilities.Authentication;

    /// <summary>
    /// Provides the structure of the base MiveNia.Kernel.Security.SystemUser.
    /// </summary>
    public interface ISystemUser
    {
        /// <summary>
        /// Returns a value that indicates whether this object is already present in
        /// the database or not.
        /// </summary>
        bool IsNew { set; get; }
        /// <summary>
        /// Validates a password against the current SystemUser object's password.
        /// It returns a value of true or false to indicates whether the if the supplied
        /// password is the same as the SystemUser's password or not.
        /// </summary>
        /// <param name="password">The supplied password string.</param>
        /// <returns></returns>
        bool ValidatePassword(string password);
        /// <summary>
        /// Gets or sets a value that indicates whether or not a user
        /// is active or not.
        /// </summary>
        bool Is_Inactive { get; set; }
    }
}
