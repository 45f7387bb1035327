/*
 * Reply body carrying a PDF as a byte array plus the shared status fields.
 */
namespace Miromex.MWF.Business.Entities
{
    public class ElectronicFormDataResponse : ResponseBase
    {
        public byte[] PdfStream { get; set; }
    }
}
