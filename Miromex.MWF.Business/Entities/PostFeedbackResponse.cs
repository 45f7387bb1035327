/*
 * Reply body with one IsSubmitted flag plus the shared status and message.
 */
namespace Miromex.MWF.Business.Entities
{
    public class PostFeedbackResponse : ResponseBase
    {
        /// <summary>
        /// The IsSubmitted.
        /// </summary>
        public bool IsSubmitted { get; set; }
    }
}
