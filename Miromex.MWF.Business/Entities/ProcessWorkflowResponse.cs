/*
 * Reply body with one IsProcessed flag plus the shared status and message.
 */
namespace Miromex.MWF.Business.Entities
{
    public class ProcessWorkflowResponse : ResponseBase
    {
        /// <summary>
        /// The IsProcessed.
        /// </summary>
        public bool IsProcessed { get; set; }
    }
}
