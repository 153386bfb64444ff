namespace VBECS.Common2.Dto.VistALink
{
    /// <summary>
    /// A VistA blood bank accession area (combo item of 008's SelectAccessionAreaViewModel).
    /// </summary>
    public class AccessionAreaDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
