-- Automated testing review (UC115): patients, specimens, ordered tests, blood units and the
-- pending results that instruments report for review.
CREATE TABLE Patient (
  PatientGuid CHAR(36) NOT NULL PRIMARY KEY,
  LastName VARCHAR(50) NOT NULL,
  FirstName VARCHAR(50) NULL,
  DisplayPatientId VARCHAR(20) NOT NULL,
  DateOfBirth DATE NULL,
  Sex CHAR(1) NULL,
  AboRh VARCHAR(10) NULL
);

CREATE TABLE PatientLocation (
  PatientGuid CHAR(36) NOT NULL,
  LocationName VARCHAR(50) NOT NULL,
  RoomBed VARCHAR(20) NULL,
  AdmitDateTime DATETIME NOT NULL
);

CREATE TABLE PatientSpecimen (
  PatientSpecimenGuid CHAR(36) NOT NULL PRIMARY KEY,
  PatientGuid CHAR(36) NOT NULL,
  SpecimenUid VARCHAR(15) NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL
);

CREATE TABLE OrderedTest (
  OrderedTestGuid CHAR(36) NOT NULL PRIMARY KEY,
  PatientSpecimenGuid CHAR(36) NOT NULL,
  OrderableTest VARCHAR(50) NOT NULL
);

CREATE TABLE BloodUnit (
  BloodUnitGuid CHAR(36) NOT NULL PRIMARY KEY,
  BloodUnitStatusGuid CHAR(36) NOT NULL,
  BloodUnitId VARCHAR(14) NOT NULL,
  ProductCode VARCHAR(8) NOT NULL,
  AboRh VARCHAR(10) NOT NULL,
  ExpirationDate DATETIME NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL
);

-- TestType: ABORH, ABS, DAT, AT, XM (specimen tests), BUABORH (blood unit ABO/Rh confirmation).
-- PendingTestStatusId: 1 awaiting review, 2 accepted, 3 rejected.
CREATE TABLE PendingTest (
  PendingTestGuid CHAR(36) NOT NULL PRIMARY KEY,
  TestType VARCHAR(8) NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL,
  PatientSpecimenGuid CHAR(36) NULL,
  OrderedTestGuid CHAR(36) NULL,
  OrderedComponentGuid CHAR(36) NULL,
  BloodUnitId VARCHAR(14) NULL,
  BloodUnitGuid CHAR(36) NULL,
  TestedDateTime DATETIME NOT NULL,
  PendingTestStatusId INT NOT NULL,
  ReviewComment VARCHAR(255) NULL,
  RowVersion BINARY(16) NOT NULL
);

-- ResultName: Interp (the interpretation of every test) and SC1..SC5 (antibody screen cells).
CREATE TABLE PendingTestResult (
  PendingTestGuid CHAR(36) NOT NULL,
  ResultName VARCHAR(10) NOT NULL,
  TestResultId VARCHAR(10) NOT NULL,
  TestResultText VARCHAR(50) NOT NULL,
  PRIMARY KEY (PendingTestGuid, ResultName)
);

CREATE TABLE OrderedUnit (
  OrderedUnitGuid CHAR(36) NOT NULL PRIMARY KEY,
  BloodUnitGuid CHAR(36) NOT NULL,
  PatientGuid CHAR(36) NOT NULL,
  OrderedComponentGuid CHAR(36) NULL,
  SelectedDate DATETIME NOT NULL,
  CrossmatchResultCode VARCHAR(10) NULL,
  RowVersion BINARY(16) NOT NULL
);

CREATE TABLE TestException (
  TestExceptionId INT AUTO_INCREMENT PRIMARY KEY,
  PendingTestGuid CHAR(36) NOT NULL,
  ExceptionType VARCHAR(100) NOT NULL,
  ExceptionComment VARCHAR(255) NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL,
  CreatedDateTime DATETIME NOT NULL
);

-- A test type listed here has workload defined in the division; accepting it records an event.
CREATE TABLE WorkloadProcess (
  DivisionCode VARCHAR(5) NOT NULL,
  TestType VARCHAR(8) NOT NULL,
  PRIMARY KEY (DivisionCode, TestType)
);

CREATE TABLE WorkloadEvent (
  WorkloadEventId INT AUTO_INCREMENT PRIMARY KEY,
  PendingTestGuid CHAR(36) NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL,
  TestType VARCHAR(8) NOT NULL,
  EventDateTime DATETIME NOT NULL
);

CREATE TABLE VbecsLock (
  LockedGuid CHAR(36) NOT NULL PRIMARY KEY,
  LockFunctionId INT NOT NULL,
  OwnerGuid CHAR(36) NOT NULL,
  LockDateTime DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE spGetPatient(IN patient CHAR(36))
BEGIN
  SELECT p.PatientGuid, p.LastName, p.FirstName, p.DisplayPatientId, p.DateOfBirth, p.Sex, p.AboRh
  FROM Patient p WHERE p.PatientGuid = patient;
END //

CREATE PROCEDURE spGetCurrentPatientLocation(IN patient CHAR(36))
BEGIN
  SELECT l.LocationName, l.RoomBed, l.AdmitDateTime FROM PatientLocation l
  WHERE l.PatientGuid = patient ORDER BY l.AdmitDateTime DESC LIMIT 1;
END //

CREATE PROCEDURE spGetPatientsWithPendingSpecimenTests(IN division VARCHAR(5), IN status INT)
BEGIN
  SELECT DISTINCT p.PatientGuid, p.LastName, p.FirstName, p.DisplayPatientId, p.DateOfBirth, p.Sex, p.AboRh,
         s.PatientSpecimenGuid, s.SpecimenUid
  FROM PendingTest t
  JOIN PatientSpecimen s ON s.PatientSpecimenGuid = t.PatientSpecimenGuid
  JOIN Patient p ON p.PatientGuid = s.PatientGuid
  WHERE s.DivisionCode = division AND t.PendingTestStatusId = status;
END //

-- One row per test and result; the unit columns are those of the unit assigned to the test.
CREATE PROCEDURE spGetPendingSpecimenTests(IN specimen CHAR(36), IN status INT)
BEGIN
  SELECT t.PendingTestGuid, t.TestType, t.TestedDateTime, t.ReviewComment, t.RowVersion, t.OrderedTestGuid,
         o.OrderableTest, t.OrderedComponentGuid, t.BloodUnitId, s.SpecimenUid, s.PatientGuid, p.AboRh AS PatientAboRh,
         r.ResultName, r.TestResultId, r.TestResultText,
         u.BloodUnitGuid, u.BloodUnitStatusGuid, u.BloodUnitId AS UnitBloodUnitId, u.ProductCode, u.AboRh AS UnitAboRh, u.ExpirationDate
  FROM PendingTest t
  JOIN PatientSpecimen s ON s.PatientSpecimenGuid = t.PatientSpecimenGuid
  JOIN Patient p ON p.PatientGuid = s.PatientGuid
  LEFT JOIN OrderedTest o ON o.OrderedTestGuid = t.OrderedTestGuid
  LEFT JOIN PendingTestResult r ON r.PendingTestGuid = t.PendingTestGuid
  LEFT JOIN BloodUnit u ON u.BloodUnitGuid = t.BloodUnitGuid
  WHERE t.PatientSpecimenGuid = specimen AND t.PendingTestStatusId = status;
END //

CREATE PROCEDURE spGetPendingBloodUnitTests(IN division VARCHAR(5), IN status INT)
BEGIN
  SELECT t.PendingTestGuid, t.TestType, t.TestedDateTime, t.ReviewComment, t.RowVersion, t.BloodUnitId,
         r.ResultName, r.TestResultId, r.TestResultText,
         u.BloodUnitGuid, u.BloodUnitStatusGuid, u.BloodUnitId AS UnitBloodUnitId, u.ProductCode, u.AboRh AS UnitAboRh, u.ExpirationDate
  FROM PendingTest t
  LEFT JOIN PendingTestResult r ON r.PendingTestGuid = t.PendingTestGuid
  LEFT JOIN BloodUnit u ON u.BloodUnitGuid = t.BloodUnitGuid
  WHERE t.PatientSpecimenGuid IS NULL AND t.DivisionCode = division AND t.PendingTestStatusId = status;
END //

CREATE PROCEDURE spGetBloodUnits(IN division VARCHAR(5), IN unitId VARCHAR(14))
BEGIN
  SELECT u.BloodUnitGuid, u.BloodUnitStatusGuid, u.BloodUnitId AS UnitBloodUnitId, u.ProductCode, u.AboRh AS UnitAboRh, u.ExpirationDate
  FROM BloodUnit u WHERE u.DivisionCode = division AND u.BloodUnitId = unitId ORDER BY u.ProductCode;
END //

CREATE PROCEDURE spGetOrderedUnit(IN unit CHAR(36), IN patient CHAR(36))
BEGIN
  SELECT o.OrderedUnitGuid, o.SelectedDate, o.RowVersion FROM OrderedUnit o
  WHERE o.BloodUnitGuid = unit AND o.PatientGuid = patient;
END //

CREATE PROCEDURE spSaveOrderedUnit(IN orderedUnit CHAR(36), IN unit CHAR(36), IN patient CHAR(36), IN component CHAR(36),
                                   IN selected DATETIME, IN resultCode VARCHAR(10), IN rowVer BINARY(16))
BEGIN
  IF rowVer IS NULL THEN
    INSERT INTO OrderedUnit VALUES (orderedUnit, unit, patient, component, selected, resultCode, UNHEX(REPLACE(UUID(),'-','')));
  ELSE
    UPDATE OrderedUnit o SET o.OrderedComponentGuid = component, o.CrossmatchResultCode = resultCode,
           o.RowVersion = UNHEX(REPLACE(UUID(),'-',''))
    WHERE o.OrderedUnitGuid = orderedUnit AND o.RowVersion = rowVer;
    IF ROW_COUNT() = 0 THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'RowVersion violation';
    END IF;
  END IF;
  SELECT 1 AS Saved;
END //

-- Accepts a test awaiting review: saves the comment, the unit and a changed interpretation,
-- records workload if the division defines it for the test type and returns whether it does.
CREATE PROCEDURE spAcceptPendingTest(IN test CHAR(36), IN comment VARCHAR(255), IN unit CHAR(36), IN interpId VARCHAR(10),
                                     IN interpText VARCHAR(50), IN division VARCHAR(5), IN rowVer BINARY(16))
BEGIN
  UPDATE PendingTest t SET t.PendingTestStatusId = 2, t.ReviewComment = comment, t.BloodUnitGuid = COALESCE(unit, t.BloodUnitGuid),
         t.RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE t.PendingTestGuid = test AND t.PendingTestStatusId = 1 AND t.RowVersion = rowVer;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'RowVersion violation';
  END IF;
  IF interpId IS NOT NULL THEN
    UPDATE PendingTestResult r SET r.TestResultId = interpId, r.TestResultText = interpText
    WHERE r.PendingTestGuid = test AND r.ResultName = 'Interp';
  END IF;
  INSERT INTO WorkloadEvent (PendingTestGuid, DivisionCode, TestType, EventDateTime)
  SELECT t.PendingTestGuid, division, t.TestType, NOW() FROM PendingTest t
  JOIN WorkloadProcess w ON w.TestType = t.TestType AND w.DivisionCode = division
  WHERE t.PendingTestGuid = test;
  SELECT ROW_COUNT() > 0 AS WorkloadDefined;
END //

CREATE PROCEDURE spRejectPendingTest(IN test CHAR(36), IN comment VARCHAR(255), IN rowVer BINARY(16))
BEGIN
  UPDATE PendingTest t SET t.PendingTestStatusId = 3, t.ReviewComment = comment, t.RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE t.PendingTestGuid = test AND t.PendingTestStatusId = 1 AND t.RowVersion = rowVer;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'RowVersion violation';
  END IF;
  SELECT 1 AS Rejected;
END //

CREATE PROCEDURE spInsertTestException(IN test CHAR(36), IN exceptionType VARCHAR(100), IN comment VARCHAR(255), IN division VARCHAR(5))
BEGIN
  INSERT INTO TestException (PendingTestGuid, ExceptionType, ExceptionComment, DivisionCode, CreatedDateTime)
  VALUES (test, exceptionType, comment, division, NOW());
  SELECT 1 AS Saved;
END //

-- Takes the lock unless another owner holds it; returns whether the owner holds it now.
CREATE PROCEDURE spSetLock(IN lockedId CHAR(36), IN lockFunction INT, IN owner CHAR(36))
BEGIN
  INSERT IGNORE INTO VbecsLock VALUES (lockedId, lockFunction, owner, NOW());
  SELECT l.OwnerGuid = owner AS Locked FROM VbecsLock l WHERE l.LockedGuid = lockedId;
END //

-- Releases one lock of the owner, or all of them when lockedId is null.
CREATE PROCEDURE spReleaseLock(IN lockedId CHAR(36), IN owner CHAR(36))
BEGIN
  DELETE FROM VbecsLock WHERE (lockedId IS NULL OR LockedGuid = lockedId) AND OwnerGuid = owner;
END //

DELIMITER ;

-- Seed rows (division 500).
SET @rv = UNHEX(REPLACE(UUID(),'-',''));

INSERT INTO Patient VALUES
 ('a1000000-0000-0000-0000-000000000001', 'DOE', 'JOHN', '123-45-6789', '1950-03-01', 'M', 'A Pos'),
 ('a1000000-0000-0000-0000-000000000002', 'SMITH', 'JANE', '987-65-4321', '1962-07-15', 'F', 'O Neg'),
 ('a1000000-0000-0000-0000-000000000003', 'REVIEW', 'PAT', '555-00-1111', '1970-01-01', 'F', NULL);

INSERT INTO PatientLocation VALUES
 ('a1000000-0000-0000-0000-000000000001', '3 WEST', '301-A', '2024-01-10 08:00:00');

INSERT INTO PatientSpecimen VALUES
 ('b1000000-0000-0000-0000-000000000001', 'a1000000-0000-0000-0000-000000000001', 'SP100001', '500'),
 ('b1000000-0000-0000-0000-000000000002', 'a1000000-0000-0000-0000-000000000002', 'SP100002', '500'),
 ('b1000000-0000-0000-0000-000000000003', 'a1000000-0000-0000-0000-000000000003', 'SP100003', '500');

INSERT INTO OrderedTest VALUES
 ('c1000000-0000-0000-0000-000000000001', 'b1000000-0000-0000-0000-000000000001', 'TAS'),
 ('c1000000-0000-0000-0000-000000000002', 'b1000000-0000-0000-0000-000000000002', 'TAS'),
 ('c1000000-0000-0000-0000-000000000003', 'b1000000-0000-0000-0000-000000000003', 'ABO/Rh');

INSERT INTO BloodUnit VALUES
 ('e1000000-0000-0000-0000-000000000001', 'f1000000-0000-0000-0000-000000000001', 'W000000000001', 'E0001', 'O Pos', '2099-12-31', '500'),
 ('e1000000-0000-0000-0000-000000000002', 'f1000000-0000-0000-0000-000000000002', 'W000000000001', 'E0002', 'O Pos', '2099-12-31', '500'),
 ('e1000000-0000-0000-0000-000000000003', 'f1000000-0000-0000-0000-000000000003', 'W000000000002', 'E0001', 'A Pos', '2000-01-01', '500'),
 ('e1000000-0000-0000-0000-000000000004', 'f1000000-0000-0000-0000-000000000004', 'W000000000004', 'E0001', 'B Pos', '2099-12-31', '500'),
 ('e1000000-0000-0000-0000-000000000005', 'f1000000-0000-0000-0000-000000000005', 'W000000000005', 'E0001', 'AB Pos', '2099-12-31', '500');

INSERT INTO PendingTest VALUES
 ('d1000000-0000-0000-0000-000000000001', 'ABORH', '500', 'b1000000-0000-0000-0000-000000000001', 'c1000000-0000-0000-0000-000000000001', NULL, NULL, NULL, '2024-01-10 09:00:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000002', 'ABS', '500', 'b1000000-0000-0000-0000-000000000001', 'c1000000-0000-0000-0000-000000000001', NULL, NULL, NULL, '2024-01-10 09:05:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000003', 'XM', '500', 'b1000000-0000-0000-0000-000000000001', 'c1000000-0000-0000-0000-000000000001', 'c2000000-0000-0000-0000-000000000001', 'W000000000001', NULL, '2024-01-10 09:10:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000004', 'ABORH', '500', 'b1000000-0000-0000-0000-000000000002', 'c1000000-0000-0000-0000-000000000002', NULL, NULL, NULL, '2024-01-11 10:00:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000005', 'XM', '500', 'b1000000-0000-0000-0000-000000000002', 'c1000000-0000-0000-0000-000000000002', 'c2000000-0000-0000-0000-000000000002', 'W000000000002', 'e1000000-0000-0000-0000-000000000003', '2024-01-11 10:05:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000006', 'ABORH', '500', 'b1000000-0000-0000-0000-000000000003', 'c1000000-0000-0000-0000-000000000003', NULL, NULL, NULL, '2024-01-12 11:00:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000007', 'DAT', '500', 'b1000000-0000-0000-0000-000000000003', 'c1000000-0000-0000-0000-000000000003', NULL, NULL, NULL, '2024-01-12 11:05:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000008', 'AT', '500', 'b1000000-0000-0000-0000-000000000003', 'c1000000-0000-0000-0000-000000000003', NULL, NULL, NULL, '2024-01-12 11:10:00', 1, NULL, @rv),
 ('d1000000-0000-0000-0000-000000000009', 'XM', '500', 'b1000000-0000-0000-0000-000000000003', 'c1000000-0000-0000-0000-000000000003', 'c2000000-0000-0000-0000-000000000003', 'W000000000004', NULL, '2024-01-12 11:15:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000001', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000001', 'e1000000-0000-0000-0000-000000000001', '2024-01-10 12:00:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000002', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000002', 'e1000000-0000-0000-0000-000000000003', '2024-01-10 12:05:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000003', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000003', NULL, '2024-01-10 12:10:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000004', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000004', 'e1000000-0000-0000-0000-000000000004', '2024-01-10 12:15:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000005', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000005', 'e1000000-0000-0000-0000-000000000005', '2024-01-10 12:20:00', 1, NULL, @rv),
 ('d2000000-0000-0000-0000-000000000006', 'BUABORH', '500', NULL, NULL, NULL, 'W000000000006', NULL, '2024-01-10 12:25:00', 1, NULL, @rv);

INSERT INTO PendingTestResult VALUES
 ('d1000000-0000-0000-0000-000000000001', 'Interp', 'A Pos', 'A Pos'),
 ('d1000000-0000-0000-0000-000000000002', 'Interp', 'N', 'Negative'),
 ('d1000000-0000-0000-0000-000000000002', 'SC1', '0', '0'),
 ('d1000000-0000-0000-0000-000000000002', 'SC2', '0', '0'),
 ('d1000000-0000-0000-0000-000000000003', 'Interp', 'C', 'Compatible, Safe to Transfuse'),
 ('d1000000-0000-0000-0000-000000000004', 'Interp', 'A Pos', 'A Pos'),
 ('d1000000-0000-0000-0000-000000000005', 'Interp', 'CD', 'Compatible, Don''t Transfuse'),
 ('d1000000-0000-0000-0000-000000000006', 'Interp', 'B Neg', 'B Neg'),
 ('d1000000-0000-0000-0000-000000000007', 'Interp', 'N', 'Negative'),
 ('d1000000-0000-0000-0000-000000000008', 'Interp', 'P', 'Positive'),
 ('d1000000-0000-0000-0000-000000000009', 'Interp', 'C', 'Compatible, Safe to Transfuse'),
 ('d2000000-0000-0000-0000-000000000001', 'Interp', 'O Pos', 'O Pos'),
 ('d2000000-0000-0000-0000-000000000002', 'Interp', 'A Neg', 'A Neg'),
 ('d2000000-0000-0000-0000-000000000003', 'Interp', 'B Pos', 'B Pos'),
 ('d2000000-0000-0000-0000-000000000004', 'Interp', 'B Pos', 'B Pos'),
 ('d2000000-0000-0000-0000-000000000005', 'Interp', 'AB Pos', 'AB Pos'),
 ('d2000000-0000-0000-0000-000000000006', 'Interp', 'O Neg', 'O Neg');

INSERT INTO WorkloadProcess VALUES ('500', 'ABORH'), ('500', 'ABS'), ('500', 'XM');
