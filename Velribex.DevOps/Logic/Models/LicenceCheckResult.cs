/*
 * Holds two kinds of data: the outcome of a licence check with a readable summary, and a service
 * description read from JSON. Newtonsoft.Json attributes map that JSON's property names
 * ("@context", "@id", "@type") onto the C# properties. ServiceDetails lists Resource entries, and
 * its string indexer picks one by type. Context carries the document's vocabulary, comment and
 * label.
 */
using AppSoftware.LicenceEngine.KeyVerification;
using Velribex.Common.Activation.BrineRel;
using Velribex.DevOps.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velribex.DevOps.Logic.Models
{
    public class LicenceCheckResult
    {
        public ValidationResult Valid { get; set; }
        public LicenceDetails Details { get; set; }
        /// <summary>
        /// Starts as an empty list, so ToString can test it with Any without a null check.
        /// </summary>
        public List<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Builds a multi-line summary: a headline chosen by Valid and stamped with local time, a
        /// blank line and the result name. A Messages section follows only when there is at least
        /// one message, with each message followed by a line break.
        /// </summary>
        public override string ToString()
        {
            var output = string.Empty;
            if (Valid == ValidationResult.Valid)
            {
                output = $"Product is licenced and the licence is valid: {DateTime.Now}";
            }
            else
            {
                output = $"Product is not licenced or the licence is invalid: {DateTime.Now}";
            }

            output += $"{Environment.NewLine}{Environment.NewLine}";
            output += $"Validation Result: {Valid.ToString()}";

            if (Messages.Any())
            {
                output += Environment.NewLine;
                output += $"Messages:";

                foreach (var msg in Messages)
                {
                    output += msg;
                    output += Environment.NewLine;
                }
            }

            return output;
        }
    }

    public class ServiceDetails
    {
        [Newtonsoft.Json.JsonProperty("@context")]
        public Context Context { get; set; }

        [Newtonsoft.Json.JsonProperty("resources")]
        public List<Resource> Resources { get; set; }

        [Newtonsoft.Json.JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Returns the first resource whose Type equals the key ignoring case, or null when nothing
        /// matches or the list is null or empty; for example this["alpha"] finds a resource typed
        /// "Alpha".
        /// </summary>
        public Resource this[string resourceType]
        {
            get
            {
                if (Resources == null || Resources.Count == 0)
                {
                    return null;
                }

                return Resources.FirstOrDefault(x => x.Type.Equals(resourceType, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    public class Context
    {
        [Newtonsoft.Json.JsonProperty("@vocab")]
        public string Vocab { get; set; }

        [Newtonsoft.Json.JsonProperty("comment")]
        public string Comment { get; set; }
        [Newtonsoft.Json.JsonProperty("label")]
        public string Label { get; set; }
    }

    public class Resource
    {
        [Newtonsoft.Json.JsonProperty("@id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("@type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("comment")]
        public string Comment { get; set; }
        [Newtonsoft.Json.JsonProperty("label")]
        public string Label { get; set; }
    }
}
