-- National facilities a VBECS division belongs to (VamcDivision.FacilityGuid).
CREATE TABLE Facility (
  FacilityGuid CHAR(36) NOT NULL PRIMARY KEY,
  FacilityName VARCHAR(60) NOT NULL,
  FdaRegistrationNumber VARCHAR(10) NULL,
  IccbbaRegistrationNumber VARCHAR(5) NULL,
  AddressLine VARCHAR(60) NULL,
  AddressCity VARCHAR(30) NULL,
  StateCode CHAR(2) NULL,
  AddressZipCode VARCHAR(10) NULL,
  PhoneNumber VARCHAR(20) NULL,
  FaxNumber VARCHAR(20) NULL,
  CollectionIndicator TINYINT(1) NOT NULL,
  TestingIndicator TINYINT(1) NOT NULL,
  RecordStatusCode CHAR(1) NOT NULL
);

CREATE TABLE TimeZone (
  TimeZoneId CHAR(1) NOT NULL PRIMARY KEY,
  TimeZoneName VARCHAR(30) NOT NULL
);

DELIMITER //
CREATE PROCEDURE spGetFacilities()
BEGIN
  SELECT * FROM Facility ORDER BY FacilityName;
END //

CREATE PROCEDURE spGetTimeZones()
BEGIN
  SELECT * FROM TimeZone ORDER BY TimeZoneName;
END //

-- A non-empty rowversion must match the division's; daylight saving type 2 observes, a division
-- that stops observing gets type 1, other types stay.
CREATE PROCEDURE spUpdateVbecsDivision(IN divisionguid CHAR(36), IN facilityguid CHAR(36), IN timezoneid CHAR(1),
  IN observedst TINYINT(1), IN recordstatuscode CHAR(1), IN rowversion VARBINARY(16))
BEGIN
  UPDATE VamcDivision d SET d.FacilityGuid = facilityguid, d.TimeZoneId = timezoneid,
    d.DaylightSavingsTypeId = CASE WHEN observedst = 1 THEN 2 WHEN d.DaylightSavingsTypeId = 2 THEN 1 ELSE d.DaylightSavingsTypeId END,
    d.RecordStatusCode = recordstatuscode, d.RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE d.DivisionGuid = divisionguid AND (rowversion IS NULL OR LENGTH(rowversion) = 0 OR d.RowVersion = rowversion);
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The division was not found or was changed by another user.';
  END IF;
END //

-- Maps the orders of a VistA division (institution) to a VBECS division, adding the institution if new.
CREATE PROCEDURE spMapAssociatedInstitution(IN institutiondivisioncode VARCHAR(7), IN divisioncode CHAR(5))
BEGIN
  UPDATE AssociatedInstitution ai SET ai.DivisionCode = divisioncode, ai.RecordStatusCode = 'A',
    ai.RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE ai.InstitutionDivisionCode = institutiondivisioncode;
  IF ROW_COUNT() = 0 THEN
    INSERT INTO AssociatedInstitution VALUES (UUID(), institutiondivisioncode, divisioncode, 'A', UNHEX(REPLACE(UUID(),'-','')));
  END IF;
END //
DELIMITER ;

INSERT INTO Facility VALUES
  ('f0a1c2d3-0000-4000-8000-00000000f589', 'LAKEVIEW BLOOD BANK', '1234567', '12345', '100 Lakeview Rd', 'Lakeview', 'MO', '00001', '555-010-0100', '555-010-0101', 1, 1, 'A'),
  ('f0a1c2d3-0000-4000-8000-00000000f500', 'EASTBROOK BLOOD BANK', '7654321', '54321', '12 Eastbrook Ave', 'Eastbrook', 'NY', '00002', '555-010-0200', NULL, 0, 1, 'A'),
  ('f0a1c2d3-0000-4000-8000-00000000f501', 'PINE HOLLOW DONOR CENTER', '1122334', NULL, '200 Main St', 'Pine Hollow', 'KS', '00003', NULL, NULL, 1, 0, 'A');

INSERT INTO TimeZone VALUES ('E', 'Eastern'), ('C', 'Central'), ('M', 'Mountain'), ('P', 'Pacific'), ('A', 'Alaska'), ('H', 'Hawaii');
