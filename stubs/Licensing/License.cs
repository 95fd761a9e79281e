// Stand-in for Portable.Licensing's License (not served by any registry): parses a licence XML
// document (Type, Expiration, Customer, LicenseAttributes) and validates it. Its signature check
// never passes, so no licence is ever valid with it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Portable.Licensing.Validation;

namespace Portable.Licensing
{
    public enum LicenseType
    {
        Trial = 1,
        Standard = 2
    }

    public class Customer
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
    }

    public class LicenseAttributes
    {
        private readonly Dictionary<string, string> _values;

        internal LicenseAttributes(Dictionary<string, string> values)
        {
            _values = values;
        }

        public string Get(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }
    }

    /// <summary>
    /// The library's License also exposes Id, Quantity, ProductFeatures and Signature; this class
    /// reads only Type, Expiration, Customer and the LicenseAttributes element.
    /// </summary>
    public class License
    {
        private readonly XElement _xml;

        private License(XElement xml)
        {
            _xml = xml;
        }

        public LicenseType Type => Enum.TryParse<LicenseType>((string)_xml.Element("Type"), true, out var type) ? type : LicenseType.Trial;

        public DateTime Expiration => DateTime.TryParse((string)_xml.Element("Expiration"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expiry) ? expiry : DateTime.MaxValue;

        public Customer Customer
        {
            get
            {
                var customer = _xml.Element("Customer");
                return new Customer
                {
                    Name = (string)customer?.Element("Name"),
                    Company = (string)customer?.Element("Company"),
                    Email = (string)customer?.Element("Email"),
                };
            }
        }

        public LicenseAttributes AdditionalAttributes => new LicenseAttributes(
            (_xml.Element("LicenseAttributes")?.Elements("Attribute") ?? Enumerable.Empty<XElement>())
                .GroupBy(a => (string)a.Attribute("name"))
                .ToDictionary(g => g.Key, g => g.First().Value));

        public static License Load(string xmlData)
        {
            return new License(XElement.Parse(xmlData));
        }

        public IStartValidationChain Validate()
        {
            return new ValidationChain(this);
        }
    }
}
