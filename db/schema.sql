-- SQL Server tables that the laser-marking station reads and writes.
-- Run on the station's SQL Server; its address goes into Config\db.xml.

CREATE DATABASE [DB_Renritec_DK2.0_UWB];
GO
USE [DB_Renritec_DK2.0_UWB];
GO
CREATE TABLE RF (
    RF_Serial_No nvarchar(255),
    RF_Flag nvarchar(10),
    RF_Result nvarchar(10),
    RF_Production_Date nvarchar(50),
    RF_SW_Version_MCU nvarchar(50),
    RF_HW_Version nvarchar(50),
    Traceability_Code_SN nvarchar(50),
    RF_JIG_No nvarchar(50)
);
GO

CREATE DATABASE DB_Assy_Laser_welding;
GO
USE DB_Assy_Laser_welding;
GO
CREATE TABLE Laser_Welding (
    Laser_Welding_Label_Scan nvarchar(255),
    Laser_Welding_Result nvarchar(10),
    Laser_Welding_Spare1 nvarchar(50)
);
CREATE TABLE Model (
    Model_No nvarchar(50),
    EO_No nvarchar(50),
    ALC_Code nvarchar(50)
);
GO

CREATE DATABASE DB_Assy_Leak_test;
GO
USE DB_Assy_Leak_test;
GO
CREATE TABLE Leak_Test (
    Leak_Test_Label_Scan nvarchar(255),
    Leak_Test_Flag nvarchar(10),
    Leak_Test_Result nvarchar(10)
);
GO

CREATE DATABASE DB_Assy_Laser_Marking;
GO
USE DB_Assy_Laser_Marking;
GO
CREATE TABLE Laser_Marking (
    Maker nvarchar(50),
    Model nvarchar(50),
    Model_No nvarchar(50),
    Product_Type nvarchar(50),
    Lot_No nvarchar(50),
    Serial_No nvarchar(255),
    Laser_Date nvarchar(50),
    Laser_Operator nvarchar(50),
    Laser_SN nvarchar(50),
    SW_Version nvarchar(50),
    HW_Version nvarchar(50),
    Line_No nvarchar(50),
    Laser_Label nvarchar(255),
    Laser_Label_Scan nvarchar(255),
    Laser_Result nvarchar(10),
    Laser_Error_Code nvarchar(10)
);
GO
