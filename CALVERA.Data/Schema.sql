CREATE TABLE AuditLogs (ID nvarchar(100) NOT NULL PRIMARY KEY, UserName nvarchar(100), LogDate datetime, LogMessage nvarchar(4000));
CREATE TABLE Users (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit);
CREATE TABLE Units (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit);
CREATE TABLE ExperimentTemplates (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit);
CREATE TABLE Beads (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit);
CREATE TABLE BeadGroups (ID nvarchar(100) NOT NULL PRIMARY KEY, Data ntext, Compressed bit);
CREATE TABLE Projects (ID nvarchar(100) NOT NULL PRIMARY KEY, Name nvarchar(255), CreatedBy nvarchar(255), CreationDate datetime,
    Comment ntext, Operator nvarchar(255), Conditions ntext, Responsible nvarchar(255), Institute nvarchar(255),
    LastSaveDate datetime, LastSaveBy nvarchar(255), LastPrintDate datetime, IsSigned bit, IsLocked bit,
    AccessState nvarchar(50), ProcessState nvarchar(50), PlateDirection nvarchar(50), PlateCount int,
    InstrumentType nvarchar(50), InstrumentSN nvarchar(50), Notes ntext, Owners ntext, Compressed bit, Data ntext);
