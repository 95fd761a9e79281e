/*
 * Exception for an invalid or expired access token, with a fixed message.
 */
namespace Velribex.DevOps.Core.Exceptions
{
  public class InvalidPATException : Exception
  {
    public InvalidPATException() : base("Personal Access Token (PAT) is invalid or expired")
    {

    }
  }
}
