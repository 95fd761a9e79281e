/*
 * Defines string constants shared by the licensing clients. One is the value sent in the
 * ClientAccess header. The others are action names that the REST services post to. The REST
 * SerialNumberService and SessionService read these action names, while LicencesService posts the
 * same strings as literals.
 */
namespace SytaVel.Shared
{
    internal class SharedConstants
    {
        /// <summary>
        /// Sent as the ClientAccess header on every REST request built by
        /// VelribexServiceClientBase.
        /// </summary>
        internal const string ClientAccess = "Velribex";

        internal class SerialServiceActions
        {
            internal const string RequestFreeSerial = "RequestFreeSerial";
            internal const string Claim = "Claim";
            internal const string Validate = "Validate";
        }

        internal class LicenceServiceActions
        {
            internal const string Claim = "Claim";
            internal const string Validate = "Validate";
            internal const string DeRegister = "DeRegister";
        }

        internal class SessionServiceActions
        {
            internal const string Create = "Create";
        }
    }


}
