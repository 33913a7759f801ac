-- Stand-in for the database server of an xLab 19.10 installation: the xLab database and
-- the account that xLab.xml names. Run as MariaDB's root: mysql < stubs/xLab-server.sql
CREATE DATABASE IF NOT EXISTS xlab;
CREATE USER IF NOT EXISTS 'xlab'@'localhost' IDENTIFIED BY 'xlab1910';
GRANT ALL PRIVILEGES ON xlab.* TO 'xlab'@'localhost';
FLUSH PRIVILEGES;
