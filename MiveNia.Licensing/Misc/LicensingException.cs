/*
 * Exception for licensing failures that can carry an HTTP status code along with the message and
 * inner exception.
 */
using System;
using System.Net;

namespace MiveNia.Licensing.Misc
{
    public class LicensingException : Exception
    {
        #region Properties

        /// <summary>
        /// Stays at the enum default of 0 unless the three-argument constructor sets it.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        #endregion

        public LicensingException(string msg) : base(msg)
        { }

        public LicensingException(string msg, Exception ex) : base(msg, ex)
        { }

        public LicensingException(string msg, Exception ex, HttpStatusCode statusCode) : base(msg, ex)
        {
            this.StatusCode = statusCode;
        }
    }
}
