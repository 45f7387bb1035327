/*
 * Base for reply bodies: a status value and an error message that reads as an empty string when
 * unset or null.
 */
namespace Miromex.MWF.Business.Entities
{
    public class ResponseBase
    {
        private string _errorMessage;

        public ResponseStatus ResponseStatus { get; set; }

        public string ErrorMessage
        {
            get { return this._errorMessage ?? string.Empty; }
            set { _errorMessage = value; }
        }
    }
}
