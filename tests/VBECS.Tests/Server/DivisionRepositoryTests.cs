/*
 * Reads divisions through the legacy DivisionRepository against the seeded database: the full
 * list, one division by id, and the mapped divisions. Repository calls Db.Configure before each
 * new DivisionRepository. The asserts pin the seed: codes 500, 589, 589A5 and 589A7 in that order,
 * the DST flag by division type, every column of 589, and mapped look-ups that include inactive
 * rows by code but only active ones without a code.
 */
using System;
using System.Linq;
using VBECS.Common2.Message;
using VBECS.LegacyRepository;
using Xunit;

namespace VBECS.Tests.Server
{
    public class DivisionRepositoryTests
    {
        /// <summary>
        /// Division 589's id, the one Single loads in full below.
        /// </summary>
        private static readonly Guid Division589 = Guid.Parse("5a3c1b0e-6f1d-4a8e-9c43-0d1e2f300589");

        private static DivisionRepository Repository()
        {
            Db.Configure();
            return new DivisionRepository();
        }

        [Fact]
        public void FindVbecsDivisions_IncludesInactive()
        {
            var divisions = Repository().FindVbecsDivisions().ToList();

            // The order is asserted, so FindVbecsDivisions must return the divisions in this
            // order, the inactive 589A7 included.
            Assert.Equal(new[] { "500", "589", "589A5", "589A7" }, divisions.Select(x => x.DivisionCode));
            Assert.False(divisions.Single(x => x.DivisionCode == "589A7").IsActive);
            Assert.True(divisions.Single(x => x.DivisionCode == "589").IsActive);
        }

        [Fact]
        public void FindVbecsDivisions_ObservesDstOnlyForType2()
        {
            // Keyed by code; the comments give each division's seeded type, and only type 2
            // observes DST.
            var dst = Repository().FindVbecsDivisions().ToDictionary(x => x.DivisionCode, x => x.ObserverDst);

            Assert.True(dst["589"]);    // type 2
            Assert.False(dst["589A5"]); // type 3
            Assert.False(dst["589A7"]); // type 1
        }

        [Fact]
        public void Single_LoadsEveryColumn()
        {
            var d = Repository().Single(Division589);

            // TimeZoneId is a char, here 'C', unlike the string columns around it.
            Assert.Equal(("589", "LAKEVIEW", 15, "BloodBankReports", 'C'), (d.DivisionCode, d.DivisionName, d.LockInactivityTimeout, d.ReportPrinter, d.TimeZoneId));
            Assert.Equal(Guid.Parse("f0a1c2d3-0000-4000-8000-00000000f589"), d.NationalFacilityId);
            Assert.True(d.IsFullService && d.LabelPrinterUseIndicator);
            Assert.Equal((1, 3, Guid.Empty), (d.LabelPrinterEndPointId, d.AccessionAreaId, d.LocalSupplierId));
            // RowVersion loads as a 16-byte array.
            Assert.Equal(16, d.RowVersion.Length);
        }

        [Fact]
        public void UnknownId_NullOrNotFound()
        {
            var repository = Repository();

            // SingleOrDefault returns null for an unknown id, while Single throws
            // BusinessException of type NotFound, so a caller chooses between a null check and an
            // error.
            Assert.Null(repository.SingleOrDefault(Guid.NewGuid()));
            var e = Assert.Throws<BusinessException>(() => repository.Single(Guid.NewGuid()));
            Assert.Equal(BusinessExceptionEnum.NotFound, e.ExceptionType);
        }

        [Fact]
        public void FindMappedDivisions_ByCode_IncludesInactiveWithVersion()
        {
            var mapped = Repository().FindMappedDivisions("589").ToList();

            // By code, both mappings to 589 come back, the inactive 589GC included, each with a
            // row version.
            Assert.Equal(new[] { ("589GB", "589", true), ("589GC", "589", false) }, mapped.Select(x => (x.DivisionCode, x.MappedTo, x.IsActive)));
            Assert.All(mapped, x => Assert.NotNull(x.RowVersion));
        }

        [Fact]
        public void FindMappedDivisions_All_OnlyActiveMappedOnes()
        {
            var mapped = Repository().FindMappedDivisions().ToList();

            // Without a code only active mappings appear: 589GC drops out and 589A4, mapped to
            // 589A5, comes in.
            Assert.Equal(new[] { ("589A4", "589A5"), ("589GB", "589") }, mapped.Select(x => (x.DivisionCode, x.MappedTo)));
        }
    }
}
