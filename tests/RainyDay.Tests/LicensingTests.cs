/*
 * Checks the licensing pieces without a licence server. Licence XML built here must be refused by
 * the activator, and serial numbers that fail verification are classed by kind. Every licence API
 * client call must end in NoServerResponseException. The encryption helpers must give back what
 * they encrypted and refuse a different key.
 */
using NorteNix.Portable.WebClient.Core.Exceptions;
using NorteNix.Portable.WebClient.Rest.Encryption;
using Velribex.Common.Activation.BrineRel;
using Velribex.Common.KeyValidator.BrineRel;
using Velribex.Licensing.Api.Client;
using Velribex.Licensing.Api.Core.Helpers;
using Velribex.Licensing.Api.Core.Requests;
using AppSoftware.LicenceEngine.KeyVerification;

namespace RainyDay.Tests;

public class LicensingTests
{
    /// <summary>
    /// Builds licence XML with the given expiry in the R (RFC 1123) format. The signature element
    /// is fixed text, which the first test expects the activator to refuse.
    /// </summary>
    private static string LicenceXml(DateTime expiry) => $"""
        <License>
          <Type>Standard</Type>
          <Expiration>{expiry:R}</Expiration>
          <Customer><Name>Jo Bloggs</Name><Company>Contoso</Company><Email>jo@example.test</Email></Customer>
          <LicenseAttributes><Attribute name="Edition">Enterprise</Attribute></LicenseAttributes>
          <Signature>c2lnbmVk</Signature>
        </License>
        """;

    [Fact]
    public void A_made_licence_is_refused_and_an_expired_one_reports_expiry()
    {
        // A licence valid for another year is still refused: InvalidLicence is the only reason,
        // and the edition reads as Invalid.
        var current = new BrineRelActivator(LicenceXml(DateTime.UtcNow.AddYears(1)));
        var (result, reasons) = current.ValidateLicence("SERIAL", "Jo Bloggs", "jo@example.test", "Contoso", "1.0", "db01", "RainyDay", "Enterprise", false);
        Assert.Equal(ValidationResult.InvalidLicence, result);
        Assert.Equal(new[] { ValidationResult.InvalidLicence }, reasons);
        Assert.Equal(Edition.Invalid, current.GetEdition());

        // An expired licence gives the same overall InvalidLicence result but Expired as its one
        // reason, so the reason list is what tells the two cases apart.
        var expired = new BrineRelActivator(LicenceXml(DateTime.UtcNow.AddDays(-1)));
        (result, reasons) = expired.ValidateLicence("SERIAL", "Jo Bloggs", "jo@example.test", "Contoso", "1.0", "db01", "RainyDay", "Enterprise", false);
        Assert.Equal(ValidationResult.InvalidLicence, result);
        Assert.Equal(new[] { ValidationResult.Expired }, reasons);
    }

    /// <summary>
    /// The well-formed key is classed KeyPhoney, while text not in key form and null are both
    /// classed KeyInvalid.
    /// </summary>
    [Theory]
    [InlineData("1234-5678-9ABC-DEF0-1234-5678-9ABC", PkvKeyVerificationResult.KeyPhoney)]
    [InlineData("not a key", PkvKeyVerificationResult.KeyInvalid)]
    [InlineData(null, PkvKeyVerificationResult.KeyInvalid)]
    public void Serial_numbers_are_refused(string serial, PkvKeyVerificationResult expected)
    {
        Assert.Equal(expected, new BrineRelKeyValidator().Validate(serial));
    }

    [Fact]
    public async Task Every_licence_server_call_ends_in_no_server_response()
    {
        // Each call below, for both serial numbers and licences, is expected to end in the same
        // exception.
        using var client = new LicenceApiClient(false);
        var claim = new SerialNoClaim { SerialNo = "SERIAL", Name = "Jo", EmailAddress = "jo@example.test", ProductName = "RainyDay Backup" };
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.SerialNumbers.ClaimAsync(claim));
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.SerialNumbers.RequestFreeSerialAsync(claim));
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.SerialNumbers.ValidateAsync(new SerialNoValidation()));
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.Licences.ClaimAsync(new LicenceClaim()));
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.Licences.ValidateAsync(new LicenceValidation()));
        await Assert.ThrowsAsync<NoServerResponseException>(() => client.Licences.DeRegisterAsync(new LicenceDeRegistration()));
    }

    [Fact]
    public void Requests_licences_and_tokens_round_trip_through_the_aes_helpers()
    {
        var claim = new SerialNoClaim { SerialNo = "SERIAL", Name = "Jo" };
        // The payload must hide the serial and give the claim back with the same key and IV.
        var request = new SecureRequest("session-key", claim, "IV_PLACEHOLDER16");
        Assert.DoesNotContain("SERIAL", request.Payload.Data);
        Assert.Equal("Jo", request.Payload.Extract<SerialNoClaim>("session-key", "IV_PLACEHOLDER16").Name);

        var licence = LicenceXml(DateTime.UtcNow);
        // Compared after Trim, so only surrounding whitespace may differ after the round trip.
        Assert.Equal(licence.Trim(), LicenceStringHelper.DecryptLicence(LicenceStringHelper.EncryptLicence(licence, "SERIAL"), "SERIAL").Trim());
        Assert.Throws<Exception>(() => LicenceStringHelper.DecryptLicence(LicenceStringHelper.EncryptLicence(licence, "SERIAL"), "OTHER"));

        var before = DateTime.Now;
        // A token carries the time it was made. Reading it back must give a time from one second
        // before the call up to now.
        Assert.InRange(TokenHelper.DecryptToken(TokenHelper.GenerateToken("SERIAL"), "SERIAL"), before.AddSeconds(-1), DateTime.Now);
        Assert.Equal("secret", EncryptionHelper.DecryptString(EncryptionHelper.EncryptString("secret", "pass"), "pass"));
    }
}
