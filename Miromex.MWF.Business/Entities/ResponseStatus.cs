/*
 * Status value enumeration; only Error, with value zero, is defined.
 */
namespace Miromex.MWF.Business.Entities
{
    public enum ResponseStatus
    {
        Error = 0
    }
}
