/*
 * Holds the blood unit, ordered test, component and unit assignment types, and reads units and
 * assignments from the database through stored procedures. GetBloodUnits maps each returned row
 * with from_row. OrderedUnit loads the saved assignment for a unit and patient or, when none
 * exists, starts a new one with a fresh key and the current time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using renrelio.vbecs.Common;

namespace renrelio.vbecs.BOL
{
    public class BloodUnitModel
    {
        public Guid BloodUnitGuid { get; set; }
        /// <summary>Key of the unit's status row, the key under which the unit is locked.</summary>
        public Guid BloodUnitStatusGuid { get; set; }
        public string BloodUnitId { get; set; }
        public string ProductCode { get; set; }
        public string AboRh { get; set; }
        public DateTime ExpirationDate { get; set; }

        public BloodUnitModel Clone()
        {
            // A shallow copy is a full one here, as every property is a value type or an immutable
            // string.
            return (BloodUnitModel)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            // Compares all six properties at once through a value tuple. The hash uses only
            // BloodUnitGuid, which equal units always share.
            return obj is BloodUnitModel o &&
                   (BloodUnitGuid, BloodUnitStatusGuid, BloodUnitId, ProductCode, AboRh, ExpirationDate)
                   .Equals((o.BloodUnitGuid, o.BloodUnitStatusGuid, o.BloodUnitId, o.ProductCode, o.AboRh, o.ExpirationDate));
        }

        public override int GetHashCode()
        {
            return BloodUnitGuid.GetHashCode();
        }

        /// <summary>
        /// The division's inventory units with the unit id, one per product code.
        /// </summary>
        public static IList<BloodUnitModel> GetBloodUnits(string divisionCode, string bloodUnitId)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetBloodUnits",
                new[] { new SqlParameter("@division", divisionCode), new SqlParameter("@unitId", bloodUnitId) });
            // Rows whose BloodUnitGuid is DBNull map to null, so the list can hold null entries.
            // An empty result gives an empty list.
            return table.Rows.Cast<DataRow>().Select(from_row).ToList();
        }

        /// <summary>
        /// The unit of a row, or null when the row has none.
        /// </summary>
        internal static BloodUnitModel from_row(DataRow row)
        {
            if (row["BloodUnitGuid"] == DBNull.Value)
                return null;
            return new BloodUnitModel
            {
                BloodUnitGuid = StDbNullConvert.ToGuid(row["BloodUnitGuid"]),
                BloodUnitStatusGuid = StDbNullConvert.ToGuid(row["BloodUnitStatusGuid"]),
                BloodUnitId = StDbNullConvert.ToString(row["UnitBloodUnitId"]),
                ProductCode = StDbNullConvert.ToString(row["ProductCode"]),
                AboRh = StDbNullConvert.ToString(row["UnitAboRh"]),
                ExpirationDate = (DateTime)row["ExpirationDate"]
            };
        }
    }

    public class OrderedTest
    {
        public Guid OrderedTestGuid { get; internal set; }
        public string OrderableTest { get; internal set; }
    }

    public class OrderedComponent
    {
        public OrderedComponent(Guid orderedComponentGuid)
        {
            OrderedComponentGuid = orderedComponentGuid;
        }

        public Guid OrderedComponentGuid { get; }
    }

    /// <summary>
    /// The assignment of a unit to a patient: the saved one, or a new one selected now.
    /// </summary>
    public class OrderedUnit
    {
        public OrderedUnit(Guid bloodUnitGuid, Guid patientGuid)
        {
            var table = StoredProcedure.GetDataTable("dbo.spGetOrderedUnit",
                new[] { new SqlParameter("@unit", bloodUnitGuid), new SqlParameter("@patient", patientGuid) });
            // With no saved assignment, a new key and the current time are used, and RowVersion
            // stays null, which marks the assignment as unsaved.
            if (table.Rows.Count == 0)
            {
                OrderedUnitGuid = Guid.NewGuid();
                SelectedDate = DateTime.Now;
                return;
            }
            // Only the first row is read if the procedure returns more than one.
            OrderedUnitGuid = StDbNullConvert.ToGuid(table.Rows[0]["OrderedUnitGuid"]);
            SelectedDate = (DateTime)table.Rows[0]["SelectedDate"];
            RowVersion = StDbNullConvert.ToRowversion(table.Rows[0]["RowVersion"]);
        }

        public Guid OrderedUnitGuid { get; }
        public DateTime SelectedDate { get; }
        /// <summary>Null for an assignment not saved yet.</summary>
        public byte[] RowVersion { get; }
    }

    public class OrderedUnitModel
    {
        /// <summary>
        /// Plain holder of an assignment's key, selection time and row version, the same three
        /// values OrderedUnit exposes.
        /// </summary>
        public OrderedUnitModel(Guid orderedUnitGuid, DateTime selectedDate, byte[] rowVersion)
        {
            OrderedUnitGuid = orderedUnitGuid;
            SelectedDate = selectedDate;
            RowVersion = rowVersion;
        }

        public Guid OrderedUnitGuid { get; }
        public DateTime SelectedDate { get; }
        public byte[] RowVersion { get; }
    }
}
