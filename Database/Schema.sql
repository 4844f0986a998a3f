-- The iERP database: tables, stored procedures and seed rows. Plain T-SQL statements ended by ;
-- (batches split at GO), so that it runs on SQL Server and on the SQLite stand-in alike.
CREATE TABLE ProjectMenu (
    MenuCode numeric(6,0) NOT NULL PRIMARY KEY,
    MenuName nvarchar(100),
    MenuInformation ntext,
    MenuType char(1),
    menuLock bit DEFAULT 0
);
CREATE TABLE UserMaster (
    UserId bigint IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL,
    UserPassword nvarchar(50) NOT NULL,
    BusinessUnitId bigint,
    BranchId bigint,
    IsActive bit DEFAULT 1
);
CREATE TABLE UserAuditTrail (
    UserAuditTrailId bigint IDENTITY(1,1) PRIMARY KEY,
    UserId bigint,
    Description nvarchar(500),
    AuditDateTime datetime DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE UserLogMaster (
    UserLogMasterId bigint IDENTITY(1,1) PRIMARY KEY,
    UserId bigint,
    HostName nvarchar(100),
    LogAction nvarchar(10),
    LogDateTime datetime DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE EquipmentMaster (
    EquipmentMasterId bigint IDENTITY(1,1) PRIMARY KEY,
    BusinessUnitId bigint,
    BranchId bigint,
    EquipmentName nvarchar(100),
    EquipmentId nvarchar(15),
    EquipmentType nvarchar(100),
    Version nvarchar(20),
    EquipmnetLogRate int,
    ActiveChannel int,
    EquipmentStatus tinyint DEFAULT 0,
    DoorAccessType nvarchar(1),
    BiometricIPAddress nvarchar(15),
    BiometricBannerText nvarchar(100),
    DoorAccessUserNameDisplay bit DEFAULT 0,
    EquipmentAccessUserName nvarchar(400),
    EquipmentAccessUserCode nvarchar(200),
    Comments nvarchar(255),
    UserId bigint
);
CREATE TABLE EquipmentMasterWrite (
    EquipmentMasterWriteId bigint IDENTITY(1,1) PRIMARY KEY,
    BusinessUnitId bigint,
    BranchId bigint,
    EquipmentMasterId bigint,
    EquipmentMasterParameterNo tinyint,
    UserId bigint,
    SettingParameterType nvarchar(1000),
    SettingParameterLabel nvarchar(1000),
    SettingParameterValue nvarchar(1000),
    Status nvarchar(10),
    Comments nvarchar(255)
);
CREATE TABLE EquipmentType (
    EquipmentTypeId bigint IDENTITY(1,1) PRIMARY KEY,
    EquipmentTypeCode nvarchar(50),
    EquipmentType nvarchar(100)
);
CREATE TABLE EquipmentLog (
    EquipmentLogId bigint IDENTITY(1,1) PRIMARY KEY,
    EquipmentMasterId bigint,
    Channel int,
    LogDateTime datetime,
    Temperature float
);
CREATE TABLE EquipmentMKT (
    EquipmentMKTId bigint IDENTITY(1,1) PRIMARY KEY,
    EquipmentMasterId bigint,
    Channel int,
    FromDateTime datetime,
    ToDateTime datetime,
    MKT float,
    GeneratedOn datetime DEFAULT CURRENT_TIMESTAMP
);
INSERT INTO UserMaster (UserName, UserPassword, BusinessUnitId, BranchId) VALUES ('admin', 'admin', 1, 1);
INSERT INTO ProjectMenu (MenuCode, MenuName, MenuInformation, MenuType, menuLock) VALUES
    (1, 'Company Information', 'Help/CompanyInformation_help.htm', 'E', 0),
    (2, 'Communication Group', 'Help/Comm. Group_help.htm', 'E', 0),
    (3, 'Department', 'Help/Department_Help.htm', 'E', 0),
    (4, 'User Group', 'Help/UserGroup_help.htm', 'E', 0),
    (5, 'Equipment Group', 'Help/EquipmentGroup_help.htm', 'E', 0),
    (6, 'Instrument Configuration', 'Help/InstrumentConfig_help.htm', 'E', 0),
    (18, 'Manual MKT', 'Help/ManualMKT_help.htm', 'E', 0),
    (48, 'Database Archive', 'Help/Archive_help.htm', 'E', 0);
INSERT INTO EquipmentType (EquipmentTypeCode, EquipmentType) VALUES
    ('TL4', 'Temperature Logger 4 Channel'),
    ('TL8', 'Temperature Logger 8 Channel'),
    ('TL16', 'Temperature Logger 16 Channel');
GO
CREATE PROCEDURE UserMaster_Login @UserName nvarchar(50), @Password nvarchar(50) AS
SELECT UserId, BusinessUnitId, BranchId FROM UserMaster WHERE UserName = @UserName AND UserPassword = @Password AND IsActive = 1;
GO
CREATE PROCEDURE UserAuditTrail_Manage @UserId bigint, @Description nvarchar(500) AS
INSERT INTO UserAuditTrail (UserId, Description) VALUES (@UserId, @Description);
GO
CREATE PROCEDURE UserLogMaster_Manage @UserId bigint, @HostName nvarchar(100), @LogAction nvarchar(10) AS
INSERT INTO UserLogMaster (UserId, HostName, LogAction) VALUES (@UserId, @HostName, @LogAction);
GO
CREATE PROCEDURE EquipmentMaster_CheckActiveEquipment @BusinessUnitId bigint, @BranchId bigint = 0 AS
SELECT COUNT(*) AS ActiveEquipment FROM EquipmentMaster
WHERE BusinessUnitId = @BusinessUnitId AND (@BranchId = 0 OR BranchId = @BranchId) AND EquipmentStatus = 0;
GO
CREATE PROCEDURE EquipmentMaster_ListData @EquipmentMasterId bigint AS
SELECT * FROM EquipmentMaster WHERE EquipmentMasterId = @EquipmentMasterId;
GO
-- EquipmentStatus 0 active, 1 offline, 2 not active: the lists leave out the given status
CREATE PROCEDURE EquipmentMaster_Populate @EquipmentStatus tinyint = 2, @BranchId bigint = 0 AS
SELECT EquipmentMasterId, EquipmentName FROM EquipmentMaster
WHERE EquipmentStatus <> @EquipmentStatus AND (@BranchId = 0 OR BranchId = @BranchId) ORDER BY EquipmentName;
GO
-- Parameters named after the page's controls; returns the record key (0: not saved) and a message
CREATE PROCEDURE EquipmentMaster_Manage @hdnRecordKeyId bigint, @hdnBusinessUnitId bigint, @hdnBranchId bigint, @hdnUserId bigint,
    @txtEquipmentName nvarchar(100), @hdnEquipmentId nvarchar(15), @hdnEquipmentType nvarchar(100), @hdnEquipmentPLCVersion nvarchar(20),
    @cmbEquipmnetLogRate int, @cmbActiveChannel int, @hdnstatus tinyint, @cmbDoorAccessType nvarchar(1),
    @hdnBiometricIPAddress nvarchar(15), @txtBiometricBannerText nvarchar(100), @chkDoorAccessUserNameDisplay bit,
    @hdnAccessUserName nvarchar(400), @hdnAccessUserCode nvarchar(200), @hdnLoginComments nvarchar(255), @PageMode nvarchar(1) AS
INSERT INTO EquipmentMaster (BusinessUnitId, BranchId, EquipmentName, EquipmentId, EquipmentType, Version, EquipmnetLogRate,
    ActiveChannel, EquipmentStatus, DoorAccessType, BiometricIPAddress, BiometricBannerText, DoorAccessUserNameDisplay,
    EquipmentAccessUserName, EquipmentAccessUserCode, Comments, UserId)
SELECT @hdnBusinessUnitId, @hdnBranchId, @txtEquipmentName, @hdnEquipmentId, @hdnEquipmentType, @hdnEquipmentPLCVersion, @cmbEquipmnetLogRate,
    @cmbActiveChannel, @hdnstatus, @cmbDoorAccessType, @hdnBiometricIPAddress, @txtBiometricBannerText, @chkDoorAccessUserNameDisplay,
    @hdnAccessUserName, @hdnAccessUserCode, @hdnLoginComments, @hdnUserId
WHERE @PageMode = 'A';
UPDATE EquipmentMaster SET EquipmentName = @txtEquipmentName, EquipmentId = @hdnEquipmentId, EquipmentType = @hdnEquipmentType,
    Version = @hdnEquipmentPLCVersion, EquipmnetLogRate = @cmbEquipmnetLogRate, ActiveChannel = @cmbActiveChannel,
    EquipmentStatus = @hdnstatus, DoorAccessType = @cmbDoorAccessType, BiometricIPAddress = @hdnBiometricIPAddress,
    BiometricBannerText = @txtBiometricBannerText, DoorAccessUserNameDisplay = @chkDoorAccessUserNameDisplay,
    EquipmentAccessUserName = @hdnAccessUserName, EquipmentAccessUserCode = @hdnAccessUserCode, Comments = @hdnLoginComments, UserId = @hdnUserId
WHERE EquipmentMasterId = @hdnRecordKeyId AND @PageMode = 'E';
SELECT COALESCE(MAX(EquipmentMasterId), 0) AS RecordKey,
    CASE WHEN COUNT(*) = 0 THEN 'Equipment Not Saved' ELSE 'Equipment Saved Successfully' END AS Message
FROM EquipmentMaster
WHERE EquipmentMasterId = CASE WHEN @PageMode = 'A' THEN (SELECT MAX(EquipmentMasterId) FROM EquipmentMaster) ELSE @hdnRecordKeyId END;
GO
-- Requests to the equipment service: Status SP (sent), SD (answered), F (failed), P (pending user write)
CREATE PROCEDURE EquipmentMasterWrite_Manage @hdnBusinessUnitId bigint, @hdnBranchId bigint, @EquipmentMasterId bigint,
    @EquipmentMasterParameterNo tinyint, @UserId bigint, @SettingParameterType nvarchar(1000), @SettingParameterLabel nvarchar(1000),
    @SettingParameterValue nvarchar(1000), @Status nvarchar(10), @Comments nvarchar(255) AS
INSERT INTO EquipmentMasterWrite (BusinessUnitId, BranchId, EquipmentMasterId, EquipmentMasterParameterNo, UserId,
    SettingParameterType, SettingParameterLabel, SettingParameterValue, Status, Comments)
VALUES (@hdnBusinessUnitId, @hdnBranchId, @EquipmentMasterId, @EquipmentMasterParameterNo, @UserId,
    @SettingParameterType, @SettingParameterLabel, @SettingParameterValue, @Status, @Comments);
GO
-- @Status: a comma list such as SD,F
CREATE PROCEDURE EquipmentMasterWrite_ListData @BusinessUnitId bigint, @BranchId bigint = 0, @EquipmentMasterId nvarchar(500) = '',
    @UserId bigint = 0, @Status nvarchar(50) = '' AS
SELECT * FROM EquipmentMasterWrite
WHERE BusinessUnitId = @BusinessUnitId AND (@BranchId = 0 OR BranchId = @BranchId) AND (@UserId = 0 OR UserId = @UserId)
    AND (@Status = '' OR CHARINDEX(Status, @Status) > 0)
ORDER BY EquipmentMasterWriteId;
GO
CREATE PROCEDURE EquipmentType_ListData @EquipmentType nvarchar(100) = '', @EquipmentTypeCode nvarchar(50) = '' AS
SELECT EquipmentTypeCode, EquipmentType FROM EquipmentType
WHERE (@EquipmentType = '' OR EquipmentType = @EquipmentType) AND (@EquipmentTypeCode = '' OR EquipmentTypeCode = @EquipmentTypeCode);
GO
-- Mean kinetic temperature per channel of the readings in the range "from@to" (yyyy-MM-dd HH:mm:ss each)
CREATE PROCEDURE Equipment_ManualMKT_Update @hdnRecordKeyId bigint, @txtFromToDate nvarchar(50) AS
INSERT INTO EquipmentMKT (EquipmentMasterId, Channel, FromDateTime, ToDateTime, MKT)
SELECT EquipmentMasterId, Channel, SUBSTRING(@txtFromToDate, 1, 19), SUBSTRING(@txtFromToDate, 21, 19),
    10000 / -LOG(AVG(EXP(-10000 / (Temperature + 273.15)))) - 273.15
FROM EquipmentLog
WHERE EquipmentMasterId = @hdnRecordKeyId AND LogDateTime BETWEEN SUBSTRING(@txtFromToDate, 1, 19) AND SUBSTRING(@txtFromToDate, 21, 19)
GROUP BY EquipmentMasterId, Channel;
GO
