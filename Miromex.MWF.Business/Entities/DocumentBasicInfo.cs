namespace Miromex.MWF.Business.Entities
{
    /// <summary>
    /// The document fields.
    /// </summary>
    public class DocumentBasicInfo
    {
        private string _fullName;
        /// <summary>
        /// Name and Extension are still null here, and the getter ignores the stored value, so this
        /// line has no visible effect.
        /// </summary>
        public DocumentBasicInfo()
        {
            FullFileName = this.Name + "." + this.Extension;
        }
        /// <summary>
        /// The Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The Extension.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// The Full FileName.
        /// </summary>
        public string FullFileName
        {
            // Always built from Name and Extension: "report" and "pdf" give "report.pdf", and both
            // null give ".". Values assigned here are never returned.
            get { return Name + "." + Extension; }
            set { _fullName = value; }
        }
    }
}
