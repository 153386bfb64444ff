using System.Collections.Generic;

namespace VBECS.Common2.Dto.VistALink
{
    /// <summary>
    /// A VistA user: DUZ, name ("LAST,FIRST"), initials and the codes of the divisions he may work in.
    /// </summary>
    public class VistaUserDto
    {
        public VistaUserDto(string duz, string name, string initials, IList<string> divisionCodes = null)
        {
            Duz = duz;
            Name = name;
            Initials = initials;
            DivisionCodes = divisionCodes ?? new List<string>();
        }

        public string Duz { get; protected set; }
        public string Name { get; protected set; }
        public string Initials { get; protected set; }
        public IList<string> DivisionCodes { get; protected set; }
    }
}
