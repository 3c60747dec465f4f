-- Stand-in schema of the ERP's system catalog UFSystem (SQL Server): the tables and columns the project and the login stand-in use (cPassword held as plain text).
CREATE TABLE dbo.UA_User (
    cUser_Id nvarchar(20) NOT NULL PRIMARY KEY,
    cUser_Name nvarchar(40) NULL,
    cPassword nvarchar(100) NULL,
    cDept nvarchar(40) NULL
)
GO
CREATE TABLE dbo.UA_Account (
    cAcc_Id nvarchar(3) NOT NULL PRIMARY KEY,
    cAcc_Name nvarchar(60) NULL,
    iYear smallint NULL,
    iMonth tinyint NULL,
    cUnitName nvarchar(100) NULL,
    cUnitAbbre nvarchar(100) NULL
)
GO
