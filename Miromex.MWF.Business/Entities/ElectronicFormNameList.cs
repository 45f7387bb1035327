/*
 * Wraps a single array of form name strings.
 */
namespace Miromex.MWF.Business.Entities
{
    public class ElectronicFormNameList
    {
        public string[] FormNamesField { get; set; }
    }
}
