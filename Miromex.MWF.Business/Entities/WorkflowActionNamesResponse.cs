/*
 * Reply body listing action names and an ApLogic value, alongside the shared status and message.
 */
using System.Collections.Generic;

namespace Miromex.MWF.Business.Entities
{
    public class WorkflowActionNamesResponse : ResponseBase
    {
        /// <summary>
        /// The ActionNames.
        /// </summary>
        public List<string> ActionNames { get; set; }


        public string ApLogic { get; set; }
    }
}
