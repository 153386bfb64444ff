-- VBECS divisions (RecordStatusCode 'A' active, 'I' inactive).
CREATE TABLE VamcDivision (
  DivisionGuid CHAR(36) NOT NULL PRIMARY KEY,
  DivisionCode CHAR(5) NOT NULL UNIQUE,
  DivisionName VARCHAR(35) NOT NULL,
  RecordStatusCode CHAR(1) NOT NULL,
  LockInactivityTimeoutMin INT NULL,
  FacilityGuid CHAR(36) NULL,
  LabelPrinterEndPointId INT NULL,
  PrinterName VARCHAR(50) NULL,
  AccessionAreaId INT NULL,
  DaylightSavingsTypeId INT NULL,
  TimeZoneId CHAR(1) NULL,
  ServiceTypeIndicator TINYINT(1) NOT NULL,
  LabelPrinterUseIndicator TINYINT(1) NOT NULL,
  LocalSupplierGuid CHAR(36) NULL,
  RowVersion BINARY(16) NOT NULL
);

-- VistA divisions (institutions) mapped to a VBECS division; DivisionCode NULL = not mapped.
CREATE TABLE AssociatedInstitution (
  AssociatedInstitutionGuid CHAR(36) NOT NULL PRIMARY KEY,
  InstitutionDivisionCode VARCHAR(7) NOT NULL,
  DivisionCode CHAR(5) NULL REFERENCES VamcDivision (DivisionCode),
  RecordStatusCode CHAR(1) NOT NULL,
  RowVersion BINARY(16) NOT NULL
);

DELIMITER //
CREATE PROCEDURE spGetVbecsDivisions(IN activeonly TINYINT(1))
BEGIN
  SELECT * FROM VamcDivision WHERE activeonly = 0 OR RecordStatusCode = 'A' ORDER BY DivisionCode;
END //

CREATE PROCEDURE spGetVbecsDivisionByGUID(IN divisionguid CHAR(36))
BEGIN
  SELECT d.* FROM VamcDivision d WHERE d.DivisionGuid = divisionguid;
END //

CREATE PROCEDURE spGetVbecsAssociatedInstitution()
BEGIN
  SELECT ai.AssociatedInstitutionGuid, ai.InstitutionDivisionCode, ai.DivisionCode
  FROM AssociatedInstitution ai JOIN VamcDivision d ON d.DivisionCode = ai.DivisionCode
  WHERE ai.RecordStatusCode = 'A' ORDER BY ai.InstitutionDivisionCode;
END //

CREATE PROCEDURE spGetAssociatedInstitutionByDivision(IN divisioncode VARCHAR(5))
BEGIN
  SELECT ai.AssociatedInstitutionGuid, ai.InstitutionDivisionCode, ai.DivisionCode, ai.RecordStatusCode, ai.RowVersion
  FROM AssociatedInstitution ai WHERE ai.DivisionCode = divisioncode ORDER BY ai.InstitutionDivisionCode;
END //
DELIMITER ;

INSERT INTO VamcDivision VALUES
  ('5a3c1b0e-6f1d-4a8e-9c43-0d1e2f300589', '589', 'LAKEVIEW', 'A', 15, 'f0a1c2d3-0000-4000-8000-00000000f589', 1, 'BloodBankReports', 3, 2, 'C', 1, 1, NULL, UNHEX(REPLACE(UUID(),'-',''))),
  ('5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a5', '589A5', 'MAPLE GROVE', 'A', 10, 'f0a1c2d3-0000-4000-8000-00000000f589', NULL, NULL, 4, 3, 'C', 0, 0, NULL, UNHEX(REPLACE(UUID(),'-',''))),
  ('5a3c1b0e-6f1d-4a8e-9c43-0d1e2f3589a7', '589A7', 'CEDAR FALLS', 'I', 5, 'f0a1c2d3-0000-4000-8000-00000000f589', NULL, NULL, NULL, 1, 'C', 1, 0, NULL, UNHEX(REPLACE(UUID(),'-',''))),
  ('5a3c1b0e-6f1d-4a8e-9c43-0d1e2f300500', '500', 'EASTBROOK', 'A', 15, 'f0a1c2d3-0000-4000-8000-00000000f500', 2, 'EastbrookLab', 1, 2, 'E', 1, 1, NULL, UNHEX(REPLACE(UUID(),'-','')));

INSERT INTO AssociatedInstitution VALUES
  ('7b2e0c1d-0000-4000-8000-000000000001', '589GB', '589', 'A', UNHEX(REPLACE(UUID(),'-',''))),
  ('7b2e0c1d-0000-4000-8000-000000000002', '589GC', '589', 'I', UNHEX(REPLACE(UUID(),'-',''))),
  ('7b2e0c1d-0000-4000-8000-000000000003', '589A4', '589A5', 'A', UNHEX(REPLACE(UUID(),'-',''))),
  ('7b2e0c1d-0000-4000-8000-000000000004', '589GD', NULL, 'A', UNHEX(REPLACE(UUID(),'-','')));
