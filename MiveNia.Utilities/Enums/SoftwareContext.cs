namespace MiveNia.Utilities.Enums
{
    /// <summary>
    /// Software environment
    /// </summary>
    public enum SoftwareContext
    {
        /// <summary>
        /// Desktop software
        /// </summary>
        Desktop,
        /// <summary>
        /// Web software context
        /// </summary>
        Web,
        /// <summary>
        /// Mobile software before
        /// </summary>
        Mobile,
        /// <summary>
        /// Windows service
        /// </summary>
        Service,
    }
}
