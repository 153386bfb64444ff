/*
 * Holds a VistA division's code and name; IDivisionsService.GetDivisionsForAdmin takes a list of
 * them to join with VBECS divisions.
 */
namespace VBECS.Common2.Dto.VistALink
{
    public class VistaDivisionDto
    {
        public VistaDivisionDto(string divisionCode, string divisionName)
        {
            DivisionCode = divisionCode;
            DivisionName = divisionName;
        }

        public string DivisionCode { get; protected set; }
        public string DivisionName { get; protected set; }
    }
}
