/*
 * An email attachment, held as a file name and its raw bytes.
 */
namespace Velribex.DevOps.Core.Models
{
    public class EmailAttachment
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
