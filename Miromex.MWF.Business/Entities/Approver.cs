/*
 * Holds an approver's display name, user name and limit, all kept as text.
 */
namespace Miromex.MWF.Business.Entities
{
    public class Approver 
    {

        public string DisplayName { get; set; }


        public string Limit { get; set; }


        public string UserName { get; set; }

    }
}
