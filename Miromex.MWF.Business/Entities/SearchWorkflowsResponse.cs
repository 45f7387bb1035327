using System.Collections.Generic;

namespace Miromex.MWF.Business.Entities
{
   /// <summary>
    /// The search workflows response.
    /// </summary>
    public class SearchWorkflowsResponse : ResponseBase
    {
        /// <summary>
        /// The list starts empty so results can be iterated, but a JSON null for WorkFlows still
        /// replaces it with null.
        /// </summary>
        public SearchWorkflowsResponse()
        {
            WorkFlows = new List<WorkFlowBaseData>();
        }
        /// <summary>
        /// The WorkFlows.
        /// </summary>
        public List<WorkFlowBaseData> WorkFlows { get; set; }

    
    }
}
