namespace MiveNia.Utilities.Authentication
{
    /// <summary>
    /// Provides the structure for the base MiveNia.Kernel.Security.SystemUserMemberShip
    /// </summary>
    public interface ISystemUserMembership
    {
        /// <summary>
        /// Returns a value that indicates whether this object
        /// is available already in thhe database or not.
        /// </summary>
        bool IsNew { get; set; }
        /// <summary>
        /// Gets or sets the name of the security group.
        /// </summary>
        string Security_Group { get; set; }
    }
}
