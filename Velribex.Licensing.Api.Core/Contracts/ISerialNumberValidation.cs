/*
 * Defines the serial number, customer, server and product fields shared by serial number requests;
 * it has no Edition, so implementers declare that themselves.
 */
namespace Velribex.Licensing.Api.Core.Contracts
{
    public interface ISerialNumberValidation
    {
        string SerialNo { get; set; }

        string EmailAddress { get; set; }

        string Name { get; set; }

        string Company { get; set; }

        string ServerName { get; set; }

        string DabaseName { get; set; }

        string ProductName { get; set; }

        string ProductVersion { get; set; }
    }
}
