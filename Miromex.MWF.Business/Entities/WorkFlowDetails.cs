using System.Collections.Generic;

namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// One workflow as GetWorkflowDetails returns it: the invoice fields shown on the detail page,
    /// its documents, comment history, form names and the approvers above the caller's limit.
    /// </summary>
    public class WorkFlowDetails
    {
        public string DocumentId { get; set; }
        public string Invoice { get; set; }
        public string Vendor { get; set; }
        public string StringDate { get; set; }
        public decimal? PurchaseAmount { get; set; }
        public string CostCenter { get; set; }
        public string In_RecStamp { get; set; }
        public List<DocumentBasicInfo> Documents { get; set; }
        public DocumentTextAnnotation[] TextAnnotations { get; set; }
        public ElectronicFormNameList FormNameList { get; set; }
        public List<Approver> Approvers { get; set; }
    }
}
