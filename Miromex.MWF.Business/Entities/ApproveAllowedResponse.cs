/*
 * Reply body with one IsAllowed flag plus the shared status and message.
 */
namespace Miromex.MWF.Business.Entities
{
    public class ApproveAllowedResponse : ResponseBase
    {
        /// <summary>
        /// The IsAllowed.
        /// </summary>
        public bool IsAllowed { get; set; }
    }
}
