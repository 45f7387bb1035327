/*
 * Holds a summary row for a workflow search result, plus the reply body for one workflow's
 * details. The public _CustomerName field keeps the full name, and CustomerName shortens it for
 * display.
 */
namespace Miromex.MWF.Business.Entities
{
    using System;

    /// <summary>
    /// The work flow base data.
    /// </summary>
    public class WorkFlowBaseData
    {
        public string _CustomerName;
        public string DocumentId { get; set; }
		public string CustomerName { get
            {
                // A name over 20 characters becomes its first 17 characters plus "...", 20
                // characters in all. For example, a 25-character name is cut after 17. A name of
                // exactly 20 characters, a shorter one, or null is returned unchanged.
                if (_CustomerName != null && _CustomerName.Length > 20)
                {
                    return _CustomerName.Substring(0, 17) + "...";
                }
                else
                {
                    return _CustomerName;
                }
            }
            set
            {
                _CustomerName= value;
            }
        }
        public string OrderNumber { get; set; }
        public DateTime? Date { get; set; }
        public string Workflow { get; set; }
		public string StringDate { get; set; }
    }

	public class WorkflowDetailsResponse : ResponseBase
	{
		public WorkFlowDetails WorkFlowDetails { get; set; }
	}	
}
