using System;

namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// Document text annotations.
    /// </summary>
    public class DocumentTextAnnotation
    {
        /// <summary>
        /// Annotation id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Annotation created date.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// The Creator.
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// The Text.
        /// </summary>
        public string Text { get; set; }
    }
}
