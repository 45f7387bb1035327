/*
 * Request body for acting on a workflow: the workflow details, a list of actions with an enabled
 * flag and a display colour, and an ApLogic value.
 */
using System;
using System.Collections.Generic;

namespace Miromex.MWF.Business.Entities
{
    public class TakeActionRequest
    {
        public TakeActionRequest()
        {
            this.WorkActionNames=new List<WorkActionNames>();
            WorkFlowDetails = new WorkFlowDetails();
			// Every new request starts non-null with logic2, so callers must overwrite ApLogic to
			// send any other value.
			ApLogic = "logic2";
        }

        public WorkFlowDetails WorkFlowDetails { get; set; }


        public List<WorkActionNames> WorkActionNames { get; set; }


        public string ApLogic { get; set; }
    }

	public class WorkActionNames
	{
		public string Action { get; set; }
		public bool IsEnabled { get; set; }
		public string DisplayColor { get; set; }
	}
}
