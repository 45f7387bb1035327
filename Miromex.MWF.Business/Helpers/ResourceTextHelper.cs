/*
 * Static two-level lookup of page texts: page name first, then key name, gives the text. Either
 * level missing gives an empty string.
 */
using Miromex.MWF.Business.Services;
using System.Collections.Generic;

namespace Miromex.MWF.Business.Helpers
{
    /// <summary>
    /// This Class holds Page Resource texts, keyed by page name and key name
    /// </summary>
    public class ResourceTextHelper
    {
        public static Dictionary<string, Dictionary<string, string>> ResourceData { get; set; }


        public static string GetResourceText(string pageName, string keyName)
        {
            // ResourceData must be assigned before the first call, because while it is null this
            // ContainsKey call throws NullReferenceException. A null pageName makes Dictionary
            // throw ArgumentNullException.
            if (ResourceData.ContainsKey(pageName))
            {
                if (ResourceData[pageName].ContainsKey(keyName))
                {
                    return ResourceData[pageName][keyName];
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
