/*
 * Holds a facility's identity and registration data behind protected setters, so only this class
 * or derived classes can change it after construction; the constructor fills only the identifier,
 * name and registration number.
 */
using System;
using VBECS.Common2.Dto.Divisions;

namespace VBECS.Domain.Entities.Divisions
{
    public class NationalFacility : IEntity<Guid>
    {
        public NationalFacility(Guid id, string name, string fdaRegNumber)
        {
            Id = id;
            Name = name;
            FdaRegNumber = fdaRegNumber;
        }
         public Guid Id { get; protected set; }
        public string Name { get; protected set; }
        public string FdaRegNumber { get; protected set; }
        /// <summary>
        /// Not set by the constructor, so this stays null and the flags below stay false until a
        /// derived class assigns them.
        /// </summary>
        public Address FacilityAddress { get; protected set; }
        public string IccbbaRegNo { get; protected set; }
        public bool CollectionFacility { get; protected set; }
        public bool TestingFacility { get; protected set; }
        public bool ActiveFacility { get; protected set; }

    }
}
