-- Data server of the T2 stand-in (MariaDB): database usersvr with the user table, the account
-- the stand-in logs in with (Config/sys/Communication/t2sdk.ini) and one user for tries:
-- tester, login password abc123, trade password trade123, stored as the client stores them
-- (T2Operate.GetSM4Password of the Base64 text).
CREATE DATABASE IF NOT EXISTS usersvr DEFAULT CHARACTER SET utf8mb4;
USE usersvr;
DROP TABLE IF EXISTS UcfUserInfo;
CREATE TABLE UcfUserInfo (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(64) NOT NULL UNIQUE,
    password VARCHAR(128) NOT NULL,
    trade_password VARCHAR(128) NOT NULL
);
INSERT INTO UcfUserInfo (name, password, trade_password)
VALUES ('tester', '40FCF4F4B822261A838E91BA21B7DFEA', '64056F625E712978887F54C6CC9D61FF');
CREATE USER IF NOT EXISTS 't2svr'@'%' IDENTIFIED BY 't2svr_pwd';
GRANT SELECT, UPDATE ON usersvr.* TO 't2svr'@'%';
