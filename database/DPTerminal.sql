-- DPTerminal: SQL Server schema of the attendance terminal, with the attendance type rows.
-- Column names are the ones the app reads and writes.

CREATE TABLE Department (
    DepartmentId INT IDENTITY(1,1) PRIMARY KEY,
    DepartmentCode NVARCHAR(50) NOT NULL,
    DepartmentName NVARCHAR(200) NOT NULL
);

CREATE TABLE Role (
    RoleId INT IDENTITY(1,1) PRIMARY KEY,
    RoleCode NVARCHAR(50) NOT NULL,
    RoleName NVARCHAR(200) NOT NULL
);

CREATE TABLE Employee (
    EmployeeId INT IDENTITY(1,1) PRIMARY KEY,
    ExternalId NVARCHAR(50) NULL,
    FirstName NVARCHAR(100) NOT NULL,
    LastName NVARCHAR(100) NOT NULL,
    DepartmentId INT NULL REFERENCES Department (DepartmentId),
    RoleId INT NULL REFERENCES Role (RoleId),
    FingerPrint VARBINARY(MAX) NULL,
    SmartCardId UNIQUEIDENTIFIER NULL,
    SmartCardAdminKey BINARY(24) NULL
);

CREATE TABLE Terminal (
    TerminalId INT IDENTITY(1,1) PRIMARY KEY,
    IPAddress NVARCHAR(15) NOT NULL,
    DateOfSync DATETIME NULL,
    Note NVARCHAR(1000) NULL,
    ModeOfOperation INT NOT NULL
);

CREATE TABLE AttendanceType (
    AttendanceTypeId INT IDENTITY(1,1) PRIMARY KEY,
    AttendanceTypeName NVARCHAR(100) NOT NULL,
    Absence BIT NOT NULL
);

CREATE TABLE Attendance (
    AttendanceId INT IDENTITY(1,1) PRIMARY KEY,
    AttendanceStart DATETIME NOT NULL,
    AttendanceEnd DATETIME NULL,
    BreakStart DATETIME NULL,
    BreakEnd DATETIME NULL,
    Note NVARCHAR(1000) NULL,
    EmployeeId INT NOT NULL REFERENCES Employee (EmployeeId),
    AttendanceTypeId INT NOT NULL REFERENCES AttendanceType (AttendanceTypeId),
    TerminalId INT NULL REFERENCES Terminal (TerminalId),
    Valid BIT NOT NULL
);

-- Type 1 is the work attendance that arrivals carry; the others are the absences.
SET IDENTITY_INSERT AttendanceType ON;
INSERT INTO AttendanceType (AttendanceTypeId, AttendanceTypeName, Absence) VALUES
    (1, N'Práce', 0),
    (2, N'Dovolená', 1),
    (3, N'Nemoc', 1),
    (4, N'Lékař', 1);
SET IDENTITY_INSERT AttendanceType OFF;
