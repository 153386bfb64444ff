-- VBECS users. RecordStatusCode 'A' = defined (active); 'X' = undefined, kept so its Guid can be reused.
CREATE TABLE VbecsUser (
  VbecsUserGuid CHAR(36) NOT NULL PRIMARY KEY,
  UserNTLoginID VARCHAR(64) NOT NULL,
  UserName VARCHAR(100) NULL,
  UserInitials VARCHAR(5) NULL,
  UserEmail VARCHAR(100) NULL,
  UserDUZ VARCHAR(20) NULL,
  VistAUserName VARCHAR(100) NULL,
  RecordStatusCode CHAR(1) NOT NULL,
  RowVersion BINARY(16) NOT NULL
);

CREATE TABLE UserRole (
  UserRoleId INT NOT NULL PRIMARY KEY,
  UserRoleName VARCHAR(50) NOT NULL,
  SortOrder INT NOT NULL
);

CREATE TABLE VbecsUserDivisionRole (
  VbecsUserGuid CHAR(36) NOT NULL,
  DivisionCode VARCHAR(5) NOT NULL,
  UserRoleId INT NOT NULL,
  PRIMARY KEY (VbecsUserGuid, DivisionCode)
);

INSERT INTO UserRole VALUES (0, '-- None --', 0), (1, 'Technologist', 1), (2, 'Enhanced Technologist', 2),
  (3, 'Lead Technologist', 3), (4, 'Traditional Supervisor', 4), (5, 'Enhanced Supervisor', 5), (6, 'Administrator/Supervisor', 6);

-- DUZs of the VistA stand-in (stubs/VistA/vista.xml): 110 and 520 defined, 742 undefined, 333 never defined; 990 is no VistA user.
INSERT INTO VbecsUser VALUES
  ('6a1f0c4e-1b7d-4c1e-9b3a-000000000110', 'VBECS\\kellerd', 'Dana Keller', 'DK', 'Dana.Keller@vbecs.test', '110', 'KELLER,DANA', 'A', UNHEX(REPLACE(UUID(),'-',''))),
  ('6a1f0c4e-1b7d-4c1e-9b3a-000000000520', 'VBECS\\nguyenl', 'Lan Nguyen', 'LN', 'Lan.Nguyen@vbecs.test', '520', 'NGUYEN,LAN', 'A', UNHEX(REPLACE(UUID(),'-',''))),
  ('6a1f0c4e-1b7d-4c1e-9b3a-000000000742', 'VBECS\\ortizm', 'Marco Ortiz', 'MO', 'Marco.Ortiz@vbecs.test', '742', 'ORTIZ,MARCO', 'X', UNHEX(REPLACE(UUID(),'-',''))),
  ('6a1f0c4e-1b7d-4c1e-9b3a-000000000990', 'VBECS\\goneo', 'Old Gone', 'OG', 'Old.Gone@vbecs.test', '990', 'GONE,OLD', 'A', UNHEX(REPLACE(UUID(),'-','')));

INSERT INTO VbecsUserDivisionRole VALUES ('6a1f0c4e-1b7d-4c1e-9b3a-000000000110', '589', 6), ('6a1f0c4e-1b7d-4c1e-9b3a-000000000520', '500', 1);

DELIMITER //

CREATE PROCEDURE spGetUserRoles()
BEGIN
  SELECT UserRoleId, UserRoleName, SortOrder FROM UserRole ORDER BY SortOrder;
END //

-- Users matching the filters (NULL = any), defined ones first.
CREATE PROCEDURE spGetVbecsUsers(IN userguid CHAR(36), IN ntloginid VARCHAR(64))
BEGIN
  SELECT VbecsUserGuid, UserNTLoginID, UserName, UserInitials, UserEmail, UserDUZ, VistAUserName, RecordStatusCode, RowVersion
  FROM VbecsUser
  WHERE (userguid IS NULL OR VbecsUserGuid = userguid) AND (ntloginid IS NULL OR UserNTLoginID = ntloginid)
  ORDER BY RecordStatusCode = 'A' DESC;
END //

CREATE PROCEDURE spGetVbecsUserDivisionRoles(IN userguid CHAR(36))
BEGIN
  SELECT DivisionCode, UserRoleId FROM VbecsUserDivisionRole WHERE VbecsUserGuid = userguid;
END //

-- Creates the user, or defines again the undefined record with this Guid.
CREATE PROCEDURE spDefineVbecsUser(IN userguid CHAR(36), IN ntloginid VARCHAR(64), IN newname VARCHAR(100), IN initials VARCHAR(5),
  IN email VARCHAR(100), IN duz VARCHAR(20), IN vistaname VARCHAR(100))
BEGIN
  INSERT INTO VbecsUser VALUES (userguid, ntloginid, newname, initials, email, duz, vistaname, 'A', UNHEX(REPLACE(UUID(),'-','')))
  ON DUPLICATE KEY UPDATE UserNTLoginID = ntloginid, UserName = newname, UserInitials = initials, UserEmail = email,
    UserDUZ = duz, VistAUserName = vistaname, RecordStatusCode = 'A', RowVersion = UNHEX(REPLACE(UUID(),'-',''));
END //

-- NULL leaves a column as it is; divisioncodes (comma separated), when given, drops the roles of other divisions.
-- An empty expected version means no concurrency check.
CREATE PROCEDURE spUpdateVbecsUser(IN userguid CHAR(36), IN ntloginid VARCHAR(64), IN newname VARCHAR(100), IN initials VARCHAR(5),
  IN email VARCHAR(100), IN duz VARCHAR(20), IN vistaname VARCHAR(100), IN divisioncodes VARCHAR(1000), IN expectedversion VARBINARY(16))
BEGIN
  UPDATE VbecsUser SET UserNTLoginID = COALESCE(ntloginid, UserNTLoginID), UserName = COALESCE(newname, UserName),
    UserInitials = COALESCE(initials, UserInitials), UserEmail = COALESCE(email, UserEmail), UserDUZ = COALESCE(duz, UserDUZ),
    VistAUserName = COALESCE(vistaname, VistAUserName), RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE VbecsUserGuid = userguid AND (IFNULL(LENGTH(expectedversion), 0) = 0 OR RowVersion = expectedversion);
  IF divisioncodes IS NOT NULL THEN
    DELETE FROM VbecsUserDivisionRole WHERE VbecsUserGuid = userguid AND FIND_IN_SET(DivisionCode, divisioncodes) = 0;
  END IF;
END //

-- Removes all VBECS access: the record stays, undefined, without divisional roles.
CREATE PROCEDURE spUndefineVbecsUser(IN userguid CHAR(36), IN expectedversion VARBINARY(16))
BEGIN
  UPDATE VbecsUser SET RecordStatusCode = 'X', RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE VbecsUserGuid = userguid AND (IFNULL(LENGTH(expectedversion), 0) = 0 OR RowVersion = expectedversion);
  DELETE FROM VbecsUserDivisionRole WHERE VbecsUserGuid = userguid;
END //

-- Role 0 (None) removes the access to the division.
CREATE PROCEDURE spSetVbecsUserDivisionRole(IN userguid CHAR(36), IN division VARCHAR(5), IN roleid INT)
BEGIN
  IF roleid = 0 THEN
    DELETE FROM VbecsUserDivisionRole WHERE VbecsUserGuid = userguid AND DivisionCode = division;
  ELSE
    INSERT INTO VbecsUserDivisionRole VALUES (userguid, division, roleid) ON DUPLICATE KEY UPDATE UserRoleId = roleid;
  END IF;
END //

DELIMITER ;
