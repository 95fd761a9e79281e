/*
 * SMTP connection security choices; None is the first value and so the default.
 */
namespace Velribex.DevOps.Core.Enums
{
    public enum SmtpSecureMode
    {
        None,
        SSL,
        TLS,
        StartTLS
    }
}
