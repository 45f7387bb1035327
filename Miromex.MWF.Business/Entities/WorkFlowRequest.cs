/*
 * Request body naming a document by documentId, with in_RecStamp, purchaseAmt and costCenter
 * strings and a nested reason text.
 */
namespace Miromex.MWF.Business.Entities
{
    public class WorkFlowRequest
    {
        public string documentId { get; set; }
        public string in_RecStamp { get; set; }
        public string purchaseAmt { get; set; }
        public string costCenter { get; set; }
        public ReasonModel ReasonModel { get; set; }
    }
	public class ReasonModel
	{
		public string Reason { get; set; }
	}
}
