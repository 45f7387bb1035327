/*
 * Feedback payload: documentId plus a nested model with the feedback text. The JSON names follow
 * the member names as written.
 */
namespace Miromex.MWF.Business.Entities
{
    public class PostFeedbackRequest
    {
        public string documentId
        {
            get; set;
        }
        public FeedbackModel PostFeedbackModel
        {
            get;set;
        }
    }
	public class  FeedbackModel
	{
		public string Feedback
		{
			get; set;
		}
	}
}
