-- External interfaces. Protocol 'VistALink' (end point + broker end point) or 'HL7' (end point,
-- FacilityId; no facility = one-way). Address types: 0 IPV4, 1 IPV6, 2 HostName.
CREATE TABLE VbecsInterface (
  InterfaceGuid CHAR(36) NOT NULL PRIMARY KEY,
  InterfaceName VARCHAR(50) NOT NULL,
  DisplayName VARCHAR(100) NOT NULL,
  Description VARCHAR(255) NULL,
  Protocol VARCHAR(10) NOT NULL,
  RequiredIndicator TINYINT(1) NOT NULL,
  ActiveIndicator TINYINT(1) NOT NULL,
  EndPointAddress VARCHAR(255) NULL,
  EndPointPort INT NULL,
  EndPointAddressType INT NULL,
  BrokerAddress VARCHAR(255) NULL,
  BrokerPort INT NULL,
  BrokerAddressType INT NULL,
  FacilityId VARCHAR(20) NULL,
  RowVersion BINARY(16) NOT NULL
);

-- Local VBECS services (InterfacingType 0 Internal, 1 External); AlertsEmail and the data
-- transmission controls are NULL where a service has none.
CREATE TABLE VbecsService (
  ServiceGuid CHAR(36) NOT NULL PRIMARY KEY,
  ServiceName VARCHAR(50) NOT NULL,
  DisplayName VARCHAR(100) NOT NULL,
  WindowsServiceName VARCHAR(100) NOT NULL,
  PortNumber INT NOT NULL,
  InterfacingType INT NOT NULL,
  AlertsEmail VARCHAR(255) NULL,
  AckTimeout INT NULL,
  RetransmitAttempts INT NULL
);

DELIMITER //
CREATE PROCEDURE spGetVbecsInterfaces()
BEGIN
  SELECT * FROM VbecsInterface ORDER BY DisplayName;
END //

CREATE PROCEDURE spGetVbecsServices()
BEGIN
  SELECT * FROM VbecsService ORDER BY DisplayName;
END //

-- An empty expected version skips the concurrency check.
CREATE PROCEDURE spUpdateVbecsInterface(IN id CHAR(36), IN active TINYINT(1), IN address VARCHAR(255), IN port INT, IN addresstype INT,
  IN brokeraddress VARCHAR(255), IN brokerport INT, IN brokeraddresstype INT, IN facility VARCHAR(20), IN expectedversion VARBINARY(16))
BEGIN
  UPDATE VbecsInterface SET ActiveIndicator = active, EndPointAddress = address, EndPointPort = port, EndPointAddressType = addresstype,
    BrokerAddress = brokeraddress, BrokerPort = brokerport, BrokerAddressType = brokeraddresstype, FacilityId = facility,
    RowVersion = UNHEX(REPLACE(UUID(),'-',''))
  WHERE InterfaceGuid = id AND (expectedversion IS NULL OR LENGTH(expectedversion) = 0 OR RowVersion = expectedversion);
END //

CREATE PROCEDURE spUpdateVbecsService(IN id CHAR(36), IN port INT, IN email VARCHAR(255), IN timeout INT, IN attempts INT)
BEGIN
  UPDATE VbecsService SET PortNumber = port, AlertsEmail = email, AckTimeout = timeout, RetransmitAttempts = attempts
  WHERE ServiceGuid = id;
END //
DELIMITER ;

INSERT INTO VbecsInterface VALUES
  ('1c0e5a10-0000-4000-8000-000000000001', 'VistALink', 'VistALink', 'VistA server the VBECS services talk to', 'VistALink', 1, 1,
   '127.0.0.1', 8000, 0, '127.0.0.1', 9200, 0, NULL, UNHEX(REPLACE(UUID(),'-',''))),
  ('1c0e5a10-0000-4000-8000-000000000002', 'CPRS', 'CPRS Orders', 'Blood bank orders from CPRS', 'HL7', 1, 1,
   '127.0.0.1', 21997, 0, NULL, NULL, NULL, '589', UNHEX(REPLACE(UUID(),'-',''))),
  ('1c0e5a10-0000-4000-8000-000000000003', 'PatientUpdate', 'Patient Update', 'Patient updates from VistA (one-way)', 'HL7', 1, 1,
   '127.0.0.1', 21998, 0, NULL, NULL, NULL, NULL, UNHEX(REPLACE(UUID(),'-',''))),
  ('1c0e5a10-0000-4000-8000-000000000004', 'AI', 'Automated Instrument', 'Results from an automated blood bank instrument', 'HL7', 0, 0,
   'localhost', 21999, 2, NULL, NULL, NULL, 'AUTOINST', UNHEX(REPLACE(UUID(),'-','')));

-- VbecsConfigurationService is hosted in IIS, not installed as a Windows service.
INSERT INTO VbecsService VALUES
  ('5e7c1ce0-0000-4000-8000-000000000001', 'VistALinkServer', 'VBECS VistALink Server', 'VistALinkServer', 8001, 0, NULL, NULL, NULL),
  ('5e7c1ce0-0000-4000-8000-000000000002', 'Hl7Server', 'VBECS HL7 Server', 'Hl7Server', 29995, 1, 'alerts.admin@vbecs.test', 15, 20),
  ('5e7c1ce0-0000-4000-8000-000000000003', 'VbecsConfigurationService', 'VBECS Configuration Service', 'VbecsConfigurationService', 8011, 0, NULL, NULL, NULL);
