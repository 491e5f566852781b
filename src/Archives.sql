CREATE TABLE Users (
    UserId int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50),
    LoginNo nvarchar(50),
    LoginPassword nvarchar(50)
);
CREATE TABLE Archives (
    ArchivesId int IDENTITY(1,1) PRIMARY KEY,
    ArchivesType nvarchar(50),
    ArchivesDept nvarchar(50),
    ArchivesDate datetime,
    ArchivesPerson nvarchar(50),
    ArchivesKey nvarchar(100),
    ArchivesProjectInfo nvarchar(200),
    ArchivesFileName nvarchar(200),
    CreateUserId int
);
CREATE TABLE Photos (
    PhotoId int IDENTITY(1,1) PRIMARY KEY,
    PhotoDept nvarchar(50),
    PhotoDate datetime,
    PhotoName nvarchar(50),
    PhotoKey nvarchar(100),
    PhotoProject nvarchar(200),
    PhotoFile nvarchar(200),
    CreateUserId int
);
CREATE TABLE WordArchives (
    ArchivesId int IDENTITY(1,1) PRIMARY KEY,
    ArchivesType nvarchar(50),
    ArchivesDept nvarchar(50),
    ArchivesDate datetime,
    ArchivesPerson nvarchar(50),
    ArchivesKey nvarchar(100),
    ArchivesProjectInfo nvarchar(200),
    ArchivesFileName nvarchar(200),
    CreateUserId int
);
